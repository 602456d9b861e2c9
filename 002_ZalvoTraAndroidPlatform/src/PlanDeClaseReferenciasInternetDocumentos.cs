/*
 * Lists the documents attached to a class plan and opens a tapped document in another app.
 * OnCreate reads the plan id from the intent, sets up the toolbar and per-package colors, reads
 * the attachments from the DAO and starts LoadingTask. The task shows a loading animation, sends
 * the plan ids for the selected student to PlanesClaseController.updatePlans in the background,
 * then rereads the attachments, binds them through PlanDeClasesReferenciaDocumentos and hooks item
 * clicks. A tap downloads the attachment and hands a FileProvider content URI to whichever app
 * handles its MIME type. Views live in static fields because the nested LoadingTask holds no
 * reference to the activity instance.
 */
using Android.App;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using System.IO;
using ZalvoTra.DAL;
using AndroidX.Fragment.App;
using Android.OS;
using ZalvoTra.AL;
using System.Collections.Generic;
using System.Linq;
using System;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Android.Views.Animations;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using static Android.Webkit.WebView;
using System.Threading;
using AndroidApplication = AndroidX.Multidex.MultiDexApplication;
using Android.Preferences;
using Android.Gms.Common;
using Android.Graphics;
using Com.Airbnb.Lottie;
using AndroidX.CoordinatorLayout.Widget;

