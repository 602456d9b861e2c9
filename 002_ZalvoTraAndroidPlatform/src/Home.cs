/*
 * Home fragment with a horizontal row of pupil cards and a vertical list of recent news.
 * CargarAlumnos turns the local pupils, their summaries and per-level settings into card objects.
 * A card's grades or attendance button stores that pupil's id and switches section through
 * ContainerActivity. CargarNovedades shows the stored news, syncs them on a background task and
 * shows the result on the UI thread. MostrarNovedades replaces notificacionesList, which the news
 * adapter reads, and then notifies the adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Inicio (sección 0): una tarjeta por alumno y las novedades recientes. Las tarjetas se
    /// arman desde la base local; las novedades se sincronizan en segundo plano.
    /// </summary>
    public class Home : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Section and screen codes registered with the statistics controller each time the view is
        /// created.
        /// </summary>
        private const string SECCION = "home";
        private const string PANTALLA = "principal";
        string screenName = "Modulo_Home";

        // Read by CardviewActividadesRecientesAdapter.
        public List<Novedad> notificacionesList = new List<Novedad>();
        /// <summary>
        /// Maps a news category to its display title. MostrarNovedades keeps only news whose
        /// category is a key here, and the three absence categories share one title.
        /// </summary>
        public Dictionary<string, string> listHistorialNotificaciones = new Dictionary<string, string>();

        private RecyclerView recyclerViewAlumnos;
        private RecyclerView recyclerViewActividadesRecientes;
        private TextView textViewSinActividades;
        private LinearLayout linearLayoutLoadingIndicator;
        private CardviewActividadesRecientesAdapter actividadesAdapter;
        private MenuController menuDataLayer;
        private VariablesSesionController vs;
        private Context _thiscontext;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // container supplies the Context used for layouts, look-and-feel and analytics, so it
            // must not be null here.
            _thiscontext = container.Context;
            View view = inflater.Inflate(Resource.Layout.home, container, false);

            recyclerViewAlumnos = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewAlumnos);
            recyclerViewActividadesRecientes = view.FindViewById<RecyclerView>(Resource.Id.recyclerViewActividadesRecientes);
            textViewSinActividades = view.FindViewById<TextView>(Resource.Id.textViewSinActividades);
            linearLayoutLoadingIndicator = view.FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);

            menuDataLayer = new MenuController();
            vs = new VariablesSesionController();

            listHistorialNotificaciones = new Dictionary<string, string>
            {
                { Novedad.AGENDA, Resources.GetString(Resource.String.home_novedad_agenda) },
                { Novedad.MATERIAL_DOCENTE, Resources.GetString(Resource.String.home_novedad_material_docente) },
                { Novedad.AVISODECOBRANZA, Resources.GetString(Resource.String.home_novedad_avisodecobranza) },
                { Novedad.ANOTACION, Resources.GetString(Resource.String.home_novedad_anotacion) },
                { Novedad.ATRASO, Resources.GetString(Resource.String.home_novedad_atraso) },
                { Novedad.INASISTENCIADIARIA, Resources.GetString(Resource.String.home_novedad_inasistencia) },
                { Novedad.INASISTENCIAHORADETALLE, Resources.GetString(Resource.String.home_novedad_inasistencia) },
                { Novedad.INASISTENCIAHORAACUMULADA, Resources.GetString(Resource.String.home_novedad_inasistencia) },
                { Novedad.INFORME_ALUMNO, Resources.GetString(Resource.String.home_novedad_informe_alumno) },
                { Novedad.ENFERMERIA, Resources.GetString(Resource.String.home_novedad_enfermeria) }
            };

            recyclerViewAlumnos.SetLayoutManager(new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false));
            // CargarAlumnos runs before actividadesAdapter exists, and its null-conditional notify
            // is skipped on this first call.
            CargarAlumnos();

            // The adapter reads notificacionesList through this fragment, so replacing the list
            // and notifying is enough to refresh it.
            actividadesAdapter = new CardviewActividadesRecientesAdapter(this);
            recyclerViewActividadesRecientes.SetLayoutManager(new LinearLayoutManager(_thiscontext));
            recyclerViewActividadesRecientes.SetAdapter(actividadesAdapter);

            new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);
            CargarNovedades();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, Activity, screenName);
        }

        /// <summary>
        /// Builds the pupils' cards from the local data; ContainerActivity calls it again once the
        /// menu sync has rewritten the pupils, and the recent activities name them again.
        /// </summary>
        public void CargarAlumnos()
        {
            actividadesAdapter?.NotifyDataSetChanged();
            // Card border: the look-and-feel main color when custom colors are on, otherwise
            // callout_secondary.
            var borde = LookAndFeelController.showCustoColors()
                ? Android.Graphics.Color.ParseColor(LookAndFeelUtils.GenerateLookAndFeel(_thiscontext).PrincipalHexColor)
                : Resources.GetColor(Resource.Color.callout_secondary);
            // Each call builds a new adapter from freshly read data instead of updating the
            // previous one.
            recyclerViewAlumnos.SetAdapter(new CardviewAlumnosAdapter(GetTarjetasAlumnos(), _thiscontext, Resources.GetColor(Resource.Color.blanco), borde, OnGoToGradesClick, OnGoToAttendanceClick));
        }

        /// <summary>
        /// The objects ViewHolderAlumno.bind reads: the pupil, names, attendance and average from
        /// the summary, whether the school shows them for the pupil's level, and the photo when
        /// photos are published.
        /// </summary>
        private List<object> GetTarjetasAlumnos()
        {
            var resumenes = menuDataLayer.getResumenes();
            var asistenciaController = new AsistenciaController();
            var calificacionesController = new CalificacionesController();

            // One card per pupil, in the order getAlumnos returns them. A pupil without a summary
            // gets empty attendance and average strings.
            return menuDataLayer.getAlumnos().Select(alumno =>
            {
                var resumen = resumenes.FirstOrDefault(r => r.IdAlumno == alumno.Id);
                var configFotos = menuDataLayer.getConfigFotos(alumno.NivelNumero);
                return (object)new
                {
                    alumno = alumno,
                    nombreAlumno = alumno.Nombres,
                    apellidosAlumno = (alumno.ApPaterno + " " + alumno.ApMaterno).Trim(),
                    asistenciaAlumno = resumen?.Asistencia ?? "",
                    promedioAlumno = resumen?.PromFinal ?? "",
                    visualizaAsistenciaAlumno = asistenciaController.getConfigVisualizacionConductaXNivel(alumno.NivelNumero)?.PorcAsistenciaPublicar == 1,
                    visualizaPromedioAlumno = calificacionesController.GetConfig(alumno.NivelNumero)?.PromediosGenerales == 1,
                    imageUrl = configFotos != null && configFotos.Publicar == 1 ? alumno.Foto : null
                };
            }).ToList();
        }

        private void OnGoToGradesClick(object sender, EventArgs e) => AbrirSeccion((View)sender, 4);

        private void OnGoToAttendanceClick(object sender, EventArgs e) => AbrirSeccion((View)sender, 2);

        private void AbrirSeccion(View tarjeta, int idSeccion)
        {
            // The tapped view's Tag must hold the pupil id as a boxed int, or the cast throws. The
            // id is stored before switching so the target section opens on that pupil.
            vs.PutInt(vs.ID_ALUMNO, (int)tarjeta.Tag);
            ((ContainerActivity)Activity).selectFragment(idSeccion, true);
        }

        /// <summary>
        /// Shows the stored news at once, then syncs them on a worker thread and shows them again.
        /// Only categories with a title are listed, newest first.
        /// </summary>
        private void CargarNovedades()
        {
            // Activity is captured here so the worker uses this instance for RunOnUiThread instead
            // of reading the property later.
            var activity = Activity;
            var novedadesController = new NovedadesController();
            // The stored news are shown before the network sync starts.
            MostrarNovedades(novedadesController.GetNotificaciones());
            linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;

            Task.Run(async () =>
            {
                try
                {
                    await novedadesController.SyncNovedades(true);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Home::CargarNovedades:: error: " + e.Message);
                }
                var novedades = novedadesController.GetNotificaciones();
                // The view changes go back to the UI thread.
                activity.RunOnUiThread(() =>
                {
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                    MostrarNovedades(novedades);
                });
            });
        }

        private void MostrarNovedades(List<Novedad> novedades)
        {
            // Null categories are dropped before ContainsKey, which throws on a null key.
            notificacionesList = novedades.Where(n => n.Categoria != null && listHistorialNotificaciones.ContainsKey(n.Categoria))
                .OrderByDescending(n => n.dts).ToList();
            actividadesAdapter.NotifyDataSetChanged();
            // The empty message also shows while stored news are empty before the first sync
            // finishes.
            textViewSinActividades.Visibility = notificacionesList.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
