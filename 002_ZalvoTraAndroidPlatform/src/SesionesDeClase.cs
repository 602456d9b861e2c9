/*
 * Shows a horizontal carousel of students and, for the selected student, a list of class-session
 * subjects from SesionesDeClaseController. OnCreateView binds views, applies package-dependent
 * colors, builds four parallel lists from MenuController's students and creates the carousel.
 * OnActivityCreated then queues recargaDatos on the thread pool; pull-to-refresh and carousel taps
 * re-enter recargaDatos the same way. recargaDatos syncs on the worker thread and posts every view
 * change back through RunOnUiThread. haveToCancelTasks is set in OnPause and cleared in OnResume;
 * it stops an in-flight reload after its sync and suppresses the loading animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Content.PM;
using AndroidX.Fragment.App;
using Com.Airbnb.Lottie;
using lib_carousel_android;
using ZalvoTra;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
  public class SesionesDeClase
    : AndroidX.Fragment.App.Fragment,
      AdapterView.IOnItemClickListener
  {
    private const string SECCION = "sesiones";

    private SesionesDeClaseController dataLayer;

    private SCListAdapter adapter;

    private bool cargandoDatos;

    private AndroidX.ConstraintLayout.Widget.ConstraintLayout constraintLayoutSesiones;

    private ListView listView;

    private LinearLayout contenedor;

    private TextView nombreHijo;

    private TextView asignatura;

    private CustomSwipeRefresh refresher;

    private List<Alumno> alumnos;

    private MenuController menuDataLayer;

    private Alumno alumnoSeleccionado;

    private ConfigVisualizacionSesionesDeClase configSDC;

    private VariablesSesionController vs;

    private Activity _activity;
    private Context _thiscontext;

    /// <summary>
    /// Parallel lists indexed by carousel position: entry i of mNames, mCourses, mImageUrls and
    /// mPublic all describe alumnos[i], which is what lets OnCarouselItemClick map a position
    /// straight back into alumnos.
    /// </summary>
    private List<string> mNames = new List<string>();

    private List<string> mCourses = new List<string>();

    /// <summary>
    /// Holds null for a student whose level photo config has Publicar other than 1, so no photo URL
    /// reaches the carousel for that student.
    /// </summary>
    private List<string> mImageUrls = new List<string>();

    private List<int> mPublic = new List<int>();

    private string screenName = "Modulo_Sesiones_de_Clase";

    /// <summary>
    /// Carousel colors come from SetColores, and SetCustomColors may override them; they must be
    /// final before initCarousel, because the adapter receives them as struct values at
    /// construction.
    /// </summary>
    private Android.Graphics.Color _colorSeleccionadoCarrusel;
    private Android.Graphics.Color _colorSeleccionadoTextoCarrusel;
    private Android.Graphics.Color _colorNoSeleccionadoCarrusel;
    private Android.Graphics.Color _colorFondoCarrusel;

    private Android.Graphics.Color _colorPrincipal;
    private Android.Graphics.Color _colorSeleccionado;
    private Android.Graphics.Color _colorFooter;

    private TextView textViewEmptyState;

    private ImageView imageViewEmptyState;

    private View _rootView;

    private AndroidX.RecyclerView.Widget.RecyclerView carouselRecyclerView;

    private View noInternetConnection;

    private LottieAnimationView loadingIndicator;

    private LinearLayout linearLayoutLoadingIndicator;

    private LinearLayout linearLayoutCarouselContainer;

    private bool haveToCancelTasks = false;

    public override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      // Without this flag the fragment's OnCreateOptionsMenu is not called, so the menu below
      // would never be inflated.
      HasOptionsMenu = true;
    }

    public override void OnResume()
    {
      base.OnResume();
      var utilesFirebase = new UtilesFirebase();
      utilesFirebase.trackFirebaseAnalytics(_thiscontext, Activity, screenName);
      // Cleared here so reloads started after returning to the foreground run through to their UI
      // update.
      haveToCancelTasks = false;
    }

    public override void OnPause()
    {
      haveToCancelTasks = true;
      base.OnPause();
    }

    public override View OnCreateView(
      LayoutInflater inflater,
      ViewGroup container,
      Bundle savedInstanceState)
    {
      // Reads the context from container, so this needs a non-null container.
      _thiscontext = container.Context;
      _rootView = inflater.Inflate(Resource.Layout.FragmentSesionesDeClase, container, false);
      dataLayer = SesionesDeClaseController.Instance;
      constraintLayoutSesiones = _rootView.FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.constraint_layout_sesiones);
      listView = _rootView.FindViewById<ListView>(Resource.Id.fssclistView);
      nombreHijo = _rootView.FindViewById<TextView>(Resource.Id.nombreHijo);
      asignatura = _rootView.FindViewById<TextView>(Resource.Id.SCtvasignatura);
      contenedor = _rootView.FindViewById<LinearLayout>(Resource.Id.contenedor);
      refresher = _rootView.FindViewById<CustomSwipeRefresh>(Resource.Id.fssclistViewSwipeRefresher);
      loadingIndicator = _rootView.FindViewById<LottieAnimationView>(Resource.Id.loading_indicator);
      linearLayoutCarouselContainer = _rootView.FindViewById<LinearLayout>(Resource.Id.linear_layout_carousel_container);
      linearLayoutLoadingIndicator = _rootView.FindViewById<LinearLayout>(Resource.Id.linear_layout_loading_indicator);
      textViewEmptyState = _rootView.FindViewById<TextView>(Resource.Id.text_view_empty_state);
      imageViewEmptyState = _rootView.FindViewById<ImageView>(Resource.Id.image_view_empty_state);
      refresher.SetListView(listView);
      // Must follow the FindViewById calls because it sets backgrounds on nombreHijo, the loading
      // layout and the constraint layout. It must also precede initCarousel, which consumes the
      // carousel colors.
      SetColores();
      var estadisticasController = new EstadisticasController();
      estadisticasController.registrarEstadistica("sesiones_de_clase", "principal");

      // The no-connection banner is inflated on its own and inserted as the root's first child.
      // Its retry button only hides the banner and does not start a reload.
      noInternetConnection = inflater.Inflate(Resource.Layout.NoInternetConection, null, false);
      ((ViewGroup)_rootView).AddView(noInternetConnection, 0);
      noInternetConnection.FindViewById<Button>(Resource.Id.NoInternetConection_Reintentar_Button_Id).Click += 
        delegate
        {
          noInternetConnection.Visibility = ViewStates.Gone;
      };


      vs = new VariablesSesionController();
      menuDataLayer = new MenuController();

      alumnos = menuDataLayer.getAlumnos();
      alumnoSeleccionado = dataLayer.GetAlumnoSeleccionado(alumnos);

      // Ends as the index of the student whose Id matches the selected one; if none matches it
      // stays 0, so the carousel starts on the first student.
      int position = 0;

      if (alumnos != null)
      {
        for (int i = 0; i < alumnos.Count; i++)
        {
          mNames.Add(alumnos[i].Nombres);
          mCourses.Add(alumnos[i].Curso);
          mImageUrls.Add(menuDataLayer.getConfigFotos(alumnos[i].NivelNumero).Publicar == 1 ? alumnos[i].Foto : null);

          if (alumnoSeleccionado.Id == alumnos[i].Id)
          {
            position = i;
          }

          Console.WriteLine("for-alumno-id: " + alumnos[i].Id);
          Console.WriteLine("for-alumno-nivel: " + alumnos[i].NivelNumero);

          // Overwritten on every iteration, so after the loop configSDC holds the last student's
          // config; each student's own Publicar value is kept in mPublic.
          configSDC = dataLayer.GetConfig(alumnos[i].NivelNumero);
          Console.WriteLine("for-configSDC-Publicar: " + configSDC.Publicar);

          mPublic.Add(configSDC.Publicar);
        }

        // Runs only when alumnos is non-null; otherwise carouselRecyclerView stays null, which the
        // null checks here and in recargaDatos allow for.
        initCarousel(position);
      }

      // The carousel stays invisible (alpha 0) until a successful reload sets alpha back to 1 on
      // the UI thread.
      if (carouselRecyclerView != null)
        carouselRecyclerView.Alpha = 0f;

      return _rootView;
    }

    public override void OnActivityCreated(Bundle savedInstanceState)
    {
      // Captured before the work is queued because the worker thread uses _activity for every
      // RunOnUiThread call.
      _activity = Activity;
      base.OnActivityCreated(savedInstanceState);
      ThreadPool.QueueUserWorkItem((o) => 
      {
        recargaDatos(false);
      });
      refresher.SetColorScheme(Resource.Color.SN_COLORNOMBREHIJO);
      // The pull gesture reloads with forceSync true, while the initial load above passes false.
      refresher.Refresh += refreshHandle;
    }

    private void refreshHandle(object sender, EventArgs e)
    {
      ThreadPool.QueueUserWorkItem((o) => 
      {
        recargaDatos(true);
      });
    }

    /// <summary>
    /// Runs on a worker thread. cargandoDatos makes overlapping calls return immediately; it is
    /// cleared in the success path's UI callback and on cancellation. Returning early on IdAccion
    /// 1, or through the reloadAlumnos false branch leaves it true, so later reloads are ignored.
    /// </summary>
    public void recargaDatos(bool forceSync, bool mustShowLoading = true)
    {
      if (cargandoDatos)
        return;

      this.cargandoDatos = true;

      // Posted rather than awaited, so the loading view may appear after SyncData has already
      // started.
      _activity.RunOnUiThread((Action)(() => 
      {
        if (mustShowLoading)
        {
          ShowLoading(true);
        }
      }));

      ManejadorDeErrores.Accion accion = this.dataLayer.SyncData(forceSync);
      // Checked once, after the blocking sync. The views are reset directly here because
      // ShowLoading(false) returns early while haveToCancelTasks is set.
      if (haveToCancelTasks)
      {
        _activity.RunOnUiThread((Action)(() =>
        {
          contenedor.ClearAnimation();
          linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
          this.refresher.Refreshing = false;
        }));
        this.cargandoDatos = false;
        return;
      }
      // IdAccion 2 shows the message and then continues to the reload below; values other than 1
      // and 2 go straight to it.
      switch (accion.IdAccion)
      {
        case 1:
          ((ContainerActivity) _activity).closeSession();
          return;
        case 2:
          this.DisplayMessage(accion.Mensaje);
          break;
      }
      
      if (this.dataLayer.reloadAlumnos())
      {
        Console.WriteLine("reloadAlumnos: true");

        // Filled on the worker thread before the UI post, because the adapter reads
        // asignaturasList live instead of keeping its own copy.
        this.dataLayer.ReloadAsignaturasList();
        this._activity.RunOnUiThread((Action)(() =>
        {
          this.adapter = new SCListAdapter(this, this.dataLayer);
          this.listView.Adapter = (IListAdapter) this.adapter;
          this.listView.OnItemClickListener = (AdapterView.IOnItemClickListener) this;
          // A zero-length list swaps the list for the empty-state text and image; otherwise the
          // reverse.
          if (this.dataLayer.asignaturasList.Count == 0)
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
          this.setUIElement();
          if (mustShowLoading)
          {
            ShowLoading(false);
          }
          this.refresher.Refreshing = false;
          // Cleared only inside the UI callback, so the next reload cannot start until this one
          // has updated the views.
          this.cargandoDatos = false;
          if (carouselRecyclerView != null)
            carouselRecyclerView.Alpha = 1f;
        }));
      }
      else
      {
        Console.WriteLine("reloadAlumnos: false");
        ((ContainerActivity) _activity).ReloadMenuPrincipal();
      }
    }

    /// <summary>
    /// message is the name of a string resource field, resolved by reflection. A name with no
    /// matching field shows no message.
    /// </summary>
    private void DisplayMessage(string message)
    {
      this._activity.RunOnUiThread((Action) (() =>
      {
        if (string.IsNullOrEmpty(message))
          return;
        // Looks for a public static field on Resource.String whose name equals message; its int
        // value is the resource id passed to the Toast.
        var campo = typeof(Resource.String).GetField(message);
        if (campo != null)
          Toast.MakeText(_activity,(int)campo.GetValue(null),ToastLength.Long).Show();
      }));
    }

    private void setUIElement()
    {
      try
      {
        // HAS_INTERNET defaults to 1 when unset, so a missing value counts as connected and keeps
        // the banner hidden.
        if (dataLayer.vs.GetInt(dataLayer.vs.HAS_INTERNET, 1) != 1)
        {
          noInternetConnection.Visibility = ViewStates.Visible;
        }
        else
        {
          noInternetConnection.Visibility = ViewStates.Gone;
        }

        Console.WriteLine("nombreHijo: " + dataLayer.alumnoSeleccionado.Nombres);
        // Builds the header as "Nombres - Curso" from the controller's selected student, not from
        // this fragment's alumnoSeleccionado.
        this.nombreHijo.Text = dataLayer.alumnoSeleccionado.Nombres + " - " +dataLayer.alumnoSeleccionado.Curso;

        this.asignatura.Text = this.Resources.GetString(Resource.String.sesiones_de_clase_label_home);
      }
      catch (System.Exception ex)
      {
        // The exception is logged and swallowed so a failed label update does not abort the rest
        // of the reload callback.
        Console.WriteLine("Error setUIElement: " + ex.Message);
      }
    }

    public void OnItemClick(AdapterView parent, View v, int position, long id)
    {
      // position indexes asignaturasList directly, the same list behind the adapter's Count and
      // indexer.
      ZalvoTra.SesionesDeClase sesionesDeClase = this.dataLayer.asignaturasList[position];
      if (sesionesDeClase == null)
        return;
      this.dataLayer.asignaturaSeleccionadaId = sesionesDeClase.AsignaturaId;
      // Also stored under SC_ASIGNATURA_ID in session variables, the key SesionesDeClaseDetalle
      // reads back.
      this.dataLayer.vs.PutInt(dataLayer.vs.SC_ASIGNATURA_ID, sesionesDeClase.AsignaturaId);
      Intent intent = new Intent(this.View.Context, typeof (SesionDeClase));
      this.StartActivity(intent);
    }

    public override void OnCreateOptionsMenu(IMenu menu, MenuInflater menuInflater)
    {
      base.OnCreateOptionsMenu(menu, menuInflater);

      Usuario loggedUser = LoginController.Instance.getSession();

      // Menu items are added only for a logged user whose Tipo is 1; any other case leaves the
      // menu empty.
      if (loggedUser != null && loggedUser.Tipo == 1)
      {
        menuInflater.Inflate(Resource.Menu.menuInformePendientes, menu);
      }
    }

    public override bool OnOptionsItemSelected(IMenuItem item)
    {
      return base.OnOptionsItemSelected(item);
    }

    private void initCarousel(int initialSelect)
    {
      var layoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(_thiscontext, AndroidX.RecyclerView.Widget.LinearLayoutManager.Horizontal, false);
      carouselRecyclerView = (AndroidX.RecyclerView.Widget.RecyclerView)
      _rootView.FindViewById(Resource.Id.recyclerview);
      carouselRecyclerView.SetLayoutManager(layoutManager);

      // ASIGNAR COLORES PARA EL CARRUSEL DE ALUMNOS
      var adapter = new CarouselViewAdapter(_thiscontext, mNames, mImageUrls, mCourses, mPublic, initialSelect, _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
      adapter.CarouselItemClick += OnCarouselItemClick;
      carouselRecyclerView.SetAdapter(adapter);
    }

    private void OnCarouselItemClick(object sender, int position)
    {
      // Valid only while alumnos keeps the order used to build the parallel lists in OnCreateView.
      Alumno alumno = alumnos[position];
      Console.WriteLine("OnCarouselItemClick: " + position);
      Console.WriteLine("OnCarouselItemClick: " + alumno.Nombres);
      Console.WriteLine("OnCarouselItemClick: " + alumno.Id);

      // ID_ALUMNO defaults to -1 when unset; tapping the student already stored does nothing.
      if (alumno.Id != vs.GetInt(vs.ID_ALUMNO, -1))
      {
        configSDC = dataLayer.GetConfig(alumno.NivelNumero);

        // With Publicar 1 the id is stored under both keys and a non-forced reload is queued;
        // otherwise the container shows an alert and the stored ids stay unchanged.
        if (configSDC.Publicar == 1)
        {
          vs.PutInt(vs.ID_ALUMNO, alumno.Id);
          vs.PutInt(vs.AGENDA_ID_ALUMNO, alumno.Id);
          ThreadPool.QueueUserWorkItem((o) => 
          {
            recargaDatos(false);
          });
        }
        else
        {
          ((ContainerActivity)_activity).ShowAlert();
        }
      }
    }

    private void ShowLoading(bool show)
    {
      // Skipped while paused; recargaDatos resets these views itself on cancellation.
      if (haveToCancelTasks)
        return;
      Animation animation = AnimationUtils.LoadAnimation(_activity, Resource.Animation.abc_fade_in);
      Animation animationOut = AnimationUtils.LoadAnimation(_activity, Resource.Animation.abc_fade_out);
      animation.Duration = 200;
      animationOut.Duration = 200;
      // FillAfter keeps the end alpha after the 200 ms animation, so contenedor stays faded out
      // for as long as loading lasts.
      animation.FillAfter = true;
      animationOut.FillAfter = true;
      // show true fades the content out and shows the indicator; false fades the content back in
      // and hides the indicator.
      contenedor.StartAnimation(show ? animationOut : animation);
      linearLayoutLoadingIndicator.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
    }

    private void SetColores()
    {
      // The package name picks the palette. The default branch uses the same resources as the
      // first case, but it leaves _colorPrincipal, _colorFooter and _colorSeleccionado unset.
      switch (_thiscontext.PackageName)
      {
        case "cl.fenbetor.SchoolNet_Mobile":
          this._colorSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.SN_COLORSELECCIONADOCARRUSEL);
          this._colorSeleccionadoTextoCarrusel = this.Resources.GetColor(Resource.Color.SN_COLORSELECCIONADOTEXTOCARRUSEL);
          this._colorNoSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.SN_COLORNOSELECCIONADOCARRUSEL);
          this._colorFondoCarrusel = this.Resources.GetColor(Resource.Color.SN_FONDOCOLORCARRUSEL);


          this.nombreHijo.SetBackgroundColor(this.Resources.GetColor(Resource.Color.SN_COLORNOMBREHIJO));
          this.linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.SN_BACKGROUNDLOADING)));

          this.loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
          this.loadingIndicator.Loop(true);

          _colorPrincipal = this.Resources.GetColor(Resource.Color.SN_BACKGROUNDLOADING);
          _colorFooter = this.Resources.GetColor(Resource.Color.SN_COLORFOOTER);
          _colorSeleccionado = this.Resources.GetColor(Resource.Color.SN_COLORSELECCIONADO);

          // Runs after the resource colors so the generated colors override them.
          if (LookAndFeelController.showCustoColors())
          {
            SetCustomColors();
          }
          break;
        // Both package names share this palette, which never applies custom colors and also
        // recolors the sessions background.
        case "cl.fenbetor.pelrefenfamilia":
        case "com.fenbetor.pelrefenfamilia.huawei":
          this.constraintLayoutSesiones.SetBackgroundColor(this.Resources.GetColor(Resource.Color.EFF_BACKGROUNDCOLOR));

          this._colorSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.EFF_COLORSELECCIONADOCARRUSEL);
          this._colorSeleccionadoTextoCarrusel = this.Resources.GetColor(Resource.Color.EFF_COLORSELECCIONADOTEXTOCARRUSEL);
          this._colorNoSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.EFF_COLORNOSELECCIONADOCARRUSEL);
          this._colorFondoCarrusel = this.Resources.GetColor(Resource.Color.EFF_BACKGROUNDCOLOR);

          this.nombreHijo.SetBackgroundColor(this.Resources.GetColor(Resource.Color.EFF_COLORNOMBREHIJO));
          this.linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.EFF_BACKGROUNDLOADING)));

          this.loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
          this.loadingIndicator.Loop(true);
          break;
        default:
          this._colorSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.SN_COLORSELECCIONADOCARRUSEL);
          this._colorSeleccionadoTextoCarrusel = this.Resources.GetColor(Resource.Color.SN_COLORSELECCIONADOTEXTOCARRUSEL);
          this._colorNoSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.SN_COLORNOSELECCIONADOCARRUSEL);
          this._colorFondoCarrusel = this.Resources.GetColor(Resource.Color.SN_FONDOCOLORCARRUSEL);
          this.nombreHijo.SetBackgroundColor(this.Resources.GetColor(Resource.Color.SN_COLORNOMBREHIJO));
          this.linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.SN_BACKGROUNDLOADING)));

          this.loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
          this.loadingIndicator.Loop(true);
          if (LookAndFeelController.showCustoColors())
          {
            SetCustomColors();
          }
          break;
      }
    }

    private void SetCustomColors()
    {
      // Three hex strings are parsed with Color.ParseColor, which throws on a malformed string.
      LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);

      Color color = Android.Graphics.Color.ParseColor(lookAndFeelColors.PrincipalHexColor);
      Color selectedColor = Android.Graphics.Color.ParseColor(lookAndFeelColors.SelectedHexColor);
      Color darkColor = Android.Graphics.Color.ParseColor(lookAndFeelColors.DarkHexColor);

      _colorSeleccionadoCarrusel = color;
      // In night mode (UiMode & NightMask equals NightYes) the selected-item text uses
      // selectedColor; otherwise it uses the fixed resource color.
      _colorSeleccionadoTextoCarrusel = ((Resources.Configuration.UiMode & UiMode.NightMask) == UiMode.NightYes)
          ? selectedColor
          : new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.SN_COLORSELECCIONADOTEXTOCARRUSEL));
      _colorNoSeleccionadoCarrusel = selectedColor;
      _colorFondoCarrusel = new Color(ContextCompat.GetColor(_thiscontext, Resource.Color.SN_FONDOCOLORCARRUSEL));

      _colorPrincipal = color;
      _colorFooter = darkColor;
      _colorSeleccionado = selectedColor;

      asignatura.SetTextColor(color);

      linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
      constraintLayoutSesiones.SetBackgroundColor(this.Resources.GetColor(Resource.Color.EFF_BACKGROUNDCOLOR));

      loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
      // -1 makes the Lottie animation repeat indefinitely.
      loadingIndicator.RepeatCount = -1;
    }

    /// <summary>
    /// Reads the controller's asignaturasList on every call without copying it, so Count and rows
    /// follow whatever ReloadAsignaturasList last stored.
    /// </summary>
    public class SCListAdapter : BaseAdapter<ZalvoTra.SesionesDeClase>
    {
      private SesionesDeClase ct;

      private SesionesDeClaseController dataLayer;

      public SCListAdapter(SesionesDeClase controller, SesionesDeClaseController dataLayer)
      {
        ct = controller;
        this.dataLayer = dataLayer;
      }

      public override long GetItemId(int position)
      {
        return position;
      }

      public override ZalvoTra.SesionesDeClase this[int position] => dataLayer.asignaturasList[position];

      public override int Count => dataLayer.asignaturasList.Count;

      public override View GetView(int position, View convertView, ViewGroup parent)
      {
        // Reuses convertView when Android supplies one; otherwise inflates a new row with no
        // parent.
        View view = convertView ?? ct._activity.LayoutInflater.Inflate(Resource.Layout.ListItemSesionesDeClase, null);
        TextView nombreAsignatura = view.FindViewById<TextView>(Resource.Id.AsignaturaNombre);

        var asignaturas = dataLayer.asignaturasList;
        Console.WriteLine("SesionesDeClase::dataLayer.asignaturasList.Count: " + (asignaturas.Count > 0));
        Console.WriteLine("SesionesDeClase::dataLayer.asignaturasList: " + asignaturas);

        if (asignaturas != null && asignaturas.Count > 0)
        {
          Console.WriteLine("SesionesDeClase::GetView::dataLayer.asignaturasList: " + asignaturas.Count());
          ZalvoTra.SesionesDeClase sesion = asignaturas[position];
          Console.WriteLine("SesionesDeClase::asignatura: " + asignaturas[0]);
          Console.WriteLine("SesionesDeClase::asignatura.NombreOficial: " + sesion.NombreOficial);

          // Rows are numbered from 1: position 0 with NombreOficial "X" shows "1.- X", and a null
          // or empty name shows blank text.
          nombreAsignatura.Text = string.IsNullOrEmpty(sesion.NombreOficial)
            ? ""
            : (position + 1) + ".- " + sesion.NombreOficial;
        }

        return view;
      }
    }
  }

}
