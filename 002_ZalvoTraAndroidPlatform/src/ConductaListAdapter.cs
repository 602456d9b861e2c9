/*
 * Three list adapters bind annotation, suspension and punishment records to the shared
 * conducta_row layout. Each keeps the list passed to its constructor, uses the record's Id as the
 * row id, and inflates a new row only when the list offers no view to reuse. Every adapter writes
 * the record's reason into the label. Only the annotation adapter also fills the description line,
 * with a localized date or a not-applicable text.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using ZalvoTra.AL;
using System;
using System.Collections.Generic;
using System.Text;


using Android.App;
using Android.Runtime;
using Android.Graphics.Drawables;
using Android.Locations;
using Android.Views.InputMethods;




namespace ZalvoTra.AndroidPlatform
{
    public class AnotacionesListAdapter : BaseAdapter<Anotaciones>
    {
        List<Anotaciones> anotacionesList;

        Android.App.Activity context;

        /// <summary>
        /// The list is kept by reference, so the caller's later changes show once
        /// NotifyDataSetChanged is called.
        /// </summary>
        public AnotacionesListAdapter(Android.App.Activity context, List<Anotaciones> anotacionesList) 
        {
            this.context = context;
            this.anotacionesList = anotacionesList;
        }

        /// <summary>
        /// Call this after changing the list so the list view re-reads Count and redraws its rows.
        /// </summary>
        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        public override long GetItemId(int position)
        {
            // The row id is the annotation's own Id rather than its position.
            return anotacionesList[position].Id;
        }

        public override Anotaciones this[int position]
        {
            get { return anotacionesList[position]; }
        }

        public override int Count
        {
            get { return anotacionesList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.conducta_row, null);
            Anotaciones anotacion = anotacionesList[position];
            view.FindViewById<TextView>(Resource.Id.conductaLabel).Text = anotacion.Motivo ;
            // A null date shows the noAplica string. Otherwise the date is parsed with en-US
            // rules, which throws on text it cannot read, and shown with the year in the device
            // culture.
            if (anotacion.Fecha != null)
            {
                var date = DateTime.Parse(anotacion.Fecha, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
                view.FindViewById<TextView>(Resource.Id.conductaDescripcion).Text = new Utils().obtenerFechaPorCultura_conAnio(this.context, date, true);
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.conductaDescripcion).Text = context.Resources.GetString(Resource.String.noAplica);
            }
            return view;
        }
    }

    /// <summary>
    /// Same structure as the annotation adapter over suspension records.
    /// </summary>
    public class SuspensionesListAdapter : BaseAdapter<Suspensiones>
    {
        List<Suspensiones> suspensionesList;

        Android.App.Activity context;

        public SuspensionesListAdapter(Android.App.Activity context, List<Suspensiones> suspensionesList)
        {
            this.context = context;
            this.suspensionesList = suspensionesList;
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        public override long GetItemId(int position)
        {
            return suspensionesList[position].Id;
        }

        public override Suspensiones this[int position]
        {
            get { return suspensionesList[position]; }
        }

        public override int Count
        {
            get { return suspensionesList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.conducta_row, null);
            Suspensiones suspension = suspensionesList[position];
            // Suspension rows set only the reason label from Motivo.
            view.FindViewById<TextView>(Resource.Id.conductaLabel).Text = suspension.Motivo;                
            return view;
        }
    }

    /// <summary>
    /// Same structure again over punishment records.
    /// </summary>
    public class CastigosListAdapter : BaseAdapter<Castigos>
    {
        List<Castigos> castigosList;

        Android.App.Activity context;
 
        public CastigosListAdapter(Android.App.Activity context, List<Castigos> castigosList)
        {
            this.context = context;
            this.castigosList = castigosList;
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        public override long GetItemId(int position)
        {
            return castigosList[position].Id;
        }

        public override Castigos this[int position]
        {
            get { return castigosList[position]; }
        }

        public override int Count
        {
            get { return castigosList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.conducta_row, null);
            Castigos castigo = castigosList[position];
            // Punishment rows set only the reason label from Motivo.
            view.FindViewById<TextView>(Resource.Id.conductaLabel).Text = castigo.Motivo;
            return view;
        }
    }
    

}
