/*
 * Binds a list of Cobro items to rows built by AdvicesHolder from the item_advice layout. The
 * click handler is passed to each row so a tapped row reports its Cobro. The adapter reads the
 * given list directly, so ItemCount follows its current size.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace ZalvoTra.AndroidPlatform
{
    public class PaymentsAdvicesAdapter : RecyclerView.Adapter
    {
        List<Cobro> items;
        EventHandler<Cobro> OnAdviceClick;

        public PaymentsAdvicesAdapter(List<Cobro> items, EventHandler<Cobro> OnAdviceClick) {
            this.items = items;
            this.OnAdviceClick = OnAdviceClick;
        }

        public override int ItemCount
        {
            get { return items.Count; }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            Cobro c = items[position];
            // The cast holds because OnCreateViewHolder only ever creates AdvicesHolder.
            var phItem = holder as AdvicesHolder;
            phItem.bind(c, OnAdviceClick);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new AdvicesHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.item_advice, parent, false));
        }

    }

}
