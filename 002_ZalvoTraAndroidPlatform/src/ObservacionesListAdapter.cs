/*
 * Binds a list of Observacion items to rows of the ObservacionesListItem layout, each showing the
 * subject with its average and the teacher's name. Rows are reused through convertView, items are
 * read from the list by position, and each row id is the observation id.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Adaptador para la lista de observaciones por asignatura
    /// </summary>
    public class ObservacionesListAdapter : BaseAdapter<Observacion>
    {
        private const int TIPO_OBSERVACION_GENERAL = 0;
        private const int TIPO_OBSERVACION_ASIGNATURA = 1;

        private List<Observacion> observacionesList;
        private Activity context;
        private ConfigVisualizacionObservaciones configObservaciones;
        private ObservacionPj observacionPj;
        private ProfJefe profJefe;

        public ObservacionesListAdapter(Activity context, List<Observacion> observacionesList, ObservacionPj observacionPj, ProfJefe profJefe)
        {
            this.context = context;
            this.observacionesList = observacionesList;
            this.observacionPj = observacionPj;
            this.profJefe = profJefe;
        }

        public override long GetItemId(int position)
        {
            // The row id is the observation's IdObservacion rather than its position in the list.
            return observacionesList[position].IdObservacion;
        }

        public override Observacion this[int position]
        {
            get { return observacionesList[position]; }
        }

        public override int Count
        {
            get { return observacionesList.Count; }
        }

        public override int ViewTypeCount
        {
            get { return 2; }
        }

        public override int GetItemViewType(int position)
        {
            // Every row reports type 1, so any recycled convertView is an inflated
            // ObservacionesListItem row; type 0 never occurs.
            return TIPO_OBSERVACION_ASIGNATURA;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                // A row is inflated only when there is no view to reuse; it is inflated without a
                // parent.
                view = context.LayoutInflater.Inflate(Resource.Layout.ObservacionesListItem, (ViewGroup)null);
            }

            Observacion observacion = observacionesList[position];

            //nombre de la asignatura y su promedio
            string asignatura = observacion.NombreInternoAsig;
            // A null or empty average shows the subject name alone; "Historia" with Promedio "5.8"
            // becomes "Historia (<Promedio string> 5.8)".
            if (observacion.Promedio != null && observacion.Promedio != "")
            {
                asignatura = asignatura + " (" + context.Resources.GetString(Resource.String.Promedio) + " " + observacion.Promedio + ")";
            }
            view.FindViewById<TextView>(Resource.Id.AsignaturaObservacion).Text = asignatura;

            //nombre del profesor
            string profesor = context.Resources.GetString(Resource.String.Profesor) + " ";
            // An empty teacher name shows "-" after the Profesor label instead of leaving it
            // blank.
            if (observacion.NombreCompletoProf != "")
            {
                profesor += observacion.NombreCompletoProf;
            }
            else
            {
                profesor += "-";
            }
            view.FindViewById<TextView>(Resource.Id.AsignaturaProfesor).Text = profesor;

            return view;
        }
    }
}
