/*
 * Shows the detail of one absence for a single class hour (InasistenciaHoraDetalle). OnCreate
 * inflates the layout, rebuilds the student from the "alumnoObj" extra, styles the framework
 * action bar and caches the labels. It then calls muestraDetalle to fill the rows and Separator to
 * recolor the card separators. muestraDetalle loads the record by the id in the
 * INASISTENCIA_INDICE session variable and puts a resource placeholder in any row whose value is
 * null. OnResume reports the screen name to analytics, and the Home item closes the activity.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Util;
using Android.Content.PM;
using ZalvoTra.AL;
using Firebase.Analytics;
using ZalvoTra;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Vista - Muestra Inasistencia, detalle de hora
    /// </summary>
    [Activity(Label="@string/sidebar_asistencia", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AsistenciaDetalleInasistenciaHoraDetalle : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>
        /// El nombre de la seccion
        /// </summary>
        string screenName = "Modulo_Asistencia_Detalle_Inasistencia_Hora_Detalle";
        private const string SECCION = "asistencia";
        private const string PANTALLA = "detalle_inasistencia_hora_detalle";
        /// <summary>
        /// Student rebuilt in OnCreate from the "alumnoObj" extra; muestraDetalle reads its Id,
        /// Nombres and Curso.
        /// </summary>
        Alumno alumnoSeleccionado;
        ZalvoTra.AL.AsistenciaController asistenciaDataLayer;
        InasistenciaHoraDetalle inasistenciaHoraDetalle;
        string alumnoSerializado;
        ZalvoTra.AL.VariablesSesionController vs;
        /// <summary>
        /// Id of the record to show, read from the session; it is -1 when no entry was stored.
        /// </summary>
        int idresultado;
        LinearLayout linearLayoutAsistenciaDetalleHoraDetalle;
        protected override void OnCreate(Bundle bundle)
        {
            // Unlike the other detail screens, there is no package-based theme and no support
            // toolbar here: the activity keeps its default theme and uses the framework ActionBar.
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.asistenciadetalleinasistenciahoradetalle);

            Utils.setContextCulture(this);

            vs = new ZalvoTra.AL.VariablesSesionController();

            this.alumnoSerializado = this.Intent.GetStringExtra("alumnoObj");

            this.alumnoSeleccionado = UtilesString.deserializeAlumno(alumnoSerializado);

            this.asistenciaDataLayer = new ZalvoTra.AL.AsistenciaController();
            
            // GetIdentifier returns 0 when the platform has no action_bar_title id, and
            // FindViewById then yields null, which the ?. guards; otherwise the platform title
            // text is turned white.
            int resourceToolbarAnimated = Resources.GetIdentifier("action_bar_title", "id", "android");
            TextView mToolbarAnimadoTv = FindViewById<TextView>(resourceToolbarAnimated);
            mToolbarAnimadoTv?.SetTextColor(Android.Graphics.Color.White);
                
            // ActionBar is the framework action bar, which can be null under an AppCompat theme,
            // hence the null checks; Title is set on the activity either way.
            ActionBar?.SetDisplayHomeAsUpEnabled(true);
            ActionBar?.SetIcon(null);
            ActionBar?.SetDisplayUseLogoEnabled(false);
            Title = Resources.GetString(Resource.String.inasistencias);

            // Create your application here
            detalle_inasistenciahoradetalle_muestraAlumnoLabel = FindViewById<TextView>(Resource.Id.detalle_inasistenciahoradetalle_muestraAlumnoLabel);
            detalle_inasistenciahoradetalle_despliegue_bloque_Label = FindViewById<TextView>(Resource.Id.detalle_inasistenciahoradetalle_despliegue_bloque_Label);
            detalle_inasistenciahoradetalle_despliegue_asignatura_Label = FindViewById<TextView>(Resource.Id.detalle_inasistenciahoradetalle_despliegue_asignatura_Label);
            detalle_inasistenciahoradetalle_despliegue_profesor_Label = FindViewById<TextView>(Resource.Id.detalle_inasistenciahoradetalle_despliegue_profesor_Label);
            detalle_inasistenciahoradetalle_despliegue_justificacion_Label = FindViewById<TextView>(Resource.Id.detalle_inasistenciahoradetalle_despliegue_justificacion_Label);
            detalle_inasistenciahoradetalle_despliegue_comentario_Label = FindViewById<TextView>(Resource.Id.detalle_inasistenciahoradetalle_despliegue_comentario_Label);

            
            // muestraDetalle needs the labels cached above; Separator runs afterwards and only
            // touches the separator views.
            muestraDetalle();

            Separator();
            
        }

        TextView detalle_inasistenciahoradetalle_muestraAlumnoLabel;
        TextView detalle_inasistenciahoradetalle_despliegue_bloque_Label;
        TextView detalle_inasistenciahoradetalle_despliegue_asignatura_Label;
        TextView detalle_inasistenciahoradetalle_despliegue_profesor_Label;
        TextView detalle_inasistenciahoradetalle_despliegue_justificacion_Label;
        TextView detalle_inasistenciahoradetalle_despliegue_comentario_Label;

        protected override void OnResume()
        {
            // Reports the screen each time the activity comes back to the foreground.
            base.OnResume();
            //Add analytics
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // Home is the up button enabled on the ActionBar above; finishing returns to the
            // calling screen, and other items go to the base class.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            else
                return base.OnOptionsItemSelected(item);
        }

        private void muestraDetalle()
        {
            System.Console.WriteLine("alumnoSeleccionado.Id: "+alumnoSeleccionado.Id.ToString());

            //Recupera la ID de la inasistencia para mostrar el detalle.
            idresultado = vs.GetInt(vs.INASISTENCIA_INDICE,-1);
            System.Console.WriteLine("idresultado: "+idresultado.ToString());
            // The record is fetched by the stored id, which is -1 when nothing was stored in the
            // session.
            inasistenciaHoraDetalle = asistenciaDataLayer.getInasistenciaHoraDetalleXid(idresultado);

            //variable que mostrara el nombre del alumno y el nivel como titulo.
            detalle_inasistenciahoradetalle_muestraAlumnoLabel.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;

            //muestra bloque o hora
            if (inasistenciaHoraDetalle.Hora.ToString() != null)
            {
                // The hour or block is shown through its ToString text.
                detalle_inasistenciahoradetalle_despliegue_bloque_Label.Text = inasistenciaHoraDetalle.Hora.ToString();
            }
            else
            {
                detalle_inasistenciahoradetalle_despliegue_bloque_Label.Text = Resources.GetString(Resource.String.editor_label_hora);
            }

            //muestra asignatura; si es null muestra "_sin asignatura_"
            if (inasistenciaHoraDetalle.NombreInternoAsig != null)
            {
                // A null asignatura, profesor, justificación or observación each falls back to its
                // editor_label_* string resource, so no value label is left blank, unlike the
                // daily absence screen.
                detalle_inasistenciahoradetalle_despliegue_asignatura_Label.Text = inasistenciaHoraDetalle.NombreInternoAsig;
            }
            else
            {
                detalle_inasistenciahoradetalle_despliegue_asignatura_Label.Text = Resources.GetString(Resource.String.editor_label_asignatura);
            }
            
            //muestra profesor; si es null muestra "_sin profesor_"
            if (inasistenciaHoraDetalle.nombreProfesor != null)
            {
                detalle_inasistenciahoradetalle_despliegue_profesor_Label.Text = inasistenciaHoraDetalle.nombreProfesor;
            }
            else
            {
                detalle_inasistenciahoradetalle_despliegue_profesor_Label.Text = Resources.GetString(Resource.String.editor_label_profesor);
            }

            // Logs the raw justification before the choice between it and the placeholder.
            System.Console.WriteLine("Justificacion: "+inasistenciaHoraDetalle.Justificacion);
            //Muestra Justificacion; si es null, muestra "_sin justificación_"
            if (inasistenciaHoraDetalle.Justificacion != null)
            {
                detalle_inasistenciahoradetalle_despliegue_justificacion_Label.Text = inasistenciaHoraDetalle.Justificacion;
            }
            else
            {
                System.Console.WriteLine("Entra en else");
                detalle_inasistenciahoradetalle_despliegue_justificacion_Label.Text = Resources.GetString(Resource.String.editor_label_justificacion);
            }


            //Muestra observación; si es null, muestra "_sin observación_"
            if (inasistenciaHoraDetalle.Observacion != null)
            {
                detalle_inasistenciahoradetalle_despliegue_comentario_Label.Text = inasistenciaHoraDetalle.Observacion;
            }
            else
            {
                detalle_inasistenciahoradetalle_despliegue_comentario_Label.Text = Resources.GetString(Resource.String.editor_label_observacion);
            }
        }

        /// <summary>
        /// Separators the specified view and layout
        /// </summary>
        private void Separator()
        {
            // Five separator ids walked by the same index as views. Only the alternate-logo
            // packages get the separator color, and other packages keep the layout's colors.
            View[] views = new View[5];
            int[] resourceView = {  Resource.Id.view_tarjeta_menu_left, 
                                    Resource.Id.view_tarjeta_menu_left2, 
                                    Resource.Id.view_tarjeta_menu_left3,
                                    Resource.Id.view_tarjeta_menu_left4,
                                    Resource.Id.view_tarjeta_menu_left5};
            for (int i = 0; i < views.Length; i++)
                views[i] = FindViewById<View>(resourceView[i]);

            switch (this.PackageName)
            {
                //Color para Logo Alternativo
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    for (int i = 0; i < views.Length; i++)
                        views[i].SetBackgroundColor(Resources.GetColor(Resource.Color.atspelrefenfamiliaseparator));
                    break;
            }
        }

    }
}
