namespace ZalvoTra
{
	using System;
	using System.Linq;


    /// <summary>
    /// One row on the payments screen. Type decides which of Advice, Payment or TaxDoc holds the
    /// data; the others stay as empty defaults.
    /// </summary>
    public class PaymentsSummaryItem
	{
		public PaymentsSummaryType Type;
		public string Title = "";

		// Thre are a Factory pattern with many sources,
		// but only one can be fill up at a time. (Only if we have help from a Language with generics types) :-(
		public Cobro Advice = new Cobro ();
		public Pago Payment = new Pago ();
		public TaxDocument TaxDoc = new TaxDocument();

		public int PersonID;

        // The constructor receives the TITLE and the TYPE of section.
		public PaymentsSummaryItem(string Title, PaymentsSummaryType Type)
		{
			this.Type = Type;
			this.Title = Title;
		}

        // The constructor receives the Advice information.
        public PaymentsSummaryItem (Cobro Advice, bool isOverdue)
		{
			Type = isOverdue ? PaymentsSummaryType.OverdueAdvice : PaymentsSummaryType.NextAdvice;
			this.Advice = Advice;
		}

        // The constructor receives the Payment information.
        public PaymentsSummaryItem (Pago Payment)
		{
			Type = PaymentsSummaryType.Payment;
			this.Payment = Payment;
		}

		// The constructor receives the Tax Document information.
		public PaymentsSummaryItem(TaxDocument TaxDoc)
		{
			Type = PaymentsSummaryType.TaxDoc;
			this.TaxDoc = TaxDoc;
		}
	}
}
