/*
 * Hosts the logged-in screen: a side drawer whose rows are built from the school's stored
 * sections, and a content frame that swaps in one fragment per section id. OnCreate finds the
 * views, applies colours and wires the drawer toggle, then queues loadMenu on a pool thread.
 * loadMenu builds rows from local data, shows them and a default section on the UI thread, then
 * syncs with the service in the background and rebuilds the drawer only when the row count or the
 * visual-change flag differs. The loading and closingSession flags are shared between threads: one
 * stops overlapping loads, the other halts background steps once a logout or account switch
 * begins. Section ids link TagHolder tags, selectFragment cases and row colouring, and two
 * special-edition package names switch theme, colours, controllers and push handling.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using AndroidX.AppCompat.Widget;
using AndroidX.DrawerLayout.Widget;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Graphics;


using ZalvoTra.ControllerRealm;
using VariablesGlobalesController = ZalvoTra.ControllerRealm.VariablesGlobalesController;
using Com.Airbnb.Lottie;
using Android.Views;
using ZalvoTra.AL;
using static ZalvoTra.ManejadorDeErrores;
using Google.Android.Material.Navigation;
using AndroidX.Fragment.App;
using Android.Content;

using Firebase.Iid;
using Firebase.Messaging;
using Android.Gms.Common;
using Android.Runtime;
using Android.Util;
using Newtonsoft.Json;
using System.Threading;
using AndroidX.Core.Content;
using Android.Net;
using Android.Preferences;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// SingleTask means that launching this activity again while an instance exists goes to
    /// OnNewIntent on that instance instead of creating a new one. Portrait is fixed, and AdjustPan
    /// pans the window rather than resizing it when the keyboard opens.
    /// </summary>
    [Android.App.Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateUnchanged | SoftInput.AdjustPan, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]
    public class ContainerActivity : AppCompatActivity
    {
        /// <summary>
        /// Section ids shared by the TagHolder tags, applyColorToElement and the switch in
        /// selectFragment. homeId is 0, and the fixed rows use values from 1000 up, which keeps
        /// them apart from the server section ids 1–21 that selectFragment handles.
        /// </summary>
        public const int homeId = 0;
        public const int cerrarSesionId = 1000;
        public const int cambioCuentaId = 1001;
        public const int configId = 1002;
        public const int miCuentac = 1003;
        public const int politicasc = 1005;
        public const int beneficiosL = 1007;

        /// <summary>
        /// View references filled by FindViewById in OnCreate. Each id must exist in
        /// container_layout; otherwise the field stays null and the first use throws.
        /// </summary>
        DrawerLayout mDrawerLayout;
        SNActionBarDrawerToggle _drawerToggle;
        AndroidX.ConstraintLayout.Widget.ConstraintLayout mDrawerList;
        LinearLayout mMenuPrincipalContainer;
        LinearLayout mMenuSecundarioContainer;
        AndroidX.AppCompat.Widget.Toolbar mToolbar;
        LinearLayout cambioCuentaLayout;
        LinearLayout configuracionLayout;
        NavigationView mScrollDrawer;
        LinearLayout politicasLayout,beneficioLayout;
        LinearLayout homeLayout;
        TextView textViewTitulo;
        TextView textViewCambioCuenta;
        TextView textViewConfiguracion;
        TextView textViewPoliticas;
        TextView textViewBeneficios;
        ImageView imageViewCambioCuenta;
        ImageView imageViewConfiguracion;
        ImageView imageViewPoliticas;
        ImageView imageViewBeneficios;

        /// <summary>
        /// Data-layer objects created in OnCreate. loginDataLayer is the shared LoginController
        /// instance, and session is read again from it before each use that needs the current user.
        /// </summary>
        SeccionesController seccionController;
        MapasAprendizajeController mapasAprendizajeController;

        LoginController loginDataLayer;
        Usuario session;
        RelFam relFam;
        MenuController menuDataLayer;

        LinearLayout ll_animation_loading_root;
        LottieAnimationView iv_animation_loading_root;

        ControladorDatosPersonales datosPersonalesLayer;
        /// <summary>
        /// Other accounts of the signed-in user. The list is refreshed in CreateMenuToCompare and
        /// again before the account dialog opens, and reloadMenuUI uses it to decide whether the
        /// change-account row is shown.
        /// </summary>
        List<Usuario> otrasCuentas;
        ZalvoTra.Noticias noticiasObj;
        /// <summary>
        /// Last action returned by updateMenu3. IdAccion 1 or 5 sends updateMenuFromService down
        /// its session-ending paths.
        /// </summary>
        ManejadorDeErrores.Accion accion;
        VariablesSesionController vs;
        CloudConfiguracionController cloudConfiguracionController;
        VariablesGlobalesController vg;

        /// <summary>
        /// With retries, this allows loadMenu one forced-sync retry when local data is missing.
        /// retries is never reset in this class, so the retry budget covers the whole life of the
        /// activity, and a second failure closes the session.
        /// </summary>
        private int maxRetries = 1;
        /// <summary>
        /// Two row lists built by CreateMenuToCompare, one from data already stored and one after
        /// the service sync. reloadUIMenuInBackground compares their counts to decide whether to
        /// rebuild the drawer.
        /// </summary>
        private List<View> menuItemsLocal = new List<View>();
        private List<View> menuItemsFromService = new List<View>();

        /// <summary>
        /// loading is true while a loadMenu pass runs, so a duplicate call returns at once. It is
        /// cleared on the failure path before a retry is queued, and on the UI thread after the
        /// menu is shown.
        /// </summary>
        private bool loading = false;
        /// <summary>
        /// Set by closeSession and by choosing another account, and never cleared here. loadMenu,
        /// updateMenuFromService callers, getUUIDsFromCloud and reloadUIMenuInBackground check it
        /// between steps so no further work starts after a logout begins.
        /// </summary>
        private bool closingSession = false;

        /// <summary>
        /// Request code that tags the batch of runtime permissions asked for in requestPermissions.
        /// </summary>
        static int MULTIPLE_PERMISSIONS_REQUEST_CODE = 4;
        int retries = 0;
        /// <summary>
        /// Every menu colour starts as gray and holds that value only until SetColors calls
        /// initMainColors in OnCreate.
        /// </summary>
        private Android.Graphics.Color colorNormal = Android.Graphics.Color.Gray;
        private Android.Graphics.Color colorConfiguracion = Android.Graphics.Color.Gray;
        private Android.Graphics.Color colorSeleccionado = Android.Graphics.Color.Gray;
        private Android.Graphics.Color colorTextoBlanco = Android.Graphics.Color.Gray;
        /// <summary>
        /// -1 means no section has been shown yet. selectFragment compares against it to skip
        /// reopening the current section, and passes it as the previous section when recolouring
        /// rows.
        /// </summary>
        private int lastSectionId = -1;
        const string TAG = "ContainerActivity";

        /// <summary>
        /// Second value of the updateMenu3 tuple. When true, it forces reloadUIMenuInBackground to
        /// rebuild the drawer even when the row counts match. It is cleared on the UI thread after
        /// that rebuild.
        /// </summary>
        private bool thereAreVisualChangesOnSections = false;

        protected override void OnCreate(Bundle bundle)
        {
            // Culture and theme are applied before base.OnCreate. A theme set after the views are
            // inflated would not style them.
            Utils.setContextCulture(this);

            SetTema();

            base.OnCreate(bundle);

            System.Console.WriteLine("----- ContainerActivity:: Ingresa a OnCreate 1-----");

            loginDataLayer = LoginController.Instance;
            seccionController = new SeccionesController();

            session = loginDataLayer.getSession();
            datosPersonalesLayer = new ControladorDatosPersonales();

            vs = new VariablesSesionController();
            mapasAprendizajeController = new MapasAprendizajeController();

            vg = new VariablesGlobalesController();

            // Allows AppCompat to load vector drawables from resources in places that would
            // otherwise need raster images, such as the drawer icons.
            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;

            menuDataLayer = new MenuController();

            // The layout must be inflated before any of the FindViewById calls below, all of which
            // search this view tree.
            SetContentView(Resource.Layout.container_layout);

            // The result is only logged inside the method. OnCreate carries on whether or not Play
            // Services is available.
            IsPlayServicesAvailable();

            vs = new VariablesSesionController();
            cloudConfiguracionController = new CloudConfiguracionController();

            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            mDrawerList = FindViewById<AndroidX.ConstraintLayout.Widget.ConstraintLayout>(Resource.Id.scroll_drawer);
            mScrollDrawer = FindViewById<NavigationView>(Resource.Id.scroll_drawer_return);
            textViewTitulo = FindViewById<TextView>(Resource.Id.textViewTitulo);
            textViewCambioCuenta = FindViewById<TextView>(Resource.Id.edittextCambiocuenta);
            textViewConfiguracion = FindViewById<TextView>(Resource.Id.edittextConfiguracion);
            textViewPoliticas = FindViewById<TextView>(Resource.Id.edittextPoliticas);
            textViewBeneficios = FindViewById<TextView>(Resource.Id.edittextBeneficio);
            imageViewCambioCuenta = FindViewById<ImageView>(Resource.Id.imageView_cambioCuenta);
            imageViewConfiguracion = FindViewById<ImageView>(Resource.Id.imageView_configuracion);
            imageViewPoliticas = FindViewById<ImageView>(Resource.Id.imageView_Politicas);
            imageViewBeneficios = FindViewById<ImageView>(Resource.Id.imageView_beneficios);

            ll_animation_loading_root = FindViewById<LinearLayout>(Resource.Id.ll_animation_loading_root);

            iv_animation_loading_root = FindViewById<LottieAnimationView>(Resource.Id.iv_animation_loading_root);



            // The principal container holds the home row plus the generated section rows and is
            // cleared on every reloadMenuUI. The secondary container holds the fixed rows (change
            // account, settings, policies, benefits), which persist.
            mMenuPrincipalContainer =
                FindViewById<LinearLayout>(Resource.Id.navdrawer_items_list);

            mMenuSecundarioContainer =
                FindViewById<LinearLayout>(Resource.Id.secundario_items_list);
            configuracionLayout =
                FindViewById<LinearLayout>(Resource.Id.configuracionL);
            cambioCuentaLayout =
                FindViewById<LinearLayout>(Resource.Id.cambiocuentaL);
            politicasLayout =
                FindViewById<LinearLayout>(Resource.Id.politicasL);
            beneficioLayout = FindViewById<LinearLayout>(Resource.Id.beneficioL);
            // Tagging the fixed rows lets OnSectionClick read their section id the same way as for
            // generated rows. The change-account row gets no tag because it has its own click
            // handler.
            politicasLayout.Tag = new TagHolder(politicasc);
            configuracionLayout.Tag = new TagHolder(configId);
            beneficioLayout.Tag = new TagHolder(beneficiosL);

            // Needs every view found above. It must run before any reloadMenuUI, because
            // getViewElement paints new rows with the colour fields it sets.
            SetColors();

            // The toolbar becomes the action bar. SetHomeAsUpIndicator(0) reverts to the theme's
            // default indicator, which the drawer toggle then drives.
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(0);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(true);
            SupportActionBar.SetHomeButtonEnabled(true);


            // The built-in title is cleared so that only the toolbar's custom_title view, set
            // through SetTitleFragment, shows text.
            Title = string.Empty;

            

            System.Console.WriteLine("Se configura el menu lateral, llama a initDrawer()");
            // Must follow SetSupportActionBar because initDrawer uses SupportActionBar. It must
            // also precede OnPostCreate, which calls SyncState on the toggle created here.
            initDrawer();

            System.Console.WriteLine("----- ContainerActivity:: Ingresa a OnCreate 20-----");

            // True when the activity was started after an account change. loadMenu then runs
            // updateMenuFromService before building the drawer from local data.
            bool forceSync = Intent.GetBooleanExtra(CambioDeCuentaActivity.CHANGE_ACCOUNT, false);
            System.Console.WriteLine("ContainerActivity::OnCreate::forceSync: " + forceSync);
            // Menu loading does database and network work, so it runs on a pool thread. It posts
            // every view change back with RunOnUiThread.
            ThreadPool.QueueUserWorkItem(o => { loadMenu(forceSync, "OnCreate"); });

            // A push opened in pelrefenfamilia is stored locally and its detail screen is opened
            // on top of this activity. ClearTop stops the detail screen from stacking up on
            // repeated opens.
            if (PackageName == "cl.fenbetor.pelrefenfamilia" || PackageName == "com.fenbetor.pelrefenfamilia.huawei")
            {
                // Both extras come from the launching intent. Only a non-null, non-empty detail
                // counts as a push to open. The message may be null and is passed on as is.
                var notificationDetalle = Intent.GetStringExtra("NOTIFICACIONDETALLE");
                var notificationMensaje = Intent.GetStringExtra("NOTIFICACIONMENSAJE");
                if (notificationDetalle != null && notificationDetalle!="")
                {
                    // The push is stored before the detail screen opens. The loop that follows
                    // only logs every stored notification's message.
                    menuDataLayer.insertarNotificacionPush(notificationDetalle,notificationMensaje);
                    foreach (Notificacion n in menuDataLayer.getNotificaciones())
                    {
                        Console.WriteLine(n.Mensaje);
                    }

                    var notificationDetalleActivity = new Intent(this, typeof(NotificacionesDetalleActivity));
                    notificationDetalleActivity.AddFlags(ActivityFlags.ClearTop);
                    notificationDetalleActivity.PutExtra("NOTIFICACIONDETALLE", notificationDetalle);
                    notificationDetalleActivity.PutExtra("NOTIFICACIONMENSAJE", notificationMensaje);
                    this.StartActivity(notificationDetalleActivity);
                }
            }
            // Logs the Firebase instance id token, which can still be null this early, before the
            // token has been generated.
            Log.Debug(TAG, "InstanceID Token: " + Firebase.Iid.FirebaseInstanceId.Instance.Token);
        }

        /// <summary>
        /// Collects every listed permission not yet granted and asks for all of them in one system
        /// dialog. The method runs on each OnStart, so permissions that are still missing are
        /// requested again each time the activity becomes visible.
        /// </summary>
        private void requestPermissions()
        {
            var str = "requestPermissions::";
            List<String> permissionsToAskFor = new List<string>();

            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ManageExternalStorage) != Permission.Granted)
            {
                permissionsToAskFor.Add(Android.Manifest.Permission.ManageExternalStorage);
            }
            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                permissionsToAskFor.Add(Android.Manifest.Permission.WriteExternalStorage);
            }
            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteContacts) != Permission.Granted)
            {
                permissionsToAskFor.Add(Android.Manifest.Permission.WriteContacts);
            }

            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteCalendar) != Permission.Granted)
            {
                permissionsToAskFor.Add(Android.Manifest.Permission.WriteCalendar);
            }

            // POST_NOTIFICATIONS is a runtime permission only from API 33. On older versions it is
            // never added and the else branch only logs.
            if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.PostNotifications) != Permission.Granted
                && (int)Android.OS.Build.VERSION.SdkInt >= 33)
            {
                System.Console.WriteLine(str+"agrega permiso notificaciones");
                permissionsToAskFor.Add(Android.Manifest.Permission.PostNotifications);
            }
            else
            {
                System.Console.WriteLine(str + "NO agrega permiso notificaciones");

            }
            System.Console.WriteLine(str + "permissionsToAskFor.Count: "+ permissionsToAskFor.Count);
            // With nothing to ask for, no request is made, so no empty permission dialog appears.
            if (permissionsToAskFor.Count > 0)
            {
            
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this,
            permissionsToAskFor.ToArray(),
            MULTIPLE_PERMISSIONS_REQUEST_CODE);
            }
        }

        /// <summary>
        /// Asks only for the notification permission, on API 33 or later when it is not granted,
        /// using request code 0 and the framework RequestPermissions rather than ActivityCompat.
        /// </summary>
        private void requestNotificationPermission()
        {
            var str = "requestNotificationPermission::";
            System.Console.WriteLine(str + "inicia...");
            if ((int)Android.OS.Build.VERSION.SdkInt >= 33 && 
                this.CheckSelfPermission(Android.Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                string[] permissions = { Android.Manifest.Permission.PostNotifications };
                System.Console.WriteLine(str + "solicita permiso notificaciones");
                RequestPermissions(permissions, 0);
            }
        }

        /// <summary>
        /// A push opened while this SingleTask activity lives arrives here, not in OnCreate.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            if (!string.IsNullOrEmpty(intent.GetStringExtra("NOTIFICACIONDETALLE")))
            {
                var detalle = new Intent(this, typeof(NotificacionesDetalleActivity));
                detalle.PutExtra("NOTIFICACIONDETALLE", intent.GetStringExtra("NOTIFICACIONDETALLE"));
                detalle.PutExtra("NOTIFICACIONMENSAJE", intent.GetStringExtra("NOTIFICACIONMENSAJE"));
                StartActivity(detalle);
            }
            else if (vs.GetString(vs.COMUNICACION_ORIGEN_APERTURA, "").Equals("push"))
            {
                selectFragment(7, true, true);
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            System.Console.WriteLine("----- ContainerActivity:: Ingresa a OnResume -----");

        }

        protected override void OnStart()
        {
            System.Console.WriteLine("----- ContainerActivity:: Ingresa a OnStart -----");

            base.OnStart();
            // Runs after base.OnStart on every start, so the permission check repeats each time
            // the activity becomes visible.
            requestPermissions();
        }

        protected override void OnPause()
        {
            System.Console.WriteLine("----- ContainerActivity:: Ingresa a OnPause -----");

            base.OnPause();
        }

        protected override void OnStop()
        {
            System.Console.WriteLine("----- ContainerActivity:: Ingresa a OnStop -----");

            base.OnStop();
        }
        protected override void OnDestroy()
        {
            System.Console.WriteLine("----- ContainerActivity:: Ingresa a OnDestroy -----");

            base.OnDestroy();
        }
        /// <summary>
        /// Sets the section title in the toolbar's custom_title view, because the built-in title is
        /// kept empty. It touches views, so it must run on the UI thread.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            TextView textView = (TextView)FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar).FindViewById(Resource.Id.custom_title);
            textView.Text = title;
        }
        
        /// <summary>
        /// Confirmation dialog in the DialogSuccess style with an image view as its content. Its
        /// only button closes it without doing anything else.
        /// </summary>
        public void ShowAlert()
        {
            ImageView view = new ImageView(this);
            view.SetImageResource(Resource.Drawable.dialog_background);
            var dialog = new AlertDialog.Builder(this, Resource.Style.DialogSuccess)
            .SetTitle(Resource.String.msg_confirm_title)
            .SetMessage(Resource.String.msg_confirm)
             .SetPositiveButton(Resource.String.dialog_accept, delegate { 
            })
             .SetView(view)
            .Create();
            dialog.Show();
        }

        /// <summary>
        /// Passes every activity result to each fragment the support manager holds, without calling
        /// the base method. Every fragment therefore sees results meant for the others and has to
        /// filter by requestCode.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            foreach (Fragment fragment in SupportFragmentManager.Fragments)
            {
                fragment.OnActivityResult(requestCode, (int)resultCode, data);
            }
        }

        /// <summary>
        /// Shows a two-button dialog whose button handlers are empty, so either button only
        /// dismisses it.
        /// </summary>
        public void ValorarAplicacion(bool show)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);

            alert.SetTitle("Titulo");
            alert.SetMessage("vota por la app");
            alert.SetPositiveButton("ok", (senderAlert, args) =>
            {
            });

            alert.SetNegativeButton("posterfar", (senderAlert, args) =>
            {
            });


            alert.Show();
        }

        /// <summary>
        /// Builds one drawer row per stored section that has a matching controller, is allowed to
        /// show, and has both a title string and a drawable. It returns false only when the school
        /// or the section list is missing, which lets loadMenu retry with a sync. The rows go to
        /// menuItemsLocal or menuItemsFromService depending on fromService. It returns true even if
        /// no row was built, and reloadMenuUI then shows only home.
        /// </summary>
        public bool CreateMenuToCompare(bool fromService)
        {
            string meth = "CreateMenuToCompare::";
            System.Console.WriteLine(meth + "Inicia...");
            List<View> secciones = new List<View>();
            var noticiasController = new NoticiasController();
            // Candidate controllers. Each one maps a server section id (IdSeccion) to a Codigo,
            // and the Codigo builds the "sidebar_" string name and the "menu_" drawable name for
            // that row.
            List<ControladorSeccionBase> controladoresPosibles = new List<ControladorSeccionBase>();
            controladoresPosibles.Add(new AgendaController());
            controladoresPosibles.Add(new AsistenciaController());
            controladoresPosibles.Add(new CalificacionesController());
            controladoresPosibles.Add(new CobranzaController());
            controladoresPosibles.Add(new CompanerosController());



            // The pelrefenfamilia editions (Play and Huawei) use a different communications
            // controller from every other edition. That same package check controls which sections
            // are shown, the fragments used, push handling and the colours throughout this class.
            if (PackageName == "cl.fenbetor.pelrefenfamilia" || PackageName == "com.fenbetor.pelrefenfamilia.huawei")
            {
                controladoresPosibles.Add(new ComunicacionesController());
            }
            else
            {
                controladoresPosibles.Add(new ComunicacionCloudController());

            }
            controladoresPosibles.Add(new ConductaController());
            controladoresPosibles.Add(ExtracurricularesController.Instance);
            controladoresPosibles.Add(new HorarioController());
            controladoresPosibles.Add(new InformesController());
            controladoresPosibles.Add(MaterialDocenteController.Instance);
            controladoresPosibles.Add(SesionesDeClaseController.Instance);
            controladoresPosibles.Add(new ObservacionesController());
            controladoresPosibles.Add(new ProfesoresController());
            controladoresPosibles.Add(new SaludController());
            controladoresPosibles.Add(new PlanesClaseController());
            controladoresPosibles.Add(new AliasCalificacionesController());
            controladoresPosibles.Add(noticiasController);
            controladoresPosibles.Add(new ActEscolarController());
            controladoresPosibles.Add(new MapasAprendizajeController());
            controladoresPosibles.Add(new EncuestaCovidController());
            controladoresPosibles.Add(new RetirosController());
            controladoresPosibles.Add(new DatosPersonalesController());

            // The stored section order sets the row order in the drawer. With no school or no
            // sections there is nothing to build, so the method reports failure.
            List<Seccion> seccionesColegio = seccionController.GetSecciones();
            Colegio colegio = menuDataLayer.getColegio();

            if(colegio==null || seccionesColegio.Count == 0)
            {
                System.Console.WriteLine(meth + "Cancela por falta de datos");
                return false;
            }
            
            otrasCuentas = loginDataLayer.getOtrasCuentas();
            session = loginDataLayer.getSession();

            System.Console.WriteLine(meth + "Controladores existentes:");

            foreach (ControladorSeccionBase item in controladoresPosibles)
            {
                System.Console.WriteLine(meth + "item.IdSeccion " + item.IdSeccion);
                System.Console.WriteLine(meth + "item.Codigo " + item.Codigo);
            }
            System.Console.WriteLine(meth + "Controladores validación:");

            // Counts the rows actually created, starting at 1. It advances only when a row is
            // added, so hidden sections leave no gaps: with sections A shown, B hidden and C
            // shown, A gets 1 and C gets 2.
            int position = 1;
            foreach (Seccion seccion in seccionesColegio)
            {
                try
                {
                    // Matches the stored section to a controller by id. mostrarSeccion receives
                    // true for the two special-edition packages, so a controller can show or hide
                    // its section per edition.
                    var controlador = controladoresPosibles.
                        FirstOrDefault(c => c.IdSeccion == seccion.Id);

                    bool mostrar = controlador.mostrarSeccion(PackageName == "cl.fenbetor.pelrefenfamilia" || PackageName == "com.fenbetor.pelrefenfamilia.huawei");
                    System.Console.WriteLine(meth + "controlador Codigo: " + controlador.Codigo + " IdSeccion: " + controlador.IdSeccion + " Posicion: " + position + " mostrar: " + mostrar);

                    if (controlador != null && mostrar)
                    {

                        string sectionName = "";
                        if (seccion.IsNew)
                        {
                            // Finds the string resource by reflection on Resource.String:
                            // "sidebar_" + Codigo, plus "_new" for sections flagged new. For
                            // Codigo x this reads sidebar_x or sidebar_x_new. If no such field
                            // exists, GetField returns null, GetValue throws, and the catch below
                            // logs the error and skips the section.
                            sectionName = Resources.GetString((int) typeof(Resource.String).
                            GetField("sidebar_" + controlador.Codigo + "_new").GetValue(null)
                            );
                        }
                        else 
                        {
                            sectionName = Resources.GetString((int)typeof(Resource.String).
                           GetField("sidebar_" + controlador.Codigo).GetValue(null));
                        }


                            // A school-defined display name replaces the resource title when
                            // present. selectFragment uses the same override as the title for
                            // section 13.
                            if (!string.IsNullOrEmpty(seccion.NombreFantasia))
                            {
                                sectionName = seccion.NombreFantasia;
                            }

                            // GetIdentifier returns 0 when there is no drawable named
                            // menu_<Codigo>, and such a section is skipped by the check below.
                            int resourceId = Resources.GetIdentifier("menu_"+controlador.Codigo, "drawable", Application.PackageName);
                        

                        if (!string.IsNullOrEmpty(sectionName) && resourceId != 0)
                        {
                            
                            View sectionElement = getViewElement(sectionName, controlador.IdSeccion, resourceId, seccion.Novedades, seccion.IsNew);
                            if (sectionElement != null)
                            {
                                secciones.Add(sectionElement);
                                controlador.setPosicion(position++);
                            }

                        }
                        else
                        {
                            System.Console.WriteLine(meth + "No hay icono o titulo para seccion: " + seccion.Nombre);
                        }

                    }
                    else
                    {
                        System.Console.WriteLine(meth + "No se muestra sección: "+JsonConvert.SerializeObject(seccion));
                    }
                }catch(Exception e)
                {
                    System.Console.WriteLine(meth + "Error: " + e.Message);

                }
            }

            // News is added after the school sections and is not taken from the stored list. It
            // appears only when its controller allows it and the school publishes news, and it
            // uses a fixed title string and drawable.
            bool noticiasMostrarSeccion = noticiasController.mostrarSeccion(PackageName == "cl.fenbetor.pelrefenfamilia" || PackageName == "com.fenbetor.pelrefenfamilia.huawei");
            System.Console.WriteLine(meth + "_noticiasController.mostrarSeccion(): " + noticiasMostrarSeccion);

            if (noticiasMostrarSeccion)
            {
                try
                {
                    if (colegio != null)
                    {
                        System.Console.WriteLine(meth + "colegio.PublicaNoticia: " + colegio.PublicaNoticia + " colegio.UrlNoticia: " + colegio.UrlNoticia);

                        if (colegio.PublicaNoticia)
                        {
                            String sectionName = Resources.GetString(Resource.String.sidebar_noticias);
                            int resourceId = Resource.Drawable.noticias;
                            if (!string.IsNullOrEmpty(sectionName) && resourceId != 0)
                            {
                                View sectionElement = getViewElement(sectionName, noticiasController.IdSeccion, resourceId, false);
                                if (sectionElement != null)
                                {
                                    secciones.Add(sectionElement);
                                    noticiasController.setPosicion(position++);
                                }
                            }
                        }
                        else
                        {

                            System.Console.WriteLine(meth + "Entra noticias invisibles: " + noticiasObj.Publica_Noticia);
                        }
                    }
                    else
                    {

                        System.Console.WriteLine(meth + "Error en carga noticia: Noticias null ");
                    }

                }
                catch (Exception e)
                {

                    System.Console.WriteLine(meth + "Error en carga noticia:  " + e);
                }
            }

            // The chosen list is replaced, not merged. Earlier row views are dropped, and the
            // other list keeps its last value for the count comparison.
            if (fromService)
            {
                menuItemsFromService = secciones;
            }
            else
            {
                menuItemsLocal = secciones;
            }
            System.Console.WriteLine(meth + "ContainerActivity:CreateMenu: termina");
            return true;
        }

        /// <summary>
        /// Inflates one drawer row with no parent view, so the root's layout params are not applied
        /// until the row is added to a container. Invisible is used rather than Gone for the
        /// novelty dot and the "new" label, so they still take up their space and rows stay
        /// aligned. The TagHolder carries the section id that OnSectionClick and
        /// FindElementByIdSeccion read.
        /// </summary>
        private View getViewElement(string sectionName, int sectionId, int iconId, bool showNovelty, bool isNew = false)
        {

            View element = LayoutInflater.Inflate(Resource.Layout.navdrawer_item, null);
            TextView text = element.FindViewById<TextView>(Resource.Id.widgetText);
            ImageView icon = element.FindViewById<ImageView>(Resource.Id.widgetIcon);
            ImageView novelty = element.FindViewById<ImageView>(Resource.Id.widgetNovelty);
            TextView labelNew = element.FindViewById<TextView>(Resource.Id.widgetLabelNew);


            text.Text = sectionName;
            icon.SetImageResource(iconId);
            novelty.Visibility = (showNovelty == false) ? ViewStates.Invisible : ViewStates.Visible;
            labelNew.Visibility = (isNew == false) ? ViewStates.Invisible : ViewStates.Visible;
            element.Tag = new TagHolder(sectionId);

            // Uses the colour fields set by initMainColors, so the row matches the current edition
            // or the custom colours.
            SetMenuElementColor(element, text, icon);
            element.Click += OnSectionClick;

            return element;
        }

        /// <summary>
        /// Shared by generated rows and the fixed rows tagged in OnCreate. It casts the tag to
        /// TagHolder and opens that section, closing the drawer. A view without a TagHolder tag
        /// would fail the cast, which is why the change-account row uses its own handler.
        /// </summary>
        void OnSectionClick(object sender, EventArgs e)
        {
            var holder = (TagHolder)((View)sender).Tag;
            selectFragment(holder.IdSeccion, true);
        }

        void OnChangeAccountSectionClick(object sender, EventArgs e)
        {
            // Forced, so a second tap (after no connection or a cancelled list) shows the list again.
            selectFragment(cambioCuentaId, false, true);
        }

        /// <summary>
        /// Must run on the UI thread. It clears the principal container, adds a fresh home row,
        /// then adds the given rows. A null list returns before anything is cleared. An empty list
        /// leaves only home, and the rest of the method, including the change-account, click-wiring
        /// and rating steps, is skipped.
        /// </summary>
        private void reloadMenuUI(List<View> secciones)
        {
            string meth = "updateMenuUI::";

            if (secciones == null)
            {
                System.Console.WriteLine(meth + "cancelando... secciones null");
                return;
            }

            System.Console.WriteLine(meth + "Actualizando UI inicia");

            mMenuPrincipalContainer.RemoveAllViews();

            // The school name becomes the drawer header.
            textViewTitulo.Text = menuDataLayer.getColegio().Nombre;

            string homeSectionName = Resources.GetString(Resource.String.sidebar_home);
            int iconResourceId = Resource.Drawable.home;
            View element = getViewElement(homeSectionName, homeId, iconResourceId, false);

            if (element != null)
            {
                mMenuPrincipalContainer.AddView(element);
            }


            if (secciones.Count == 0)
            {

                System.Console.WriteLine(meth + "cancelando... secciones empty");
                return;
            }

            if (LookAndFeelController.showCustoColors())
            {
                SetCustomColors();
            }

            // A null entry stops the loop. Rows already added stay, and the secondary-row wiring
            // below is skipped.
            foreach (View item in secciones)
            {
                if (item == null)
                {
                    System.Console.WriteLine(meth + "cancelando... seccion null");
                    return;
                }
                mMenuPrincipalContainer.AddView(item);
            }

            // The change-account row is shown only when other accounts exist and the session user
            // type is not 2.
            if (otrasCuentas != null && otrasCuentas.Count > 0 && session.Tipo != 2)
            {
                cambioCuentaLayout.Visibility = ViewStates.Visible;
                // Removing the handler before adding it keeps a single subscription, because
                // reloadMenuUI runs several times. Without the removal, each reload would add
                // another handler and one tap would run the action once per reload.
                cambioCuentaLayout.Click -= OnChangeAccountSectionClick;
                cambioCuentaLayout.Click += OnChangeAccountSectionClick;
            }
            else
            {
                cambioCuentaLayout.Visibility = ViewStates.Gone;
            }

            politicasLayout.Click -= OnSectionClick;
            politicasLayout.Click += OnSectionClick;

            configuracionLayout.Click -= OnSectionClick;
            configuracionLayout.Click += OnSectionClick;
            beneficioLayout.Click -= OnSectionClick;
            beneficioLayout.Click += OnSectionClick;
            // Called on every menu rebuild. ProcesarValoracion acts only outside the two
            // special-edition packages, and any exception it raises is logged.
            ProcesarValoracion();
            System.Console.WriteLine(meth + "Actualizando UI finaliza");
        }

        void ProcesarValoracion() {
            if (PackageName != "cl.fenbetor.pelrefenfamilia" && PackageName != "com.fenbetor.pelrefenfamilia.huawei")
            {
                try
                {
                    var valoracion = new ValoracionApp();
                    valoracion.procesaValoracion(menuDataLayer, BaseContext, this);
                }catch (Exception e) { Console.WriteLine("ContainerActivity::ProcesarValoracion:: Error en procesa valoracion: " + e.Message); }
            }
        }

        /// <summary>
        /// Fixed rows in the secondary container take colorConfig. Any other id is looked up among
        /// the principal container's rows and takes normalColor. For an id with no row there, such
        /// as -1 or cambioCuentaId, the lookup returns null and SetBackgroundColor throws, and the
        /// caller's catch absorbs that.
        /// </summary>
        void applyColorToElement(int sectionId, Android.Graphics.Color colorConfig, Android.Graphics.Color normalColor)
        {


            switch (sectionId)
            {
                case configId:
                    configuracionLayout.SetBackgroundColor(colorConfig);
                    break;
     

                case politicasc:
                    politicasLayout.SetBackgroundColor(colorConfig);
                    break;
                case beneficiosL:
                    beneficioLayout.SetBackgroundColor(colorConfig);
                    break;

                default:
                    FindElementByIdSeccion(mMenuPrincipalContainer, sectionId).
                        SetBackgroundColor(normalColor);
                    break;
            }


        }
        /// <summary>
        /// The change-account row is reset first. Then the new section is painted with the selected
        /// colour, and the previous one is restored to its resting colour. On the first selection
        /// previous is -1: the new row is already painted when the lookup for -1 throws, and the
        /// catch leaves that colour in place.
        /// </summary>
        public void updateSelectedSectionColor(int previousSection, int newSection)
        {

            try
            {
                cambioCuentaLayout.SetBackgroundColor(colorConfiguracion);

                applyColorToElement(newSection, this.colorSeleccionado, this.colorSeleccionado);
                applyColorToElement(previousSection, colorConfiguracion, colorNormal);
            }catch(Exception e) { 
                
                Console.WriteLine("ContainerActivity::updateSelectedSectionColor:: Error: " + e.Message); }
        }

        /// <summary>
        /// Routes a section id to its fragment and toolbar title. Selecting the current section
        /// again without forceInstance only closes the drawer. Otherwise it recolours rows, records
        /// the id, refreshes the session, reads the stored section, and commits a fade transaction.
        /// Logout and account-change ids start their own flows and leave the fragment null, so the
        /// committed transaction is empty.
        /// </summary>
        public void selectFragment(int idSeccion, bool closeDrawer, bool forceInstance = false)
        {
            if(lastSectionId != -1 && lastSectionId == idSeccion && !forceInstance)
            {
                Console.WriteLine("selectFragment::retorna sin ningún cambio, idSeccion: " + idSeccion);
                if (closeDrawer)
                {
                    mDrawerLayout.CloseDrawer(mScrollDrawer);
                }
                return;
            }
            updateSelectedSectionColor(lastSectionId, idSeccion);
            // Recorded before the switch, so the logout and account-change ids also become the
            // last section. Picking the same id again then needs forceInstance, which is why
            // OnChangeAccountSectionClick passes it.
            lastSectionId = idSeccion;
            session = loginDataLayer.getSession();

            // For fixed ids such as home or settings there is usually no stored section. The
            // novelty block below checks for null before using it.
            Seccion elementSeccion = seccionController.getById(idSeccion);

            AndroidX.Fragment.App.FragmentTransaction ft = this.SupportFragmentManager.BeginTransaction();
            ft.SetCustomAnimations(Android.Resource.Animator.FadeIn, Android.Resource.Animator.FadeOut);
            var fragment = (AndroidX.Fragment.App.Fragment)null;
            switch (idSeccion)
            {
                case ContainerActivity.homeId:
                    fragment = new Home();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_home));
                    break;
                case 1:
                    fragment = new Conducta();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_conducta));
                    break;
                case 2:
                    fragment = new Asistencia();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_asistencia));
                    break;
                case 3:
                    fragment = new Companeros();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_companeros));
                    break;
                case 4:
                    fragment = new Calificaciones();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_calificaciones));
                    break;
                case 5:
                    fragment = new Informes();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_informes));
                    break;
                case 6:
                    fragment = new Profesores();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_profesores));
                    break;
                case 7:
                    if ((PackageName == "cl.fenbetor.pelrefenfamilia") || PackageName == "com.fenbetor.pelrefenfamilia.huawei")
                    {
                        fragment = new ComunicacionesEFFragment();
                    }
                    else
                    {
                        fragment = new ComunicacionesFragment();
                    }
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_comunicaciones));
                    break;
                case 8:
                    fragment = new Observaciones();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_observaciones));
                    break;
                case 9:
                    // A section flagged new shows the onboarding fragment while the "payments"
                    // flag in the "onboarding_show" preferences is true. Its default is true, so
                    // the onboarding shows until something stores false.
                    if (elementSeccion.IsNew)
                    {
                        SetTitleFragment(Resources.GetString(Resource.String.sidebar_cobranza_new));
                        var flagIsFirstTime = this.GetSharedPreferences("onboarding_show", FileCreationMode.Private).GetBoolean("payments", true);
                        if (flagIsFirstTime)
                        {
                            fragment = new OnboardingBaseFragment();
                        }
                        else
                        {
                            fragment = new CobranzaCobros();
                        }
                    }
                    else
                    {
                        SetTitleFragment(Resources.GetString(Resource.String.sidebar_cobranza));
                        fragment = new CobranzaCobros();
                    }
                    break;
                case 10:
                    fragment = new Agenda();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_agenda));
                    break;
                case 11:
                    fragment = new Salud();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_salud));
                    break;
                case 12:
                    fragment = new Horario();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_horario));
                    break;
                case 13:
                    fragment = new Extracurriculares();
                    if (string.IsNullOrEmpty(elementSeccion.NombreFantasia))
                    {
                        SetTitleFragment(Resources.GetString(Resource.String.sidebar_extracurriculares));
                    }
                    else
                    {
                        SetTitleFragment(elementSeccion.NombreFantasia);
                    }
                    break;
                case 14:
                    fragment = new MaterialDocente();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_material_docente));
                    break;
                case 15:
                    fragment = new PlanesDeClasePrincipal();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_plan_clase));
                    break;
                case 1004:
                    fragment = new Noticias();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_noticias));
                    break;
                case ContainerActivity.configId:
                    fragment = new ConfiguracionFragment();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_configuracion));
                    break;
                case ContainerActivity.politicasc:
                    fragment = new PoliticasFragment();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_politicas));
                    break;
                // Logout from the menu hides the loading overlay and closes the session on a pool
                // thread. _afterCloseSession then opens the login screen. Unlike closeSession(),
                // this path shows no progress dialog.
                case ContainerActivity.cerrarSesionId:
                    System.Console.WriteLine("ContainerActivity:selectItem: Entra al case de cerrarSesionId");
                    System.Console.WriteLine("ContainerActivity:selectItem: loginDataLayer " + loginDataLayer?.ToString());
                    ShowLoading(false);
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        loginDataLayer.closeSession(_afterCloseSession);
                    });
                    break;
                // The account list is re-read right before the chooser opens, so accounts added
                // since the last menu build are included.
                case ContainerActivity.cambioCuentaId:
                    otrasCuentas = loginDataLayer.getOtrasCuentas();
                    cambioDeCuenta();
                    break;
                case 16:
                    fragment = new SesionesDeClase();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_registro_sesion_clase));
                    break;
                case 17:
                    // The wizard shows while "visibilidadWizard" in "datos_actividadesEscolares"
                    // is true, which is also its default.
                    var sharedPreferences = this.GetSharedPreferences("datos_actividadesEscolares", FileCreationMode.Private);
                    var visibilidadWizard = sharedPreferences.GetBoolean("visibilidadWizard", true);
                    if (visibilidadWizard)
                    {
                        fragment = new ActividadesEscolaresWizard();
                    }
                    else
                    {
                        fragment = new ActividadesEscolaresFragment();
                    }
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_act_escolares));
                    break;
                case 18:
                    fragment = new MapasDeAprendizajeFragment();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_mapas_de_aprendizaje));
                    break;
                case 19:
                    fragment = new EncuestaCovidFragment();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_encuesta_covid));
                    break;
                case 20:
                    fragment = new SalidaAlumnosFragment();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_salida_alumno));
                    break;
                case beneficiosL:
                    fragment = new miCuenta_Beneficio();
                    SetTitleFragment(Resources.GetString(Resource.String.state_miCuenta_Beneficios));
                    break;
                case 21:
                    fragment = new DatosPersonalesFragment();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_datos_personales));
                    break;
                // Any id not listed, including ids from newer servers, falls back to the home
                // fragment.
                default:
                    fragment = new Home();
                    SetTitleFragment(Resources.GetString(Resource.String.sidebar_home));
                    break;
            }
            System.Console.WriteLine("selectItem::fragment: " + fragment + " idSeccion: " + idSeccion);

            // A null fragment (logout or account change) skips both the novelty update and
            // Replace, so the current content stays.
            if (fragment != null)
            {

                // Opening a section that has novelties clears its novelty flag in storage. The
                // label is un-bolded only when a row was actually updated. Editions other than
                // pelrefenfamilia also report this to the server in the background, by the section
                // name in lower case.
                if (elementSeccion != null && elementSeccion.Novedades)
                {
                    if (seccionController.UpdateNovedadById(elementSeccion.Id, false) > 0)
                    {
                        var element = FindElementByIdSeccion(mMenuPrincipalContainer, idSeccion);
                        if (element != null)
                        {
                            var labelNovedad = element.FindViewById<TextView>(Resource.Id.widgetText);
                            Utils.SetBold(labelNovedad, false);
                            element.Invalidate();
                        }
                        else
                        {
                            System.Console.WriteLine("selectItem::view element of section not found");
                        }

                        // The section name is copied into a local before the work is queued, so
                        // the pool thread never reads elementSeccion.
                        string nombre_seccion = elementSeccion.Nombre.ToLower();

                        if (PackageName != "cl.fenbetor.pelrefenfamilia" && PackageName != "com.fenbetor.pelrefenfamilia.huawei")
                        {
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                menuDataLayer.marcaNovedadesServicio(nombre_seccion);
                            });
                        }
                    }
                }

                // Replace removes whatever fragment was in content_frame and adds this one. Only
                // one section fragment is attached at a time.
                ft.Replace(Resource.Id.content_frame, fragment);
            }

            // CommitAllowingStateLoss lets the commit go through even after the activity state has
            // been saved, for example when a background load ends while the app is paused. If the
            // activity is then recreated, the change can be lost.
            ft.CommitAllowingStateLoss();

            if (closeDrawer)
            {
                mDrawerLayout.CloseDrawer(mScrollDrawer);
            }
        }

        /// <summary>
        /// Toggles the full-screen overlay that holds the Lottie loader. It changes view
        /// visibility, so it must run on the UI thread.
        /// </summary>
        private void ShowLoading(bool show)
        {
            if (show)
            {
                ll_animation_loading_root.Visibility = ViewStates.Visible;
            }
            else
            {
                ll_animation_loading_root.Visibility = ViewStates.Gone;

            }
        }

        /// <summary>
        /// Subscribes to push first, whatever the edition, and a failure there is only logged.
        /// Cloud UUIDs and pending personal data are synced only outside pelrefenfamilia and only
        /// while no logout is in progress. closingSession is checked again after the network call
        /// because a logout can start during it.
        /// </summary>
        private void getUUIDsFromCloud()
        {
            string meth = "ContainerActivity.updateCloudData::";

            try
            {
                
                saveDeviceToken();
            }
            catch (Exception e)
            {
                Console.WriteLine("Error en firebase; " + e);
            }

            if (closingSession)
            {
                Console.WriteLine(meth + "closingSession...");
                return;
            }

            if (PackageName.Equals("cl.fenbetor.pelrefenfamilia") || PackageName.Equals("com.fenbetor.pelrefenfamilia.huawei"))
            {
                return;
            }

            // The returned count of UUID errors is only logged. The flow goes on to the
            // closingSession check regardless.
            int getUUIDerrors = cloudConfiguracionController.getUUIDsFromCloud(this.PackageName, true);
            Console.WriteLine(meth + "getUUIDerrors: " + getUUIDerrors);
            if (closingSession)
            {
                Console.WriteLine(meth + "closingSession...");
                return;
            }

            try
            {
                // Sends personal data saved locally but not yet sent. Any exception is printed and
                // not passed on.
                new DatosPersonalesController().sendAllDataPending();
            }
            catch (Exception e) { Console.WriteLine(e); }
        }

        /// <summary>
        /// When the cloud configuration is fetched, the benefits row is shown only outside the
        /// pelrefenfamilia editions and only when the school's benefit status says it is enabled.
        /// In every other case it is hidden. The device registration and UUID sync run whether or
        /// not the configuration was fetched.
        /// </summary>
        private void updateCloudSections()
        {
            string meth = "[load menu]ContainerActivity.updateCloudSections::";
            System.Console.WriteLine(meth + "Inicia...");

            // The cloud configuration is fetched on the calling pool thread. Only the change to
            // the benefits row is posted to the UI thread.
            if (cloudConfiguracionController.obtenerConfiguracionCloudServicio(this.PackageName,true))
            {
                base.RunOnUiThread(() =>
                {
                    //Verifica si el container home puede cargar el elemento benficios
                    if (PackageName != "cl.fenbetor.pelrefenfamilia" && PackageName != "com.fenbetor.pelrefenfamilia.huawei")
                    {
                        var beneficioController = new BeneficioColegioController();

                        // A null benefit status hides the row, just as a status with habilitado
                        // false does.
                        if (beneficioController.getEstatusColegioBeneficioHabilitado() != null)
                        {if(beneficioController.getEstatusColegioBeneficioHabilitado().habilitado == true)
                        {
                                beneficioLayout.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            beneficioLayout.Visibility = ViewStates.Gone;
                        }
                        }
                        else
                        {
                            beneficioLayout.Visibility = ViewStates.Gone;
                        }
                        }
                    else {
                        beneficioLayout.Visibility = ViewStates.Gone;
                    }
                });
            }

            getUUIDsFromCloud();
            System.Console.WriteLine(meth + "Finaliza");
        }

        /// <summary>
        /// Runs updateMenu3, which returns the server action and a flag for visual changes to
        /// sections. A null action ends the method quietly. IdAccion 1 or 5 leads to the
        /// session-ending paths below. Any other action stores the first student and the user type
        /// and asks an attached Home fragment to reload students. Any exception closes the session
        /// with an explanation.
        /// </summary>
        private void updateMenuFromService()
        {
            string meth = "[load menu]ContainerActivity.updateDataFromService::";
            System.Console.WriteLine(meth + "Inicia...");

            try
            {

                var updateMenu = menuDataLayer.updateMenu3();
                accion = updateMenu.Item1;
                thereAreVisualChangesOnSections = updateMenu.Item2;
                System.Console.WriteLine(meth + "accion: " + JsonConvert.SerializeObject(accion));
                System.Console.WriteLine(meth + "mensaje de accion: " + accion?.Mensaje);
                if (accion == null)
                {
                    System.Console.WriteLine(meth + "accion es null, accion: " + accion);
                    return;
                }
                // The message decides what happens. "msj_version_activa" shows a toast and closes
                // the session. "msj_version_obsoleta" only shows a dialog and the session stays
                // open. Any other non-empty message shows the alert and closes the session. With
                // an empty message the method returns without closing anything.
                if (accion.IdAccion == 1 || accion.IdAccion == 5)
                {
                    if (!string.IsNullOrEmpty(accion.Mensaje))
                    {
                        if (accion.Mensaje == "msj_version_activa")
                        {
                            base.RunOnUiThread(() =>
                            {
                                string mensaje_obsoleto = Resources.GetString(Resource.String.msj_version_activa);
                                Toast.MakeText(this, mensaje_obsoleto, ToastLength.Short).Show();
                            });
                            // Called from the pool thread. closeSession posts its own UI work, so
                            // it does not need to be wrapped in RunOnUiThread.
                            closeSession();
                        }
                        else if (accion.Mensaje == "msj_version_obsoleta")
                        {
                            base.RunOnUiThread(() =>
                            {
                                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                                alert.SetTitle(Resources.GetString(Resource.String.msg_confirm_title));
                                alert.SetMessage(Resources.GetString(Resource.String.msj_version_obsoleta));
                                alert.SetPositiveButton(Resources.GetString(Resource.String.dialog_accept), (senderAlert, args) =>
                                {
                                    alert.Dispose();
                                });
                                // The negative button opens this package's store listing through
                                // getGeoUri. The positive button only dismisses the dialog.
                                alert.SetNegativeButton(Resources.GetString(Resource.String.abrir_tienda), (senderAlert, args) =>
                                {
                                    Android.Net.Uri geoLocation = getGeoUri();
                                    //Abre Google Play
                                    Intent intent = new Intent(Intent.ActionView, geoLocation);

                                    this.StartActivity(intent);
                                });
                                alert.Show();
                            });
                        }
                        else
                        {
                            showAlertToCloseSession();
                        }
                    }
                    //accion 5 se cierra sesión sin mensaje
                    return;
                }
                else
                {
                    // The first student's id becomes the current one. With an empty list, any
                    // value stored earlier stays.
                    List<Alumno>  alumnos = menuDataLayer.getAlumnos();

                    if (alumnos.Count>0) 
                        vs.PutInt(vs.ID_ALUMNO, alumnos.First().Id);

                    Usuario s = loginDataLayer.getSession();
                    vs.PutInt(vs.TIPO_USUARIO, s.Tipo);
                    // Only a Home fragment that is currently attached reloads its students. The
                    // null-conditional call does nothing when another section is showing.
                    base.RunOnUiThread(() => SupportFragmentManager.Fragments.OfType<Home>().FirstOrDefault()?.CargarAlumnos());
                }

            }
            catch (Exception e)
            {

                // Any failure during the sync, including a network error, ends the session.
                Console.WriteLine(meth + "Se cierra sesion:" + e);
                showAlertToCloseSession();
                return;
            }


            System.Console.WriteLine(meth + "finaliza");
        }

        /// <summary>
        /// Starts closing the session first, then shows the explanation on the UI thread. Both
        /// pelrefenfamilia packages get their own message.
        /// </summary>
        private void showAlertToCloseSession()
        {
            // closingSession is set before the dialog is posted, so background steps that check
            // the flag stop before the user even sees the explanation.
            closeSession();
            base.RunOnUiThread(() =>
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle(Resources.GetString(Resource.String.msg_confirm_title));

                if (PackageName.Equals("cl.fenbetor.pelrefenfamilia") || PackageName.Equals("com.fenbetor.pelrefenfamilia.huawei"))
                {
                    alert.SetMessage(Resources.GetString(Resource.String.alerta_cambio_version_info_pelrefen));
                }
                else
                {
                    alert.SetMessage(Resources.GetString(Resource.String.alerta_cambio_version_info));
                }

                alert.SetNeutralButton(Resources.GetString(Resource.String.dialog_accept), (senderAlert, args) =>
                {
                    alert.Dispose();
                });

                alert.Show();
            });
        }
        /// <summary>
        /// Entry point for building the drawer, always called on a pool thread. With forceSync it
        /// first syncs from the service, then builds rows from local data. On failure it retries
        /// once with a forced sync, then logs out. On success it shows the drawer and default
        /// section on the UI thread and queues the background sync and comparison. Example: a first
        /// launch with an empty database fails at build, sets retries to 1 and queues
        /// loadMenu(true); if that also fails, 1 is not below maxRetries and closeSession runs.
        /// </summary>
        private void loadMenu(bool forceSync, string calledFrom)
        {
            string meth = "[load menu]ContainerActivity.loadMenu calledFrom "+calledFrom+"::";
            System.Console.WriteLine(meth + "Inicia... forceSync: " + forceSync);

            // A second call while a pass is running returns at once. It does not queue itself to
            // run afterwards, so that call's request is simply dropped.
            if (loading)
            {
                System.Console.WriteLine(meth + "finaliza, ya estaba en curso una carga de datos");
                return;
            }

            loading = true;

            try
            {
                // The overlay is shown from the pool thread through the UI thread. Failures in
                // posting it are ignored, so loading continues.
                base.RunOnUiThread(() => {
                    ShowLoading(true);
                });
            }
            catch (Exception) { }



            if (forceSync)
            { //Obtiene las secciones desde el servicio (la excepción es por cambio de cuenta, luego de seleccionarla)
              //Solo si forceSync está en true

                updateMenuFromService();
            }

            // The service sync may have started a logout through action 1/5 or an exception.
            // Stopping here keeps the menu from being built over a closing session. loading stays
            // true, and the activity finishes anyway.
            if (closingSession)
            {
                return;

            }
           
            bool succed = false;

            try
            {
                succed = CreateMenuToCompare(false);
            }
            catch (Exception) { }
            

            // Checked again because building the menu reads the database, and a logout may have
            // begun during that time.
            if (closingSession)
            {
                return;
            }

            if(!succed){
              
                // Cleared before the retry is queued. Otherwise the retried loadMenu would see
                // loading still true and return without doing anything.
                loading = false;
                System.Console.WriteLine(meth + "finaliza por falta de datos locales");

                if(retries < maxRetries)
                {
                    retries++;

                    ThreadPool.QueueUserWorkItem(o => { loadMenu(true, calledFrom+" -> CreateMenu"); });
                }
                else
                {
                    closeSession();

                }
                return;
            }

            try
            {
                // Everything inside runs on the UI thread in order: rebuild the drawer, choose the
                // default section, maybe prompt for personal data, hide the overlay, clear
                // loading, then queue the background phase. loading is cleared here rather than at
                // the end of loadMenu, so a new load cannot start until the menu is on screen.
                base.RunOnUiThread(() => {
                    reloadMenuUI(menuItemsLocal);

                    setDefaultSection();

                    // The prompt to confirm e-mail and mobile; the time it was asked keeps it away
                    // for the interval mustShow reads, whether the user sends or cancels.
                    if (datosPersonalesLayer.mustShow())
                    {
                        // The time is stored before the prompt opens. mustShow then measures its
                        // interval from this moment, whether the user completes the prompt or not.
                        vs.PutString(vs.ULTIMO_DATO_ACTUALIZADO_USUARIO, DateTime.Now.ToString());
                        StartActivity(typeof(ActualizarDatosPersonales));
                    }

                    ShowLoading(false);
                    loading = false;

                    // With forceSync the service sync already ran at the start of this pass, so
                    // only cloud sections and the comparison follow. Otherwise the sync runs now
                    // in the background, and the closingSession check stops the remaining steps if
                    // that sync ended the session.
                    if (forceSync)
                    {
                        ThreadPool.QueueUserWorkItem(o => { updateCloudSections(); reloadUIMenuInBackground(); });
                    }
                    else
                    {
                        ThreadPool.QueueUserWorkItem(o =>
                        {
                            updateMenuFromService();
                            if (closingSession)
                            {
                                return;

                            }
                            updateCloudSections(); reloadUIMenuInBackground();
                        });
                    }

                });
            }
            catch(Exception)
            {
              
            }

            System.Console.WriteLine(meth + "finaliza correctamente");
        }

        /// <summary>
        /// Opens the drawer first, then chooses the first section. A stored "seccion" of
        /// "configuracion" opens settings once and is removed, so the next launch goes home. A push
        /// origin opens communications. Otherwise home is shown with the drawer left open.
        /// </summary>
        private void setDefaultSection()
        {
            var str = "setDefaultSection";
            mDrawerLayout.OpenDrawer(mScrollDrawer);

            var config = GetSharedPreferences("datos_configuracion", FileCreationMode.Private);
            var seccion_sharedP = config.GetString("seccion", "home");
            System.Console.WriteLine(str + "seccion::  " + seccion_sharedP);
            if (seccion_sharedP == "configuracion")
            {
                selectFragment(ContainerActivity.configId, true);
                var editor = config.Edit();
                // Commit writes the removal synchronously. The re-read that follows only logs the
                // default value, "home".
                editor.Remove("seccion").Commit();

                seccion_sharedP = config.GetString("seccion", "home");
                System.Console.WriteLine(str + "seccion::  " + seccion_sharedP);

            }
            else if (vs.GetString(vs.COMUNICACION_ORIGEN_APERTURA, "").Equals("push"))
            {
                selectFragment(7, true);
            }
            else
            {
                selectFragment(0, false);

            }
        }

        /// <summary>
        /// Builds the service-side rows and rebuilds the drawer when the counts differ or the
        /// visual-change flag is set. Example: 5 local rows and 6 service rows trigger a rebuild.
        /// The same count with different sections and the flag false does not.
        /// </summary>
        private void reloadUIMenuInBackground()
        {
            string meth = "[load menu]ContainerActivity.updateMenuInBackground::";
            System.Console.WriteLine(meth + "Inicia...");
            if (closingSession)
            {
                System.Console.WriteLine(meth + "closingSession...");
                return;
            }
            try
            {
                CreateMenuToCompare(true);
            }
            catch(Exception)
            {
                //Se aborta
                return;
            }

            if (menuItemsLocal.Count != menuItemsFromService.Count || thereAreVisualChangesOnSections)
            {
                System.Console.WriteLine(meth + "menu diferente, recargando...");
                try
                {
                    base.RunOnUiThread(() => {
                        reloadMenuUI(menuItemsFromService);
                        // The flag is cleared on the UI thread after the rebuild, in the same
                        // posted action, so a later comparison starts from false.
                        thereAreVisualChangesOnSections = false;
                    });
                }catch(Exception)
                {

                }
            }
            else
            {
                System.Console.WriteLine(meth + "menu sin cambios");

            }

            System.Console.WriteLine(meth + "finaliza");
        }

        private Android.Net.Uri getGeoUri()
        {
            Android.Net.Uri geoLocation = null;
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    geoLocation = Android.Net.Uri.Parse("market://details?id=cl.fenbetor.SchoolNet_Mobile");
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                    geoLocation = Android.Net.Uri.Parse("market://details?id=cl.fenbetor.pelrefenfamilia");
                    break;
                case "cl.fenbetor.Fenritro_Digital":
                    geoLocation = Android.Net.Uri.Parse("market://details?id=cl.fenbetor.Fenritro_Digital");
                    break;
                case "cl.fenbetor.VelteDor":
                    geoLocation = Android.Net.Uri.Parse("market://details?id=cl.fenbetor.VelteDor");
                    break;
                default:
                    geoLocation = Android.Net.Uri.Parse("market://details?id=cl.fenbetor.SchoolNet_Mobile");
                    break;
            }

            return geoLocation;
        }
        #region Drawer/Activity

        /// <summary>
        /// SyncState after restore makes the toggle's icon match whether the drawer was left open
        /// or closed.
        /// </summary>
        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            _drawerToggle.SyncState();
        }

        /// <summary>
        /// The toggle is told about configuration changes so its drawable can update together with
        /// the activity.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            _drawerToggle.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// A tap on the toolbar's home button is consumed by the toggle, which opens or closes the
        /// drawer. Other menu items go to the base handler.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (_drawerToggle.OnOptionsItemSelected(item))
            {
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Creates the drawer toggle from the drawer layout, the toolbar and the accessibility
        /// strings, and registers it as the drawer listener. Every open or close invalidates the
        /// options menu, which triggers OnPrepareOptionsMenu.
        /// </summary>
        private void initDrawer()
        {
            System.Console.WriteLine("---- Comienza initDrawer() 1----");
            _drawerToggle = new SNActionBarDrawerToggle(
                            this,                           // host Activity 
                            mDrawerLayout,                  // Drawer object
                            mToolbar,
                            Resource.String.drawer_open,    // "open drawer" description for accessibility
                            Resource.String.drawer_close    // "close drawer" description for accessibility
                        );
            System.Console.WriteLine("---- Comienza initDrawer() 2----");
            SupportActionBar.SetHomeButtonEnabled(true);
            System.Console.WriteLine("---- Comienza initDrawer() 3----");

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            System.Console.WriteLine("---- Comienza initDrawer() 4----");

            mDrawerLayout.SetDrawerListener(_drawerToggle);
            System.Console.WriteLine("---- Comienza initDrawer() 5----");

            _drawerToggle.DrawerClosed += (a, c) =>
            {
                this.InvalidateOptionsMenu();
                System.Console.WriteLine("---- Comienza initDrawer() 8----");
            };
            System.Console.WriteLine("---- Comienza initDrawer() 6----");

            _drawerToggle.DrawerOpened += (a, c) =>
            {
                this.InvalidateOptionsMenu();
                System.Console.WriteLine("---- Comienza initDrawer() 9----");
            };
            System.Console.WriteLine("---- Comienza initDrawer() 7----");

        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            bool drawerOpen = mDrawerLayout.IsDrawerOpen(mScrollDrawer);
            return base.OnPrepareOptionsMenu(menu);
        }

        #endregion

        /// <summary>
        /// Idempotent: the first call sets closingSession and later calls return at once. It may be
        /// called from pool threads because all UI work is posted. The progress dialog cannot be
        /// dismissed, and it stays until _afterCloseSession finishes this activity. Its dialog
        /// style is chosen by package.
        /// </summary>
        public void closeSession()
        {
            Log.Debug(TAG, "closeSession::closingSession: " + closingSession);
            if (closingSession){
                return;
            }
            closingSession = true;

            base.RunOnUiThread(() => {
                var progress = new Android.App.ProgressDialog(this, PackageName != "cl.fenbetor.pelrefenfamilia" && PackageName != "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Style.AppTheme_Dialog : Resource.Style.AppThemeEF_Dialog);
                progress.SetMessage(Resources.GetString(Resource.String.state_messageClose));
                progress.SetCanceledOnTouchOutside(false);
                progress.SetCancelable(false);
                progress.Show();
                // Started after the UI work already queued (e.g. a section being shown), so no screen reads the tables while they are dropped.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    loginDataLayer.closeSession(_afterCloseSession);
                });
            });
        }
        /// <summary>
        /// Callback from loginDataLayer.closeSession, probably on a pool thread, so the switch is
        /// posted to the UI thread. A non-empty user name is passed to Login as "nombre_usuario".
        /// This activity finishes before Login starts.
        /// </summary>
        private void _afterCloseSession(string nombre_usuario)
        {
            Log.Debug(TAG, "Entra a _afterCloseSession");

            base.RunOnUiThread(() =>
            {
                var intentIni = new Intent(this, typeof(Login));
                if (nombre_usuario.Length > 0)
                {
                    intentIni.PutExtra("nombre_usuario", nombre_usuario);
                }
                this.Finish();
                this.StartActivity(intentIni);
            });
        }

        /// <summary>
        /// Needs a connection, and without one only a toast appears. A null account list does
        /// nothing. Selecting an index inside the list opens CambioDeCuentaActivity with that
        /// account's login, but only for accounts with Inactivo 0; others get a toast. Setting
        /// closingSession first halts this activity's background work before it finishes.
        /// </summary>
        private void cambioDeCuenta()
        {
            if (Utils.HasInternetConnection())
            {

                if (otrasCuentas != null)
                {
                    var alert = new AlertDialog.Builder(this, Resource.Style.AppTheme_Dialog);
                    alert.SetTitle(Resources.GetString(Resource.String.state_selectSchool));
                    var adapter = new CalificacionesSpinnerAdapter(this, otrasCuentas.Select(x => x.NombreColegio).ToArray().ToList());
                    alert.SetAdapter(adapter, (s, args) =>
                    {
                        if (args.Which >= 0 && args.Which < otrasCuentas.Count)
                        {
                            Usuario userSelected = otrasCuentas[args.Which];
                            if (userSelected.Inactivo == 0)
                            {
                                closingSession = true;
                                var cambioDeCuentaIntent = new Intent(this, typeof(CambioDeCuentaActivity));
                                cambioDeCuentaIntent.PutExtra("login", userSelected.Login);
                                this.StartActivity(cambioDeCuentaIntent);
                                this.OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_left);
                                this.Finish();
                            }
                            else
                            {
                                Toast.MakeText(this, Resource.String.aviso_cuenta_no_vigente, ToastLength.Long).Show();
                            }
                        }
                    });
                    alert.Show();
                }
            }
            else
            {
                Toast.MakeText(this, Resource.String.mensaje_desconexion, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Public way to force a full reload from the service. The toast is posted right away, but
        /// if a load is already running the queued loadMenu returns without syncing.
        /// </summary>
        public void ReloadMenuPrincipal()
        {
            base.RunOnUiThread(() =>
            {
                Toast.MakeText(this, Resource.String.datos_actualizados, ToastLength.Long).Show();
            });
            ThreadPool.QueueUserWorkItem(o => loadMenu(true, "ReloadMenuPrincipal"));
        }

        /// <summary>
        /// Linear scan of the direct children only, returning the first whose TagHolder id matches,
        /// or null. Each child must carry a TagHolder tag or none at all, because any other tag
        /// type makes the cast throw.
        /// </summary>
        private View FindElementByIdSeccion(ViewGroup parent, int idSeccion)
        {
            for (int i = 0; i < parent.ChildCount; i++)
            {
                View child = parent.GetChildAt(i);

                TagHolder tag = (TagHolder)child.Tag;

                if (tag != null && tag.IdSeccion == idSeccion)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// A resolvable error and an unsupported device are only logged. Both return false, and no
        /// resolution dialog is shown.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != Android.Gms.Common.ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    System.Console.WriteLine(GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    System.Console.WriteLine("Sorry, this device is not supported");
                }
                return false;
            }
            else
            {
                System.Console.WriteLine("Google Play Services is available."); return true;
            }
        }

        /// <summary>
        /// Reads the stored "device_token", with an empty default, and hands it to Subscribe.
        /// Subscribe puts this install on the global Firebase Messaging topic, so pushes sent to
        /// that topic reach the device.
        /// </summary>
        void saveDeviceToken()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(this);
            var needsToGenNotificationToken = preferences.GetString("device_token", "");
            

            Subscribe(needsToGenNotificationToken);
        }
       
        void Subscribe(string token)
        {
            FirebaseMessaging.Instance.SubscribeToTopic("/topics/global");

            Log.Info(TAG, "Subscribed to remote notifications");
        }

        /// <summary>
        /// Selects the theme by package before any view is inflated. The two special-edition
        /// packages get AppTheme_EF, and every other package gets AppTheme.
        /// </summary>
        private void SetTema()
        {
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    this.SetTheme(Resource.Style.AppTheme);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    this.SetTheme(Resource.Style.AppTheme_EF);
                    break;
                default:
                    this.SetTheme(Resource.Style.AppTheme);
                    break;
            }
        }

        /// <summary>
        /// initMainColors must run first because the backgrounds below read the colour fields. The
        /// package then picks text and icon tints for the fixed rows, the header colour, the loader
        /// background and the Lottie asset. Custom server colours override the toolbar and status
        /// bar only outside the special editions.
        /// </summary>
        private void SetColors()
        {
            initMainColors();

            mDrawerList.SetBackgroundColor(colorNormal);
            mMenuPrincipalContainer.SetBackgroundColor(colorNormal);
            mMenuSecundarioContainer.SetBackgroundColor(colorConfiguracion);
            cambioCuentaLayout.SetBackgroundColor(colorConfiguracion);
            politicasLayout.SetBackgroundColor(colorConfiguracion);
            configuracionLayout.SetBackgroundColor(colorConfiguracion);
            beneficioLayout.SetBackgroundColor(colorConfiguracion);
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":

                    mToolbar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn)));
                    textViewCambioCuenta.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    textViewConfiguracion.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    textViewPoliticas.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    textViewBeneficios.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    imageViewCambioCuenta.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    imageViewConfiguracion.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    imageViewPoliticas.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    imageViewBeneficios.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));

                    textViewTitulo.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.primary_material_dark)));

                    ll_animation_loading_root.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn)));
                    iv_animation_loading_root.SetAnimation("lottie/sn/loading_schoolnet.json");
                    
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }

                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mDrawerLayout.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.fondo_container_ef)));
                    mToolbar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_ef)));
                    textViewCambioCuenta.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_cl)));
                    textViewConfiguracion.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_cl)));
                    textViewPoliticas.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_cl)));
                    textViewBeneficios.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_cl)));
                    imageViewCambioCuenta.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_ef)));
                    imageViewConfiguracion.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_ef)));
                    imageViewPoliticas.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_ef)));
                    imageViewBeneficios.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_ef)));

                    textViewTitulo.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.texto_ef)));

                    ll_animation_loading_root.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_ef)));
                    iv_animation_loading_root.SetAnimation("lottie/effm/loading_pelrefen.json");
                    
                    break;
                default:
                    mToolbar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn)));
                    textViewCambioCuenta.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    textViewConfiguracion.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    textViewPoliticas.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    textViewBeneficios.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    imageViewCambioCuenta.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    imageViewConfiguracion.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    imageViewPoliticas.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));
                    imageViewBeneficios.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn2)));

                    textViewTitulo.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.primary_material_dark)));

                    ll_animation_loading_root.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.amarillo_sn)));
                    iv_animation_loading_root.SetAnimation("lottie/sn/loading_schoolnet.json");
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }
        /// <summary>
        /// Every generated row starts in the normal colour. The selected colour is applied later by
        /// updateSelectedSectionColor.
        /// </summary>
        private void SetMenuElementColor(View element, TextView nombreSeccion, ImageView iconoSeccion)
        {

            element.SetBackgroundColor(this.colorNormal);
            nombreSeccion.SetTextColor(colorTextoBlanco);
            iconoSeccion.SetColorFilter(colorTextoBlanco);
        }

        /// <summary>
        /// Android only draws a custom status bar colour when DrawsSystemBarBackgrounds is set. The
        /// status bar and toolbar both take the principal colour.
        /// </summary>
        private void SetCustomColors()
        {
            Android.Views.Window window = this.Window;
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(colorNormal);

            mToolbar.SetBackgroundColor(this.colorNormal);
        }

        /// <summary>
        /// pelrefenfamilia uses fixed resource colours, and its normal and secondary backgrounds
        /// are the same. Other editions take server-defined hex colours when custom colours are
        /// enabled, and ParseColor throws on a malformed value.
        /// </summary>
        private void initMainColors()
        {
            switch (this.PackageName)
            {
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    this.colorNormal = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.bg_menu_container_ef));
                    this.colorConfiguracion = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.bg_menu_container_ef));
                    this.colorSeleccionado = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.bg_menu_seleccionado_ef));
                    this.colorTextoBlanco = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.texto_ef));
                    break;
                default:
                    if (LookAndFeelController.showCustoColors())
                    {
                        LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(this);

                        colorNormal = Android.Graphics.Color.ParseColor(lookAndFeelColors.PrincipalHexColor);
                        colorConfiguracion = Android.Graphics.Color.ParseColor(lookAndFeelColors.DarkHexColor);
                        colorSeleccionado = Android.Graphics.Color.ParseColor(lookAndFeelColors.SelectedHexColor);
                    }
                    else
                    {
                        this.colorNormal = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.bg_menu_container));
                        this.colorConfiguracion = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.bg_menu_container_2));
                        this.colorSeleccionado = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.bg_menu_seleccionado));
                    }

                    // Outside the special editions the row text and icon colour comes from a
                    // resource whether or not custom colours are enabled, so only the backgrounds
                    // follow the server.
                    this.colorTextoBlanco = new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.colorTextoBlanco));
                    break;
            }

        }

        /// <summary>
        /// View.Tag accepts only Java objects, so the section id is wrapped in a Java.Lang.Object
        /// subclass. Each tagged row carries one of these, and click handling, colouring and lookup
        /// all read IdSeccion from it.
        /// </summary>
        private class TagHolder : Java.Lang.Object
        {
            public int IdSeccion { get; set; }

            public TagHolder(int IdSeccion)
            {
                this.IdSeccion = IdSeccion;
            }
        }
    }
}
