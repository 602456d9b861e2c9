/*
 * Adapts a list of classmates to ListView rows, each showing a photo, a full name and a course.
 * GetView reuses the recycled row when one is given and builds the name from its parts when the
 * full name is empty. It decodes the base64 photo only when the photo settings allow it, and falls
 * back to a default image otherwise.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Lista de compañeros: foto (si el nivel publica fotos), nombre completo y curso.
    /// </summary>
    public class CompanerosListAdapter : BaseAdapter<ZalvoTra.Companeros>
    {
        private List<ZalvoTra.Companeros> companerosList;
        private Activity context;
        private ConfigVisualizacionFotografias configFotos;

        public CompanerosListAdapter(Activity context, List<ZalvoTra.Companeros> companerosList, ConfigVisualizacionFotografias configFotos)
        {
            this.context = context;
            this.companerosList = companerosList;
            this.configFotos = configFotos;
        }

        public override long GetItemId(int position)
        {
            // Row ids are the classmate's AlumId, not the row position.
            return companerosList[position].AlumId;
        }

        public override ZalvoTra.Companeros this[int position]
        {
            get { return companerosList[position]; }
        }

        public override int Count
        {
            get { return companerosList.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.companeros_list_item, (ViewGroup)null);
            }

            ZalvoTra.Companeros companero = companerosList[position];

            string nombre = companero.AlumNombreCompleto;
            // The fallback name joins the parts with spaces and trims only the ends; for example,
            // "Ana", "Rojas", "" gives "Ana Rojas".
            if (string.IsNullOrEmpty(nombre))
            {
                nombre = (companero.AlumNombres + " " + companero.AlumApPaterno + " " + companero.AlumApMaterno).Trim();
            }
            view.FindViewById<TextView>(Resource.Id.nombreCompanero).Text = nombre;
            view.FindViewById<TextView>(Resource.Id.cursoCompanero).Text = companero.AlumCurso;

            ImageView foto = view.FindViewById<ImageView>(Resource.Id.fotoCompanero);
            Android.Graphics.Drawables.Drawable drawable = null;
            // A photo is decoded only when settings exist, Publicar and Companeros both equal 1,
            // and the classmate has photo data.
            if (configFotos != null && configFotos.Publicar == 1 && configFotos.Companeros == 1 && !string.IsNullOrEmpty(companero.AlumFoto))
            {
                drawable = Utils.base64ToDrawable(companero.AlumFoto);
            }
            // The image is set on every call, including the default, because a recycled row may
            // still show an earlier classmate's photo.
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
