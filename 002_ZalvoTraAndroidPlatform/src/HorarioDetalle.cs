/*
 * Shows the weekly time slots of one subject for one pupil. OnCreate sets the theme, wires the
 * toolbar and views, then reads the subject and pupil ids that earlier screens stored in the
 * session variables. Only when both are set does it load the pupil, that subject's schedule rows
 * and the level's display config into fields. The nested adapter reads those fields straight from
 * the activity, drawing a subject header at position 0 and one row per schedule entry after it.
 * Colours are applied last, chosen by the app's package name.
 */
using System;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.App;
using Android.Content;
using Android.Util;
using Android.OS;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using ZalvoTra.AL;
using Android.Preferences;
using static Android.Graphics.ColorSpace;
using Android.Graphics;

namespace ZalvoTra.AndroidPlatform
{
    [Activity(Label = "@string/sidebar_horario", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class HorarioDetalle : AppCompatActivity
    {
        private const string SECCION = "horario";
        private const string PANTALLA = "detalle";

        /// <summary>
        /// Screen name sent to analytics each time the screen resumes.
        /// </summary>
        private string screenName = "Detalle_Modulo_Horario";
        private HorarioController dataLayer;
        private ZalvoTra.AL.MenuController menuDataLayer;
        /// <summary>
        /// Filled once in OnCreate and read by the adapter through its ct reference; it stays null
        /// when either session id is missing.
        /// </summary>
        private List<HorarioAlumno> horarioAsignatura;
        /// <summary>
        /// Its VerBloques flag decides whether rows show clock times or block numbers.
        /// </summary>
        private ConfigVisualizacionHorario configHorario;
        private Alumno alumnoSeleccionado;
        private LinearLayout linearLayoutHorarioDetalle;
        private TextView muestraAlumnoLabel;
        private ListView listView;
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is set before base.OnCreate and SetContentView so that the inflated layout
            // uses it.
            SetTema();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.layout_horario_detalle);
            Utils.setContextCulture(this);

            ZalvoTra.AL.VariablesSesionController vs = new ZalvoTra.AL.VariablesSesionController();
            
            // Must run before SetTitleFragment and SetColores, because both of them use mToolbar.
            Toolbar();

            SetTitleFragment(Resources.GetString(Resource.String.sidebar_horario));

            linearLayoutHorarioDetalle = FindViewById<LinearLayout>(Resource.Id.linearLayoutHorarioDetalle);
            muestraAlumnoLabel = FindViewById<TextView>(Resource.Id.muestraAlumno);
            listView = FindViewById<ListView>(Resource.Id.listView);

            dataLayer = new HorarioController();
            int idAsignatura = vs.GetInt(vs.HORARIO_ID_ASIGNATURA, -1);
            int idAlumno = vs.GetInt(vs.ID_ALUMNO, -1);
            // -1 is the default when a key was never stored, and CambioDeCuentaActivity also
            // writes -1 to ID_ALUMNO. If either id is -1, no adapter is set and the list stays
            // empty.
            if (idAsignatura != -1 && idAlumno != -1)
            {
                ZalvoTra.AL.MenuController controller = new ZalvoTra.AL.MenuController();
                alumnoSeleccionado = controller.getAlumno(idAlumno);
                // Schedule rows are filtered by subject id, pupil id and the pupil's level number.
                horarioAsignatura = dataLayer.getHorarioAsignatura(idAsignatura, alumnoSeleccionado.Id, alumnoSeleccionado.NivelNumero);
                configHorario = dataLayer.getConfig(alumnoSeleccionado.NivelNumero);
                setUIElements();
            }

            // Runs after setUIElements, but it needs only the toolbar and views found above, so it
            // also runs when no data was loaded.
            SetColores();
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarDetalleHorario);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.abc_ic_ab_back_material);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        /// <summary>
        /// Writes into the custom TextView inside the toolbar and blanks the activity title, so the
        /// toolbar shows only this text.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            TextView titulo = (TextView)mToolbar.FindViewById(Resource.Id.titleContenido);
            titulo.Text = title;
            this.Title = string.Empty;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Reports screenName every time the screen comes back to the foreground, not only when
            // it is created.
            UtilesFirebase utiles = new UtilesFirebase();
            utiles.trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home is the back arrow enabled in Toolbar(); it closes this screen instead of
            // navigating up.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();
                return true;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        private void setUIElements()
        {
            // The name label keeps its layout text when the pupil has no names.
            if (alumnoSeleccionado != null && !string.IsNullOrEmpty(alumnoSeleccionado.Nombres))
            {
                muestraAlumnoLabel.Text = alumnoSeleccionado.Nombres;
            }

            // The adapter holds no data of its own; it reads horarioAsignatura and configHorario
            // from this activity on every call.
            HorarioDetalleListAdapter adapter = new HorarioDetalleListAdapter(this);
            listView.Adapter = adapter;
        }

