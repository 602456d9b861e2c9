namespace ZalvoTra
{
	using System;
	using System.Collections.Generic;
	using System.Linq;


    /// <summary>
    /// A group of payment rows. Only the list matching Type is filled; the others stay empty.
    /// </summary>
    public class PaymentsSummarySection
	{
		public PaymentsSummarySectionType Type;
		public string Title = "";

		// There are a Factory pattern with many sources,
		// but only one can be fill up at a time. (Only if we have help from a Language with generics types) :-(
		public List<Cobro> Advices = new List<Cobro>();
		public List<Pago> Payments = new List<Pago>();
		public List<TaxDocument> TaxDocs = new List<TaxDocument>();

		/// <summary>
		/// The charge list is used for more than one section type, so the caller passes Type.
		/// </summary>
		public PaymentsSummarySection(string Title, List<Cobro> Advices, PaymentsSummarySectionType Type)
		{
			this.Title = Title;

			this.Type = Type;

			this.Advices = Advices;
		}

		/// <summary>
		/// The list is stored as given, not copied, so later changes to it show here.
		/// </summary>
		public PaymentsSummarySection(string Title, List<Pago> Payments)
		{
			this.Title = Title;
			Type = PaymentsSummarySectionType.Payment;
			this.Payments = Payments;
		}

		public PaymentsSummarySection(string Title, List<TaxDocument> TaxDocs)
		{
			this.Title = Title;
			Type = PaymentsSummarySectionType.TaxDoc;
			this.TaxDocs = TaxDocs;
		}
	}
}
