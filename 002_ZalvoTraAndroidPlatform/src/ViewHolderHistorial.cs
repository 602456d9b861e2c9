/*
 * Binds one IteracionesActividadEscolarDetalle into a history row. The status text and background
 * come from Utils.getActividadesEscolaresItemResources. The day and month come from the first
 * adjunto's CreadoElFecha. The two observations go into EditTexts, and the adjuntos are listed in
 * a nested RecyclerView. When there are no adjuntos, or the first has no date, the date fields get
 * placeholder text and stay invisible, and the nested list is removed from the layout when there
 * are no adjuntos. Each bind builds a fresh layout manager and
 * ActividadesEscolaresHistorialAdjuntoAdapter for the nested list, so nothing from a previously
 * shown iteration carries over.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Graphics.Drawables;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

namespace ZalvoTra.AndroidPlatform
{
    public class ViewHolderHistorial : RecyclerView.ViewHolder
    {
        public Android.Widget.TextView textView_numeroFecha { get; set; }
        public Android.Widget.TextView textView_mesFecha{ get; set; }
        public CardView cardViewStatus { get; set; }
        public Android.Widget.TextView textViewStatus { get; private set; }
        public Android.Widget.TextView textView4 { get; private set; }
        public Android.Widget.TextView textView5 { get; private set; }
        public Android.Widget.EditText edit_text { get; private set; }
        public Android.Widget.EditText edit_text2 { get; private set; }
        public RecyclerView recyclerView_adjuntoIteraciones { get; private set; }
        public Context context { get; private set; }
        /// <summary>
        /// The context is kept for the status resource lookup and for building the nested list's
        /// layout manager and adapter.
        /// </summary>
        public ViewHolderHistorial(Android.Views.View itemView, Context context) : base(itemView)
        {

            // Locate and cache view references:
            textView_numeroFecha = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.textView_fragment_actividades_escolares_historial_numeroFecha);
            textView_mesFecha = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.textView_fragment_actividades_escolares_historial_mesFecha);
            cardViewStatus = itemView.FindViewById<CardView>(Resource.Id.cardView_fragment_actividades_escolares_historial_status);
            textViewStatus = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.textView_fragment_actividad_actividades_escolares_iteraciones_historial_status);

            textView4 = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.actividades_escolares_detalles_observacioneslabel);
            textView5 = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.actividades_escolar_detalles_observacionesprofesorlabel);
            edit_text = itemView.FindViewById<Android.Widget.EditText>(Resource.Id.actividades_escolares_detalles_observaciones);
            edit_text2 = itemView.FindViewById<Android.Widget.EditText>(Resource.Id.actividades_escolar_detalles_observacionesprofesor);
            recyclerView_adjuntoIteraciones = itemView.FindViewById<RecyclerView>(Resource.Id.recyclerView_fragment_actividad_actividades_escolares_iteraciones_historial_adjunto);

            // Nested scrolling is turned off so the inner attachment list does not take scroll
            // gestures away from the outer list.
            recyclerView_adjuntoIteraciones.NestedScrollingEnabled = false;


            this.context = context;
        }

        public void bind(IteracionesActividadEscolarDetalle result)
        {
            // Item1 of the returned pair is the status text and Item2 is a drawable, which is
            // applied to both the status label and the card.
            var aux = Utils.getActividadesEscolaresItemResources(context, result.Status);
            string statusText = aux.Item1;
            Drawable actividadEscolarItemBackground = aux.Item2;

            textViewStatus.Text = statusText;
            textViewStatus.SetBackgroundDrawable(actividadEscolarItemBackground);
            cardViewStatus.SetBackgroundDrawable(actividadEscolarItemBackground);


            // A date is only shown when there is at least one adjunto and the first has a non-null
            // CreadoElFecha. Invisible keeps the placeholder's space in the layout, unlike Gone.
            if (result.adjuntos != null && result.adjuntos.Count > 0 ){

                if (result.adjuntos[0].CreadoElFecha == null){
                    textView_numeroFecha.Visibility = Android.Views.ViewStates.Invisible;
                    textView_numeroFecha.Text = "dd";
                }

                else{
                    textView_numeroFecha.Visibility = Android.Views.ViewStates.Visible;
                    // CreadoElFecha must be exactly in the form dd/MM/yyyy, or ParseExact throws a
                    // FormatException. The result is the two-digit day.
                    textView_numeroFecha.Text = DateTime.ParseExact(result.adjuntos[0].CreadoElFecha, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("dd", new CultureInfo("es-CL"));
                }

                if (result.adjuntos[0].CreadoElFecha == null)
                {
                    textView_mesFecha.Text = "MMM.";
                    textView_mesFecha.Visibility = Android.Views.ViewStates.Invisible;
                }
                 
                else{
                    textView_mesFecha.Visibility = Android.Views.ViewStates.Visible;
                    // The month is shown as the abbreviation that the es-CL culture gives for
                    // "MMM", so its exact text depends on that culture's data.
                    textView_mesFecha.Text = DateTime.ParseExact(result.adjuntos[0].CreadoElFecha, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("MMM", new CultureInfo("es-CL"));
                }
                    
            }
            else{
                textView_numeroFecha.Text = "dd";
                textView_mesFecha.Text = "MMM.";
                textView_numeroFecha.Visibility = Android.Views.ViewStates.Invisible;
                textView_mesFecha.Visibility = Android.Views.ViewStates.Invisible;
            }

            // Assigning Text here triggers any text watchers attached to these EditTexts.
            edit_text.Text = result.ObservacionAlumno;
            edit_text2.Text = result.ObservacionProfesor;

            // The same non-empty check as for the date decides whether the nested list is shown or
            // removed from the layout.
            if (result.adjuntos != null && result.adjuntos.Count > 0)
            {
                recyclerView_adjuntoIteraciones.Visibility = Android.Views.ViewStates.Visible;
                MostrarHistorial(result.adjuntos);
            }
            else
            {
                recyclerView_adjuntoIteraciones.Visibility = Android.Views.ViewStates.Gone;
            };
        }

        /// <summary>
        /// A new vertical, non-reversed layout manager and a new adapter are set on each bind, so a
        /// recycled holder never shows attachments from the iteration it showed before.
        /// </summary>
        void MostrarHistorial(List<AdjuntosIteracionesActividadEscolarDetalle> adjuntos)
        {
            LinearLayoutManager linearLayoutManager;
            linearLayoutManager = new LinearLayoutManager(context, LinearLayoutManager.Vertical, false);
            recyclerView_adjuntoIteraciones.SetLayoutManager(linearLayoutManager);
            ActividadesEscolaresHistorialAdjuntoAdapter adapter = new ActividadesEscolaresHistorialAdjuntoAdapter(context, adjuntos);
            recyclerView_adjuntoIteraciones.SetAdapter(adapter);

            adapter.NotifyDataSetChanged();
        }
    }
}
