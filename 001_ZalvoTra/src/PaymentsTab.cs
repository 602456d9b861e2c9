/*
 * Holds one payments tab: its type, display title and selection flag.
 */
namespace ZalvoTra
{
	using System;


    public class PaymentsTab
	{
		public PaymentsTabType Type;
		public bool IsSelected;
		public string Title = "";

        public PaymentsTab(PaymentsTabType Type)
		{
			this.Type = Type;
		}
	}
}