        private void SetTema()
        {
            // The first package name and any unknown one get ThemeColegios; only the two other
            // listed names get Theme_Fam.
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    SetTheme(Resource.Style.ThemeColegios);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.Theme_Fam);
                    break;
                default:
                    SetTheme(Resource.Style.ThemeColegios);
                    break;
            }
        }

        private void SetColores()
        {
            // Follows SetTema's package split. The ThemeColegios packages get fixed toolbar and
            // strip colours, which SetCustomColors overrides when
            // LookAndFeelController.showCustoColors() is true. The Theme_Fam packages get fixed
            // colours only.
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":

                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.color_colegios_background));
                    muestraAlumnoLabel.SetBackgroundColor(Resources.GetColor(Resource.Color.colegios_detalle_calificacion_strip));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":

                    linearLayoutHorarioDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.color_pelrefen_familia_background));
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.color_familia_principal));
                    muestraAlumnoLabel.SetBackgroundColor(Resources.GetColor(Resource.Color.color_pelrefen_familia_sutil));

                    break;

                default:

                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.color_colegios_background));
                    muestraAlumnoLabel.SetBackgroundColor(Resources.GetColor(Resource.Color.colegios_detalle_calificacion_strip));

                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
            }
        }

        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors colores = LookAndFeelUtils.GenerateLookAndFeel(this);
            Color colorPrimary = Color.ParseColor(colores.PrincipalHexColor);
            Color colorSelected = Color.ParseColor(colores.SelectedHexColor);
            Color colorDark = Color.ParseColor(colores.DarkHexColor);
            Window window = this.Window;
            // Android draws a status bar colour only when the window has this flag, so the flag is
            // added before SetStatusBarColor.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(colorPrimary);
            mToolbar.SetBackgroundColor(colorPrimary);
            muestraAlumnoLabel.SetBackgroundColor(colorPrimary);
            // The page background keeps the fixed family background colour even on this
            // custom-colour path.
            linearLayoutHorarioDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.color_pelrefen_familia_background));
        }

        /// <summary>
        /// Position 0 is a header with the subject name, and positions 1 to N map to
        /// horarioAsignatura[0] to horarioAsignatura[N-1]. No row can be selected or clicked.
        /// </summary>
        public class HorarioDetalleListAdapter : BaseAdapter<HorarioAlumno>
        {
            HorarioDetalle ct;
            const int TIPO_HEADER = 0;
            const int TIPO_ROW = 1;

            public HorarioDetalleListAdapter(HorarioDetalle ct)
            {
                this.ct = ct;
            }

            /// <summary>
            /// No position is tied to a distinct id; every one returns 1.
            /// </summary>
            public override long GetItemId(int position)
            {
                return 1;
            }

            public override bool AreAllItemsEnabled()
            {
                return false;
            }

            public override bool IsEnabled(int position)
            {
                return false;
            }

            public override HorarioAlumno this[int position]
            {
                get { return ct.horarioAsignatura[position]; }
            }

            public override int Count
            {
                // There is one extra slot for the header, so 3 schedule entries give a Count of 4.
                get { return ct.horarioAsignatura.Count + 1; }
            }

            public override int ViewTypeCount
            {
                // Two view types let the ListView keep header and row views in separate recycle
                // pools, so convertView matches the layout being filled.
                get { return 2; }
            }

            public override int GetItemViewType(int position)
            {
                if (position == 0)
                {
                    return TIPO_HEADER;
                }
                return TIPO_ROW;
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {

                int type = GetItemViewType(position);
                View v = null;

                // convertView is reused when present; otherwise the layout for this position is
                // inflated. Both branches then fill the view in place.
                if (position == 0)
                {
                    if (type == TIPO_HEADER)
                    {
                        v = convertView;
                    }
                    if (v == null)
                    {
                        v = ct.LayoutInflater.Inflate(Resource.Layout.layout_horario_detalle_header, null);
                    }
                    Console.WriteLine("HorarioDetalleListAdapter::GetView: 1");
                    // The header reads element 0, and stays blank when horarioAsignatura is empty.
                    v.FindViewById<TextView>(Resource.Id.asignaturaHeader).Text = ct.horarioAsignatura.Count > 0 ? ct.horarioAsignatura[0].NombreAsignatura : string.Empty;
                    Console.WriteLine("HorarioDetalleListAdapter::GetView: 2");
                }
                else
                {
                    if (type == TIPO_ROW)
                    {
                        v = convertView;
                    }
                    if (v == null)
                    {
                        v = ct.LayoutInflater.Inflate(Resource.Layout.layout_horario_detalle_row, null);
                    }

                    TextView dia = v.FindViewById<TextView>(Resource.Id.dia);
                    TextView bloque = v.FindViewById<TextView>(Resource.Id.bloque);
                    TextView profesor = v.FindViewById<TextView>(Resource.Id.profesor);
                    TextView sala = v.FindViewById<TextView>(Resource.Id.sala);

                    // Se asegura que el horario (el row de la clase puntual) coincida con la posición. Se le resta 1 por el header.
                    HorarioAlumno horarioAlumno = ct.horarioAsignatura[position-1];

                    // The day label is found by reflection. NumeroDia is 1-based, so NumeroDia 1
                    // reads DIAS[0], which names a Resource.String field. GetValue(null) returns
                    // that field's resource id, which is resolved to text and given a trailing
                    // colon.
                    dia.Text = ct.Resources.GetString((int)typeof(Resource.String).GetField(ct.dataLayer.DIAS[horarioAlumno.NumeroDia - 1]).GetValue(null)) + ":";

                    string bloqueFormateado = "";
                    // VerBloques 0 shows clock times: HoraInicio "08:00" and HoraTermino "08:45"
                    // give "08:00 - 08:45". Any other value shows the block string followed by
                    // NumeroHora, so NumeroHora 3 gives the block text then " 3".
                    if (ct.configHorario.VerBloques == 0)
                    {
                        bloqueFormateado = horarioAlumno.HoraInicio + " - " + horarioAlumno.HoraTermino;
                    }
                    else
                    {
                        bloqueFormateado = ct.Resources.GetString(Resource.String.block) + " " + horarioAlumno.NumeroHora.ToString();
                    }

                    bloque.Text = bloqueFormateado;

                    // Teacher and room fall back to "-" when null or empty, so a recycled row
                    // never keeps text from an earlier entry.
                    string nombreProfesor = "-";
                    if (!string.IsNullOrEmpty(horarioAlumno.NombreProfesor))
                    {
                        nombreProfesor = horarioAlumno.NombreProfesor;
                    }
                    profesor.Text = nombreProfesor;

                    if (!string.IsNullOrEmpty(horarioAlumno.Sala))
                    {
                        sala.Text = horarioAlumno.Sala;
                    }
                    else
                    {
                        sala.Text = "-";
                    }
                }

                return v;
            }
        }
    }
}
