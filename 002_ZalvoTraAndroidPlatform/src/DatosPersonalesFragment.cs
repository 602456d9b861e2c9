/*
 * Shows the personal, health and contact data of each person held by DatosPersonalesController and
 * lets the user edit, send or confirm it, with a carousel at the top to pick the person and a list
 * below. OnCreateView fills parallel carousel lists from dataLayer.personas and queues cargaDatos
 * on a thread pool thread. cargaDatos fetches the data, rebuilds itemsTemp through initItemsTemp,
 * and posts a new DatosPersonalesAdapter to the UI thread. The floating buttons lead to
 * sendUpdatedData/callUpdateService, askConfirm/callConfirmService and a comment dialog, and each
 * background task posts its screen changes back through Activity.RunOnUiThread. OnPause sets
 * haveToCancelTasks and OnResume clears it, and a reload that a pause cut short is run again on
 * resume through recargaPendiente.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Google.Android.Material.FloatingActionButton;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.App;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Android.Content;
using AndroidX.Core.Content;
using Com.Airbnb.Lottie;

using lib_carousel_android;
using ZalvoTra.AL;
using ZalvoTra.AndroidPlatform;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// The fragment is the click listener for all four floating buttons, so OnClick has to tell
    /// them apart by view id.
    /// </summary>
    public class DatosPersonalesFragment : Fragment, View.IOnClickListener
    {
        /// <summary>
        /// SECCION and PANTALLA are the section and screen names passed to registrarEstadistica in
        /// OnViewCreated.
        /// </summary>
        private const string SECCION = "Datos personales";
        private const string PANTALLA = "principal";

        /// <summary>
        /// mNames, mCourses, mImageUrls and mPublic are parallel lists with one entry per person,
        /// in the order of dataLayer.personas. OnCarouselItemClick uses a carousel position as an
        /// index into dataLayer.personas, so these lists must keep that order.
        /// </summary>
        private List<string> mNames = new List<string>();
        private List<string> mCourses = new List<string>();
        private List<string> mImageUrls = new List<string>();
        private List<int> mPublic = new List<int>();
        /// <summary>
        /// One ItemsPerson per person, rebuilt by initItemsTemp. The same list object is handed to
        /// every DatosPersonalesAdapter that cargaDatos creates, and sendUpdatedData reads the edit
        /// marks back out of it.
        /// </summary>
        private List<ItemsPerson> itemsTemp = new List<ItemsPerson>();

        /// <summary>
        /// Holds the people, the selected person, and the fetch and send calls that every loader
        /// and sender here goes through.
        /// </summary>
        DatosPersonalesController dataLayer;

        /// <summary>
        /// Set by SetColores and SetCustomColors depending on the package name and the custom
        /// look-and-feel setting.
        /// </summary>
        Color _colorPrincipal;
        Color _colorSeleccionado;
        Color _colorFooter;

        /// <summary>
        /// These four carousel colors are passed to CarouselViewAdapter in initCarousel, so
        /// SetColores must run before the carousel is built.
        /// </summary>
        Color _colorSeleccionadoCarrusel;
        Color _colorSeleccionadoTextoCarrusel;
        Color _colorNoSeleccionadoCarrusel;
        Color _colorFondoCarrusel;

        LottieAnimationView loadingIndicator;
        LinearLayout linearLayoutLoadingIndicator;
        LinearLayout ll_modal_msg_data_updated;
        LinearLayout ll_ext_emptystate;
        FrameLayout btn_modal_msg_data_updated;
        RecyclerView datosBasicosRV;
        ExtendedFloatingActionButton btnOptions;
        ExtendedFloatingActionButton btnUpdate;
        ExtendedFloatingActionButton btnConfirm;
        ExtendedFloatingActionButton btnComment;
        View rootView;
        RecyclerView carouselRecyclerView;

        string screenName = "Modulo_Datos_Personales";
        /// <summary>
        /// OnPause sets this and OnResume clears it. Background tasks check it after their network
        /// call and stop without showing results, and ShowLoading does nothing while it is set.
        /// </summary>
        bool haveToCancelTasks;
        /// <summary>
        /// Guard against overlapping loads. cargaDatos sets it on entry and clears it either on the
        /// cancel path or inside its UI-thread post, so it stays set until the list has been
        /// redrawn.
        /// </summary>
        bool CargandoDatos;
        /// <summary>
        /// Set when a forced load is dropped because the fragment paused during the fetch. OnResume
        /// clears it and queues a new forced load.
        /// </summary>
        bool recargaPendiente;

        /// <summary>
        /// Hides the "data updated" message panel that cargaDatos shows when
        /// dataLayer.ActualizacionPendiente is true.
        /// </summary>
        void OnCloseModalClick(object sender, EventArgs e)
        {
            ll_modal_msg_data_updated.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Pairs one person with the rows the list shows for them. The constructor replaces the
        /// default empty list with the list it is given, so the caller's list is the one stored.
        /// </summary>
        public class ItemsPerson
        {
            public Alumno Person;
            public List<DatosPersonalesItem> Items = new List<DatosPersonalesItem>();

            public ItemsPerson(List<DatosPersonalesItem> Items, Alumno Person)
            {
                this.Items = Items;
                this.Person = Person;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Tells the host activity that this fragment takes part in the options menu.
            HasOptionsMenu = true;
        }

        /// <summary>
        /// Builds the screen, wires the buttons, and fills the carousel before starting the first
        /// load. SetColores is called after the loading views are found, because it sets their
        /// background and animation, and before initCarousel, which reads the carousel colors.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            rootView = inflater.Inflate(Resource.Layout.datos_personales_fragment, container, false);
            loadingIndicator = rootView.FindViewById<LottieAnimationView>(Resource.Id.datos_personales_progress_bar_fenbetor);
            linearLayoutLoadingIndicator = rootView.FindViewById<LinearLayout>(Resource.Id.linear_layout_loading_indicator);

            ll_modal_msg_data_updated = rootView.FindViewById<LinearLayout>(Resource.Id.ll_modal_msg_data_updated);
            ll_ext_emptystate = rootView.FindViewById<LinearLayout>(Resource.Id.ll_ext_emptystate);
            btn_modal_msg_data_updated = rootView.FindViewById<FrameLayout>(Resource.Id.btn_modal_msg_data_updated);

            //floating buttons
            btnOptions = rootView.FindViewById<ExtendedFloatingActionButton>(Resource.Id.fab1);
            btnUpdate = rootView.FindViewById<ExtendedFloatingActionButton>(Resource.Id.fab2);
            btnConfirm = rootView.FindViewById<ExtendedFloatingActionButton>(Resource.Id.fab3);
            btnComment = rootView.FindViewById<ExtendedFloatingActionButton>(Resource.Id.fab4);
            // Starts collapsed: the update, confirm and comment buttons are hidden until fab1 is
            // pressed.
            showButtons(false);
            btnOptions.Shrink();
            btnOptions.SetOnClickListener(this);
            btnUpdate.SetOnClickListener(this);
            btnConfirm.SetOnClickListener(this);
            btnComment.SetOnClickListener(this);

            //setup recycler view
            datosBasicosRV = rootView.FindViewById<RecyclerView>(Resource.Id.rv_personal_data);
            LinearLayoutManager llm = new LinearLayoutManager(Context) { Orientation = RecyclerView.Vertical };
            DividerItemDecoration dividerItemDecoration = new DividerItemDecoration(Context, llm.Orientation);
            datosBasicosRV.SetLayoutManager(llm);
            datosBasicosRV.AddItemDecoration(dividerItemDecoration);

            //dataLayer
            dataLayer = new DatosPersonalesController();

            //set colores
            SetColores();
            //carousel
            MenuController menuController = new MenuController();
            int initialSelect = 0;
            // With no people the carousel is never created, but the background load below is still
            // queued.
            if (dataLayer.personas != null)
            {
                mNames.Clear();
                mCourses.Clear();
                mImageUrls.Clear();
                mPublic.Clear();
                for (int i = 0; i < dataLayer.personas.Count; i++)
                {
                    mNames.Add(dataLayer.personas[i].Nombres);
                    mCourses.Add(dataLayer.personas[i].Curso);

                    // A person's photo is kept only when the photo config for their level has
                    // Publicar == 1. For example, Publicar 0, or no config at all, puts null in
                    // mImageUrls at that person's index.
                    var visFotos = menuController.getConfigFotos(dataLayer.personas[i].NivelNumero);
                    if (visFotos != null)
                    {
                        mImageUrls.Add(visFotos.Publicar == 1 ? dataLayer.personas[i].Foto : null);
                    }
                    else
                    {
                        mImageUrls.Add(null);
                    }

                    // initialSelect ends as the index of the person whose Id matches
                    // personaSeleccionada. If no Id matches, it stays 0 and the carousel starts on
                    // the first person.
                    if (dataLayer.personaSeleccionada.Id == dataLayer.personas[i].Id)
                    {
                        initialSelect = i;
                    }

                    var visFichaNinio = dataLayer.getConfig(dataLayer.personas[i].NivelNumero);
                    // When the level has no personal-data config, the person counts as published
                    // (1) in the carousel.
                    mPublic.Add(visFichaNinio != null ? visFichaNinio.Publicar : 1);
                }
                initCarousel(initialSelect);
            }

            // The first load runs off the UI thread and forces a fresh fetch. View updates come
            // back through RunOnUiThread inside cargaDatos.
            ThreadPool.QueueUserWorkItem(o => cargaDatos(true));

            return rootView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The handler is added here and removed in OnPause, so each pause/resume cycle leaves
            // exactly one subscription.
            btn_modal_msg_data_updated.Click += OnCloseModalClick;

            UtilesFirebase firebase = new UtilesFirebase();
            firebase.trackFirebaseAnalytics(this.Context, this.Activity, screenName);

            // Clearing the flag before the pending check lets the reload queued below show its
            // results.
            haveToCancelTasks = false;
            if (recargaPendiente)
            {
                recargaPendiente = false;
                ThreadPool.QueueUserWorkItem(o => cargaDatos(true));
            }
        }

        public override void OnPause()
        {
            // Setting haveToCancelTasks makes running background tasks drop their UI updates. A
            // forced load that sees it after its fetch marks recargaPendiente instead.
            btn_modal_msg_data_updated.Click -= OnCloseModalClick;
            haveToCancelTasks = true;
            base.OnPause();
        }


        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Runs SetColores a second time after the view exists. Both calls set the same fields
            // and views, so the later call decides the final colors.
            SetColores();

            EstadisticasController estadisticas = new EstadisticasController();
            // Records one statistic under the section and screen constants each time the view is
            // created.
            estadisticas.registrarEstadistica(SECCION, PANTALLA);
        }

        /// <summary>
        /// Maps a field tag from the server to a localized label. The match is exact and
        /// case-sensitive, so any other tag, for example "Email" or an unknown one, falls through
        /// to the alias the server sent, unchanged.
        /// </summary>
        private string getLocalizedAlias(string tag, string alias)
        {
            switch (tag)
            {
                case "apmaterno":
                    return Context.GetString(Resource.String.dp_alias_apmaterno);
                case "appaterno":
                    return Context.GetString(Resource.String.dp_alias_appaterno);
                case "cargo":
                    return Context.GetString(Resource.String.dp_alias_cargo);
                case "celular":
                    return Context.GetString(Resource.String.dp_alias_celular);
                case "ciudad":
                    return Context.GetString(Resource.String.dp_alias_ciudad);
                case "colacion":
                    return Context.GetString(Resource.String.dp_alias_colacion);
                case "comuna":
                    return Context.GetString(Resource.String.dp_alias_comuna);
                case "contactourgencia":
                    return Context.GetString(Resource.String.dp_alias_contactourgencia);
                case "dieta":
                    return Context.GetString(Resource.String.dp_alias_dieta);
                case "direccion":
                    return Context.GetString(Resource.String.dp_alias_direccion);
                case "email":
                    return Context.GetString(Resource.String.dp_alias_email);
                case "emailprofesional":
                    return Context.GetString(Resource.String.dp_alias_emailprofesional);
                case "empresa":
                    return Context.GetString(Resource.String.dp_alias_empresa);
                case "fechanacimiento":
                    return Context.GetString(Resource.String.dp_alias_fechanacimiento);
                case "grupo":
                    return Context.GetString(Resource.String.dp_alias_grupo);
                case "gruposanguineo":
                    return Context.GetString(Resource.String.dp_alias_gruposanguineo);
                case "identificadornacional":
                    return Context.GetString(Resource.String.dp_alias_identificadornacional);
                case "inhabilidaddeportiva":
                    return Context.GetString(Resource.String.dp_alias_inhabilidaddeportiva);
                case "medicamentosautorizados":
                    return Context.GetString(Resource.String.dp_alias_medicamentosautorizados);
                case "medicamentosprohibidos":
                    return Context.GetString(Resource.String.dp_alias_medicamentosprohibidos);
                case "nacionalidad":
                    return Context.GetString(Resource.String.dp_alias_nacionalidad);
                case "nombres":
                    return Context.GetString(Resource.String.dp_alias_nombres);
                case "observacionesmedicas":
                    return Context.GetString(Resource.String.dp_alias_observacionesmedicas);
                case "previsioncodigo":
                    return Context.GetString(Resource.String.dp_alias_previsioncodigo);
                case "previsioninstitucion":
                    return Context.GetString(Resource.String.dp_alias_previsioninstitucion);
                case "profesion":
                    return Context.GetString(Resource.String.dp_alias_profesion);
                case "religion":
                    return Context.GetString(Resource.String.dp_alias_religion);
                case "sector":
                    return Context.GetString(Resource.String.dp_alias_sector);
                case "telefono":
                    return Context.GetString(Resource.String.dp_alias_telefono);
                case "telefonocontactourgencia":
                    return Context.GetString(Resource.String.dp_alias_telefonocontactourgencia);
                case "telefonoprofesional":
                    return Context.GetString(Resource.String.dp_alias_telefonoprofesional);
                case "trasladourgencia":
                    return Context.GetString(Resource.String.dp_alias_trasladourgencia);
                case "tratamientos":
                    return Context.GetString(Resource.String.dp_alias_tratamientos);
                case "vivecon":
                    return Context.GetString(Resource.String.dp_alias_vivecon);
                default:
                    return alias;
            }
        }

        /// <summary>
        /// Collects every edited item across all people in itemsTemp, not only the selected person,
        /// into six lists by item type. Header and add-button rows have no case, so they are never
        /// sent. Example: one edited Text field and one edited NewAllergyForm give fields.Count 1
        /// and alergias.Count 1, so anyUpdate is true.
        /// </summary>
        void sendUpdatedData()
        {
            List<CampoDP> fields = new List<CampoDP>();
            List<TratamientosDP> treatments = new List<TratamientosDP>();
            List<ContactoEmergenciaDP> contactosEmergencia = new List<ContactoEmergenciaDP>();
            List<AlergiasDP> alergias = new List<AlergiasDP>();
            List<EnfermedadesDP> enfermedades = new List<EnfermedadesDP>();
            List<VacunaDP> vacunas = new List<VacunaDP>();

            foreach (ItemsPerson person in itemsTemp)
            {
                foreach (DatosPersonalesItem item in person.Items)
                {
                    if (item.Edited)
                    {
                        switch (item.Type)
                        {
                            case DatosPersonalesType.Text:
                            case DatosPersonalesType.Textarea:
                            case DatosPersonalesType.List:
                            case DatosPersonalesType.Radio:
                            case DatosPersonalesType.Number:
                            case DatosPersonalesType.Date:
                                fields.Add(item.Field);
                                break;
                            case DatosPersonalesType.Treatment:
                            case DatosPersonalesType.NewTreatmentForm:
                                treatments.Add(item.Treatment);
                                break;
                            case DatosPersonalesType.Contact:
                            case DatosPersonalesType.NewContactForm:
                                contactosEmergencia.Add(item.Contact);
                                break;
                            case DatosPersonalesType.Allergy:
                            case DatosPersonalesType.NewAllergyForm:
                                alergias.Add(item.Allergy);
                                break;
                            case DatosPersonalesType.Illness:
                            case DatosPersonalesType.NewIllnessForm:
                                enfermedades.Add(item.Illness);
                                break;
                            case DatosPersonalesType.Vaccine:
                            case DatosPersonalesType.NewVaccineForm:
                                vacunas.Add(item.Vaccine);
                                break;
                        }
                    }
                }
            }

            // If no item has an edit mark, a short toast appears and nothing is sent.
            bool anyUpdate = (fields.Count + treatments.Count + contactosEmergencia.Count + alergias.Count + enfermedades.Count + vacunas.Count) > 0;
            Console.WriteLine("sendUpdatedData::invocado... anyUpdate: " + anyUpdate.ToString());

            if (anyUpdate)
            {
                var alert = getNewAlert();
                alert.SetMessage(Resources.GetString(Resource.String.datos_personales_pregunta));
                // The lists are captured by the lambda, and the send runs on a pool thread only
                // after the user accepts the dialog.
                alert.SetPositiveButton(Resource.String.datos_personales_actualizar, (a, c) =>
                {
                    alert.Dispose();
                    ThreadPool.QueueUserWorkItem(o => callUpdateService(fields, treatments, contactosEmergencia, alergias, enfermedades, vacunas));

                });
                alert.SetNegativeButton(Resource.String.general_quiclose, (a, c) =>
                {
                    alert.Dispose();
                });
                alert.Show();
            }
            else
                Toast.MakeText(Activity, Resource.String.datos_personales_nupdates, ToastLength.Short).Show();
        }

        /// <summary>
        /// Every dialog here uses the same themed builder created on the host Activity.
        /// </summary>
        AlertDialog.Builder getNewAlert()
        {
            return new AlertDialog.Builder(Activity, Resource.Style.LauncherThemeDataPersonal);
        }

        /// <summary>
        /// Runs on a thread pool thread. The UI steps are posted to the main thread, and each is
        /// wrapped so that a fragment whose Activity cannot be reached only logs the failure. The
        /// data layer takes the lists in a different order from how this method receives them, with
        /// treatments last.
        /// </summary>
        void callUpdateService(List<CampoDP> fields, List<TratamientosDP> treatments, List<ContactoEmergenciaDP> contactosEmergencia, List<AlergiasDP> alergias, List<EnfermedadesDP> enfermedades, List<VacunaDP> vacunas)
        {
            try
            {
                Activity.RunOnUiThread(() =>
                {
                    ShowLoading(true);
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("callUpdateService::No se puede acceder a Activity para mostrar loading, error: " + ex.Message);
            }

            bool success = dataLayer.updatePersonalData(fields, contactosEmergencia, alergias, enfermedades, vacunas, treatments);

            // When the fragment paused during the send, ShowLoading would do nothing, so
            // HideLoadingNow clears the spinner directly and no result dialog is shown.
            if (haveToCancelTasks)
            {
                HideLoadingNow();
                return;
            }

            // After a successful send the section is read again, so it shows what was stored and
            // keeps no edit mark to send twice.
            if (success)
            {
                // This reload runs on the current pool thread and refetches everything. It is
                // skipped if another load already holds CargandoDatos.
                cargaDatos(true);
            }

            try
            {
                Activity.RunOnUiThread(() =>
                {
                    ShowLoading(false);
                    // Collapses the action buttons after a send, whether it succeeded or failed.
                    showButtons(false);
                    var alert = getNewAlert();

                    if (success)
                        alert.SetMessage(Resources.GetString(Resource.String.datos_personales_completo));
                    else
                        alert.SetMessage(Resources.GetString(Resource.String.datos_personales_incompleto));

                    alert.SetPositiveButton(Resource.String.quark_loop_initial_button_reload, (a, c) =>
                    {
                        alert.Dispose();
                    });

                    alert.Show();
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("callUpdateService::No se puede acceder a Activity para actualizar UI, error: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the comment dialog with the value returned by MenuController.getRelFam, shown
        /// through the Activity's support fragment manager with an empty tag.
        /// </summary>
        void showCommentDialog()
        {
            FragmentManager fm = Activity.SupportFragmentManager;
            DatosPersComentarioFragment dialogFragment = new DatosPersComentarioFragment(new MenuController().getRelFam());
            dialogFragment.Show(fm, "");
        }

        /// <summary>
        /// Same accept/close dialog pattern as sendUpdatedData, but nothing is gathered from
        /// itemsTemp. Accepting queues callConfirmService on a pool thread.
        /// </summary>
        void askConfirm()
        {
            var alert = getNewAlert();
            alert.SetMessage(Resources.GetString(Resource.String.datos_personales_pregunta_confirm));
            alert.SetPositiveButton(Resource.String.datos_personales_actualizar, (a, c) =>
            {
                alert.Dispose();
                ThreadPool.QueueUserWorkItem(o => callConfirmService());

            });
            alert.SetNegativeButton(Resource.String.general_quiclose, (a, c) =>
            {
                alert.Dispose();
            });
            alert.Show();
        }

        /// <summary>
        /// Follows the same thread and cancel pattern as callUpdateService, but calls
        /// confirmPersonalData and does not reload the data after success.
        /// </summary>
        void callConfirmService()
        {
            try
            {
                Activity.RunOnUiThread(() =>
                {
                    ShowLoading(true);
                });
            }
            catch(Exception ex)
            {
                Console.WriteLine("callConfirmService::No se puede acceder a Activity para mostrar loading, error: " + ex.Message);
            }

            bool success = dataLayer.confirmPersonalData();

            if (haveToCancelTasks)
            {
                HideLoadingNow();
                return;
            }

            try
            {
                Activity.RunOnUiThread(() =>
                {
                    ShowLoading(false);
                    showButtons(false);
                    var alert = getNewAlert();

                    if (success)
                        alert.SetMessage(Resources.GetString(Resource.String.datos_personales_confirmacion_completo));
                    else
                        alert.SetMessage(Resources.GetString(Resource.String.datos_personales_incompleto));

                    alert.SetPositiveButton(Resource.String.quark_loop_initial_button_reload, (a, c) =>
                    {
                        alert.Dispose();
                    });

                    alert.Show();
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("callConfirmService::No se puede acceder a Activity para actualizar UI, error: " + ex.Message);
            }
        }

        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.fab1:
                    // fab1 toggles the action buttons, using the current Extended state of fab1
                    // itself as the source of truth.
                    showButtons(!btnOptions.Extended);
                    break;
                case Resource.Id.fab2:
                    sendUpdatedData();
                    break;
                case Resource.Id.fab3:
                    askConfirm();
                    break;
                case Resource.Id.fab4:
                    showCommentDialog();
                    // Only the comment action collapses the buttons right away. The update and
                    // confirm paths collapse them when their service call finishes.
                    showButtons(false);
                    break;
            }
        }

        /// <summary>
        /// Extends fab1 with a left arrow and shows the three action buttons, or shrinks it with a
        /// right arrow and hides them with Gone so they take no space.
        /// </summary>
        void showButtons(bool show)
        {
            try
            {
                if (show)
                {
                    btnOptions.Extend();
                    btnOptions.SetIconResource(Resource.Drawable.icon_arrow_left);
                    btnUpdate.Visibility = ViewStates.Visible;
                    btnConfirm.Visibility = ViewStates.Visible;
                    btnComment.Visibility = ViewStates.Visible;
                }
                else
                {
                    btnOptions.Shrink();
                    btnOptions.SetIconResource(Resource.Drawable.icon_arrow_right);
                    btnUpdate.Visibility = ViewStates.Gone;
                    btnConfirm.Visibility = ViewStates.Gone;
                    btnComment.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("showButtons::No se puede acceder a Activity para mostrar buttons, error: " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds itemsTemp from the data layer for every person. Each person gets a header and
        /// the basic fields. Non-family persons then get one section per health, treatments,
        /// contacts, allergies, illnesses and vaccines flag that is set in their level's config.
        /// Each such section has a header, the existing entries, and an add row carrying the
        /// person's Id. This runs on the loading thread, between the fetch and the adapter post.
        /// </summary>
        void initItemsTemp()
        {
            itemsTemp.Clear();

            // The three option lists are fetched once and shared by the add rows of every person.
            List<CatalogosDP> optionsAlergies = dataLayer.obtenerOpts(CatalogosDP.TAG_ALERGIAS);
            List<CatalogosDP> optionsEnfermedades = dataLayer.obtenerOpts(CatalogosDP.TAG_ENFERMEDADES);
            List<CatalogosDP> optionsVacunas = dataLayer.obtenerOpts(CatalogosDP.TAG_VACUNAS);

            foreach (Alumno person in this.dataLayer.personas)
            {
                List<DatosPersonalesItem> items = new List<DatosPersonalesItem>();
                items.Add(new DatosPersonalesItem(Context.GetString(Resource.String.dp_datos_personales)));

                // The second argument is true for non-family persons, so family members ask
                // obtenerCampos with false.
                foreach (CampoDP campo in this.dataLayer.obtenerCampos(person.Id, !person.isRelFam))
                {
                    // Writes the localized label back onto the CampoDP object itself, replacing
                    // its alias.
                    campo.Alias = getLocalizedAlias(campo.Tag, campo.Alias);
                    items.Add(new DatosPersonalesItem(campo));
                }

                if (!person.isRelFam)
                {
                    // With no config for the level the sections below are skipped, unlike the
                    // carousel setup, which falls back to published when no config exists.
                    ConfigVisualizacionDatosPersonales configVisualizacion = this.dataLayer.getConfig(person.NivelNumero);

                    if (configVisualizacion?.SaludActivo == true)
                    {

                        items.Add(new DatosPersonalesItem(Context.GetString(Resource.String.dp_datos_salud)));
                        foreach (CampoDP campo in this.dataLayer.obtenerCamposSalud(person.Id))
                        {
                            campo.Alias = getLocalizedAlias(campo.Tag, campo.Alias);
                            items.Add(new DatosPersonalesItem(campo));
                        }
                    }

                    if (configVisualizacion?.TratamientosActivo == true)
                    {

                        items.Add(new DatosPersonalesItem(Context.GetString(Resource.String.dp_datos_tratamientos)));
                        foreach (TratamientosDP treat in this.dataLayer.obtenerTratamientos(person.Id))
                        {
                            items.Add(new DatosPersonalesItem(treat));
                        }
                        // Treatment and contact add rows are built around a new empty object and
                        // get their title afterwards. Allergy, illness and vaccine add rows are
                        // built from the title text and get spinner options instead.
                        DatosPersonalesItem treatButton = new DatosPersonalesItem(new TratamientosDP());
                        treatButton.Type = DatosPersonalesType.AddTreatment;
                        treatButton.Title = Context.GetString(Resource.String.dp_agregar_tratamiento);
                        treatButton.PersonID = person.Id;
                        items.Add(treatButton);
                    }

                    if (configVisualizacion?.ContactosUrgenciaActivo == true)
                    {

                        items.Add(new DatosPersonalesItem(Context.GetString(Resource.String.dp_datos_contactourgencia)));
                        foreach (ContactoEmergenciaDP con in this.dataLayer.obtenerContactosEmergencia(person.Id))
                        {
                            items.Add(new DatosPersonalesItem(con));
                        }

                        DatosPersonalesItem contButton = new DatosPersonalesItem(new ContactoEmergenciaDP());
                        contButton.Type = DatosPersonalesType.AddContact;
                        contButton.Title = Context.GetString(Resource.String.dp_agregar_contactourgencia);
                        contButton.PersonID = person.Id;
                        items.Add(contButton);

                    }

                    if (configVisualizacion?.AlergiasActivo == true)
                    {

                        items.Add(new DatosPersonalesItem(Context.GetString(Resource.String.dp_datos_alergias)));
                        foreach (AlergiasDP alergia in this.dataLayer.obtenerAlergias(person.Id))
                        {
                            items.Add(new DatosPersonalesItem(alergia));
                        }

                        DatosPersonalesItem allergButton = new DatosPersonalesItem(Context.GetString(Resource.String.dp_agregar_alergia));
                        allergButton.Type = DatosPersonalesType.AddAllergy;
                        allergButton.SpinnerOptions = optionsAlergies;
                        allergButton.PersonID = person.Id;
                        items.Add(allergButton);
                    }

                    if (configVisualizacion?.EnfermedadesActivo == true)
                    {

                        items.Add(new DatosPersonalesItem(Context.GetString(Resource.String.dp_datos_enfermedadesycronicas)));
                        foreach (EnfermedadesDP enfermedad in this.dataLayer.obtenerEnfermedades(person.Id))
                        {
                            items.Add(new DatosPersonalesItem(enfermedad));
                        }

                        DatosPersonalesItem illButton = new DatosPersonalesItem(Context.GetString(Resource.String.dp_agregar_enfermedad));
                        illButton.Type = DatosPersonalesType.AddIllness;
                        illButton.SpinnerOptions = optionsEnfermedades;
                        illButton.PersonID = person.Id;
                        items.Add(illButton);
                    }

                    if (configVisualizacion?.VacunasActivo == true)
                    {

                        items.Add(new DatosPersonalesItem(Context.GetString(Resource.String.dp_datos_vacunas)));
                        foreach (VacunaDP vacuna in this.dataLayer.obtenerVacunas(person.Id))
                        {
                            items.Add(new DatosPersonalesItem(vacuna));
                        }

                        DatosPersonalesItem vaccineButton = new DatosPersonalesItem(Context.GetString(Resource.String.dp_agregar_vacuna));
                        vaccineButton.Type = DatosPersonalesType.AddVaccine;
                        vaccineButton.SpinnerOptions = optionsVacunas;
                        vaccineButton.PersonID = person.Id;
                        items.Add(vaccineButton);
                    }
                }

                // Every person's list ends with two rows whose text is a single space.
                items.Add(new DatosPersonalesItem(" "));
                items.Add(new DatosPersonalesItem(" "));

                ItemsPerson itemsPerson = new ItemsPerson(items, person);
                itemsTemp.Add(itemsPerson);
            }
        }

        /// <summary>
        /// With forceUdate false, as from a carousel tap, nothing is refetched or rebuilt; the
        /// current itemsTemp is only shown again for the new selection. A call made while another
        /// load is running returns at once and is not queued.
        /// </summary>
        void cargaDatos(bool forceUdate = false)
        {
            if (CargandoDatos)
            {
                return;
            }

            CargandoDatos = true;

            try
            {
                Activity.RunOnUiThread(() =>
                {
                    ShowLoading(true);
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("cargaDatos::No se puede acceder a Activity para mostrar loading, error: " + ex.Message);
            }

            if (forceUdate)
            {
                dataLayer.getPersonalData();
                // A pause during the fetch ends the load before itemsTemp is rebuilt and leaves
                // recargaPendiente set, so OnResume runs a forced load again.
                if (haveToCancelTasks)
                {
                    CargandoDatos = false;
                    recargaPendiente = true;
                    return;
                }

                try
                {
                    // If building the rows throws, the error is only logged and the screen is
                    // still updated with whatever itemsTemp holds.
                    initItemsTemp();
                }
                catch(Exception ex)
                {
                    Console.WriteLine("cargaDatos::initItemsTemp, error: " + ex.Message);
                }
            }

            try
            {
                Activity.RunOnUiThread(() =>
                {
                    // The update message panel follows the data layer's pending-update flag on
                    // every load.
                    ll_modal_msg_data_updated.Visibility = dataLayer.ActualizacionPendiente ? ViewStates.Visible : ViewStates.Gone;

                    // When the selected person is not published, the list is hidden and the empty
                    // state is shown instead. Otherwise a new adapter receives every person's
                    // items plus the selected person.
                    if (dataLayer.publicaPersonaSeleccionada())
                    {
                        ll_ext_emptystate.Visibility = ViewStates.Gone;
                        datosBasicosRV.Visibility = ViewStates.Visible;
                        datosBasicosRV.SetAdapter(new DatosPersonalesAdapter(Context, itemsTemp, dataLayer.personaSeleccionada));
                    }
                    else
                    {
                        ll_ext_emptystate.Visibility = ViewStates.Visible;
                        datosBasicosRV.Visibility = ViewStates.Gone;
                    }
                    ShowLoading(false);
                    CargandoDatos = false;
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("cargaDatos::No se puede acceder a Activity para actualizar UI, error: " + ex.Message);
            }
        }

        /// <summary>
        /// Hides the spinner without the haveToCancelTasks check in ShowLoading, so the cancel
        /// paths can still clear it after OnPause has set the flag.
        /// </summary>
        private void HideLoadingNow()
        {
            try
            {
                Activity.RunOnUiThread(() =>
                {
                    loadingIndicator.Visibility = ViewStates.Gone;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine("HideLoadingNow::No se puede acceder a Activity para ocultar loading, error: " + ex.Message);
            }
        }

        /// <summary>
        /// Must run on the UI thread, which is why every caller posts it. While the fragment is
        /// paused it returns without touching the views, so the spinner keeps whatever state it
        /// had.
        /// </summary>
        void ShowLoading(bool show)
        {
            if (haveToCancelTasks)
            {
                return;
            }

            try
            {
                if (show)
                {
                    loadingIndicator.Visibility = ViewStates.Gone;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                    loadingIndicator.Visibility = ViewStates.Visible;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                }
                else
                {
                    loadingIndicator.Visibility = ViewStates.Visible;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                    loadingIndicator.Visibility = ViewStates.Gone;
                    linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("ShowLoading::No se puede acceder a Activity para mostrar loading, error: " + ex.Message);
            }
        }

        /******************************** INICIO DE CARRUSEL ************************/
        private void initCarousel(int initialSelect)
        {
            LinearLayoutManager llm = new LinearLayoutManager(Context, LinearLayoutManager.Horizontal, false);
            carouselRecyclerView = (RecyclerView)rootView.FindViewById(Resource.Id.carousel_recycler_view);
            carouselRecyclerView.SetLayoutManager(llm);
            CarouselViewAdapter adapter = new CarouselViewAdapter(Context, mNames, mImageUrls, mCourses, mPublic, initialSelect,
                _colorSeleccionadoCarrusel, _colorSeleccionadoTextoCarrusel, _colorNoSeleccionadoCarrusel, _colorFondoCarrusel);
            adapter.CarouselItemClick += OnCarouselItemClick;
            carouselRecyclerView.SetAdapter(adapter);
        }

        private void OnCarouselItemClick(object sender, int position)
        {
            Console.WriteLine("OnCarouselItemClick::Inicia...");
            // The tapped position indexes dataLayer.personas directly, which relies on the
            // carousel lists having been filled in that order.
            dataLayer.personaSeleccionada = dataLayer.personas[position];
            Console.WriteLine("OnCarouselItemClick::persona seleccionada: " + dataLayer.personaSeleccionada.NombreCompleto);

            Activity.RunOnUiThread(() =>
            {
                // Ends on a pool thread with a non-forced load, so switching person only redraws
                // from the items already built for everyone.
                ThreadPool.QueueUserWorkItem(o => cargaDatos());
            });
        }

        /******************************** FIN DE CARRUSEL ************************/

        private void SetColores()
        {
            // Picks colors and the loading animation by the app's package name. The first package
            // and the default case set the same carousel colors and animation, and both may then
            // be overridden by SetCustomColors. The two package names that share the middle case
            // get their own palette and are never given custom colors.
            switch (Context.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    {
                        linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.colorSecondary)));
                        loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                        // A RepeatCount of -1 makes the Lottie animation loop without end.
                        loadingIndicator.RepeatCount = -1;

                        // Only the first package case sets principal, footer and selected colors
                        // from resources. The default case leaves them for SetCustomColors, if it
                        // runs.
                        _colorPrincipal = this.Resources.GetColor(Resource.Color.dp_colorPrimary);
                        _colorFooter = this.Resources.GetColor(Resource.Color.dp_colorPrimaryDark);
                        _colorSeleccionado = this.Resources.GetColor(Resource.Color.navigation_colorSelected);

                        _colorSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.carrusel_estudiante_selected_item_border);
                        _colorSeleccionadoTextoCarrusel = this.Resources.GetColor(Resource.Color.carrusel_estudiante_selected_item_text);
                        _colorNoSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.colorAccent);
                        _colorFondoCarrusel = this.Resources.GetColor(Resource.Color.carrusel_estudiante_background);

                        if (LookAndFeelController.showCustoColors())
                        {
                            this.SetCustomColors();
                        }
                    }
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    {
                        _colorSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.carrusel_estudiante_selected_pelrefen);
                        _colorSeleccionadoTextoCarrusel = this.Resources.GetColor(Resource.Color.carrusel_estudiante_selected_item_text_pelrefen);
                        _colorNoSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.carrusel_estudiante_not_selected_pelrefen);
                        _colorFondoCarrusel = this.Resources.GetColor(Resource.Color.carrusel_estudiante_background_pelrefen);

                        linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.pelrefen_colorPrimaryDark)));
                        loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                        loadingIndicator.RepeatCount = -1;
                    }
                    break;

                default:
                    {
                        _colorSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.carrusel_estudiante_selected_item_border);
                        _colorSeleccionadoTextoCarrusel = this.Resources.GetColor(Resource.Color.carrusel_estudiante_selected_item_text);
                        _colorNoSeleccionadoCarrusel = this.Resources.GetColor(Resource.Color.colorAccent);
                        _colorFondoCarrusel = this.Resources.GetColor(Resource.Color.carrusel_estudiante_background);

                        linearLayoutLoadingIndicator.SetBackgroundColor(new Color(ContextCompat.GetColor(Context, Resource.Color.colorSecondary)));
                        loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                        loadingIndicator.RepeatCount = -1;

                        if (LookAndFeelController.showCustoColors())
                        {
                            this.SetCustomColors();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads the generated look-and-feel hex colors and applies the principal, dark and
        /// selected ones to the fields. It also gives the loading panel the principal color and
        /// switches to the custom loading animation, replacing what SetColores had just set.
        /// </summary>
        private void SetCustomColors()
        {
            LookAndFeelUtils.LookAndFeelColors laf = LookAndFeelUtils.GenerateLookAndFeel(Context);

            var principalColor = Color.ParseColor(laf.PrincipalHexColor);
            var darkColor = Color.ParseColor(laf.DarkHexColor);
            var selectedColor = Color.ParseColor(laf.SelectedHexColor);
            var principalColorContent = Color.ParseColor(laf.PrincipalHexColorContent);
            var darkColorContent = Color.ParseColor(laf.DarkHexColorContent);

            _colorPrincipal = principalColor;
            _colorFooter = darkColor;
            _colorSeleccionado = selectedColor;

            linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            loadingIndicator.RepeatCount = -1;
        }
    }
}
