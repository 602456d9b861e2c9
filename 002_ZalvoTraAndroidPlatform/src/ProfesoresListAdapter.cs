/*
 * Binds teachers to list rows showing the name, the subjects each teaches the pupil, and a photo
 * or a default picture. The pupil and photo setting come from the constructor and are replaced on
 * each NotifyDataSetChanged. GetView reads both for every row and queries the teacher's subjects
 * each time a row is drawn.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Lista de profesores del alumno: foto (si el nivel publica fotos), nombre y las asignaturas
    /// que le imparte al alumno.
    /// </summary>
    public class ProfesoresListAdapter : BaseAdapter<Profesor>
    {
        private List<Profesor> profesoresList;
        private Activity context;
        private ConfigVisualizacionFotografias configFotos;
        private Alumno alumno;
        /// <summary>
        /// One controller for this adapter, used for the pupil lookup and each row's subject query.
        /// </summary>
        private ProfesoresController profesoresDataLayer = new ProfesoresController();

        public ProfesoresListAdapter(Activity context, List<Profesor> profesoresList, ConfigVisualizacionFotografias configFotos, Alumno alumno)
        {
            this.context = context;
            this.profesoresList = profesoresList;
            this.configFotos = configFotos;
            this.alumno = alumno;
        }

        /// <summary>
        /// Profesores only notifies after a pupil switch: the rows then read the pupil selected now
        /// and its level's photo setting.
        /// </summary>
        public override void NotifyDataSetChanged()
        {
            // Both values are replaced before base.NotifyDataSetChanged, so the redrawn rows use
            // them. With no pupil selected the config is null, and rows show no subjects and the
            // default picture.
            alumno = profesoresDataLayer.getAlumnoSeleccionado();
            configFotos = alumno == null ? null : new ZalvoTra.AL.MenuController().getConfigFotos(alumno.NivelNumero);
            base.NotifyDataSetChanged();
        }

        public override long GetItemId(int position)
        {
            // Row ids are teacher ids, not positions.
            return profesoresList[position].Id;
        }

        public override Profesor this[int position]
        {
            get { return profesoresList[position]; }
        }

        public override int Count
        {
            get { return profesoresList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused, so each view in it is set below, even to empty, to clear
            // the previous teacher's data.
            View view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.profesores_list_item, (ViewGroup)null);
            }

            Profesor profesor = profesoresList[position];

            view.FindViewById<TextView>(Resource.Id.nombreProfesor).Text = (profesor.Nombres + " " + profesor.ApPaterno + " " + profesor.ApMaterno).Trim();

            // Asignaturas que el profesor le imparte al alumno, separadas por coma.
            string asignaturas = "";
            if (alumno != null)
            {
                // Empty names are dropped; the rest get a capital first letter and a lowercase
                // remainder, so "CIENCIAS NATURALES" becomes "Ciencias naturales".
                asignaturas = string.Join(", ", profesoresDataLayer.getAsignaturasByProfesorByNivel(profesor.Id, alumno.Id)
                    .Where(a => !string.IsNullOrEmpty(a.NombreOficial))
                    .Select(a => a.NombreOficial.Substring(0, 1).ToUpper() + a.NombreOficial.Substring(1).ToLower()));
            }
            view.FindViewById<TextView>(Resource.Id.asignaturasProfesor).Text = asignaturas;

            ImageView foto = view.FindViewById<ImageView>(Resource.Id.fotoProfesor);
            Android.Graphics.Drawables.Drawable drawable = null;
            // The photo shows only when the config publishes photos, publishes teacher photos, and
            // the teacher has one; otherwise, or if decoding gives null, person_default is shown.
            if (configFotos != null && configFotos.Publicar == 1 && configFotos.Profesores == 1 && !string.IsNullOrEmpty(profesor.Foto))
            {
                drawable = Utils.base64ToDrawable(profesor.Foto);
            }
            if (drawable != null)
            {
                foto.SetImageDrawable(drawable);
            }
            else
            {
                foto.SetImageResource(Resource.Drawable.person_default);
            }

            return view;
        }
    }
}
