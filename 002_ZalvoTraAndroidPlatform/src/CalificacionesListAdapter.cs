/*
 * Binds a list of subject grade rows to card views, one card per subject. For each row, GetView
 * reads the current period from session variables and reloads the display configuration for the
 * selected student's level. It then picks the internal or official subject name and tints the
 * label according to the app id. Finally it shows the period average in red or blue, or a dash
 * placeholder when no average applies.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
    public class CalificacionesListAdapter : BaseAdapter<CalificacionesRow>
    {
        List<CalificacionesRow> calificacionesList;

        Android.App.Activity context;
        Android.Graphics.Color backgroundColor;
        /// <summary>
        /// The value passed to the constructor is replaced at the start of each GetView call before
        /// it is read, so every row follows the selected student's level.
        /// </summary>
        ConfigVisualizacionCalificaciones configCalificaciones;
        ZalvoTra.AL.VariablesSesionController vs;
        CalificacionesController cc;
        Alumno alumnoSeleccionado;
        string _appId;

        public CalificacionesListAdapter(Android.App.Activity context, List<CalificacionesRow> calificacionesList, ConfigVisualizacionCalificaciones configCalificaciones, string appId, Android.Graphics.Color backgroundColor)
        {
            this.context = context;
            this.calificacionesList = calificacionesList;
            this.configCalificaciones = configCalificaciones;
            this._appId = appId;
            this.backgroundColor = backgroundColor;
            vs = new ZalvoTra.AL.VariablesSesionController();
            cc = new CalificacionesController();
        }

        
        /// <summary>
        /// The row id is the subject id, so two rows for the same subject report the same id.
        /// </summary>
        public override long GetItemId(int position)
        {
            return calificacionesList[position].IdAsignatura;
        }

        public override CalificacionesRow this[int position]
        {
            get { return calificacionesList[position]; }
        }

        public override int Count
        {
            get { return calificacionesList.Count; }
        }
       

        /// <summary>
        /// Returning false makes the list ask each row whether it is enabled instead of assuming
        /// that every row is.
        /// </summary>
        public override bool AreAllItemsEnabled()
        {
            return false;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
                // Each call inflates a new calificaciones_row layout for this position.
                view = context.LayoutInflater.Inflate(Resource.Layout.calificaciones_row, null);

                CalificacionesRow calificacion = calificacionesList[position];

                // The current period comes from session storage, with 0 when nothing is stored. It
                // decides which average and which color code are read below, and whether the color
                // strip is hidden.
                int calificacionesPeriodoActual = vs.GetInt(vs.CALIFICACIONES_PERIODO, 0);

                //si es resumen no se muestran los colores
                if (calificacionesPeriodoActual == CalificacionesRow.PERIODO_RESUMEN)
                {
                    view.FindViewById<ImageView>(Resource.Id.calificacionesColor).Visibility = ViewStates.Invisible;
                }

                // The configuration is fetched per row from the selected student's NivelNumero, so
                // DesignacionNombreInterno and ColumnasNf below match that student.
                alumnoSeleccionado = cc.getAlumnoSeleccionado();
                configCalificaciones = cc.GetConfig(alumnoSeleccionado.NivelNumero);

                View cardViewBackground = view.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.card_view);
                cardViewBackground.SetBackgroundColor(backgroundColor);


                string fechaCompleta = "";
            // definiendo la forma de obtener el nombre de asignaturas del alumno
            if (configCalificaciones.DesignacionNombreInterno == 1)
            {
                // Only a DesignacionNombreInterno of exactly 1 selects the internal subject name;
                // any other value falls back to the official name.
                fechaCompleta = fechaCompleta + calificacion.NombreInterno;
            }
            else
            {
                fechaCompleta = fechaCompleta + calificacion.NombreOficial;
            }
                view.FindViewById<TextView>(Resource.Id.calificacionesLabel).Text = fechaCompleta;
            // Two app id checks override the label color; for any other id the layout's default
            // text color stays.
            if ("cl.fenbetor.SchoolNet_Mobile".Equals(_appId))
            {
                view.FindViewById<TextView>(Resource.Id.calificacionesLabel).SetTextColor(context.Resources.GetColor(Resource.Color.granAzul));
            }
            if ("cl.fenbetor.pelrefenfamilia".Equals(_appId) || "com.fenbetor.pelrefenfamilia.huawei".Equals(_appId))
            {
                view.FindViewById<TextView>(Resource.Id.calificacionesLabel).SetTextColor(context.Resources.GetColor(Resource.Color.fondoCalifs));
            }
            string promedio;

            TextView promedioTxt;
            promedioTxt = view.FindViewById<TextView>(Resource.Id.calificacionesPromedio);

            Console.WriteLine("configCalificaciones.ColumnasNf " + configCalificaciones.ColumnasNf);
            // With no final-grade columns configured and period 0, the average is forced to null,
            // so the dash string notaGuion is shown even if the row has a value.
            if (configCalificaciones.ColumnasNf == 0 && calificacionesPeriodoActual == 0)
            {
                promedio = null;
            }
            else
            {
                promedio = calificacion.getPromedio(calificacionesPeriodoActual);
            }
                if (promedio != null)
                {
                    promedioTxt.Text = promedio;
                    // Only a color code equal to "R" paints the average with the roja color; every
                    // other code gives azul.
                    if (calificacion.getColorPromedio(calificacionesPeriodoActual).CompareTo("R") == 0)
                        promedioTxt.SetTextColor(context.Resources.GetColor(Resource.Color.roja));
                    else
                        promedioTxt.SetTextColor(context.Resources.GetColor(Resource.Color.azul));
                }
                else
                    promedioTxt.Text = context.Resources.GetString(Resource.String.notaGuion);

            return view;

            
        }

    }
}
