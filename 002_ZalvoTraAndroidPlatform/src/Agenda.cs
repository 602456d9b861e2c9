/*
 * Shows agenda events for the signed-in user's students in a fragment. A horizontal carousel picks
 * either one student or a synthetic "all" entry, and a ListView lists the events for that choice.
 * OnCreateView fills four parallel carousel lists from the student list and finds the starting
 * index. OnViewCreated queues cargaDatos on a thread-pool thread; it may sync through updateData,
 * builds a fresh list in reloadList, then rebinds the list on the UI thread. Carousel taps write
 * the chosen Id into session variables, re-resolve alumnoSeleccionado and queue a non-forced load.
 * Between OnPause and OnResume, haveToCancelTasks cuts background loads short and turns
 * ShowLoading into a no-op.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using System.Collections.Generic;
using Android.App;
using System;
using System.Threading;
using ZalvoTra.AL;
using Android.Content;
using Autofac;
using Android.Graphics;
using AndroidX.Core.Content;
using static Android.Content.Res.Resources;
using static AndroidX.Core.View.Accessibility.AccessibilityEventCompat;
using AndroidX.RecyclerView.Widget;
using lib_carousel_android;
using System.Linq;
using AndroidX.AppCompat.App;
using Android.Graphics.Drawables;
using Com.Airbnb.Lottie;
using Android.Views.Animations;
using Newtonsoft.Json;
using String = System.String;

namespace ZalvoTra.AndroidPlatform
{
	public class Agenda : AndroidX.Fragment.App.Fragment, AdapterView.IOnItemClickListener
	{
		/// <summary>
		/// SECCION and PANTALLA are the section and screen keys passed to registrarEstadistica in
		/// OnViewCreated.
		/// </summary>
		private const string SECCION = "agenda";
		private const string PANTALLA = "principal";
		private AgendaController agendaDataLayer;
		private MenuController menuDataLayer;
		/// <summary>
		/// Refreshed each time the options menu is built; only a session with Tipo 1 gets the
		/// agenda menu.
		/// </summary>
		private Usuario session;
		private LinearLayout linearLayoutAgenda;
		/// <summary>
		/// Events currently shown. The nested adapter and OnItemClick index it by list position.
		/// After creation it is only reassigned on the UI thread.
		/// </summary>
		private List<EventoAgenda> eventosList;
		/// <summary>
		/// Students from menuDataLayer, with the synthetic Id -2 entry inserted at index 0 by
		/// setAlumnos.
		/// </summary>
		private List<Alumno> alumnos;
		/// <summary>
		/// Set by reloadList for a single student. The locals of the same name in OnCreateView
		/// shadow it and leave it untouched.
		/// </summary>
		private ConfigVisualizacionAgenda configAgenda;
		/// <summary>
		/// Id -2 means "all students". It is always re-read through
		/// agendaDataLayer.getAlumnoSeleccionado after the session variables are written.
		/// </summary>
		private Alumno alumnoSeleccionado;
		private VariablesSesionController vs;
		private AgendaListAdapter listAdapter;
		private Activity _activity;
		/// <summary>
		/// The four carousel colors are set by SetColores or SetCustomColors and must be ready
		/// before initCarousel hands them to the adapter.
		/// </summary>
		private Color _colorSeleccionadoCarrusel;
		private Color _colorSeleccionadoTextoCarrusel;
		private Color _colorNoSeleccionadoCarrusel;
		private Color _colorFondoCarrusel;
		private ListView listView;
		private LinearLayout contenedor;
		private TextView nombreHijo;
		private CustomSwipeRefresh refresher;
		private TextView textViewEmptyState;
		private ImageView imageViewEmptyState;
		private View noInternetConnection;
		private LottieAnimationView loadingIndicator;
		private LinearLayout linearLayoutLoadingIndicator;
		private LinearLayout linearLayoutCarouselContainer;
		private Color _colorPrincipal;
		private Color _colorSeleccionado;
		private Color _colorFooter;
		private View rootView;
		private RecyclerView carouselRecyclerView;
		/// <summary>
		/// Taken from the container in OnCreateView and reused for resources, colors and the list
		/// adapter.
		/// </summary>
		private Context _thiscontext;
		private string screenName = "Modulo_Agenda";
		/// <summary>
		/// True while the fragment is paused; checked by cargaDatos and ShowLoading.
		/// </summary>
		private bool haveToCancelTasks = false;

		/// <summary>
		/// The four lists run in parallel: index i in each one describes the same carousel item.
		/// mPublic holds the agenda Publicar flag, which defaults to 1 when no config exists.
		/// </summary>
		private List<string> mNames = new List<string>();
		private List<string> mCourses = new List<string>();
		private List<string> mImageUrls = new List<string>();
		private List<int> mPublic = new List<int>();

		public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The context must be captured first, because SetColores and setAlumnos both read
			// _thiscontext.
			_thiscontext = container.Context;
			rootView = inflater.Inflate(Resource.Layout.fragment_agenda, container, false);
			linearLayoutAgenda = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutAgenda);
			listView = rootView.FindViewById<ListView>(Resource.Id.lista_eventos);
			nombreHijo = rootView.FindViewById<TextView>(Resource.Id.nombre_hijo);
			contenedor = rootView.FindViewById<LinearLayout>(Resource.Id.contenedor);
			refresher = rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.refresher);
			loadingIndicator = rootView.FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
			linearLayoutLoadingIndicator = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
			linearLayoutCarouselContainer = rootView.FindViewById<LinearLayout>(Resource.Id.linearLayoutCarouselContainer);
			textViewEmptyState = rootView.FindViewById<TextView>(Resource.Id.textViewEmptyState);
			imageViewEmptyState = rootView.FindViewById<ImageView>(Resource.Id.imageViewEmptyState);

			// Must follow the FindViewById calls, because it colors nombreHijo, linearLayoutAgenda
			// and the loading views. Must precede initCarousel, which reads the carousel colors.
			SetColores();

			refresher.SetListView(listView);
			// The error screen is inflated without a parent and inserted as the first child of
			// rootView. Its button only hides it; setUIElement shows it again whenever
			// HAS_INTERNET is not 1.
			noInternetConnection = inflater.Inflate(Resource.Layout.pantalla_error_conexion, null, false);
			((ViewGroup)rootView).AddView(noInternetConnection, 0);
			noInternetConnection.FindViewById<Button>(Resource.Id.btnErrorConexion).Click += delegate
			{
				noInternetConnection.Visibility = ViewStates.Gone;
			};

			vs = new VariablesSesionController();
			menuDataLayer = new MenuController();
			agendaDataLayer = new AgendaController();

			// Needs menuDataLayer and _thiscontext, so it has to run after both are assigned.
			setAlumnos();
			System.Console.WriteLine("alumnos: " + JsonConvert.SerializeObject(alumnos));
			// AGENDA_ID_ALUMNO is reset to -2 every time the view is created, before the selected
			// student is resolved.
			vs.PutInt(vs.AGENDA_ID_ALUMNO, -2);
			alumnoSeleccionado = agendaDataLayer.getAlumnoSeleccionado(alumnos);
			// Index into the carousel lists of the initially selected item; it stays 0 when no Id
			// matches.
			var alumnoCarrouselSel = 0;

			if (alumnos != null)
			{
				for (int i = 0; i < alumnos.Count; i++)
				{
					System.Console.WriteLine("alumnos.Count: " + alumnos.Count);

					// A count of 2 means the "all" entry plus exactly one student. In that case
					// the -2 entry is skipped, so the carousel lists hold only that student.
					if (alumnos.Count == 2)
					{
						if (alumnos[i].Id != -2)
						{
							mNames.Add(alumnos[i].Nombres);
							mCourses.Add(alumnos[i].Curso);
							// The photo URL is kept only when the photo config for the student's
							// level has Publicar 1; otherwise this branch stores null, while the
							// other branch stores string.Empty.
							mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero)?.Publicar == 1 ? alumnos[i].Foto : null);

							if (alumnoSeleccionado.Id == alumnos[i].Id)
							{
								alumnoCarrouselSel = i;
							}

							ConfigVisualizacionAgenda configAgenda = (new AgendaController()).getConfig(alumnos[i].NivelNumero);
							// A missing config counts as published (1), the same default
							// reloadList and OnCarouselItemClick use.
							mPublic.Add(configAgenda != null ? configAgenda.Publicar : 1);
						}
					}
					else
					{
						System.Console.WriteLine("else: 1 " + alumnos[i].Nombres);
						mNames.Add(alumnos[i].Nombres);
						mCourses.Add(alumnos[i].Curso);
						System.Console.WriteLine("else: 2 " + alumnos[i].Foto);
						System.Console.WriteLine("else: 2.1 " + JsonConvert.SerializeObject(alumnos[i]));
						var menuConfg = menuDataLayer.getConfigFotos(alumnos[i].NivelNumero);
						if (menuConfg != null)
						{
							mImageUrls.Add(menuConfg.Publicar == 1 ? alumnos[i].Foto : string.Empty);
						}
						else
						{
							mImageUrls.Add(string.Empty);
						}
						System.Console.WriteLine("else: 3 ");

						if (alumnoSeleccionado.Id == alumnos[i].Id)
						{
							alumnoCarrouselSel = i;
						}
						System.Console.WriteLine("else: 4");

						ConfigVisualizacionAgenda configAgenda = (new AgendaController()).getConfig(alumnos[i].NivelNumero);
						System.Console.WriteLine("else: 5" + JsonConvert.SerializeObject(configAgenda));
						mPublic.Add(configAgenda != null ? configAgenda.Publicar : 1);
						System.Console.WriteLine("else: 6");
					}
				}

				// The carousel is built only when a student list exists.
				initCarousel(alumnoCarrouselSel);
			}
			// The carousel stays transparent until a load finishes and cargaDatos sets Alpha back
			// to 1.
			carouselRecyclerView.Alpha = 0;
			return rootView;
		}

		public override void OnCreate(Bundle savedState)
		{
			base.OnCreate(savedState);

			this.HasOptionsMenu = true;
		}

		public override void OnResume()
		{
			base.OnResume();

			// Logs the screen view under screenName and clears the pause flag, so later loads run
			// to completion.
			new UtilesFirebase().trackFirebaseAnalytics(_thiscontext, this.Activity, screenName);
			this.haveToCancelTasks = false;
		}

		public override void OnPause()
		{
			/* WORKAROUND FOR SWIPE REFRESH BUG */
			this.haveToCancelTasks = true;
			base.OnPause();
		}

		public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			// cargaDatos calls RunOnUiThread on _activity, so the activity has to be stored before
			// the first work item is queued.
			this._activity = Activity;

			new EstadisticasController().registrarEstadistica(SECCION, PANTALLA);

			// Starts empty; the list adapter itself is only created after the first load.
			eventosList = new List<EventoAgenda>();
			// The first load and every pull-to-refresh (refreshHandle) force a sync; carousel taps
			// do not.
			ThreadPool.QueueUserWorkItem(o => cargaDatos(true));

			refresher.SetColorSchemeResources(Resource.Color.colorPrimary);
			refresher.Refresh += refreshHandle;
		}

		void refreshHandle(object sender, EventArgs e)
		{
			ThreadPool.QueueUserWorkItem(o => cargaDatos(true));
		}

		/// <summary>
		/// Runs on a thread-pool thread, so every view change inside is posted through
		/// RunOnUiThread.
		/// </summary>
		void cargaDatos(bool forceSync)
		{
			// Asks the container activity to rebuild its main menu when no student was resolved;
			// the load still continues afterwards.
			if(alumnoSeleccionado == null)
				((ContainerActivity)_activity).ReloadMenuPrincipal();

			try
			{
				// A non-forced load still syncs when mustSync reports it for this agenda section.
				// For example, a carousel tap passes false but syncs anyway if the section is due.
				if(!forceSync && new SeccionesController().mustSync(agendaDataLayer.IdSeccion, 0))
				{
					forceSync = true;
				}
				System.Console.WriteLine("Agenda::cargaDatos::forceSync: " + forceSync);

				if(forceSync)
				{
					this._activity.RunOnUiThread(()=> ShowLoading(true));
					// A false result means the session was closed or the out-of-service dialog is
					// showing, so the loader is hidden and the list is left as it was.
					if(!this.updateData())
					{
						this._activity.RunOnUiThread(() => ShowLoading(false));
						return;
					}
				}

				//WORKAROUND FOR SWIPE REFRESH BUG
				if(this.haveToCancelTasks)
				{
					// Paused mid-load: the content and carousel are restored and the spinners
					// stopped, so no loading state survives the pause. The list is not rebuilt.
					this._activity.RunOnUiThread(() =>
					{
						contenedor.Visibility = ViewStates.Visible;
						loadingIndicator.Visibility = ViewStates.Gone;
						linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
						carouselRecyclerView.Alpha = 1;
						refresher.Refreshing = false;
					});
					return;
				}

				// The new list is assigned through a UI-thread post queued before the one below.
				// The lambda therefore already sees the new eventosList.
				reloadList();

				_activity.RunOnUiThread(() =>
				{
					setUIElement();
					// A new adapter is built on every load. It reads eventosList from the fragment
					// rather than copying it.
					listAdapter = new AgendaListAdapter(this, _thiscontext);
					listView.Adapter = listAdapter;
					listView.OnItemClickListener = this;

					// An empty result swaps the list for the empty-state text and image.
					if(eventosList.Count == 0)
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


					// The loader is hidden only when this load showed it; the refresh spinner is
					// always stopped.
					if(forceSync) ShowLoading(false);
					refresher.Refreshing = false;

					carouselRecyclerView.Alpha = 1;

					if(eventosList.Count > 0)
					{
						// Scrolls to the index returned by CalcularPosicionDelProximoEvento, using
						// the same value as the pixel offset from the top.
						var posicion = agendaDataLayer.CalcularPosicionDelProximoEvento(eventosList);
						listView.SetSelectionFromTop(posicion, posicion);
					}
				});
			}
			catch(Exception e)
			{
				// Only the message is logged. The loader is hidden for forced loads, but
				// refresher.Refreshing is not reset here.
				Console.WriteLine("::Exception::cargaDatos: " + e.Message);
				if(forceSync)
				{
					this._activity.RunOnUiThread(() => ShowLoading(false));
				}
			}
		}

		void setAlumnos()
		{
			alumnos = menuDataLayer.getAlumnos();
			var item = new Alumno();
			item.Id = -2;
			item.Nombres = _thiscontext.Resources.GetString(Resource.String.todos);
			// A synthetic "all children" entry with Id -2 is always placed at index 0. The
			// carousel position maps to this list in OnCarouselItemClick, so the two
			// lists must keep the same order.
			alumnos.Insert(0, item);
		}

		void setUIElement()
		{
			try
			{
				// HAS_INTERNET defaults to 1 when unset, which keeps the error banner hidden.
				if(vs.GetInt(vs.HAS_INTERNET, 1) != 1)
				{
					noInternetConnection.Visibility = ViewStates.Visible;
				}
				else
				{
					noInternetConnection.Visibility = ViewStates.Gone;
				}

				if(alumnoSeleccionado.Id == -2)
				{
					nombreHijo.Visibility = ViewStates.Gone;
				}
				else
				{
					nombreHijo.Visibility = ViewStates.Gone;
					// For a single student the label text becomes "Nombres - Curso".
					nombreHijo.Text = alumnoSeleccionado.Nombres + " - " + alumnoSeleccionado.Curso;
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("Error setUIElement: " + e.Message);
			}
		}

		/// <summary>
		/// Runs on the worker thread. It returns false only when the load must stop (action codes 1
		/// and 16); every other code returns true.
		/// </summary>
		bool updateData()
		{
			var accion = agendaDataLayer.updateAgenda();
			// Code 1 shows the optional message as a toast and then closes the session through the
			// container activity.
			if(accion.IdAccion == 1)
			{
				_activity.RunOnUiThread(() =>
				{
					if (!String.IsNullOrEmpty(accion.Mensaje))
					{
						// Mensaje is looked up as the name of a field on Resource.String through
						// reflection. A name with no matching field shows no message.
						var campo = typeof(Resource.String).GetField(accion.Mensaje);
						if (campo != null)
							Toast.MakeText(_activity, (int)campo.GetValue(null), Android.Widget.ToastLength.Long).Show();
					}
					((ContainerActivity)_activity).closeSession();
				});
				return false;
			}
			// Code 16 shows a non-cancelable dialog saying the school is out of service.
			if(accion.IdAccion == 16)
			{
				_activity.RunOnUiThread(() =>
				{
					AndroidX.AppCompat.App.AlertDialog.Builder alert = new AndroidX.AppCompat.App.AlertDialog.Builder(Context);
					alert.SetCancelable(false);
					alert.SetMessage(Resources.GetString(Resource.String.colegio_fuera_de_servicio));
					alert.SetPositiveButton(Resource.String.aceptar, (ss, xx) =>
					{
						// Pressing the dialog's accept button disposes the builder.
						alert.Dispose();
					});
					alert.Show();
				});
				return false;
			}
			// Code 2 only shows its message, using the same reflection lookup as code 1, and the
			// load then goes on normally.
			if(accion.IdAccion == 2 && !String.IsNullOrEmpty(accion.Mensaje))
			{
					_activity.RunOnUiThread(() =>
					{
						var campo = typeof(Resource.String).GetField(accion.Mensaje);
						if (campo != null)
							Toast.MakeText(_activity, (int)campo.GetValue(null), Android.Widget.ToastLength.Long).Show();
					});
			}
			return true;
		}

		void reloadList()
		{
			// The list is built off the UI thread into a new instance rather than by mutating
			// eventosList, which the adapter may be reading at the same time.
			var nuevaLista = new List<EventoAgenda>();
			// The "all" entry gets every event. A single student gets events only when its level
			// config is missing or has Publicar 1; otherwise the list stays empty and the empty
			// state shows.
			if(alumnoSeleccionado.Id == -2)
			{
				nuevaLista.AddRange(agendaDataLayer.getEventos());
			}
			else
			{
				configAgenda = agendaDataLayer.getConfig(alumnoSeleccionado.NivelNumero);
				if(configAgenda == null || configAgenda.Publicar == 1)
				{
					nuevaLista.AddRange(agendaDataLayer.getEventos(alumnoSeleccionado.Id));
				}
			}
			_activity.RunOnUiThread(() => eventosList = nuevaLista);
		}

		public void OnItemClick(AdapterView parent, View v, int position, long id)
		{
			// Position maps straight into eventosList, the same list the adapter reports.
			var eventoSeleccionado = eventosList[position];
			// The event is marked read in memory, so NotifyDataSetChanged below redraws the row
			// without bold text or the new-marker.
			eventoSeleccionado.EventoLeido = true;

			// The detail screen reads the event Id and that event's own student Id from these
			// session variables.
			vs.PutInt(vs.AGENDA_ID_EVENTO, eventoSeleccionado.IdEvento);
			vs.PutInt(vs.ID_ALUMNO, eventoSeleccionado.IdAlumno);
			Console.WriteLine("c.IdEvento: " + eventoSeleccionado.IdEvento);
			Console.WriteLine("c.IdEvento: " + JsonConvert.SerializeObject(eventoSeleccionado));
			Console.WriteLine("alumnoSeleccionado.Id: " + alumnoSeleccionado.Id);

			Intent intent = new Intent(this.View.Context, typeof(AgendaDetalle));
			// The extra carries the carousel selection, which may be -2, whereas ID_ALUMNO holds
			// the event's own student.
			intent.PutExtra("ID_ALUMNO", alumnoSeleccionado.Id);
			agendaDataLayer.setSeleccionarEvento(eventoSeleccionado);
			listAdapter.NotifyDataSetChanged();
			StartActivity(intent);
		}

		private void initCarousel(int initialSelect)
		{
			// A horizontal, non-reversed layout for the carousel.
			LinearLayoutManager linearLayoutManager = new LinearLayoutManager(_thiscontext, LinearLayoutManager.Horizontal, false);
			carouselRecyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.recycler_view);
			carouselRecyclerView.SetLayoutManager(linearLayoutManager);

			// The adapter receives the parallel lists, initialSelect and the carousel colors
			// computed by SetColores.
			CarouselViewAdapter adapter = new CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic, initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
			adapter.CarouselItemClick += OnCarouselItemClick;
			carouselRecyclerView.SetAdapter(adapter);
		}

		void OnCarouselItemClick(object sender, int position)
		{
			// Carousel positions equal alumnos indices, except in the two-entry case in
			// OnCreateView, where the carousel omits index 0.
			var item = alumnos.Count == 2 ? alumnos[position + 1] : alumnos[position];

			// A tap on the entry already stored in AGENDA_ID_ALUMNO does nothing; the default of
			// -1 matches no Id.
			if(item.Id != vs.GetInt(vs.AGENDA_ID_ALUMNO, -1))
			{
				// For the "all" entry, -2 is stored. Because -2 is not greater than 0, ID_ALUMNO
				// gets alumnos[1].Id, the first real student. For example, with Ids [-2, 15, 22],
				// ID_ALUMNO becomes 15.
				if(item.Id == -2)
				{
					vs.PutInt(vs.AGENDA_ID_ALUMNO, item.Id);

					if(item.Id > 0)
					{
						vs.PutInt(vs.ID_ALUMNO, item.Id);
					}
					else
					{
						vs.PutInt(vs.ID_ALUMNO, alumnos[1].Id);
					}

					alumnoSeleccionado = agendaDataLayer.getAlumnoSeleccionado(alumnos);
					// The selection is re-resolved before the load is queued, because reloadList
					// reads alumnoSeleccionado.
					ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
				}
				else
				{
					AgendaController agendaData = new AgendaController();
					var config = agendaData.getConfig(item.NivelNumero);
					// A student whose level config has Publicar other than 1 is not selected: the
					// activity shows an alert and the session variables stay as they were.
					if(config == null || config.Publicar == 1)
					{
						vs.PutInt(vs.AGENDA_ID_ALUMNO, item.Id);
						vs.PutInt(vs.ID_ALUMNO, item.Id);

						alumnoSeleccionado = agendaDataLayer.getAlumnoSeleccionado(alumnos);
						ThreadPool.QueueUserWorkItem(o => cargaDatos(false));
					}
					else
					{
						((ContainerActivity)_activity).ShowAlert();
					}
				}
			}
		}


		//--------------------------------MENU CON OPCION PARA NIÑO--------------------------------
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
		{
			base.OnCreateOptionsMenu(menu, menuInflater);
			// The session is fetched each time the menu is built; the menu is inflated only for
			// Tipo 1.
			session = LoginController.Instance.getSession();
			if(session != null && session.Tipo == 1)
				menuInflater.Inflate(Resource.Menu.fragment_agenda, menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// No items are handled here; every selection goes to the base class.
			return base.OnOptionsItemSelected(item);
		}

		private void ShowLoading(bool show)
		{
			// No-op while paused, because cargaDatos restores the views itself in that case.
			if(haveToCancelTasks)
				return;

			// Both animations are loaded on every call. Callers always run this on the UI thread.
			Animation fadeIn = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_in);
			Animation fadeOut = AnimationUtils.LoadAnimation(_activity, Resource.Animation.fade_out);

			// Showing fades out and hides the content, hides the carousel through alpha, then
			// fades in the loader. Hiding does the reverse.
			if(show)
			{
				contenedor.Visibility = ViewStates.Visible;
				contenedor.StartAnimation(fadeOut);
				contenedor.Visibility = ViewStates.Gone;

				loadingIndicator.Visibility = ViewStates.Gone;
				linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
				carouselRecyclerView.Alpha = 0;

				loadingIndicator.StartAnimation(fadeIn);
				loadingIndicator.Visibility = ViewStates.Visible;
				linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
			}
			else
			{
				contenedor.Visibility = ViewStates.Gone;
				contenedor.StartAnimation(fadeIn);
				contenedor.Visibility = ViewStates.Visible;

				loadingIndicator.Visibility = ViewStates.Visible;
				linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
				carouselRecyclerView.Alpha = 1;

				loadingIndicator.StartAnimation(fadeOut);
				loadingIndicator.Visibility = ViewStates.Gone;
				linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
			}
		}

		private void SetColores()
		{
			// Picks colors and the loader animation by package name. Two package names share one
			// palette; the first case and the default set identical values and may then be
			// overridden by SetCustomColors.
			switch(_thiscontext.PackageName)
			{
				case "cl.fenbetor.SchoolNet_Mobile":

					_colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_seleccionado));
					_colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_texto_seleccionado));
					_colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_cuerpo));
					_colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.cuerpo));


					nombreHijo.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.primaryEfff)));
					nombreHijo.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_texto_nombre_agenda)));

					linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.primaryEfff)));

					loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
					// A RepeatCount of -1 makes the Lottie loader loop until it is hidden.
					loadingIndicator.RepeatCount = -1;

					_colorPrincipal = Resources.GetColor(Resource.Color.primaryEfff);
					_colorFooter = Resources.GetColor(Resource.Color.secondaryEfff);
					_colorSeleccionado = Resources.GetColor(Resource.Color.darkEfff);

					// Custom look-and-feel colors can override the first case and the default, but
					// not the shared second palette.
					if(LookAndFeelController.showCustoColors())
					{
						SetCustomColors();
					}

					break;
				case "cl.fenbetor.pelrefenfamilia":
				case "com.fenbetor.pelrefenfamilia.huawei":
					linearLayoutAgenda.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_cuerpo_clarito)));

					_colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.ef_seleccionado));
					_colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.ef_texto_seleccionado));
					_colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.ef_cuerpo));
					_colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_cuerpo_clarito));


					nombreHijo.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.primary_efff)));
					nombreHijo.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.ef_texto_nombre_agenda)));

					linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.primaryblanco)));

					loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
					loadingIndicator.RepeatCount = -1;
					break;
				default:
					_colorSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_seleccionado));
					_colorSeleccionadoTextoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_texto_seleccionado));
					_colorNoSeleccionadoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_cuerpo));
					_colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.cuerpo));


					nombreHijo.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.primaryEfff)));
					nombreHijo.SetTextColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_texto_nombre_agenda)));

					linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.primaryEfff)));

					loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
					loadingIndicator.RepeatCount = -1;

					if(LookAndFeelController.showCustoColors())
					{
						SetCustomColors();
					}

					break;
			}
		}

		private void SetCustomColors()
		{
			// Every hex string is parsed with Color.ParseColor, which throws on a malformed value.
			LookAndFeelUtils.LookAndFeelColors colors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

			Color pc = Color.ParseColor(colors.PrincipalHexColor);
			Color dc = Color.ParseColor(colors.DarkHexColor);
			Color sc = Color.ParseColor(colors.SelectedHexColor);
			Color pcc = Color.ParseColor(colors.PrincipalHexColorContent);
			Color dcc = Color.ParseColor(colors.DarkHexColorContent);

			_colorSeleccionadoCarrusel = pcc;
			// Only when night mode is explicitly off does the selected text use the custom
			// selected color; night mode or an undefined mode falls back to the resource color.
			_colorSeleccionadoTextoCarrusel = (_thiscontext.Resources.Configuration.UiMode & Android.Content.Res.UiMode.NightMask) == Android.Content.Res.UiMode.NightNo ? sc : new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_texto_seleccionado));
			_colorNoSeleccionadoCarrusel = dcc;
			_colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.cuerpo));


			_colorPrincipal = pc;
			_colorFooter = dc;
			_colorSeleccionado = sc;

			// The loader background follows the custom principal color set just above.
			linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);

			linearLayoutAgenda.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.sn_cuerpo_clarito)));


			loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
			loadingIndicator.RepeatCount = -1;
		}


		//-----------------------CLASE ADAPTER---------------
		public class AgendaListAdapter : BaseAdapter<EventoAgenda>
		{
			/// <summary>
			/// The adapter keeps the fragment so it reads eventosList, alumnoSeleccionado,
			/// menuDataLayer and _activity live, not copies taken at construction.
			/// </summary>
			Agenda ct;
			Context _context;
			public AgendaListAdapter(Agenda ct, Context context)
				: base() {
				this.ct = ct;
				this._context = context;
			}

			public override long GetItemId(int position) {
				// The item id is the event's IdEvento, not the position.
				return ct.eventosList[position].IdEvento;
			}

			public override EventoAgenda this[int position] {
				get { return ct.eventosList[position]; }
			}

			public override int Count {
				get { return ct.eventosList.Count; }
			}

			public override View GetView(int position, View convertView, ViewGroup parent) {

				View row = convertView;
				if (row == null) {
					// A new row is inflated only when there is no recycled view to reuse.
					row = ct._activity.LayoutInflater.Inflate(Resource.Layout.lista_agenda, null);
				}

				ImageView newLayer = row.FindViewById<ImageView>(Resource.Id.newLayer);
				TextView listItemEvento = row.FindViewById<TextView>(Resource.Id.listItemEvento);
				TextView listItemNivel = row.FindViewById<TextView>(Resource.Id.listItemNivel);
				TextView listItemAsignatura = row.FindViewById<TextView>(Resource.Id.listItemAsignatura);
				TextView listItemFecha = row.FindViewById<TextView>(Resource.Id.listItemFecha);

				if (ct.eventosList != null && ct.eventosList.Count > 0)
				{
					EventoAgenda evento = ct.eventosList[position];

					string nombre = evento.Evento;
					if (!String.IsNullOrEmpty(nombre))
					{
						listItemEvento.Text = nombre;
					}
					else
					{
						listItemEvento.Text = "";
					}


					// In "all" mode each row also shows the student's name, looked up by the
					// event's IdAlumno. It is blank when the student is not found.
					if (ct.alumnoSeleccionado.Id == -2)
					{
						listItemNivel.Visibility = ViewStates.Visible;


						if (ct.menuDataLayer != null)
						{
							Alumno alumno = ct.menuDataLayer.getAlumno(evento.IdAlumno);
							if (alumno != null)
							{
								string nivel = alumno.Nombres;
								if (!String.IsNullOrEmpty(nivel))
								{
									listItemNivel.Text = nivel;
								}
								else
								{
									listItemNivel.Text = "";
								}
							}
							else
							{
								listItemNivel.Text = "";
							}
						}
						else
						{
							listItemNivel.Text = "";
						}

					}
					else
					{
						listItemNivel.Visibility = ViewStates.Gone;
					}

					string asignatura = evento.AsignaturaNombreOficial;
					if (!String.IsNullOrEmpty(asignatura))
					{
						listItemAsignatura.Text = asignatura;
					}
					else
					{
						listItemAsignatura.Text = "";
					}

					// The date is formatted by Utils for the context's culture, and an empty
					// result leaves the field blank.
					String fecha = Utils.obtenerFechaCompletaPorCultura2Digitos(_context, evento.Fecha);
					if (!String.IsNullOrEmpty(fecha))
					{
						listItemFecha.Text = fecha;
					}
					else
					{
						listItemFecha.Text = "";
					}

					// Fecha is compared with DateTime.Today, which is midnight. An event later
					// today is therefore greater and counts as upcoming. Past events and read
					// upcoming ones are plain. An unread upcoming event, for example tomorrow's,
					// is bold with newLayer visible.
					if (evento.Fecha <= DateTime.Today)
					{
						Utils.SetBold(listItemEvento, false);
						Utils.SetBold(listItemNivel, false);
						Utils.SetBold(listItemAsignatura, false);
						Utils.SetBold(listItemFecha, false);
						// Invisible rather than Gone keeps the marker's space, so row layout does
						// not shift.
						newLayer.Visibility = ViewStates.Invisible;
					}
					else
					{
						if (evento.EventoLeido)
						{
							Utils.SetBold(listItemEvento, false);
							Utils.SetBold(listItemNivel, false);
							Utils.SetBold(listItemAsignatura, false);
							Utils.SetBold(listItemFecha, false);
							newLayer.Visibility = ViewStates.Invisible;
						}
						else
						{
							Utils.SetBold(listItemEvento, true);
							Utils.SetBold(listItemNivel, true);
							Utils.SetBold(listItemAsignatura, true);
							Utils.SetBold(listItemFecha, true);
							newLayer.Visibility = ViewStates.Visible;
						}
					}
				}



				return row;
			}
		}
	}
}
