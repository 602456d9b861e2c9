/*
 * Shows one student's conduct records in an Android fragment: positive, negative and neutral
 * notes, suspensions and punishments. The screen has a student carousel, five kind buttons, a tab
 * strip with per-kind counts and a list. OnCreateView finds the views, applies colours chosen by
 * package name and builds the carousel. OnActivityCreated then queues cargaDatos on a pool thread,
 * which can sync through ConductaController, reads the selected student and posts the UI rebuild.
 * The kind in menuSelected (the MENU_ values) is shared by the buttons, tabs, adapters and list
 * clicks, and setMenuBtnSelected handles each button, tab or kind-strip selection. OnPause and
 * OnResume use haveToCancelTasks and cargaPendiente to defer a load that finishes while the
 * fragment is paused.
 */
global using Android.Widget;
global using System;
global using System.Collections.Generic;
global using System.IO;
global using ZalvoTra.AL;
global using Android.OS;
global using System.Threading;
global using Android.Views;
global using Android.Content;
global using AndroidX.DocumentFile.Provider;
global using Android.Provider;
global using Android.Webkit;
global using Android.App;
using Android.Views.Animations;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Tabs;

namespace ZalvoTra.AndroidPlatform
{
	/// <summary>
	/// Implements the list-click and tab-selection callbacks itself, so the ListView and the
	/// TabLayout report straight to this fragment.
	/// </summary>
	public class Conducta : AndroidX.Fragment.App.Fragment, AdapterView.IOnItemClickListener, TabLayout.IOnTabSelectedListener
	{
		/// <summary>
		/// Section and screen keys passed to EstadisticasController.registrarEstadistica when the
		/// view is created.
		/// </summary>
		const string SECCION = "conducta";
		const string PANTALLA = "principal";

		/// <summary>
		/// Kind indexes. Each value indexes btnMenu, menuSelectedRes, menuUnselectedRes,
		/// listaConductas and its two parallel lists, and is stored as the tab tag, so the order 0
		/// to 4 must stay the same in all of them.
		/// </summary>
		public const int MENU_POSITIVAS = 0;
		public const int MENU_NEGATIVAS	= 1;
		public const int MENU_NEUTRAS = 2;
		public const int MENU_SUSPENSIONES = 3;
		public const int MENU_CASTIGOS = 4;

		/// <summary>
		/// Recreated at the start of each cargaDatos run, and the conduct controller again in
		/// ListaConductas.
		/// </summary>
		ConductaController conductaDataLayer;
		MenuController menuDataLayer;

		/// <summary>
		/// reloadList fills only the list for the current kind; the other two stay empty.
		/// </summary>
		List<Anotaciones> anotacionesList;
		List<Suspensiones> suspensionesList;
		List<Castigos> castigosList;

		ListView listView;
		BaseAdapter adapter;

		TextView nombreHijo;  
		TextView resumenLabel;
		TextView profesorJefeLabel;
		TextView profesorJefeText;
		TextView resumenText;

		LinearLayout contenedor;

		/// <summary>
		/// Stays -1 until OnActivityCreated sets it to positives. setAdapter treats any value
		/// outside 0 to 3, including -1, as punishments.
		/// </summary>
		int menuSelected = -1; 
		ImageButton[] btnMenu;
		/// <summary>
		/// Icons for the selected and unselected state of each kind button, indexed by the MENU_
		/// constants.
		/// </summary>
		int[] menuSelectedRes   = new int[] { Resource.Drawable.paginaprincipal_ico_positivas_02_act, Resource.Drawable.paginaprincipal_ico_negativas_radio_act, Resource.Drawable.paginaprincipal_ico_neutras_radio_act, Resource.Drawable.ubicacion_suspen_act, Resource.Drawable.ubicacion_castigo_act };
		int[] menuUnselectedRes = new int[] { Resource.Drawable.paginaprincipal_ico_positivas_radio, Resource.Drawable.paginaprincipal_ico_negativas_radio_out, Resource.Drawable.paginaprincipal_ico_neutras_radio_out, Resource.Drawable.ubicacion_suspen_out, Resource.Drawable.ubicacion_castigo_out };
	
		Alumno alumnoSeleccionado;
		List<Alumno> alumnos;

		/// <summary>
		/// Parallel per-student lists built once in OnCreateView in the order of alumnos, so a
		/// carousel position indexes alumnos directly.
		/// </summary>
		List<string> mNames   = new List<string>();  
		List<string> mCourses = new List<string>();
		List<string> mImageUrls = new List<string>();
		List<int> mPublic = new List<int>();
		/// <summary>
		/// Conduct visibility settings for a student's level. reloadList and ListaConductas read
		/// it, and cargaDatos and carousel clicks replace it.
		/// </summary>
		ConfigVisualizacionConducta configConducta;

		VariablesSesionController vs;

		CustomSwipeRefresh refresher;

		Usuario session;

		Android.App.Activity _activity;
		/// <summary>
		/// SetColores must set these carousel colours before initCarousel passes them to the
		/// adapter.
		/// </summary>
		Android.Graphics.Color _colorSeleccionadoCarrusel;
		Android.Graphics.Color _colorSeleccionadoTextoCarrusel;
		Android.Graphics.Color _colorNoSeleccionadoCarrusel;
		Android.Graphics.Color _colorFondoCarrusel;

		/// <summary>
		/// Used to tint count bubbles. SetColores assigns them for one package, and SetCustomColors
		/// assigns them when custom colours are on.
		/// </summary>
		Android.Graphics.Color _colorPrincipal;
		Android.Graphics.Color _colorSeleccionado;
		Android.Graphics.Color _colorFooter;

		RecyclerView _recyclerViewConductas;
		TabLayout _tabLayoutConductas;
		PeriodosAdapter _periodosAdapter;

		/// <summary>
		/// Screen name sent with the tracking call in OnResume.
		/// </summary>
		string screenName = "Modulo_Conducta";

		private View noInternetConnection;
		private Com.Airbnb.Lottie.LottieAnimationView loadingIndicator;
		LinearLayout llLoadingIndicator;
		LinearLayout llCarouselContainer;
		LinearLayout linearLayoutMenu;
		LinearLayout linearLayout1;
		LinearLayout linearLayout2;
		LinearLayout linearLayoutConducta;
		View _rootView;

		RecyclerView carouselRecyclerView;
		Context _thiscontext;
		TextView textViewEmptyState;
		ImageView imageViewEmptyState;

