/*
 * Fills list rows with InasistenciaHoraDetalle items, each showing its date and its NumeroHoras
 * count. A row is recycled with a MyViewHolder stored in its Tag, so the two TextViews are looked
 * up only when the row is first inflated. Each GetView call also creates a session-variable
 * controller and an attendance controller. The attendance controller is asked for grouped detail
 * for the student id read from the session, which defaults to -1 when none is stored.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace ZalvoTra.AndroidPlatform
{
    public class AsistenciaInasistenciaHoraDetalleListAdapter : BaseAdapter<InasistenciaHoraDetalle>
    {
        List<InasistenciaHoraDetalle> listaInasistenciaHoraDetalle;
        InasistenciaHoraDetalle inasistenciaHoraDetalle;
        Activity context;

        ZalvoTra.AL.AsistenciaController asistenciaDataLayer;
        ZalvoTra.AL.VariablesSesionController vs;

        public AsistenciaInasistenciaHoraDetalleListAdapter(Activity context, List<InasistenciaHoraDetalle> listaDespliegue)
        {
            this.context = context;
            this.listaInasistenciaHoraDetalle = listaDespliegue;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override InasistenciaHoraDetalle this[int position] => listaInasistenciaHoraDetalle[position];

        public override int Count => listaInasistenciaHoraDetalle.Count;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            vs = new ZalvoTra.AL.VariablesSesionController();
            asistenciaDataLayer = new ZalvoTra.AL.AsistenciaController();


            InasistenciaHoraDetalle item = listaInasistenciaHoraDetalle[position];

            if (convertView == null)
            {
                // Passing the parent with attachToRoot false applies the layout params meant for
                // the list without adding the row, because the list adds it itself.
                convertView = LayoutInflater.From(context).Inflate(Resource.Layout.AsistenciaDetalle_Cell_Subject, parent, false);


                var holder = new MyViewHolder
                {
                    textView_Fecha = convertView.FindViewById<TextView>(Resource.Id.textView_Fecha),
                    textView_Numero = convertView.FindViewById<TextView>(Resource.Id.textView_Numero)
                };

                convertView.Tag = holder;
            }

            // Every row that this adapter inflates gets a MyViewHolder tag before this point, so
            // the cast holds for its own rows.
            var viewHolder = (MyViewHolder)convertView.Tag;

            Utils utils = new Utils();



            // A null Fecha writes an empty string, so a recycled row does not keep the previous
            // item's date. Otherwise Utils formats the date for the context's culture, with the
            // year included.
            viewHolder.textView_Fecha.Text = item.Fecha != null ? utils.obtenerFechaPorCultura_conAnio(context, item.Fecha.Value, true) : string.Empty;
            asistenciaDataLayer.getInasistenciaHoraDetalleAgrupadaXIdalumno(vs.GetInt(vs.ID_ALUMNO, -1), (Periodo)null);

            viewHolder.textView_Numero.Text = item.NumeroHoras.ToString();


            return convertView;



        }
        /// <summary>
        /// Derives from Java.Lang.Object because View.Tag can only store Java objects.
        /// </summary>
        private class MyViewHolder : Java.Lang.Object
        {
            public TextView textView_Fecha { get; set; }
            public TextView textView_Numero { get; set; }

        }

    }
}
