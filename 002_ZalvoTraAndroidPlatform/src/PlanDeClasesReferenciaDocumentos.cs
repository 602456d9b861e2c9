/*
 * Binds a list of PlanesAdjuntos to a ListView, one row per attachment, inflated from the layout
 * id given at construction. Each row shows the attachment name, shortened when very long, and the
 * type value decides whether the second text line is shown.
 */
using System.Collections.Generic;
using Android.Widget;
using Android.App;
using Android.Util;
using Android.Views;
using System;

namespace ZalvoTra.AndroidPlatform
{
    public class PlanDeClasesReferenciaDocumentos : BaseAdapter<PlanesAdjuntos>
    {
        List<PlanesAdjuntos> results;
        int layout;
        int type;
        Activity context;

        public PlanDeClasesReferenciaDocumentos(List<PlanesAdjuntos> results, int layout, int type, Activity context)
        {
            this.results = results;
            this.layout = layout;
            this.type = type;
            this.context = context;
        }

        public override int Count
        {
            get { return results.Count; }
        }

        /// <summary>
        /// The row position doubles as its id; items carry no separate stable id here.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override PlanesAdjuntos this[int position]
        {
            get { return results[position]; }
        }

        /// <summary>
        /// Reuses convertView when the ListView supplies one and inflates the layout only when it
        /// is null.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            PlanesAdjuntos item = this[position];
            View view = convertView;
            var nameString = "";
            int breakPoint = 0;

            if (view == null)
            {
                view = context.LayoutInflater.Inflate(layout, parent, false);
            }
            // An empty or null name falls back to the NoSubjectsFound string, so the row is never
            // blank.
            nameString = (item.nombre == "" || item.nombre == null) ? context.Resources.GetString(Resource.String.NoSubjectsFound) : item.nombre;
            Console.WriteLine("auxauxauxauxaux" + nameString);

            // Names of up to 240 characters show whole; longer ones are cut to 25 characters if
            // they equal their uppercase form, else 28, plus "...". A 300-character mixed-case
            // name becomes 28 characters plus "...", 31 in all.
            breakPoint = string.Compare(nameString, nameString.ToUpper()) == 0 ? 25 : 28;
            view.FindViewById<TextView>(Resource.Id.TextoReferenciaDOC).Text = nameString.Length <= 240 ? nameString : nameString.Substring(0, breakPoint) + "...";

            // Type 2 hides TextoReferenciaDOC2; type 1 and any other value show both text views
            // and the image.
            if (type == 1)
            {
                view.FindViewById<TextView>(Resource.Id.TextoReferenciaDOC).Visibility = ViewStates.Visible;
                view.FindViewById<TextView>(Resource.Id.TextoReferenciaDOC2).Visibility = ViewStates.Visible;
                view.FindViewById<ImageView>(Resource.Id.image).Visibility = ViewStates.Visible;
            }
            else if (type == 2)
            {
                view.FindViewById<TextView>(Resource.Id.TextoReferenciaDOC).Visibility = ViewStates.Visible;
                view.FindViewById<TextView>(Resource.Id.TextoReferenciaDOC2).Visibility = ViewStates.Gone;
                view.FindViewById<ImageView>(Resource.Id.image).Visibility = ViewStates.Visible;
            }
            else
            {
                view.FindViewById<TextView>(Resource.Id.TextoReferenciaDOC).Visibility = ViewStates.Visible;
                view.FindViewById<TextView>(Resource.Id.TextoReferenciaDOC2).Visibility = ViewStates.Visible;
                view.FindViewById<ImageView>(Resource.Id.image).Visibility = ViewStates.Visible;
            }
            return view;
        }
    }
}