		/// <summary>
		/// Three parallel lists with one entry per kind in MENU_ order: label, count and whether
		/// the kind is published. ListaConductas rebuilds them, and MostrarConductas and the
		/// periods adapter read them.
		/// </summary>
		List<string> listaConductas;
		List<int> listaConductasCantidad;
		List<bool> listaPublicacionesTiposConducta;
		/// <summary>
		/// Set in OnPause and cleared in OnResume. While it is set, cargaDatos defers its UI work
		/// and ShowLoading does nothing.
		/// </summary>
		private Boolean haveToCancelTasks = false;
		/// <summary>
		/// Marks a load that was skipped while paused, so OnResume can run it again.
		/// </summary>
		private bool cargaPendiente;
		public override void OnCreate(Bundle savedState)
		{
			base.OnCreate(savedState);
			// Lets the fragment add items to the options menu through OnCreateOptionsMenu.
			HasOptionsMenu = true;
		}

		public override void OnResume()
		{
			base.OnResume();

			UtilesFirebase utileFirebase = new UtilesFirebase();
			utileFirebase.trackFirebaseAnalytics(_thiscontext, Activity, screenName);
			// Cleared before checking cargaPendiente, so the replayed load is not deferred again
			// at once.
			haveToCancelTasks = false;
			if (cargaPendiente)
			{
				cargaPendiente = false;
				// Replays without a sync, because the skipped run had already done any update
				// before it stopped.
				ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
			}
		}

