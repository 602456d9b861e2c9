/*
 * Shows the grade detail of one subject for the student stored in the session. OnCreate reads the
 * subject id and grade type from the intent, and the period and student from session variables. It
 * loads the grade row, teacher, periods and display config, then themes and fills the views.
 * RecondicionCalificaciones reloads the row and fills in missing origins of the partial grades,
 * and setUIElements binds the header texts and the list, whose taps come back to OnItemClick. A
 * tap opens either another instance of this activity for a nested subject or the sub-subject
 * screen. Theme and colors follow the running package name, so the calls must run in order:
 * SetTema, inflation, Toolbar, SetColores, then setUIElements.
 */
using System;
using Android.App;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Content;
using Android.Util;
using AndroidX.ConstraintLayout.Widget;
using Android.Text;
using Android.Graphics;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using Newtonsoft.Json;
using Android.Content.PM;
using Android.Webkit;
using ZalvoTra.AL;

using Android.Net;

using Android.Preferences;
using static Com.Google.Android.Material.Navigation.NavigationView;
using static ZalvoTra.CalificacionesController;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Locked to portrait, and registered as its own item-click listener so that taps on the
    /// partial-grade list reach OnItemClick.
    /// </summary>
    [Activity(Label = "@string/sidebar_calificaciones", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CalificacionesDetalle : AppCompatActivity, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// The field initializer is replaced in OnCreate by the intent extra, so after creation
        /// this holds whatever the caller passed, or null if the extra is missing.
        /// </summary>
        string tipoCalificacion = "nota";
        private const string SECCION = "calificaciones";
        /// <summary>
        /// Subject id read from the intent; it is 0 when the caller passed none, and together with
        /// student, period and type it selects the grade row.
        /// </summary>
        private int idAsignaturaCalificacionesSel = 0;
        private Alumno hijoSeleccionado;

        /// <summary>
        /// Period number read from session variables rather than from the intent, so nested
        /// instances opened from OnItemClick show the same period.
        /// </summary>
        private int periodoSel;
        /// <summary>
        /// Display rules for the student's level, loaded only when a grade row exists; otherwise it
        /// stays null and the legend button is hidden.
        /// </summary>
        private ConfigVisualizacionCalificaciones configCalificacion;
        /// <summary>
        /// Grade row for the current selection; RecondicionCalificaciones replaces it with a fresh
        /// copy whose empty origins have been filled in.
        /// </summary>
        CalificacionesRow calificacionRow;
        CalificacionesController calificacionesDataLayer;
        ProfesoresController profesoresDataLayer;
        CalificacionesParcialesPelreFenListAdapter listAdapter;
        CalificacionesParcialesPelreFenListAdapter listPelreFenAdapter;
        Profesor profesor;

        Periodo periodoSeleccionado;

        ConstraintLayout constraintLayoutCalificacioDetalle;
        ConstraintLayout relativeLayoutMenu;
        ConstraintLayout profesorLayout;
        TextView nombreHijoView, profesorLabel, profesorText, asignaturaText, promedioText, promedioLabel;
        ListView listaCalificaciones;
        TextView gminText, gpromText, gmaxText, cpText, esfuerzoText;
        TextView periodoButton;
        Button acronimoButtton;

        /// <summary>
        /// Screen name sent to the analytics helper each time the activity resumes.
        /// </summary>
        private string screenName = "Detalle_Modulo_Calificaciones";

        /// <summary>
        /// Background color handed to the list adapter; it is assigned in SetColores, which must
        /// run before setUIElements builds the adapter.
        /// </summary>
        private Android.Graphics.Color _colorFondoItemCalificacion;

        AndroidX.AppCompat.Widget.Toolbar mToolbar;
        /// <summary>
        /// Session-variable store that supplies the student id and period and carries the teacher
        /// id to ProfesorDetalle.
        /// </summary>
        private VariablesSesionController vs;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is applied before base.OnCreate and SetContentView so that the inflated
            // layout picks up the package-specific style.
            SetTema();
            base.OnCreate(bundle);
            this.SetContentView(Resource.Layout.CalificacionesDetalle);
            Utils.setContextCulture(this);

            vs = new VariablesSesionController();

            // The activity title is cleared and the text is placed in the toolbar's own title
            // view, which SetTitleFragment finds by id and which already exists once the layout is
            // set.
            Title = string.Empty;
            SetTitleFragment(Resources.GetString(Resource.String.calificaciones_detalle_title));

            calificacionesDataLayer = new CalificacionesController();
            profesoresDataLayer = new ProfesoresController();

            // With no extra the id is 0 and the same -1 student default is used below, so a
            // missing selection normally yields a null row and the reduced path in the else
            // branch.
            idAsignaturaCalificacionesSel = this.Intent.GetIntExtra("idAsignaturaSeleccionada", 0);
            periodoSel = vs.GetInt(vs.CALIFICACIONES_PERIODO, 1);
            tipoCalificacion = this.Intent.GetStringExtra("tipoCalificacion");

            // This first load is used only to have a row before RecondicionCalificaciones, which
            // queries again with the same arguments and overwrites the field.
            calificacionRow = calificacionesDataLayer.getCalificacion(vs.GetInt(vs.ID_ALUMNO, -1), periodoSel, tipoCalificacion, idAsignaturaCalificacionesSel);

            System.Console.WriteLine("CalificacionesDetalle::OnCreate 11");
            // The views other than the legend button are looked up only on this path, and SetColores runs before setUIElements
            // so that _colorFondoItemCalificacion is set before the adapters receive it.
            if (RecondicionCalificaciones() != null)
            {
                System.Console.WriteLine("CalificacionesDetalle::OnCreate 22");
                profesor = profesoresDataLayer.getProfesorByAsignaturaId(calificacionRow.IdAsignatura);

                MenuController menuController = new MenuController();
                hijoSeleccionado = menuController.getAlumno(vs.GetInt(vs.ID_ALUMNO, -1));
                // Periods depend on the student's level; Find returns null when none has the
                // session period's number, and setUIElements then shows no period name.
                List<Periodo> periodos = menuController.getPeriodos(hijoSeleccionado.NivelNumero);
                periodoSeleccionado = periodos.Find(x => x.Numero == periodoSel);


                // The config is keyed by level, so two students in the same level share the same
                // column and legend rules.
                configCalificacion = calificacionesDataLayer.GetConfig(hijoSeleccionado.NivelNumero);

                constraintLayoutCalificacioDetalle = FindViewById<ConstraintLayout>(Resource.Id.constraintLayoutCalificacioDetalle);
                relativeLayoutMenu = FindViewById<ConstraintLayout>(Resource.Id.relativeLayoutMenu);
                nombreHijoView = FindViewById<TextView>(Resource.Id.nombreHijoView);
                profesorLabel = FindViewById<TextView>(Resource.Id.profesorLabel);
                profesorText = FindViewById<TextView>(Resource.Id.profesorText);
                asignaturaText = FindViewById<TextView>(Resource.Id.asignaturaText);
                promedioText = FindViewById<TextView>(Resource.Id.promedioText);
                promedioLabel = FindViewById<TextView>(Resource.Id.promedioLabel);
                listaCalificaciones = FindViewById<ListView>(Resource.Id.listaCalificaciones);
                profesorLayout = FindViewById<ConstraintLayout>(Resource.Id.profesorLayout);
                periodoButton = FindViewById<TextView>(Resource.Id.periodoButton);
                acronimoButtton = FindViewById<Button>(Resource.Id.acronimoButtton);

                // Toolbar must run before SetColores because SetColores colors mToolbar; calling
                // them the other way round would dereference a null toolbar.
                Toolbar();
                SetColores();

                setUIElements();
            }
            else
            {
                // Only the legend button is looked up here, because the code below still sets its
                // visibility when no grade row was found.
                acronimoButtton = FindViewById<Button>(Resource.Id.acronimoButtton);
            }

            // For these two package names the legend button is always hidden; nothing later sets
            // it back to visible, so it stays gone even if a click handler is attached below.
            if(this.PackageName == "cl.fenbetor.pelrefenfamilia" || 
                this.PackageName == "com.fenbetor.pelrefenfamilia.huawei")
            {
                acronimoButtton.Visibility = ViewStates.Gone;
            }

            // A missing row or config means there is nothing to explain, so the button is hidden;
            // configCalificacion is only loaded when the row exists.
            if (calificacionRow == null ||
                configCalificacion == null)
            {
                acronimoButtton.Visibility = ViewStates.Gone;
            }
            else
            {
                // Because && binds tighter than ||, each group is one value-and-flag pair, and the
                // button remains only if at least one pair holds. The minimum and mean need the
                // publish flag, while the maximum, Cp, effort, Pa, Ex and Exx do not. Example:
                // Publicar 0, Maxima 1 and GMax set makes the whole test true.
                if (calificacionRow.GMin != null
                    && configCalificacion.ResgeneralesAsigMinimo == 1
                    && configCalificacion.ResgeneralesAsigPublicar == 1

                    || (calificacionRow.GProm != null
                    && configCalificacion.ResgeneralesAsigMedia == 1
                    && configCalificacion.ResgeneralesAsigPublicar == 1)
                    ||

                    (calificacionRow.GMax != null
                    && configCalificacion.ResgeneralesAsigMaxima == 1)

                    ||

                    (calificacionRow.Cp != null
                    && configCalificacion.ColumnasCp == 1)
                    ||

                    (calificacionRow.DesplegarEsfuerzo == 1
                    && calificacionRow.Esfuerzo != null)

                    ||

                    (configCalificacion.ColumnasPa == 1
                    && calificacionRow.Pa != null)

                    ||

                    (configCalificacion.ColumnasEx == 1
                    && calificacionRow.Ex != null)

                    ||

                    (configCalificacion.ColumnasExx == 1
                    && calificacionRow.Exx != null)

                    )
                {
                    
                    // Chooses which of two identical dialog handlers is attached; the second only
                    // logs different flags. Example: Publicar 0, ColumnasPa 1 and Pa set pass the
                    // outer test, fail here and match the else-if, so a tap still opens the
                    // dialog.
                    if(configCalificacion.ResgeneralesAsigPublicar == 1 && 
                        (configCalificacion.ResgeneralesAsigMinimo == 1 ||
                        configCalificacion.ResgeneralesAsigMaxima == 1 ||
                        configCalificacion.ResgeneralesAsigMedia == 1 ||
                        configCalificacion.ColumnasCp == 1
                        ))
                    {
                        // Each tap opens a new legend dialog built from the current row and
                        // config, shown through a fragment transaction under the tag
                        // dialog_fragment.
                        acronimoButtton.Click += (sender, e) =>
                        {
                            var transaction = SupportFragmentManager.BeginTransaction();
                            var dialogFragment = new CalificacionesDetalleAcronimo(calificacionRow, configCalificacion);
                            dialogFragment.Show(transaction, "dialog_fragment");


                            System.Console.WriteLine("Calificacion detalle 1");
                            System.Console.WriteLine("----------------------");
                            System.Console.WriteLine("configCalificacion.ResgeneralesAsigPublicar " + configCalificacion.ResgeneralesAsigPublicar);
                            System.Console.WriteLine("configCalificacion.ResgeneralesAsigMinimo " + configCalificacion.ResgeneralesAsigMinimo);
                            System.Console.WriteLine("configCalificacion.ResgeneralesAsigMaxima " + configCalificacion.ResgeneralesAsigMaxima);
                            System.Console.WriteLine("configCalificacion.ResgeneralesAsigMedia " + configCalificacion.ResgeneralesAsigMedia);
                            System.Console.WriteLine("configCalificacion.ColumnasCp " + configCalificacion.ColumnasCp);
                            System.Console.WriteLine("calificacionRow.DesplegarEsfuerzo " + calificacionRow.DesplegarEsfuerzo);
                        };
                    }
                    else if(configCalificacion.ColumnasCp == 1 || 
                        configCalificacion.ColumnasPa == 1 || 
                        configCalificacion.ColumnasEx == 1 || 
                        configCalificacion.ColumnasExx == 1 || 
                        configCalificacion.ColumnasEsfuerzo == 1)
                    {
                        acronimoButtton.Click += (sender, e) =>
                        {
                            var transaction = SupportFragmentManager.BeginTransaction();
                            var dialogFragment = new CalificacionesDetalleAcronimo(calificacionRow, configCalificacion);
                            dialogFragment.Show(transaction, "dialog_fragment");

                            System.Console.WriteLine("Calificacion detalle 2");
                            System.Console.WriteLine("----------------------");
                            System.Console.WriteLine("configCalificacion.ColumnasCp " + configCalificacion.ColumnasCp);
                            System.Console.WriteLine("configCalificacion.ColumnasPa " + configCalificacion.ColumnasPa);
                            System.Console.WriteLine("configCalificacion.ColumnasEx " + configCalificacion.ColumnasEx);
                            System.Console.WriteLine("configCalificacion.ColumnasExx " + configCalificacion.ColumnasExx);
                            System.Console.WriteLine("configCalificacion.ColumnasEsfuerzo " + configCalificacion.ColumnasEsfuerzo);
                        };
                    }
                }
                else
                {
                    acronimoButtton.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Installs the layout's toolbar as the action bar and enables the up indicator with a back
        /// icon; taps on it arrive in OnOptionsItemSelected as the Home item.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarNew);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.menu_back);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Looks the toolbar up itself instead of using mToolbar, so it works in OnCreate before
        /// Toolbar() has run, as long as the content view is set.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarNew);
            TextView toolbarTitle = (TextView)toolbar.FindViewById(Resource.Id.toolbarNewTitle);
            toolbarTitle.Text = title;
        }

        /// <summary>
        /// Reloads the grade row for the current student, period, type and subject and returns null
        /// when there is none, which OnCreate uses to skip all view setup. For each of the twelve
        /// partial grades that has a value but origin 0, the origin is set to 1. Example: Parcial3
        /// set with origin 0 becomes 1; origin 7 stays 7; an empty Parcial3 with origin 0 stays 0.
        /// </summary>
        public CalificacionesRow RecondicionCalificaciones()
        {
            calificacionRow = calificacionesDataLayer.getCalificacion(vs.GetInt(vs.ID_ALUMNO, -1), periodoSel, tipoCalificacion, idAsignaturaCalificacionesSel);

            var c = calificacionRow;
            if (c == null)
            {
                return null;
            }
            c.OrigenParcial1 = (c.Parcial1 != null && c.OrigenParcial1 == 0) ? 1 : c.OrigenParcial1;
            c.OrigenParcial2 = (c.Parcial2 != null && c.OrigenParcial2 == 0) ? 1 : c.OrigenParcial2;
            c.OrigenParcial3 = (c.Parcial3 != null && c.OrigenParcial3 == 0) ? 1 : c.OrigenParcial3;
            c.OrigenParcial4 = (c.Parcial4 != null && c.OrigenParcial4 == 0) ? 1 : c.OrigenParcial4;
            c.OrigenParcial5 = (c.Parcial5 != null && c.OrigenParcial5 == 0) ? 1 : c.OrigenParcial5;
            c.OrigenParcial6 = (c.Parcial6 != null && c.OrigenParcial6 == 0) ? 1 : c.OrigenParcial6;
            c.OrigenParcial7 = (c.Parcial7 != null && c.OrigenParcial7 == 0) ? 1 : c.OrigenParcial7;
            c.OrigenParcial8 = (c.Parcial8 != null && c.OrigenParcial8 == 0) ? 1 : c.OrigenParcial8;
            c.OrigenParcial9 = (c.Parcial9 != null && c.OrigenParcial9 == 0) ? 1 : c.OrigenParcial9;
            c.OrigenParcial10 = (c.Parcial10 != null && c.OrigenParcial10 == 0) ? 1 : c.OrigenParcial10;
            c.OrigenParcial11 = (c.Parcial11 != null && c.OrigenParcial11 == 0) ? 1 : c.OrigenParcial11;
            c.OrigenParcial12 = (c.Parcial12 != null && c.OrigenParcial12 == 0) ? 1 : c.OrigenParcial12;
            
            return c;
        }

        /// <summary>
        /// Runs on every resume, including returns from nested screens, so the analytics call and
        /// the seen mark are repeated each time.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            UtilesFirebase utilesFirebase = new UtilesFirebase();
            utilesFirebase.trackFirebaseAnalytics(this, this, screenName);

            // Both can be null when no row was found, in which case nothing is marked as seen.
            if (calificacionesDataLayer != null && calificacionRow != null)
            {
                // The timestamp is local time rendered as text with the current culture's format,
                // not a fixed format.
                calificacionesDataLayer.setSeenAt(calificacionRow, DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Turns the tapped list position into a partial index and then, from that partial's
        /// origin, decides where to go. The branch order matters: a config of SinOpcion with
        /// SinColumnas always uses index 0. ConColumnas with MostrarOpcion maps by origin. Any
        /// other non-SinOpcion value maps by the name-without-partial position, and SinOpcion with
        /// ConColumnas maps by continuous position.
        /// </summary>
        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            int index;
            if (configCalificacion.OpcionesHijasDetalle == (int)OpcionesHijasDetalle.SinOpcion &&
                configCalificacion.ColumnasParciales == (int)OpcionesColumnasParciales.SinColumnas)
            {
                index = 0;
            }
            else if (configCalificacion.ColumnasParciales == (int)OpcionesColumnasParciales.ConColumnas && configCalificacion.OpcionesHijasDetalle == (int)OpcionesHijasDetalle.MostrarOpcion)
            {
                System.Console.WriteLine("En CalificacionesParcialesTableSource::RowsInSection calificacionRow.getParcialIndexFromOrigen(indexPath.Row) = " + calificacionRow.getParcialIndexFromOrigen(position));
                index = calificacionRow.getParcialIndexFromOrigen(position);
            }
            else if (configCalificacion.OpcionesHijasDetalle != (int)OpcionesHijasDetalle.SinOpcion)
            {
                System.Console.WriteLine("En CalificacionesParcialesTableSource::RowsInSection calificacionRow.getNombreSinParcialIndexFromContinuousPosition(indexPath.Row) = " + calificacionRow.getNombreSinParcialIndexFromContinuousPosition(position));
                index = calificacionRow.getNombreSinParcialIndexFromContinuousPosition(position);
            }
            else if (configCalificacion.OpcionesHijasDetalle == (int)OpcionesHijasDetalle.SinOpcion &&
                configCalificacion.ColumnasParciales == (int)OpcionesColumnasParciales.ConColumnas)
            {
                System.Console.WriteLine("En CalificacionesParcialesTableSource::RowsInSection calificacionRow.getParcialIndexFromContinuousPosition(indexPath.Row) = " + calificacionRow.getParcialIndexFromContinuousPosition(position));
                index = calificacionRow.getParcialIndexFromContinuousPosition(position);
            }
            else
            {
                System.Console.WriteLine("En CalificacionesParcialesTableSource::RowsInSection getParcialIndexFromOrigen(indexPath.Row) = " + calificacionRow.getParcialIndexFromOrigen(position));
                index = calificacionRow.getParcialIndexFromOrigen(position);
            }
            
            // For these two package names the mapping chosen above is always replaced by the
            // continuous-position mapping, whatever the config says.
            if (this.PackageName == "cl.fenbetor.pelrefenfamilia" ||
                this.PackageName == "com.fenbetor.pelrefenfamilia.huawei")
            {
                index = calificacionRow.getParcialIndexFromContinuousPosition(position);
            }


            // The origin is read before the early return below, so it is also computed for configs
            // that lead to no navigation.
            int origenParcialSeleccionada = calificacionRow.getOrigenParcial(index);

            System.Console.WriteLine("calificacionRow::");
            System.Console.WriteLine(JsonConvert.SerializeObject(calificacionRow));

            // With partial columns but no child option the list is display-only, so the tap is
            // ignored after the index is computed.
            if (configCalificacion.OpcionesHijasDetalle == (int)OpcionesHijasDetalle.SinOpcion &&
                configCalificacion.ColumnasParciales == (int)OpcionesColumnasParciales.ConColumnas)
            {
                System.Console.WriteLine("sin accion en la aplicacion");
                return;
            }

            System.Console.WriteLine("con accion en la aplicacion");


            System.Console.WriteLine("hijoSeleccionado: " + hijoSeleccionado.Id);
            System.Console.WriteLine("periodoSel: " + periodoSel);
            System.Console.WriteLine("tipoCalificacion: " + tipoCalificacion);
            System.Console.WriteLine("origen: " + origenParcialSeleccionada);
            System.Console.WriteLine("index: " + index);

            // An origin above 1 is used as a subject id; a row is loaded for it, and if one exists
            // the same activity opens for it. Origins 0 and 1, including those set by
            // RecondicionCalificaciones, go to the sub-subject branch. Example: origin 42 opens
            // the detail of subject 42 in the same period and type.
            if (origenParcialSeleccionada > 1)
            {
                CalificacionesRow calificacion = calificacionesDataLayer.getCalificacion(hijoSeleccionado.Id,
                               periodoSel, tipoCalificacion, origenParcialSeleccionada);

                System.Console.WriteLine("asignatura: " + JsonConvert.SerializeObject(calificacion));

                if (calificacion != null)
                {
                    // The new instance reads only the subject id and grade type from its intent in
                    // OnCreate; student and period come from the shared session variables.
                    Intent intent = new Intent(this, typeof(CalificacionesDetalle));
                    intent.PutExtra("idAsignaturaSeleccionada", origenParcialSeleccionada);
                    intent.PutExtra("nivelAlumnoSeleccionado", hijoSeleccionado.NivelNumero);
                    intent.PutExtra("tipoCalificacion", tipoCalificacion);

                    System.Console.WriteLine("nivelAlumnoSeleccionado: " + hijoSeleccionado.NivelNumero);
                    StartActivity(intent);
                }
            }
            else
            {

                // The sub-subject is looked up by parent subject and partial index; if none exists
                // the tap does nothing.
                Subasignatura subasignatura = calificacionesDataLayer.getSubasignatura(hijoSeleccionado.Id,
                               periodoSel, tipoCalificacion, calificacionRow.IdAsignatura, index);

                if (subasignatura != null)
                {
                    Intent intent = new Intent(this, typeof(CalificacionesSubasignatura));
                    intent.PutExtra("idSubasignatura", subasignatura.Id);
                    intent.PutExtra("tipoCalificacion", tipoCalificacion);

                    StartActivity(intent);
                }
            }



        }

        /// <summary>
        /// Home is the up arrow enabled in Toolbar(); finishing returns to the previous screen
        /// instead of rebuilding it.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Requires hijoSeleccionado, calificacionRow and the views to be set, which OnCreate
        /// ensures only when RecondicionCalificaciones returned a row.
        /// </summary>
        private void setUIElements()
        {
            nombreHijoView.Text = hijoSeleccionado.Nombres + " - " + hijoSeleccionado.Curso;

            if (profesor != null)
            {
                profesorText.Text = profesor.Nombres + " " + profesor.ApPaterno;
                profesorText.PaintFlags = PaintFlags.UnderlineText;
                // The teacher id is passed through session variables instead of intent extras, so
                // ProfesorDetalle must read INFORMES_ID_PROFESOR.
                profesorLayout.Click += (sender, e) =>
                {
                    vs.PutInt(vs.INFORMES_ID_PROFESOR, profesor.Id);
                    StartActivity(new Intent(this, typeof(ProfesorDetalle)));
                };
            }
            else
            {
                // With no teacher for the subject the whole teacher row is hidden, so no click
                // handler is needed.
                profesorLayout.Visibility = ViewStates.Gone;
            }

            periodoButton.Text = ((PeriodoBase)periodoSeleccionado)?.Nombre;

            asignaturaText.Text = calificacionRow.NombreInterno;

            // getPromedio is called again for the text rather than reused; a color code of R shows
            // the average in red and any other code in green.
            if (calificacionRow.getPromedio(periodoSel) != null)
            {
                promedioLabel.Visibility = ViewStates.Visible;
                promedioText.Text = calificacionRow.getPromedio(periodoSel);
                if (calificacionRow.getColorPromedio(periodoSel).CompareTo("R") == 0)
                {
                    promedioText.SetTextColor(Android.Graphics.Color.Red);
                }
                else
                {
                    promedioText.SetTextColor(Resources.GetColor(Resource.Color.textGreen));
                }
            }
            else
            {
                // The label stays visible even without an average, and a dash is shown in its
                // place.
                promedioLabel.Visibility = ViewStates.Visible;
                promedioText.Text = "-";
            }

            // Both branches build the same adapter type with the same arguments and differ only in
            // which field keeps it.
            if(this.PackageName == "cl.fenbetor.pelrefenfamilia" ||
                this.PackageName == "com.fenbetor.pelrefenfamilia.huawei")
            {
                listPelreFenAdapter = new CalificacionesParcialesPelreFenListAdapter(this, calificacionRow, configCalificacion, _colorFondoItemCalificacion);
                listaCalificaciones.Adapter = listPelreFenAdapter;
            }
            else
            {
                listAdapter = new CalificacionesParcialesPelreFenListAdapter(this, calificacionRow, configCalificacion, _colorFondoItemCalificacion);
                listaCalificaciones.Adapter = listAdapter;
            }

            //Adjunta que se reaccione a la selección de opción por el usuario
            listaCalificaciones.OnItemClickListener = this;

        }

        /// <summary>
        /// Maps the package name to a theme: the pelrefen packages get their own style, and the
        /// named K12 package and any other package get the K12 theme.
        /// </summary>
        private void SetTema()
        {
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    SetTheme(Resource.Style.AppThemeK12);
                    return;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.AppThemePelreFen);
                    return;
                default:
                    SetTheme(Resource.Style.AppThemeK12);
                    return;
            }
        }

        /// <summary>
        /// Colors the header, texts and legend button per package and sets the list item
        /// background. Only the pelrefen branch colors the outer layout and the period button, and
        /// only the non-pelrefen branches may apply the custom palette afterwards. It uses the
        /// views from OnCreate and mToolbar from Toolbar(), so it must run after both.
        /// </summary>
        private void SetColores()
        {
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.menu));
                    relativeLayoutMenu.SetBackgroundColor(Resources.GetColor(Resource.Color.background));

                    profesorLabel.SetTextColor(Resources.GetColor(Resource.Color.textSecondary));
                    profesorText.SetTextColor(Resources.GetColor(Resource.Color.textSecondary));
                    promedioLabel.SetTextColor(Resources.GetColor(Resource.Color.textSecondary));
                    asignaturaText.SetTextColor(Resources.GetColor(Resource.Color.textSecondary));
                    acronimoButtton.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
                    
                    _colorFondoItemCalificacion = Resources.GetColor(Resource.Color.multilinea);

                    // Custom colors are applied last so that they override the toolbar color set
                    // just above.
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;

                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    constraintLayoutCalificacioDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.multilinea_App2));
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.color_app2_primario));
                    relativeLayoutMenu.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary_App2_));

                    nombreHijoView.SetTextColor(Resources.GetColor(Resource.Color.textSecondary_App2));
                    periodoButton.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimary_App2_));
                    periodoButton.SetTextColor(Resources.GetColor(Resource.Color.textSecondary_App2));

                    profesorLabel.SetTextColor(Resources.GetColor(Resource.Color.textSecondary_App2));
                    profesorText.SetTextColor(Resources.GetColor(Resource.Color.textSecondary_App2));
                    promedioLabel.SetTextColor(Resources.GetColor(Resource.Color.textSecondary_App2));
                    asignaturaText.SetTextColor(Resources.GetColor(Resource.Color.textSecondary_App2));
                    acronimoButtton.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryDark_App2));
                    
                    _colorFondoItemCalificacion = Resources.GetColor(Resource.Color.multilinea_App2_card);

                    break;

                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.menu));
                    relativeLayoutMenu.SetBackgroundColor(Resources.GetColor(Resource.Color.background));

                    profesorLabel.SetTextColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
                    profesorText.SetTextColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
                    promedioLabel.SetTextColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
                    asignaturaText.SetTextColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
                    acronimoButtton.SetBackgroundColor(Resources.GetColor(Resource.Color.colorPrimaryDark));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the palette from LookAndFeelUtils and parses its hex strings with
        /// Color.ParseColor, which rejects strings that are not valid color notation. Only the
        /// principal color is applied, to the status bar and the toolbar; the selected and dark
        /// colors are parsed but not applied to any view here.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors colors = LookAndFeelUtils.GenerateLookAndFeel(this);

            Android.Graphics.Color principal = Android.Graphics.Color.ParseColor(colors.PrincipalHexColor);

            Android.Graphics.Color selected = Android.Graphics.Color.ParseColor(colors.SelectedHexColor);

            Android.Graphics.Color dark = Android.Graphics.Color.ParseColor(colors.DarkHexColor);


            Android.Views.Window ventana = Window;
            // The status bar color only takes effect while the window draws the system bar
            // backgrounds, so the flag is added before the color is set.
            ventana.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            ventana.SetStatusBarColor(principal);

            mToolbar.SetBackgroundColor(principal);
            // The outer layout gets the same fixed background as the pelrefen theme, regardless of
            // the parsed palette.
            constraintLayoutCalificacioDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.multilinea_App2));
        }
    }
}
