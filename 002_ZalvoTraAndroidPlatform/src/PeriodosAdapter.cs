/*
 * RecyclerView adapter for a row of selectable items, fed either by plain names or by PeriodoBase
 * objects. Each constructor sets either nombres or periodos, and ItemCount and the bound text
 * prefer nombres when it is set. A click updates lastCheckedPosition, rebinds every item and
 * raises PeriodoItemClick with the position. Binding colours the selected item and applies the
 * optional counts and enabled flags.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Horizontal selector of periods (or of the options of a section). Each item shows its name in
    /// textViewPeriodo and, when counts are given, the count in textViewPeriodoCantidad; the item at
    /// lastCheckedPosition is shown as selected and items not enabled are hidden.
    /// </summary>
    public class PeriodosAdapter : RecyclerView.Adapter
    {
        public event EventHandler<int> PeriodoItemClick;
        /// <summary>
        /// Public so that callers can read or change the selection; the periodos constructor leaves
        /// it at 0, so the first item starts selected.
        /// </summary>
        public int lastCheckedPosition;

        private List<string> nombres;
        private IReadOnlyList<PeriodoBase> periodos;
        /// <summary>
        /// cantidades and habilitados are set only by the third constructor; when they are null, no
        /// counts are shown and every item is enabled.
        /// </summary>
        private List<int> cantidades;
        private List<bool> habilitados;
        private int layout;
        private Context context;

        public PeriodosAdapter(List<string> nombres, int layout, Context context, int seleccionado)
        {
            this.nombres = nombres;
            this.layout = layout;
            this.context = context;
            lastCheckedPosition = seleccionado;
        }

        public PeriodosAdapter(IReadOnlyList<PeriodoBase> periodos, int layout, Context context)
        {
            this.periodos = periodos;
            this.layout = layout;
            this.context = context;
        }

        /// <summary>
        /// Chains to the names constructor with item 0 selected.
        /// </summary>
        public PeriodosAdapter(List<string> nombres, List<int> cantidades, List<bool> habilitados, int layout, Context context) : this(nombres, layout, context, 0)
        {
            this.cantidades = cantidades;
            this.habilitados = habilitados;
        }

        public override int ItemCount
        {
            // One of the two lists has to be non-null, because a null nombres falls through to
            // periodos.Count.
            get { return nombres != null ? nombres.Count : periodos.Count; }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = LayoutInflater.From(parent.Context).Inflate(layout, parent, false);
            PeriodoViewHolder vh = new PeriodoViewHolder(itemView);
            // AdapterPosition is read at click time, not when the holder is created, because a
            // holder is reused for different positions.
            itemView.Click += (sender, e) => OnClick(vh.AdapterPosition);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            PeriodoViewHolder vh = holder as PeriodoViewHolder;
            bool seleccionado = position == lastCheckedPosition;
            vh.textViewPeriodo.Text = nombres != null ? nombres[position] : periodos[position].Nombre;
            // The selected item uses color_selected and all others use semi_dark_blue.
            vh.textViewPeriodo.SetTextColor(context.Resources.GetColor(seleccionado ? Resource.Color.color_selected : Resource.Color.semi_dark_blue));
            vh.ItemView.Selected = seleccionado;
            if (vh.textViewPeriodoCantidad != null)
            {
                // A count list shorter than the items leaves the later items at 0, and 0 hides the
                // count; for example, counts [3, 0] show "3" on item 0 and nothing on items 1 and
                // 2.
                int cantidad = cantidades != null && position < cantidades.Count ? cantidades[position] : 0;
                vh.textViewPeriodoCantidad.Text = cantidad > 0 ? cantidad.ToString() : string.Empty;
                vh.textViewPeriodoCantidad.Visibility = cantidad > 0 ? ViewStates.Visible : ViewStates.Gone;
            }
            // A missing flag means enabled. A false flag disables the item and sets it to Gone, so
            // it takes no space in the row.
            bool habilitado = habilitados == null || position >= habilitados.Count || habilitados[position];
            vh.ItemView.Enabled = habilitado;
            vh.ItemView.Visibility = habilitado ? ViewStates.Visible : ViewStates.Gone;
        }

        private void OnClick(int position)
        {
            // A negative position means the holder is no longer bound to an item, so the click is
            // dropped.
            if (position < 0)
            {
                return;
            }
            lastCheckedPosition = position;
            // A full rebind redraws both the item that lost the selection and the one that gained
            // it, before listeners are told.
            NotifyDataSetChanged();
            PeriodoItemClick?.Invoke(this, position);
        }

        public class PeriodoViewHolder : RecyclerView.ViewHolder
        {
            public TextView textViewPeriodo { get; private set; }
            public TextView textViewPeriodoCantidad { get; private set; }

            public PeriodoViewHolder(View itemView) : base(itemView)
            {
                textViewPeriodo = itemView.FindViewById<TextView>(Resource.Id.textViewPeriodo);
                // Null when the item layout has no textViewPeriodoCantidad, and binding then skips
                // the count.
                textViewPeriodoCantidad = itemView.FindViewById<TextView>(Resource.Id.textViewPeriodoCantidad);
            }
        }
    }
}