		public override void OnPause()
		{
			// Set before base.OnPause, so a load finishing on a pool thread sees the fragment as
			// paused.
			haveToCancelTasks = true;
			base.OnPause();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_activity = Activity;
			// The container's context is kept for inflating tab views and for reading the package
			// name later.
			_thiscontext = container.Context;
			_rootView = inflater.Inflate(Resource.Layout.fragment_conducta, container, false);
			btnMenu = new ImageButton[5];
			linearLayoutConducta = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutConducta);
			nombreHijo = _rootView.FindViewById<TextView>(Resource.Id.nombreHijo);
			listView = _rootView.FindViewById<ListView>(Resource.Id.listView);
			contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.contenedor);
			btnMenu[0] = _rootView.FindViewById<ImageButton>(Resource.Id.btn_menu0);
			btnMenu[1] = _rootView.FindViewById<ImageButton>(Resource.Id.btn_menu1);
			btnMenu[2] = _rootView.FindViewById<ImageButton>(Resource.Id.btn_menu2);
			btnMenu[3] = _rootView.FindViewById<ImageButton>(Resource.Id.btn_menu3);
			btnMenu[4] = _rootView.FindViewById<ImageButton>(Resource.Id.btn_menu4);
			resumenLabel = _rootView.FindViewById<TextView>(Resource.Id.resumenLabel);
			profesorJefeLabel = _rootView.FindViewById<TextView>(Resource.Id.profesorJefeLabel);
			profesorJefeText = _rootView.FindViewById<TextView>(Resource.Id.profesorJefeText);
			resumenText = _rootView.FindViewById<TextView>(Resource.Id.resumenText);
			refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.ref_conducta);
			loadingIndicator = _rootView.FindViewById<Com.Airbnb.Lottie.LottieAnimationView>(Resource.Id.loadingIndicator);
			llLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.llLoadingIndicator);
			llCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.llCarouselContainer);
			linearLayoutMenu = _rootView.FindViewById<LinearLayout>(Resource.Id.section_player_main);
			linearLayout1 = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout1);
			linearLayout2 = _rootView.FindViewById<LinearLayout>(Resource.Id.linearLayout2);
			textViewEmptyState = _rootView.FindViewById<TextView>(Resource.Id.empty_state_text_view);
			imageViewEmptyState = _rootView.FindViewById<ImageView>(Resource.Id.imageViewEmptyState);
			_recyclerViewConductas = _rootView.FindViewById<RecyclerView>(Resource.Id.recyclerViewConductas);
			_tabLayoutConductas = _rootView.FindViewById<TabLayout>(Resource.Id.tabLayoutConductas);

			// Must run after all views are found and before initCarousel, because it styles those
			// views and sets the carousel colour fields.
			SetColores();
			refresher.SetListView(listView);
			new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

			// The no-connection banner is inflated on its own and inserted as the root's first
			// child; setUIElement shows or hides it.
			noInternetConnection = inflater.Inflate(Resource.Layout.actionbar_no_internet_connection, null, false);
			((ViewGroup)_rootView).AddView(noInternetConnection, 0);
			// Try again only hides the banner; it does not start a new load.
			noInternetConnection.FindViewById<Button>(Resource.Id.try_again).Click += delegate
			{
				noInternetConnection.Visibility = ViewStates.Gone;
			};
			menuDataLayer = new MenuController();
			conductaDataLayer = new ConductaController();
			alumnos = menuDataLayer.getAlumnos();
			alumnoSeleccionado = conductaDataLayer.getAlumnoSeleccionado();
			// Shows the container's alert when conduct is not published for the selected student's
			// level. The rest of the view is still built.
			if (conductaDataLayer.GetConfig(alumnoSeleccionado.NivelNumero).Publicar == 0)
			{
				((ContainerActivity)_activity).ShowAlert();
			}
			// Falls back to the first carousel item when no student matches the selected id.
			int selectedAlumnoIndex = 0;
			if (alumnos != null)
			{
				for (int i = 0; i < alumnos.Count; i++)
				{
					mNames.Add(alumnos[i].Nombres);
					mCourses.Add(alumnos[i].Curso);
					// The photo URL is passed only when photos are published for the student's
					// level; otherwise null is passed.
					mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero).Publicar == 1 ? alumnos[i].Foto : null);
					if (alumnoSeleccionado.Id == alumnos[i].Id)
					{
						selectedAlumnoIndex = i;
					}
					// When the loop ends, configConducta holds the last student's settings.
					// cargaDatos replaces them with the selected student's before they are read.
					configConducta = conductaDataLayer.GetConfig(alumnos[i].NivelNumero);
					mPublic.Add(configConducta.Publicar);
				}
				initCarousel(selectedAlumnoIndex);
			}

			// The carousel stays invisible until a load finishes and cargaDatos sets Alpha back to
			// 1.
			carouselRecyclerView.Alpha = 0f;
			return _rootView;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			_activity = Activity;
			base.OnActivityCreated(savedInstanceState);

			// The lists are created here, before the first load is queued, because reloadList and
			// setAdapter use them.
			anotacionesList = new List<Anotaciones>();
			suspensionesList = new List<Suspensiones>();
			castigosList = new List<Castigos>();

			vs = new VariablesSesionController();

			// Starts on the positives kind. Only the button's Selected state is set here; the icon
			// swap in setMenuBtnSelected is not done.
			menuSelected = 0;
			btnMenu[0].Selected = true;

			SeccionesController sectionsController = new SeccionesController();
			// mustSync decides whether the first load calls the server update or reads only local
			// data.
			bool mustSync = sectionsController.mustSync(1, 0);
			ThreadPool.QueueUserWorkItem(o => cargaDatos(mustSync));

			setMenuCallbacks();
			refresher.SetColorScheme(Resource.Color.background);
			// Pull to refresh always syncs.
			refresher.Refresh += delegate
			{
				ThreadPool.QueueUserWorkItem(o => cargaDatos(true));
			};
		}

		/// <summary>
		/// Runs on a pool thread. It shows loading, optionally syncs through updateData, checks for
		/// pause, reads the students and the selected one, then rebuilds the UI on the UI thread.
		/// If updateData returns false, the session has been closed and nothing else runs.
		/// </summary>
		private void cargaDatos(bool actualiza, bool mustShowLoading = true)
		{
			System.Console.WriteLine("cardaDatos is called");
			if( mustShowLoading )
			{
				_activity.RunOnUiThread(() => ShowLoading(true));
			}

			menuDataLayer = new MenuController();
			conductaDataLayer = new ConductaController();

			if (actualiza)
				if (!updateData())
					return;

			// Checked after the possibly long sync. A paused fragment only records that a load is
			// pending and returns without touching views.
			if (haveToCancelTasks)
			{
				cargaPendiente = true;
				return;
			}

			alumnos = menuDataLayer.getAlumnos();
			alumnoSeleccionado = conductaDataLayer.getAlumnoSeleccionado();

			// A null selected student sends the container back to its main menu instead of drawing
			// this screen.
			if (alumnoSeleccionado != null)
			{
				configConducta = conductaDataLayer.GetConfig(alumnoSeleccionado.NivelNumero);

				_activity.RunOnUiThread(() =>
				{
					// mostrarDatosConductas also posts to the UI thread. Because this already runs
					// there, Android's RunOnUiThread executes it at once, so listaConductas is
					// filled before MostrarConductas reads it.
					mostrarDatosConductas();
					MostrarConductas();
					// The click listener is set only after the adapter holds the current kind's
					// list, so click positions match it.
					listView.OnItemClickListener = this;
					refresher.Refreshing = false;
					carouselRecyclerView.Alpha = 1f;
					if(mustShowLoading)
						ShowLoading(false);
				});
			}
			else
			{
				((ContainerActivity)_activity).ReloadMenuPrincipal();
			}
		}

		/// <summary>
		/// Rebuilds everything below the tabs for menuSelected: lists, header, kind summaries, then
		/// adapter. setUIElement counts the lists that reloadList has just filled, so this order
		/// must stay.
		/// </summary>
		private void mostrarDatosConductas()
		{
			_activity.RunOnUiThread(() =>
			{
				// Carga solo las anotaciones del tipo seleccionado
				reloadList();

				// Visualización de las secciones superiores de la conducta
				setUIElement();

				//Muestra las Conductas disponibles
				ListaConductas();

				// Crea un adaptador para llenar una lista con las anotaciones
				setAdapter();
			});
		}

		/// <summary>
		/// Picks the adapter that matches menuSelected. Kinds 0 to 2 share the notes adapter, since
		/// anotacionesList holds only the selected sign; 3 uses suspensions and anything else
		/// punishments. An empty list hides the ListView and shows the empty-state text and image.
		/// </summary>
		private void setAdapter()
		{
			if (menuSelected == MENU_POSITIVAS || menuSelected == MENU_NEGATIVAS || menuSelected == MENU_NEUTRAS)
			{
				adapter = new AnotacionesListAdapter(_activity, anotacionesList);
				if (anotacionesList.Count == 0)
				{
					textViewEmptyState.Visibility = ViewStates.Visible;
					imageViewEmptyState.Visibility = ViewStates.Visible;
					listView.Visibility = ViewStates.Gone;
				}
				else
				{
					textViewEmptyState.Visibility = ViewStates.Gone;
					imageViewEmptyState.Visibility = ViewStates.Gone;
					listView.Visibility = ViewStates.Visible;
				}
			}
			else if (menuSelected == MENU_SUSPENSIONES)
			{
				adapter = new SuspensionesListAdapter(_activity, suspensionesList);
				if (suspensionesList.Count == 0)
				{
					textViewEmptyState.Visibility = ViewStates.Visible;
					imageViewEmptyState.Visibility = ViewStates.Visible;
					listView.Visibility = ViewStates.Gone;
				}
				else
				{
					textViewEmptyState.Visibility = ViewStates.Gone;
					imageViewEmptyState.Visibility = ViewStates.Gone;
					listView.Visibility = ViewStates.Visible;
				}
			}
			else
			{
				adapter = new CastigosListAdapter(_activity, castigosList);
				if (castigosList.Count == 0)
				{
					textViewEmptyState.Visibility = ViewStates.Visible;
					imageViewEmptyState.Visibility = ViewStates.Visible;
					listView.Visibility = ViewStates.Gone;
				}
				else
				{
					textViewEmptyState.Visibility = ViewStates.Gone;
					imageViewEmptyState.Visibility = ViewStates.Gone;
					listView.Visibility = ViewStates.Visible;
				}
			}
			// A new adapter is built on every call, so the ListView is reassigned after it.
			adapter.NotifyDataSetChanged();
			listView.Adapter = adapter;
		}

		/// <summary>
		/// Fills the header: connection banner, student name and course, head teacher, and the
		/// summary label with the current list's count. Any exception is caught and logged, and the
		/// labels not yet set keep their old text.
		/// </summary>
		private void setUIElement()
		{
			try
			{
				// HAS_INTERNET defaults to 1, so the banner stays hidden when the flag was never
				// stored.
				if (vs.GetInt(vs.HAS_INTERNET, 1) != 1)
				{
					noInternetConnection.Visibility = ViewStates.Visible;
				}
				else
				{
					noInternetConnection.Visibility = ViewStates.Gone;
				}

				// Seteo el nombre del alumno
				if (alumnoSeleccionado != null)
				{
					nombreHijo.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;
				}

				// Seteo Profesor Jefe
				ProfJefe profJefe = menuDataLayer.getProfJefeByCurso(alumnoSeleccionado.Curso);
				// A dash is shown when no head teacher is found for the course.
				if (profJefe != null)
				{
					profesorJefeText.Text = profJefe.NombreCompleto;
				}
				else
				{
					profesorJefeText.Text = "-";
				}

				// The count comes from the freshly reloaded list, so an unpublished kind shows 0.
				// Example: 3 negative notes, negatives published and menuSelected 1 give the
				// negatives label and the text 3.
				switch (menuSelected)
				{
				case MENU_POSITIVAS:
					resumenLabel.Text = Resources.GetString(Resource.String.resumen_conducta_positivas);
					resumenText.Text = anotacionesList.Count.ToString();
					break;
				case MENU_NEGATIVAS:
					resumenLabel.Text = Resources.GetString(Resource.String.resumen_conducta_negativas);
					resumenText.Text = anotacionesList.Count.ToString();
					break;
				case MENU_NEUTRAS:
					resumenLabel.Text = Resources.GetString(Resource.String.resumen_conducta_neutras);
					resumenText.Text = anotacionesList.Count.ToString();
					break;
				case MENU_SUSPENSIONES:
					resumenLabel.Text = Resources.GetString(Resource.String.resumen_conducta_suspensiones);
					resumenText.Text = suspensionesList.Count.ToString();
					break;
				case MENU_CASTIGOS:
					resumenLabel.Text = Resources.GetString(Resource.String.resumen_conducta_castigos);
					resumenText.Text = castigosList.Count.ToString();
					break;
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("Error setUIElement: " + ex.Message);
			}
		}

		/// <summary>
		/// Builds the three parallel per-kind lists used by the tabs. The counts query every kind
		/// for the session's ID_ALUMNO, which defaults to -1, whether or not the kind is published.
		/// </summary>
		private void ListaConductas()
		{
			// Lista de los resumenes de la conducta
			conductaDataLayer = new ConductaController();
			vs = new VariablesSesionController();
			listaConductas = new List<string>();
			listaConductas.Add(Resources.GetString(Resource.String.resumen_conducta_positivas_tab));
			listaConductas.Add(Resources.GetString(Resource.String.resumen_conducta_negativas_tab));
			listaConductas.Add(Resources.GetString(Resource.String.resumen_conducta_neutras_tab));
			listaConductas.Add(Resources.GetString(Resource.String.resumen_conducta_suspensiones));
			listaConductas.Add(Resources.GetString(Resource.String.resumen_conducta_castigos));

			listaConductasCantidad = new List<int>();
			// The signs "+", "-" and "=" select positive, negative and neutral notes, matching
			// reloadList.
			listaConductasCantidad.Add(conductaDataLayer.getByIdalumnoBySigno(vs.GetInt(vs.ID_ALUMNO, -1), "+").Count);
			listaConductasCantidad.Add(conductaDataLayer.getByIdalumnoBySigno(vs.GetInt(vs.ID_ALUMNO, -1), "-").Count);
			listaConductasCantidad.Add(conductaDataLayer.getByIdalumnoBySigno(vs.GetInt(vs.ID_ALUMNO, -1), "=").Count);
			listaConductasCantidad.Add(conductaDataLayer.getSuspensionesByAlumno(vs.GetInt(vs.ID_ALUMNO, -1)).Count);
			listaConductasCantidad.Add(conductaDataLayer.getCastigosByAlumno(vs.GetInt(vs.ID_ALUMNO, -1)).Count);

			listaPublicacionesTiposConducta = new List<bool>();
			// Notes need the global flag, their sign's flag and AnotacionesPublicar. Suspensions
			// and punishments need only the global flag and their own. Example: Publicar 1 with
			// AnotacionesNegativas 0 gives false for negatives, so MostrarConductas adds no
			// negatives tab.
			listaPublicacionesTiposConducta.Add(configConducta.Publicar == 1 && configConducta.AnotacionesPositivas == 1 && configConducta.AnotacionesPublicar == 1);
			listaPublicacionesTiposConducta.Add(configConducta.Publicar == 1 && configConducta.AnotacionesNegativas == 1 && configConducta.AnotacionesPublicar == 1);
			listaPublicacionesTiposConducta.Add(configConducta.Publicar == 1 && configConducta.AnotacionesNeutras == 1 && configConducta.AnotacionesPublicar == 1);
			listaPublicacionesTiposConducta.Add(configConducta.Publicar == 1 && configConducta.SuspensionesPublicar == 1);
			listaPublicacionesTiposConducta.Add(configConducta.Publicar == 1 && configConducta.CastigosPublicar == 1);
		}

		/// <summary>
		/// Rebuilds the horizontal kind adapter and the tab strip from the lists built by
		/// ListaConductas. Tabs are cleared and re-added on each call, one per published kind, each
		/// tagged with its kind index rather than its tab position.
		/// </summary>
		private void MostrarConductas()
		{
			// Periodos Carousel
			LinearLayoutManager layoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
			_recyclerViewConductas.SetLayoutManager(layoutManager);

			//Inicializacion del Adapter
			_periodosAdapter = new PeriodosAdapter(listaConductas, listaConductasCantidad, listaPublicacionesTiposConducta, Resource.Layout.item_conducta, _thiscontext);
			// Highlights the current kind in the adapter.
			_periodosAdapter.lastCheckedPosition = menuSelected;
			_periodosAdapter.PeriodoItemClick += OnPeriodosItemClick;
			_recyclerViewConductas.SetAdapter(_periodosAdapter);
			_periodosAdapter.NotifyDataSetChanged();

			//Se limpian todos los TAB
			_tabLayoutConductas.RemoveAllTabs();

			//Se valida personalizado de lookand feel si es que el usuario es apoderado
			if (LookAndFeelController.showCustoColors())
			{
				// ParseColor throws on a malformed hex string.
				var colorPersonalized = Android.Graphics.Color.ParseColor(LookAndFeelUtils.GenerateLookAndFeel(_thiscontext).PrincipalHexColorContent);
				_tabLayoutConductas.SetSelectedTabIndicatorColor(colorPersonalized);
			}

			//Recorre lista de CONDUCTAS, agregando solo las que se publican
			for (int i = 0; i < listaConductas.Count; i++)
			{
				// Each tab gets its own inflated view with a label and a count bubble.
				View view = (LayoutInflater.FromContext(_thiscontext)).Inflate(Resource.Layout.item_conducta_tab, null, false);
				TextView textViewPeriodo = (TextView)view.FindViewById(Resource.Id.textViewPeriodo);
				TextView textViewPeriodoCantidad = (TextView)view.FindViewById(Resource.Id.textViewPeriodoCantidad);

				textViewPeriodo.Text = listaConductas[i];
				// Index 0 is styled as selected and the rest as unselected, whatever menuSelected
				// is. The same two package names as in SetColores use pink instead of yellow.
				textViewPeriodo.SetTextColor(Resources.GetColor(i == 0 ? _thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Color.locomotion_pink : Resource.Color.locomotion_yellow : Resource.Color.semi_dark_blue));
				// A zero count leaves the bubble empty and hidden. Example: 0 suspensions give an
				// empty, hidden bubble, while 4 give "4", shown.
				textViewPeriodoCantidad.Text = listaConductasCantidad[i] > 0 ? listaConductasCantidad[i].ToString() : string.Empty;
				textViewPeriodoCantidad.Visibility = listaConductasCantidad[i] > 0 ? ViewStates.Visible : ViewStates.Gone;
				textViewPeriodoCantidad.SetTextColor(i == 0 ? Resources.GetColor(Resource.Color.white) : Resources.GetColor(Resource.Color.semi_dark_blue));

				if (i == 0)
				{
					textViewPeriodoCantidad.SetBackgroundDrawable(Resources.GetDrawable(_thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Drawable.conducta_bubble_filled_effm : Resource.Drawable.conducta_bubble_filled));

					//Se valida personalizado de lookand feel si es que el usuario es apoderado
					if (LookAndFeelController.showCustoColors())
					{
						// Se personaliza la fuente del Tab
						var principalColorPersonalized = Android.Graphics.Color.ParseColor(LookAndFeelUtils.GenerateLookAndFeel(_thiscontext).PrincipalHexColorContent);
						textViewPeriodo.SetTextColor(principalColorPersonalized);
						// Se personaliza el color del indicador del tab seleccionado
						textViewPeriodoCantidad.Background.SetTint(_colorSeleccionado);
					}
				}
				else
				{
					textViewPeriodoCantidad.SetBackgroundDrawable(Resources.GetDrawable(_thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Drawable.conducta_bubble_filled_effm : Resource.Drawable.conducta_bubble_filled_out));

					//Se valida si estamos en modo oscuro, si es asi se cambia el color del background de la cantidad de eventos
					if (((int)Resources.Configuration.UiMode & (int)Android.Content.Res.UiMode.NightMask) == (int)Android.Content.Res.UiMode.NightYes && LookAndFeelController.showCustoColors())
					{
						// In night mode with custom colours, the unselected bubble is tinted with
						// _colorPrincipal.
						textViewPeriodoCantidad.Background.Current.SetTint(_colorPrincipal);
					}

				}



				// Unpublished kinds get no tab, so a tab's position can differ from its kind.
				// Example: with negatives hidden, the tabs at positions 0 to 3 carry tags 0, 2, 3
				// and 4.
				if (listaPublicacionesTiposConducta[i])
				{
					_tabLayoutConductas.AddTab(_tabLayoutConductas.NewTab().SetCustomView(view).SetTag(i));
				}
			}

			// Scrollable mode lets tabs that are wider than the strip scroll sideways.
			_tabLayoutConductas.TabMode = TabLayout.ModeScrollable;
			_tabLayoutConductas.AddOnTabSelectedListener(this);
		}

		/// <summary>
		/// Reselecting a tab only logs; the list is not reloaded.
		/// </summary>
		public void OnTabReselected(TabLayout.Tab tab)
		{
			Console.WriteLine("OnTabReselected");
		}

		public void OnTabSelected(TabLayout.Tab tab)
		{
			Console.WriteLine("OnTabUnselected");
			// The tab carries its kind (only published kinds get a tab), and setMenuBtnSelected then
			// reloads the list for that kind.
			menuSelected = (int)tab.Tag;

			// Restyles the selected tab's label and bubble to match the index-0 styling in
			// MostrarConductas.
			View view = tab.CustomView;
			TextView textView = (TextView)view.FindViewById(Resource.Id.textViewPeriodo);
			TextView textViewPeriodoCantidad = (TextView)view.FindViewById(Resource.Id.textViewPeriodoCantidad);

			textView.SetTextColor(Resources.GetColor(_thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Color.locomotion_pink : Resource.Color.locomotion_yellow));
			textViewPeriodoCantidad.SetBackgroundDrawable(Resources.GetDrawable(_thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Drawable.conducta_bubble_filled_effm : Resource.Drawable.conducta_bubble_filled));
			textViewPeriodoCantidad.SetTextColor(Resources.GetColor(Resource.Color.white));

			//Se valida personalizado de lookand feel si es que el usuario es apoderado
			if (LookAndFeelController.showCustoColors())
			{
				// With custom colours on, the label takes the content colour and the bubble is
				// tinted with _colorSeleccionado.
				var principalColorPersonalized = Android.Graphics.Color.ParseColor(LookAndFeelUtils.GenerateLookAndFeel(_thiscontext).PrincipalHexColorContent);
				textView.SetTextColor(principalColorPersonalized);
				textViewPeriodoCantidad.Background.Current.SetTint(_colorSeleccionado);
			}

			setMenuBtnSelected(menuSelected);
		}

		/// <summary>
		/// Returns a tab to the unselected look, matching the non-zero branch of MostrarConductas.
		/// </summary>
		public void OnTabUnselected(TabLayout.Tab tab)
		{
			Console.WriteLine("OnTabUnselected");
			View view = tab.CustomView;
			TextView textView = (TextView)view.FindViewById(Resource.Id.textViewPeriodo);
			TextView textViewPeriodoCantidad = (TextView)view.FindViewById(Resource.Id.textViewPeriodoCantidad);

			textView.SetTextColor(Resources.GetColor(Resource.Color.semi_dark_blue));
			textViewPeriodoCantidad.SetBackgroundDrawable(Resources.GetDrawable(_thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Drawable.conducta_bubble_filled_effm : Resource.Drawable.conducta_bubble_filled_out));
			textViewPeriodoCantidad.SetTextColor(Resources.GetColor(Resource.Color.semi_dark_blue));

			//Se valida si estamos en modo oscuro, si es asi se cambia el color del background de la cantidad de eventos
			if (((int)Resources.Configuration.UiMode & (int)Android.Content.Res.UiMode.NightMask) == (int)Android.Content.Res.UiMode.NightYes && LookAndFeelController.showCustoColors())
			{
				textViewPeriodoCantidad.Background.Current.SetTint(_colorPrincipal);
			}
		}

		/// <summary>
		/// e is a position in the periods adapter, which holds all five kinds, so it equals the
		/// kind index. The item is read only for the log.
		/// </summary>
		void OnPeriodosItemClick(object sender, int e)
		{
			var item = listaConductas[e];
			Console.WriteLine("OnDiasItemClick 1 " + item + " " + e.ToString());
			menuSelected = e;

			setMenuBtnSelected(menuSelected);
		}

		/// <summary>
		/// Syncs conduct data and acts on the returned action. A close-session action closes the
		/// session and returns false, so cargaDatos stops. A message action shows the message and
		/// returns true, so the load goes on with local data; any other action also returns true.
		/// </summary>
		private bool updateData()
		{
			ManejadorDeErrores.Accion accion = conductaDataLayer.updateConducta();
			switch (accion.IdAccion)
			{
			case ManejadorDeErrores.accion_cerrar_sesion:
				((ContainerActivity)_activity).closeSession();
				return false;
			case ManejadorDeErrores.accion_mostrar_mensaje:
				DisplayMessage(accion.Mensaje);
				break;
			}
			return true;
		}

		/// <summary>
		/// Shows an alert for a message given as a resource name. It posts to the UI thread because
		/// updateData calls it from a pool thread.
		/// </summary>
		private void DisplayMessage(string message)
		{
			_activity.RunOnUiThread(delegate {
				// A null or empty message skips the reflection lookup.
				var campo = string.IsNullOrEmpty(message) ? null : typeof(Resource.String).GetField(message);
				if (campo != null)
				{
					//Como mensaje se recibe el nombre de la constante, y el sistema busca
					//la respectiva cadena en el aplication properties (resources)
					Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(_activity,
							Resource.Style.AlertDialogStyle);
					alert.SetTitle(Resources.GetString(Resource.String.Alert));
					alert.SetCancelable(false);//para que no cierre la ventana si se toca fuera de esta
					// The message must be the exact name of a Resource.String field. It is looked
					// up by reflection, and a name with no matching field shows no dialog.
					alert.SetMessage(Resources.GetString((int)campo.GetValue(null)));
					alert.SetPositiveButton(Resource.String.Accept,
						delegate (object senderAlert, DialogClickEventArgs clickEvent)
						{
							// Accept disposes the builder; the platform's positive button also
							// closes the dialog.
							alert.Dispose();
						});
					alert.Show();
				}
			});
		}

		/// <summary>
		/// Clears all three lists, then refills only the one for menuSelected. It does so only when
		/// conduct is published both globally and for that kind. Everything else stays empty, which
		/// setAdapter shows as the empty state.
		/// </summary>
		private void reloadList()
		{
			anotacionesList.Clear();
			suspensionesList.Clear();
			castigosList.Clear();
			if (configConducta.Publicar == 1)
			{
				switch (menuSelected)
				{
				case MENU_POSITIVAS:
					if (configConducta.AnotacionesPositivas == 1 && configConducta.AnotacionesPublicar == 1)
						anotacionesList.AddRange(conductaDataLayer.getByIdalumnoBySigno(
						vs.GetInt(vs.ID_ALUMNO, -1), "+"));
					break;
				case MENU_NEGATIVAS:
					if (configConducta.AnotacionesNegativas == 1 && configConducta.AnotacionesPublicar == 1)
						anotacionesList.AddRange(conductaDataLayer.getByIdalumnoBySigno(
						vs.GetInt(vs.ID_ALUMNO, -1), "-"));
					break;
				case MENU_NEUTRAS:
					if (configConducta.AnotacionesNeutras == 1 && configConducta.AnotacionesPublicar == 1)
						anotacionesList.AddRange(conductaDataLayer.getByIdalumnoBySigno(
						vs.GetInt(vs.ID_ALUMNO, -1), "="));
					break;
				case MENU_SUSPENSIONES:
					if (configConducta.SuspensionesPublicar == 1)
						suspensionesList.AddRange(conductaDataLayer.getSuspensionesByAlumno(
						vs.GetInt(vs.ID_ALUMNO, -1)));
					break;
				case MENU_CASTIGOS:
					if (configConducta.CastigosPublicar == 1)
						castigosList.AddRange(conductaDataLayer.getCastigosByAlumno(
						vs.GetInt(vs.ID_ALUMNO, -1)));
					break;
				}
			}

		}

		/// <summary>
		/// Stores the kind and the tapped record's id in session variables, then opens
		/// ConductaDetalle. position indexes the list that setAdapter bound for the same
		/// menuSelected.
		/// </summary>
		public void OnItemClick(AdapterView parent, View v, int position, long id)
		{
			Intent intent = new Intent(View.Context, typeof(ConductaDetalle));
			vs.PutInt(vs.CONDUCTA_TIPO, menuSelected);
			if (menuSelected == MENU_POSITIVAS || menuSelected == MENU_NEGATIVAS ||
				menuSelected == MENU_NEUTRAS)
			{
				Anotaciones a = anotacionesList[position];
				vs.PutInt(vs.CONDUCTA_ID_CONDUCTA, a.Id);
			}
			else if (menuSelected == MENU_SUSPENSIONES)
			{
				Suspensiones s = suspensionesList[position];
				vs.PutInt(vs.CONDUCTA_ID_CONDUCTA, s.Id);
			}
			else
			{
				Castigos c = castigosList[position];
				vs.PutInt(vs.CONDUCTA_ID_CONDUCTA, c.Id);
			}

			this.StartActivity(intent);
		}

		/// <summary>
		/// A dialog that also selects a child. Picking a different child whose level publishes
		/// conduct stores its id and reloads from local data; otherwise it shows the
		/// no_publica_conducta toast.
		/// </summary>
		private void muestraSeleccionarHijo()
		{
			if (alumnos != null)
			{
				System.Console.WriteLine("se lanza selector de hijo");
				Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(_activity);
				builder.SetTitle(Resource.String.nav_profesor);

				string[] listaHijos = new string[alumnos.Count];
				for (int i = 0; i < alumnos.Count; i++)
				{
					listaHijos[i] = alumnos[i].Nombres;
				}

				var listItems = new ArrayAdapter(_activity,
					Android.Resource.Layout.SimpleListItemSingleChoice, listaHijos);

				builder.SetAdapter(listItems, (s, args) =>
				{
					var listView = ((Android.App.AlertDialog)s).ListView;
					// Ignores an index outside alumnos.
					if (args.Which >= 0 && args.Which < alumnos.Count)
					{
						Alumno a = alumnos[args.Which];
						// Picking the child already selected does nothing.
						if (a.Id != vs.GetInt(vs.ID_ALUMNO, -1))
						{
							if (conductaDataLayer.GetConfig(a.NivelNumero).Publicar == 1)
							{
								vs.PutInt(vs.ID_ALUMNO, a.Id);

								ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
							}
							else
							{
								Android.Widget.Toast.MakeText(_activity, Resource.String.no_publica_conducta, ToastLength.Long).Show();
							}
						}
					}
				});
				builder.Show();
			}
		}

		/// <summary>
		/// Adds the main menu only for sessions whose Tipo is 1.
		/// </summary>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
		{
			base.OnCreateOptionsMenu(menu, menuInflater);
			session = LoginController.Instance.getSession();
			System.Console.WriteLine("Prueba: Paso por aqui 2");
			if (session != null && session.Tipo == 1)
				menuInflater.Inflate(Resource.Menu.main, menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Sets up the student carousel from the parallel lists built in OnCreateView, with
		/// initialSelect marking the highlighted student. The colour fields come from SetColores,
		/// which must already have run.
		/// </summary>
		private void initCarousel(int initialSelect)
		{
			LinearLayoutManager layoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
			carouselRecyclerView = _rootView.FindViewById<RecyclerView>(Resource.Id.carouselRecyclerView);
			carouselRecyclerView.SetLayoutManager(layoutManager);

			var adapter = new lib_carousel_android.CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic, initialSelect
			, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
			adapter.CarouselItemClick += OnCarouselItemClick;
			carouselRecyclerView.SetAdapter(adapter);
		}

		/// <summary>
		/// position indexes alumnos because the carousel lists were built in the same order.
		/// Tapping the current student does nothing.
		/// </summary>
		void OnCarouselItemClick(object sender, int position)
		{
			Alumno a = alumnos[position];
			if (a.Id != vs.GetInt(vs.ID_ALUMNO, -1))
			{
				// configConducta is replaced before the check, even when the student is then
				// rejected.
				configConducta = conductaDataLayer.GetConfig(a.NivelNumero);

				if (configConducta.Publicar == 1)
				{
					// Updates both the conduct and agenda student ids, then resets the kind to
					// positives before a reload from local data.
					vs.PutInt(vs.ID_ALUMNO, a.Id);
					vs.PutInt(vs.AGENDA_ID_ALUMNO, a.Id);
					menuSelected = 0;
					ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
				}
				else
				{
					((ContainerActivity)_activity).ShowAlert();
				}
			}
		}

		/// <summary>
		/// Attaches one handler per button. The handler finds its own index by comparing the sender
		/// with each button, then selects that kind.
		/// </summary>
		private void setMenuCallbacks()
		{
			for (int i = 0; i < btnMenu.Length; i++)
			{
				btnMenu[i].Click += delegate (object sender, EventArgs e)
				{
					for (int j = 0; j < btnMenu.Length; j++)
					{
						if (sender == btnMenu[j])
						{
							setMenuBtnSelected(j);
							break;
						}
					}
				};
			}
		}

		/// <summary>
		/// Sets menuSelected, gives each button its selected or unselected icon, and rebuilds the
		/// list and header; the tabs are not rebuilt here. Must run on the UI thread, which holds
		/// for its callers, the click and tab handlers.
		/// </summary>
		private void setMenuBtnSelected(int selected)
		{
			menuSelected = selected;
			Console.WriteLine("menuSelected:: " + menuSelected.ToString());
			btnMenu[selected].Selected = true;
			((ImageView)btnMenu[selected]).SetImageResource(menuSelectedRes[selected]);

			for (int i = 0; i < btnMenu.Length; i++)
			{
				if (i != selected)
				{
					btnMenu[i].Selected = false;
					((ImageView)btnMenu[i]).SetImageResource(menuUnselectedRes[i]);
				}
			}

			mostrarDatosConductas();
		}
		/// <summary>
		/// Switches between the loading animation and the content. While paused it returns at once,
		/// so posts from a pool thread change no views.
		/// </summary>
		private void ShowLoading(bool show)
		{
			if (haveToCancelTasks)
			{
				return;
			}

			Animation loadAnim = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_out_faster);
			Animation unloadAnim = Android.Views.Animations.AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in_lazy);

			// Each view is made visible only for StartAnimation, then set to its final visibility.
			// Showing hides the content and carousel and shows the loader; hiding does the
			// reverse.
			if (show)
			{
				contenedor.Visibility = ViewStates.Visible;
				contenedor.StartAnimation(unloadAnim);
				contenedor.Visibility = ViewStates.Gone;
				loadingIndicator.Visibility = ViewStates.Gone;
				llLoadingIndicator.Visibility = ViewStates.Gone;
				llCarouselContainer.Visibility = ViewStates.Gone;
				carouselRecyclerView.Alpha = 0f;
				loadingIndicator.StartAnimation(loadAnim);
				loadingIndicator.Visibility = ViewStates.Visible;
				llLoadingIndicator.Visibility = ViewStates.Visible;
			}
			else
			{
				contenedor.Visibility = ViewStates.Gone;
				contenedor.StartAnimation(loadAnim);
				contenedor.Visibility = ViewStates.Visible;
				loadingIndicator.Visibility = ViewStates.Visible;
				llLoadingIndicator.Visibility = ViewStates.Visible;
				llCarouselContainer.Visibility = ViewStates.Visible;
				carouselRecyclerView.Alpha = 1f;
				loadingIndicator.StartAnimation(unloadAnim);
				loadingIndicator.Visibility = ViewStates.Gone;
				llLoadingIndicator.Visibility = ViewStates.Gone;
			}
		}

		/// <summary>
		/// Applies colours by package name: one branch for a single named package, one shared by
		/// two package names with their own palette and button icons, and a default. Only the first
		/// and default branches call SetCustomColors when custom colours are on, and it overrides
		/// the values set just before it.
		/// </summary>
		private void SetColores()
		{


			switch (_thiscontext.PackageName)
			{
			case "cl.fenbetor.SchoolNet_Mobile":
				_colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.cardview_personaliced_color);
				_colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.title_text_color);
				_colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.gray);
				_colorFondoCarrusel = Resources.GetColor(Resource.Color.background_color);

				nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.background));
				linearLayoutMenu.SetBackgroundColor(Resources.GetColor(Resource.Color.background));
				linearLayout2.SetBackgroundColor(Resources.GetColor(Resource.Color.background));
				profesorJefeLabel.SetTextColor(Resources.GetColor(Resource.Color.semi_dark_blue));
				profesorJefeText.SetTextColor(Resources.GetColor(Resource.Color.locomotion_yellow));
				llLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_thiscontext, Resource.Color.blue)));
				// Loads a Lottie animation from the app assets and loops it.
				loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
				loadingIndicator.Loop(true);

				// _colorPrincipal, _colorFooter and _colorSeleccionado get fixed colours only in
				// this branch.
				_colorPrincipal = Resources.GetColor(Resource.Color.blue);
				_colorFooter = Resources.GetColor(Resource.Color.dark_blue);
				_colorSeleccionado = Resources.GetColor(Resource.Color.orange);

				_tabLayoutConductas.SetSelectedTabIndicatorColor(Resources.GetColor(Resource.Color.locomotion_yellow));
				_tabLayoutConductas.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
				_tabLayoutConductas.SetTabTextColors(Resources.GetColor(Resource.Color.semi_dark_blue), Resources.GetColor(Resource.Color.locomotion_yellow));

				if (LookAndFeelController.showCustoColors())
				{
					SetCustomColors();
				}

				break;
			case "cl.fenbetor.pelrefenfamilia":
			case "com.fenbetor.pelrefenfamilia.huawei":
				//Implementacion variables de color para el carouse de selección de alumnos
				linearLayoutConducta.SetBackgroundColor(Resources.GetColor(Resource.Color.effm_cream));
				_colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.effm_dark);
				_colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.effm_cream);
				_colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.effm_purple);
				_colorFondoCarrusel = Resources.GetColor(Resource.Color.effm_cream);

				nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.effm_dark_pink));
				nombreHijo.SetTextColor(Resources.GetColor(Resource.Color.background));


				// Button backgrounds are replaced only in this branch; setMenuBtnSelected still
				// swaps the icons.
				btnMenu[0].SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.paginaprincipal_ico_positivas_labelblanco_02_2));
				btnMenu[1].SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.paginaprincipal_ico_negativas_labelblanco_out));
				btnMenu[2].SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.paginaprincipal_ico_negativas_labelblanco_out));
				btnMenu[3].SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.paginaprincipal_ico_negativas_labelblanco_out));
				btnMenu[4].SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.ubicacion_castigo_labelblanco_out));
				linearLayoutMenu.SetBackgroundColor(Resources.GetColor(Resource.Color.effm_dark_pink));
				linearLayout2.SetBackgroundColor(Resources.GetColor(Resource.Color.effm_dark_pink));

				linearLayout1.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.conducta_resumen_effm));
				resumenLabel.SetTextColor(Resources.GetColor(Resource.Color.background));
				resumenText.SetTextColor(Resources.GetColor(Resource.Color.background));

				profesorJefeLabel.SetTextColor(Resources.GetColor(Resource.Color.semi_dark_blue));
				profesorJefeText.SetTextColor(Resources.GetColor(Resource.Color.background));

				_tabLayoutConductas.SetSelectedTabIndicatorColor(Resources.GetColor(Resource.Color.locomotion_pink));
				_tabLayoutConductas.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));

				_tabLayoutConductas.SetTabTextColors(Resources.GetColor(Resource.Color.semi_dark_blue), Resources.GetColor(Resource.Color.locomotion_pink));

				llLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_thiscontext, Resource.Color.effm_loading_color)));
				loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
				loadingIndicator.Loop(true);
				break;
			default:
				_colorSeleccionadoCarrusel = Resources.GetColor(Resource.Color.cardview_personaliced_color);
				_colorSeleccionadoTextoCarrusel = Resources.GetColor(Resource.Color.title_text_color);
				_colorNoSeleccionadoCarrusel = Resources.GetColor(Resource.Color.gray);
				_colorFondoCarrusel = Resources.GetColor(Resource.Color.background_color);

				nombreHijo.SetBackgroundColor(Resources.GetColor(Resource.Color.background));
				linearLayoutMenu.SetBackgroundColor(Resources.GetColor(Resource.Color.background));
				linearLayout2.SetBackgroundColor(Resources.GetColor(Resource.Color.background));
				profesorJefeLabel.SetTextColor(Resources.GetColor(Resource.Color.semi_dark_blue));
				profesorJefeText.SetTextColor(Resources.GetColor(Resource.Color.locomotion_yellow));
				llLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_thiscontext, Resource.Color.blue)));
				loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
				loadingIndicator.Loop(true);


				_tabLayoutConductas.SetSelectedTabIndicatorColor(Resources.GetColor(Resource.Color.locomotion_yellow));
				_tabLayoutConductas.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
				_tabLayoutConductas.SetTabTextColors(Resources.GetColor(Resource.Color.semi_dark_blue), Resources.GetColor(Resource.Color.locomotion_yellow));

				if (LookAndFeelController.showCustoColors())
				{
					SetCustomColors();
				}
				break;
			}
		}

		/// <summary>
		/// Overrides colours with the look-and-feel palette. Each hex string goes through
		/// ParseColor, which throws on a malformed value.
		/// </summary>
		private void SetCustomColors()
		{
			//Se obtienen del LookAndFeelManager los colores personalizados
			LookAndFeelUtils.LookAndFeelColors lookandfeel = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

			//Establecer colores de lookandfeel para los elementos de la actividad
			var principalColor = Android.Graphics.Color.ParseColor(lookandfeel.PrincipalHexColor);
			var selectedColor = Android.Graphics.Color.ParseColor(lookandfeel.SelectedHexColor);
			var darkColor = Android.Graphics.Color.ParseColor(lookandfeel.DarkHexColor);

			var principalColorContent = Android.Graphics.Color.ParseColor(lookandfeel.PrincipalHexColorContent);
			var darkColorContent = Android.Graphics.Color.ParseColor(lookandfeel.DarkHexColorContent);

			//Cambio color de fondo cuadro de seleccion
			_colorSeleccionadoCarrusel = principalColorContent;

			//Cambio color de texto cuadro de seleccion
			_colorSeleccionadoTextoCarrusel = (Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightNo ?
				selectedColor : new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_thiscontext, Resource.Color.title_text_color));

			//Cambio color de fondo los otros estudiantes
			_colorNoSeleccionadoCarrusel = darkColorContent;

			//Cambio color de fondo del carrusel
			_colorFondoCarrusel = new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(_thiscontext, Resource.Color.background_color));

			_colorPrincipal = principalColor;
			_colorFooter = darkColor;
			_colorSeleccionado = selectedColor;

			//Cambio de colores de secciones de header
			resumenLabel.SetTextColor(Resources.GetColor(Resource.Color.background));
			resumenText.SetTextColor(Resources.GetColor(Resource.Color.background));
			profesorJefeLabel.SetTextColor(Resources.GetColor(Resource.Color.background));
			profesorJefeText.SetTextColor(Resources.GetColor(Resource.Color.background));
			llLoadingIndicator.SetBackgroundColor(_colorPrincipal);

			linearLayoutConducta.SetBackgroundColor(Resources.GetColor(Resource.Color.effm_cream));
			// Alpha 25 out of 255 gives about 10% opacity. Example: a content colour of R 0, G
			// 100, B 200 becomes Argb(25, 0, 100, 200), a faint tint behind the summary.
			var lineLayout1Color = Android.Graphics.Color.Argb(25, principalColorContent.R, principalColorContent.G, principalColorContent.B);
			linearLayout1.Background.Current.SetTint(lineLayout1Color);

			loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
			// A repeat count of -1 makes Lottie repeat the animation without end.
			loadingIndicator.RepeatCount = (-1);
		}
	}
}