namespace ZalvoTra.AndroidPlatform
{
	[Activity(Label = "@string/sidebar_planes", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class PlanDeClaseReferenciasInternetDocumentos : AndroidX.AppCompat.App.AppCompatActivity
	{
		/// <summary>
		/// Static so LoadingTask can reach it; it is assigned in OnCreate and read in OnPostExecute
		/// and OnListItemClick.
		/// </summary>
		private static ListView listaViewDocuementos;

		private static PlanDeClasesReferenciaDocumentos adapter;

		/// <summary>
		/// Request code passed to ActivityCompat.RequestPermissions when write access to external
		/// storage is missing.
		/// </summary>
		private static int READ_PERMISSION_REQUEST_CODE = 1;

		ProgressDialog _progressDialog;

		static List<PlanesAdjuntos> listPlanesAdjuntos;

		static RelativeLayout contenedor;

		static LottieAnimationView loadingIndicator;
		static LinearLayout linearLayoutLoadingIndicator;

		LinearLayout linearLayoutReferenciasLayout;

		// ATRIBUTOS USUARIO Y ADJUNTOS
		LoginController loginDataLayer;
		Usuario session;
		PlanesClaseController planesDataLayer;
		PlanesAdjuntos planesAdjuntos;

		int ID;

		//COMUNICACION ITEM-FRAGMENTO
		private int idPlan;

		private static PlanesClaseDAO pdcDAO;

		private ListView listView;
		private TextView nombreHijo;

		private static AndroidX.AppCompat.Widget.Toolbar mToolbar;
		private CustomSwipeRefresh refresher;



        /// <summary>
        /// Screen name reported to Firebase Analytics on every OnResume.
        /// </summary>
        private string screenName = "Detalle_Modulo_Plan_de_Clases";

        protected override void OnCreate(Bundle savedInstanceState)
		{
			// The theme is applied before SetContentView inflates the layout, so the layout is
			// built with it.
			SetTema();
			System.Console.WriteLine("----- PlanDeClaseReferenciasInternetDocumentos:: Ingresa a OnCreate ----- ");
			base.OnCreate(savedInstanceState);
			// inicializa variables
			SetContentView(Resource.Layout.PlanDeClaseReferenciasInternetDocumentos);
			Utils.setContextCulture(this);
			// Must be assigned before GetPlanesAdjuntos runs below and before LoadingTask rereads
			// the list, since both go through this static DAO.
			pdcDAO = new PlanesClaseDAO();

			// The fallback is the field's current value, 0 on a fresh activity, when the extra is
			// missing.
			idPlan = Intent.GetIntExtra("idAsignaturaSeleccionada", idPlan);
			SetTitleFragment(Resources.GetString(Resource.String.sidebar_planes));
			System.Console.WriteLine("ID DE ASIGNATURA PLANES: " + idPlan);

			planesDataLayer = new PlanesClaseController();

			linearLayoutReferenciasLayout = (LinearLayout)FindViewById(Resource.Id.linearLayoutReferenciasLayout);

			contenedor = FindViewById<RelativeLayout>(Resource.Id.contenedor);
			loadingIndicator = FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
			listaViewDocuementos = FindViewById<ListView>(Resource.Id.ListaReferencia);
			listaViewDocuementos.SetBackgroundResource(Resource.Drawable.list_selector);
			linearLayoutLoadingIndicator = FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
			// Runs before SetColores and LoadingTask, which both use mToolbar.
			Toolbar();
			SetColores();
			listPlanesAdjuntos = GetPlanesAdjuntos(idPlan);

			System.Console.WriteLine("listPlanesAdjuntos: " + listPlanesAdjuntos.Count());
			// The list passed here only feeds the task's logging until OnPostExecute replaces it
			// with a fresh read.
			new LoadingTask(this, listPlanesAdjuntos, idPlan, planesDataLayer.getAlumnoSeleccionado().Id).Execute("greg");
        }

        private void Toolbar()
        {
			mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(mToolbar);
			SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_back_arrow);
			SupportActionBar.SetHomeButtonEnabled(true);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

		public void SetTitleFragment(string title)
		{
			AndroidX.AppCompat.Widget.Toolbar mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			mToolbar.FindViewById<TextView>(Resource.Id.toolbarTitle).Text = title;
			// Clearing the activity title leaves only the custom toolbarTitle text visible.
			Title = string.Empty;
        }

		protected override void OnResume()
		{
			base.OnResume();
			new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
		}

		/// <summary>
		/// Static so LoadingTask.OnPostExecute can call it to reread the attachments after the
		/// background update.
		/// </summary>
		private static List<PlanesAdjuntos> GetPlanesAdjuntos(int idPlan)
		{
			System.Console.WriteLine("----- PlanDeClaseReferenciasInternetDocumentos:: Ingresa a GetPlanesAdjuntos -----");
			return pdcDAO.getCountReferencias(idPlan);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			System.Console.WriteLine("----- PlanDeClaseReferenciasInternetDocumentos:: Ingresa a OnOptionsItemSelected -----");
			switch (item.ItemId)
			{
				// The Up arrow set in Toolbar() closes this screen and returns to the previous
				// one.
				case Android.Resource.Id.Home:

					// app icon in action bar clicked; goto parent activity.
					Finish();

					return true;
				default:

					return base.OnOptionsItemSelected(item);
			}
		}

		/// <summary>
		/// Runs its steps in AsyncTask order: OnPreExecute and OnPostExecute on the UI thread,
		/// DoInBackground on a worker thread. The list, plan id and student id are fixed at
		/// construction.
		/// </summary>
		public class LoadingTask : Android.OS.AsyncTask
		{
			ProgressDialog _progressDialog;

			Activity _context;
			List<PlanesAdjuntos> _list;
			int _id;
			int _idAlumno;

			public LoadingTask(Activity context, List<PlanesAdjuntos> lista, int id, int idAlumno)
			{
				_context = context;
				_list = lista;
				_id = id;
				_idAlumno = idAlumno;
			}

			protected override void OnPreExecute()
			{
				System.Console.WriteLine("----- PlanDeClaseReferenciasInternetDocumentos:: Ingresa a LoadingTask::OnPreExecute -----");
				base.OnPreExecute();
				System.Console.WriteLine("PlanDeClaseReferenciasInternetDocumentos::OnPreExecute:: _list.Count: " + _list.Count);
				ShowLoading(true);
			}

			/// <summary>
			/// Only the plan update runs off the UI thread; the result is not read by
			/// OnPostExecute.
			/// </summary>
			protected override Java.Lang.Object DoInBackground(params Java.Lang.Object[] @params)
			{
				System.Console.WriteLine("----- PlanDeClaseReferenciasInternetDocumentos:: Ingresa a LoadingTask::DoInBackground -----");
				System.Console.WriteLine("PlanDeClaseReferenciasInternetDocumentos::DoInBackground:: _list.Count: " + _list.Count);
				System.Console.WriteLine("_idAlumno: " + _idAlumno + " id: " + _id + " lista: " + _list + " context: " + _context);
				cargaAdjuntos(_idAlumno, _id);
				return true;
			}

			protected override void OnPostExecute(Java.Lang.Object result)
			{
				System.Console.WriteLine("----- PlanDeClaseReferenciasInternetDocumentos:: Ingresa a LoadingTask::OnPostExecute -----");
				System.Console.WriteLine("PlanDeClaseReferenciasInternetDocumentos::OnPostExecute:: _list.Count: " + _list.Count);
				base.OnPostExecute(result);
				// Rereads after the background update so the list shows the state after
				// updatePlans; this same list backs OnListItemClick, so a row's position maps to
				// the same item.
				_list = PlanDeClaseReferenciasInternetDocumentos.GetPlanesAdjuntos(_id);
				System.Console.WriteLine("PlanDeClaseReferenciasInternetDocumentos::OnPostExecute:: _list.Count(2): " + _list.Count);
				ShowLoading(false);
				// Type 2 makes the adapter hide the second text line of each row.
				adapter = new PlanDeClasesReferenciaDocumentos(_list, Resource.Layout.PlanificacionListItemNoDescargadoRefInt, 2, _context);
				adapter.NotifyDataSetChanged();
				listaViewDocuementos.Adapter = adapter;
				listaViewDocuementos.ItemClick += OnListItemClick;
			}


			private void OnListItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
			{
				System.Console.WriteLine("----- PlanDeClaseReferenciasInternetDocumentos:: Ingresa a LoadingTask::OnListItemClick -----");
				System.Console.WriteLine("PlanDeClaseReferenciasInternetDocumentos::OnListItemClick:: _list.Count: " + _list.Count);
				listaViewDocuementos.Enabled = true;
				// Position indexes _list, the list handed to the adapter, so the tapped row and
				// the document agree.
				PlanesAdjuntos doc = _list.ElementAt(e.Position);
				// Names containing ".exe" are refused with the invalid-type toast before any
				// download starts.
				if (doc.nombre != null && doc.nombre.Contains(".exe"))
				{
					Toast.MakeText(_context, Resource.String.tipo_invalido, ToastLength.Long).Show();
				}
				else
				{
					// A false result means the document could not be downloaded or no viewer was
					// started.
					if (ShowInforme(doc.internalfileid) == false)
					{
						Toast.MakeText(_context, Resource.String.tipo_invalido, ToastLength.Long).Show();
						listaViewDocuementos.Enabled = true;
					}
					else
					{
						listaViewDocuementos.Enabled = true;
					}
				}
			}

			private bool cargaAdjuntos(int idAlumno, int idPlan)
			{
				System.Console.WriteLine("PlanDeClaseReferenciasInternetDocumentos::cargaAdjuntos:: _list.Count: " + _list.Count);
				List<int> listPlanes = new List<int>();
				int aux = idPlan;
				PlanesClaseDAO pdcDAO = new PlanesClaseDAO();
				// Each PlanesDeClase found for this id contributes its idplan; the collected ids
				// go to updatePlans for the student.
				List<PlanesDeClase> lista = pdcDAO.getIdPlan(aux);

				foreach (PlanesDeClase plan in lista)
				{
					listPlanes.Add(plan.idplan);
				}
				PlanesClaseController planfr = new PlanesClaseController();
				planfr.updatePlans(idAlumno, listPlanes);

				return false;

			}

			/// <summary>
			/// Downloads the attachment with the given file id and tries to open it with
			/// ACTION_VIEW. Returns true only when StartActivity is reached without a general
			/// exception.
			/// </summary>
			private bool ShowInforme(int internalfileid)
			{
				// When write permission is missing, the user sees a toast and a permission
				// request; RequestPermissions returns at once and the code below runs in the same
				// call without waiting for the answer.
				if (ContextCompat.CheckSelfPermission(_context, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
				{
					_context.RunOnUiThread(() =>
					{
						Toast.MakeText(_context, Resource.String.Error_descarga_permisos, ToastLength.Short).Show();
					});
					Thread.Sleep(1000);
					ActivityCompat.RequestPermissions(_context, new string[] { Android.Manifest.Permission.WriteExternalStorage }, READ_PERMISSION_REQUEST_CODE);
				}
				System.Console.WriteLine("----- PlanDeClaseReferenciasInternetDocumentos:: Ingresa a LoadingTask::ShowInforme -----");
				System.Console.WriteLine("PlanDeClaseReferenciasInternetDocumentos::ShowInforme:: _list.Count: " + _list.Count);
				System.Console.WriteLine("Entrando al Show Informe 1");
				bool tieneActtividad=false;
				try
				{
					PlanesClaseController planCB = new PlanesClaseController();
					// Resolves the plan that owns this file within the current plan id, then loads
					// the attachment record by plan id and file id.
					PlanesAdjuntos planesAdjuntosLocal = planCB.get(planCB.GetIdFileAdjunto(_id, internalfileid).idplan, internalfileid);
					// A null route skips opening, so tieneActtividad stays false and the caller
					// shows the invalid-type toast.
					string route = planCB.descargarAdjunto(planesAdjuntosLocal);
					System.Console.WriteLine("Android Path: " + route);
					if (route != null)
					{
						Java.IO.File file = new Java.IO.File(route);

						var context = _context;
						// The authority is the package name plus a fixed suffix; if no provider is
						// configured for it or the path is not covered, GetUriForFile throws and
						// the outer catch returns false.
						var path = FileProvider.GetUriForFile(context, context.ApplicationContext.PackageName + ".cl.fenbetor.SchoolNet_Mobile", file);

						Intent intentLocal = new Intent(Intent.ActionView);

						// For an unknown or missing extension GetMimeTypeFromExtension returns
						// null and the intent carries only the URI.
						string extension = Android.Webkit.MimeTypeMap.GetFileExtensionFromUrl(route);
						String mimeTypeLocal = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);


						Console.WriteLine("----------------------------");
						Console.WriteLine(route);
						Console.WriteLine(extension);
						Console.WriteLine(mimeTypeLocal);
						Console.WriteLine("----------------------------");

						intentLocal.SetDataAndType(path, mimeTypeLocal);
						// SetFlags replaces the flags rather than adding to them, so NewTask is
						// added to keep the read grant as well.
						intentLocal.SetFlags(ActivityFlags.GrantReadUriPermission);
						intentLocal.AddFlags(ActivityFlags.NewTask);
						try
						{
							Console.WriteLine("001");
							// Set before StartActivity, so true means the viewer was launched; the
							// general catch below resets it.
							tieneActtividad = true;
							Console.WriteLine(tieneActtividad);
							context.StartActivity(intentLocal);
						}
						catch (Android.Util.AndroidRuntimeException e)
						{
							Console.WriteLine(e.Message);
						}
						catch (System.Exception e)
						{
							Console.WriteLine("002");
							tieneActtividad = false;
							Console.WriteLine(tieneActtividad);
							Console.WriteLine(e.Message);
							if (e is ActivityNotFoundException)
							{
								Console.WriteLine("005");
							}
							Console.WriteLine(e);
						}
					}
				}
				catch (System.Exception e)
				{
					// Any failure in lookup, download or URI building lands here and leaves
					// tieneActtividad false.
					Console.WriteLine("Error: " + e.Message);
				}
				Console.WriteLine("003");
				Console.WriteLine(tieneActtividad);
				return tieneActtividad;
			}

			/// <summary>
			/// With show true, the content container slides out and is hidden, the loading
			/// indicator is animated in and the toolbar is hidden; with false the steps are
			/// reversed and the toolbar returns. Loads both animations on each call.
			/// </summary>
			private void ShowLoading(bool show)
			{
				System.Console.WriteLine("----- PlanDeClaseReferenciasInternetDocumentos:: Ingresa a LoadingTask::ShowLoading -----");

				Animation push_down_in = AnimationUtils.LoadAnimation(_context, Resource.Animation.push_down_in);
				Animation push_down_out = AnimationUtils.LoadAnimation(_context, Resource.Animation.push_down_out);

				if (show)
				{
					contenedor.Visibility = ViewStates.Visible;
					contenedor.StartAnimation(push_down_out);
					contenedor.Visibility = ViewStates.Gone;
					linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
					loadingIndicator.Visibility = ViewStates.Gone;
					loadingIndicator.StartAnimation(push_down_in);
					loadingIndicator.Visibility = ViewStates.Visible;
					linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
					mToolbar.Visibility = ViewStates.Gone;

				}
				else
				{
					contenedor.Visibility = ViewStates.Gone;
					contenedor.StartAnimation(push_down_in);
					contenedor.Visibility = ViewStates.Visible;
					linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
					loadingIndicator.Visibility = ViewStates.Visible;
					loadingIndicator.StartAnimation(push_down_out);
					loadingIndicator.Visibility = ViewStates.Gone;
					linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
					mToolbar.Visibility = ViewStates.Visible;
				}

			}

			private void adb()
			{
				Toast.MakeText(_context, Resource.String.Error_descarga_permisos, ToastLength.Long).Show();
			}
		}

		/// <summary>
		/// Picks toolbar and loader colors and the Lottie animation by package name; one package
		/// family also recolors the list background. Custom colors, when enabled, override these in
		/// the first and default branches.
		/// </summary>
		private void SetColores()
		{
			switch (PackageName)
			{
				case "cl.fenbetor.SchoolNet_Mobile":
					mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.snColorPrimary));
					linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.snColorPrimary)));
					loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
					loadingIndicator.Loop(true);

					// Returning instead of breaking ends the method the same way; the switch has
					// nothing after it.
					if (LookAndFeelController.showCustoColors() == true)
						SetCustomColors();
					else
						return;
					break;

				case "com.fenbetor.pelrefenfamilia.huawei":
				case "cl.fenbetor.pelrefenfamilia":
					linearLayoutReferenciasLayout.SetBackgroundColor(Resources.GetColor(Resource.Color.effm_color_background));
					mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.efColor));
					linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.efColor)));
					loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
					loadingIndicator.Loop(true);

					break;
				default:
					mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.snColorPrimary));
					linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.snColorPrimary)));
					loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
					loadingIndicator.Loop(true);
					if (LookAndFeelController.showCustoColors() == true)
						SetCustomColors();
					break;
			}
		}

		/// <summary>
		/// Selects the full-screen theme for every package except the two listed together, which
		/// get AppTheme.
		/// </summary>
		private void SetTema()
		{
			switch (PackageName)
			{
				case "cl.fenbetor.SchoolNet_Mobile":
					SetTheme(Resource.Style.AppFullScreenTheme);
					break;
				case"cl.fenbetor.pelrefenfamilia":
				case "com.fenbetor.pelrefenfamilia.huawei":
					SetTheme(Resource.Style.AppTheme);
					break;
				default:
					SetTheme(Resource.Style.AppFullScreenTheme);
					break;
			}
		}

		/// <summary>
		/// Applies the colors produced by LookAndFeelUtils to the status bar, toolbar and loader,
		/// and swaps in the custom loading animation.
		/// </summary>
		private void SetCustomColors()
		{
			LookAndFeelUtils.LookAndFeelColors luk = LookAndFeelUtils.GenerateLookAndFeel(this);

			// Color.ParseColor throws on a malformed hex string, so each color string must be in a
			// format it accepts.
			Color principalColor = Color.ParseColor(luk.PrincipalHexColor);
			Color selectedColor = Color.ParseColor(luk.SelectedHexColor);
			Color darkColor = Color.ParseColor(luk.DarkHexColor);

			var window = Window;
			// The status bar color set on the next line only shows when the window draws the
			// system bar backgrounds.
			window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
			window.SetStatusBarColor(principalColor);

			mToolbar.SetBackgroundColor(principalColor);
			linearLayoutLoadingIndicator.SetBackgroundColor(principalColor);
			linearLayoutReferenciasLayout.SetBackgroundColor(Resources.GetColor(Resource.Color.effm_color_background));
			loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
			// -1 makes the Lottie animation repeat without end, matching Loop(true) in the other
			// branches.
			loadingIndicator.RepeatCount = -1;
		}

	}
}
