/*
 * Holds the RecyclerView adapters for tax documents and for the payments summary, plus the
 * tax-document and empty-state row holders. PaymentsSummaryAdapter shows one mixed list.
 * GetItemViewType returns each item's PaymentsSummaryType as an integer, and OnCreateViewHolder
 * turns that integer into a matching holder and layout. OnBindViewHolder then switches on the same
 * type to choose which field of the item to bind. Advice rows reuse AdvicesHolder, payment rows
 * PaidHolder, tax rows ViewHolderTaxDoc and empty states ViewHolderEmpty; every other type becomes
 * a ViewHolderTitle row.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;

namespace ZalvoTra.AndroidPlatform
{
    public class PaymentsTaxDocsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The constructor replaces this initial list with its argument, so passing null makes
        /// ItemCount throw.
        /// </summary>
        List<TaxDocument> TaxDocuments = new List<TaxDocument>();

        public PaymentsTaxDocsAdapter(List<TaxDocument> TaxDocuments) {
            this.TaxDocuments = TaxDocuments;
        }

        public override int ItemCount
        {
            get
            {
                return TaxDocuments.Count; 
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            TaxDocument doc = TaxDocuments[position];
            var phItem = holder as ViewHolderTaxDoc;
            phItem.bind(doc);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new ViewHolderTaxDoc(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_payment_tax_doc, parent, false));
        }
    }

    public class ViewHolderTaxDoc : RecyclerView.ViewHolder
    {
        TextView tv_payment_tax_docs_date, tv_payment_tax_docs_id, tv_payment_tax_docs_type, tv_payment_tax_docs_amount;
        Context context;

        public ViewHolderTaxDoc(View itemView) : base(itemView)
        {
            tv_payment_tax_docs_date = itemView.FindViewById<TextView>(Resource.Id.tv_payment_tax_docs_date);
            tv_payment_tax_docs_id = itemView.FindViewById<TextView>(Resource.Id.tv_payment_tax_docs_id);
            tv_payment_tax_docs_type = itemView.FindViewById<TextView>(Resource.Id.tv_payment_tax_docs_type);
            tv_payment_tax_docs_amount = itemView.FindViewById<TextView>(Resource.Id.tv_payment_tax_docs_amount);
            context = itemView.Context;
        }

        public void bind(TaxDocument doc)
        {
            // The date is formatted through Utils like the other rows. Folio is converted with
            // ToString, while Type and Amount are shown as given.
            tv_payment_tax_docs_date.Text = Utils.obtenerFechaCompletaPorCultura2Digitos(context, doc.EmissionDate);
            tv_payment_tax_docs_id.Text = doc.Folio.ToString();
            tv_payment_tax_docs_type.Text = doc.Type;
            tv_payment_tax_docs_amount.Text = doc.Amount;
        }
    }

    public class PaymentsSummaryAdapter : RecyclerView.Adapter
    {
        List<PaymentsSummaryItem> Items = new List<PaymentsSummaryItem>();

        EventHandler<Cobro> OnAdviceClick;

        public PaymentsSummaryAdapter(List<PaymentsSummaryItem> Items, EventHandler<Cobro> OnAdviceClick) {
            this.Items = Items;
            this.OnAdviceClick = OnAdviceClick;
        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        public override int GetItemViewType(int position)
        {
            // The enum value is the view type, so RecyclerView only recycles a holder between
            // items of the same PaymentsSummaryType.
            return (int)Items[position].Type;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            PaymentsSummaryItem it  = Items[position];

            // This switch must agree with OnCreateViewHolder. If a type binds to a holder class
            // other than the one created there, the as cast yields null and bind throws.
            switch (it.Type)
            {
                // Both advice kinds bind the item's Advice the same way, with the shared click
                // handler.
                case PaymentsSummaryType.OverdueAdvice:
                case PaymentsSummaryType.NextAdvice:
                    var advicesHolder = holder as AdvicesHolder;
                    advicesHolder.bind(it.Advice, OnAdviceClick);
                    break;
                case PaymentsSummaryType.Payment:
                    var paidHolder = holder as PaidHolder;
                    paidHolder.bind(it.Payment);
                    break;
                case PaymentsSummaryType.TaxDoc:
                    var taxDocsHolder = holder as ViewHolderTaxDoc;
                    taxDocsHolder.bind(it.TaxDoc);
                    break;
                case PaymentsSummaryType.Emptystate:
                    var emptyHolder = holder as ViewHolderEmpty;
                    emptyHolder.bind(it.Title);
                    break;
                // Any type not listed above is treated as a title row and shows the item's Title.
                default:
                    var phItem = holder as ViewHolderTitle;
                    phItem.bind(it.Title);
                    break;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case (int)PaymentsSummaryType.OverdueAdvice:
                case (int)PaymentsSummaryType.NextAdvice:
                    return new AdvicesHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_advice, parent, false));
                case (int)PaymentsSummaryType.Payment:
                    return new PaidHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_paid, parent, false));
                case (int)PaymentsSummaryType.TaxDoc:
                    return new ViewHolderTaxDoc(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_payment_tax_doc, parent, false));
                case (int)PaymentsSummaryType.Emptystate:
                    return new ViewHolderEmpty(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_payment_summary_empty, parent, false));
                // Any unlisted view type gets a title row from item_payment_title, matching the
                // default branch in OnBindViewHolder.
                default:
                    return new ViewHolderTitle(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_payment_title, parent, false));
            }
        }
    }

    /// <summary>
    /// Row holder for the empty-state layout; it shows only the text taken from the item's Title.
    /// </summary>
    public class ViewHolderEmpty: RecyclerView.ViewHolder
    {
        TextView tv_ps_title;

        public ViewHolderEmpty(View itemView) : base(itemView)
        {
            tv_ps_title = itemView.FindViewById<TextView>(Resource.Id.tv_ps_title);
        }

        public void bind(string title)
        {
            tv_ps_title.Text = title;
        }

    }

}
