/*
 * Screen for writing and sending a new communication. The user picks "to" and "copy" recipients
 * from a locally stored list, writes a subject and body, can attach files, and sends through
 * ComunicacionCloudController. On creation the recipient list is fetched from the service on a
 * worker thread. It is then read back from the local database on the UI thread, which also wires
 * up the picker dialogs. Each recipient field keeps an unused pool and a selected list, and items
 * move between them. Attachments are checked and kept as base64 data URIs until send. Sending runs
 * off the UI thread and, on success, marks a session refresh flag and closes the screen through a
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.AppCompat.App;
using AndroidX.DocumentFile.Provider;
using AndroidX.RecyclerView.Widget;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using ZalvoTra.AL;

using System.Text;
using System.IO;
using Android.Views.InputMethods;
using Android.Views.Accessibility;
using Android.Text.Style;
using Android.Runtime;
using Java.Lang;

using Android.Graphics;

using Android.Views;
using Android.Util;
using Android.Graphics.Drawables;

using Android.Net;

using System.Threading;
using Android.Content.PM;
using System.Net.Http;
using AndroidX.Core.Content;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Portrait-only activity. The theme named in the attribute is replaced at runtime by SetTema,
    /// which runs before base.OnCreate.
    /// </summary>
    [Activity(Label = "ComunicacionNueva"
            , Theme = "@style/SchoolNetTheme"
            , ScreenOrientation = ScreenOrientation.Portrait)]

    public class ComunicacionNueva : AndroidX.AppCompat.App.AppCompatActivity
    {
        //VIEW + ANDROID
        AndroidX.AppCompat.Widget.Toolbar mToolbar;
        /// <summary>
        /// Used by ShowProgress and HideProgress only through loadingIndicator and container; this
        /// dialog field itself is not shown being created here.
        /// </summary>
        private Android.App.ProgressDialog loadingDialog;

        /// <summary>
        /// Swapped with loadingIndicator: whenever the indicator is Visible, this form is Gone, and
        /// the reverse.
        /// </summary>
        private LinearLayout container;
        private LinearLayout linearLayoutContenedorComunicacion;
        private LinearLayout linearLayout_comunicacionNueva;
        private LinearLayout linearLayout_comunicacionNuevaAsunto;
        /// <summary>
        /// Copy-recipient row; it starts hidden and is revealed, never hidden again, by the
        /// btnCopia click set up in OnCreate.
        /// </summary>
        private RelativeLayout layoutCopia;
        private RelativeLayout relativeLayout_comunicacionNuevaPara;
        private TextView addPara;
        private TextView nombreDestinatariosPara;
        private TextView addCopia;
        private TextView nombreDestinatariosCC;
        private TextView btnCopia;
        private EditText asuntoInput;
        private EditText cuerpoComunicacion;
        private ImageView loadingIndicator;
        private RecyclerView recyclerViewAdjuntos;

        /// <summary>
        /// Set by other screens before this activity resumes; OnResume reads it to decide whether
        /// to reload recipients, then resets it to false.
        /// </summary>
        public bool fromSelector;
        public bool fromDetalle;

        private const string SECCION = "comunicaciones";
        private const string PANTALLA = "principal";
        /// <summary>
        /// Limit in units of stream length divided by GET_MB (1000). Each file and the running
        /// total must stay at or below 25000, that is 25,000,000 bytes.
        /// </summary>
        private const long MAX_ATTACHMENT_SIZE = 25000;
        /// <summary>
        /// Request code passed to StartActivityForResult in getAttachments and matched in
        /// GetDataFromResult to recognise the file-picker result.
        /// </summary>
        private const int ATTACHMENT_REQUEST_CODE = 100;
        private const int GET_MB = 1000;
        /// <summary>
        /// Set to true when cargaDatos starts; OnResume only reloads while it is false.
        /// </summary>
        private bool cargandoDatos;
        /// <summary>
        /// Attachment name to size (stream length / GET_MB). It is summed to enforce the total
        /// limit and must be kept in step with adjuntos: entries are added and removed together in
        /// getAttachmentData and OnAttachmentsItemClick.
        /// </summary>
        private Dictionary<string, long> attachmentMap;

        /// <summary>
        /// Every recipient read from the local database for the selected person; reloadList makes
        /// destinatarioSinUsar point at this same list object.
        /// </summary>
        List<ComunicacionCloudDestinatario> destinatariosOriginal;
        /// <summary>
        /// Recipients chosen for the "to" field. It is what gets sent, and a send is refused while
        /// it is empty.
        /// </summary>
        List<ComunicacionCloudDestinatario> destinatarioSeleccionadoEliminar;
        /// <summary>
        /// Recipients still offered in the "to" picker. Items move from here to
        /// destinatarioSeleccionadoEliminar on accept and move back on removal.
        /// </summary>
        List<ComunicacionCloudDestinatario> destinatarioSinUsar;

        /// <summary>
        /// Copy field counterparts of the three "to" lists. They are filled from the same database
        /// query, but the copy selection is tracked independently, so one person may be in both
        /// fields.
        /// </summary>
        List<ComunicacionCloudDestinatario> copiaOriginal;
        List<ComunicacionCloudDestinatario> copiaSeleccionadoEliminar;
        List<ComunicacionCloudDestinatario> copiaSinUsar;

        ComunicacionCloudController comunicacionesDataLayer;
        ComunicacionCloudController comunicacionCloudController;
        VariablesSesionController vs;
        Usuario session;
        /// <summary>
        /// Files accepted for sending, each holding name, MIME type and a base64 data URI. It stays
        /// null until the first picker result arrives, and send passes null instead of an empty
        /// list.
        /// </summary>
        List<ComunicacionCloudAdjuntoEnviar> adjuntos;
        ComunicacionNuevaAdjuntoListAdapter adjuntoListAdapter;
        /// <summary>
        /// Number of extra send attempts allowed when the service returns 0 and attachments are
        /// present; countRetry counts attempts already made.
        /// </summary>
        private const int MAX_RETRY_ATTACH = 3;
        int countRetry;

        //VIEW + ANDROID
        protected override void OnCreate(Bundle savedInstanceState)
        {

            // The theme must be applied before base.OnCreate and SetContentView so the inflated
            // views pick it up.
            SetTema();
            base.OnCreate(savedInstanceState);

            // OBJETOS
            comunicacionCloudController = new ComunicacionCloudController();
            comunicacionesDataLayer = new ComunicacionCloudController();
            destinatariosOriginal = new List<ComunicacionCloudDestinatario>();
            destinatarioSeleccionadoEliminar = new List<ComunicacionCloudDestinatario>();
            destinatarioSinUsar = new List<ComunicacionCloudDestinatario>();
            copiaOriginal = new List<ComunicacionCloudDestinatario>();
            copiaSeleccionadoEliminar = new List<ComunicacionCloudDestinatario>();
            copiaSinUsar = new List<ComunicacionCloudDestinatario>();
            vs = new VariablesSesionController();
            attachmentMap = new Dictionary<string, long>();

            // PARAMETROS
            session = LoginController.Instance.getSession();
            int tipo = session.Tipo;

            // TITLE
            this.Title = Resources.GetString(Resource.String.comunicaciones_titulo_nuevacomunicacion);

            // VIEW
            SetContentView(Resource.Layout.comunicacionnueva);

            // Must run before SetColores, which colours mToolbar and would fail if the toolbar
            // field were still null.
            Toolbar();

            // Controles
            linearLayout_comunicacionNueva = FindViewById<LinearLayout>(Resource.Id.linearLayout_comunicacionNueva) as LinearLayout;
            linearLayout_comunicacionNuevaAsunto = FindViewById<LinearLayout>(Resource.Id.linearLayout_comunicacionNuevaAsunto) as LinearLayout;
            relativeLayout_comunicacionNuevaPara = FindViewById<RelativeLayout>(Resource.Id.relativeLayout_comunicacionNuevaPara) as RelativeLayout;
            addPara = FindViewById<TextView>(Resource.Id.addPara) as TextView;
            nombreDestinatariosPara = FindViewById<TextView>(Resource.Id.nombreDestinatariosPara) as TextView;
            addCopia = FindViewById<TextView>(Resource.Id.addCopia) as TextView;
            nombreDestinatariosCC = FindViewById<TextView>(Resource.Id.nombreDestinatariosCC) as TextView;
            asuntoInput = FindViewById<EditText>(Resource.Id.asuntoInput) as EditText;
            cuerpoComunicacion = FindViewById<EditText>(Resource.Id.cuerpoComunicacion) as EditText;
            loadingIndicator = FindViewById<ImageView>(Resource.Id.loadingIndicator) as ImageView;
            container = FindViewById<LinearLayout>(Resource.Id.container) as LinearLayout;
            linearLayoutContenedorComunicacion = FindViewById<LinearLayout>(Resource.Id.linearLayoutContenedorComunicacion) as LinearLayout;
            layoutCopia = FindViewById<RelativeLayout>(Resource.Id.layoutCopia) as RelativeLayout;
            btnCopia = FindViewById<TextView>(Resource.Id.btnCopia) as TextView;
            recyclerViewAdjuntos = FindViewById<RecyclerView>(Resource.Id.recyclerViewAdjuntos) as RecyclerView;

            // Runs after all FindViewById calls because it touches linearLayout_comunicacionNueva,
            // cuerpoComunicacion and the toolbar.
            SetColores();

            // The result of SeccionesController.mustSync for section 7 is passed to cargaDatos as
            // the actualiza flag.
            var actualiza = true;
            var seccionesController = new SeccionesController();
            var seccionAnuncios = 7;
            if (!seccionesController.mustSync(seccionAnuncios))
            {
                actualiza = false;
            }

            // cargaDatos is run on the UI thread because it shows and hides views before and after
            // queuing its background work.
            RunOnUiThread(() =>
            {
                cargaDatos(actualiza);
            });


            // Copia evento
            btnCopia.Click += delegate
            {
                // One-way reveal: tapping the copy button hides the button and shows the copy row
                // for the rest of the screen's life.
                btnCopia.Visibility = ViewStates.Gone;
                layoutCopia.Visibility = ViewStates.Visible;
            };
        }

        /// <summary>
        /// Writes the title into the custom TextView inside the toolbar, then clears the activity
        /// Title so the toolbar does not also show the default title.
        /// </summary>
        public void SetTitleFragment(string title)
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            var titoloToolbar = toolbar.FindViewById(Resource.Id.titulo);
            ((TextView)titoloToolbar).Text = title;
            // Para remover el titulo de arriba
            this.Title = string.Empty;
        }

        /// <summary>
        /// Runs on a thread-pool thread, queued from the send menu item, so the blocking service
        /// call stays off the UI thread. Every view change is therefore posted with RunOnUiThread.
        /// </summary>
        private void enviarComunicacionFn(int idIntranetColegio, int idPersonaSeleccionada, int tipoPersonaSeleccionda, string quienResponde, string asunto, string mensaje)
        {
            Console.WriteLine("ComunicacionesNueva:: enviarComunicacionFn:: envio mensaje");

            RunOnUiThread(() =>
            {
                //mostrar loading
                loadingIndicator.Visibility = ViewStates.Visible;
                container.Visibility = ViewStates.Gone;
            });

            //Enviamos los datos y lo guardamos en nuestra bd interna
            var returnComunicacionCloud = comunicacionCloudController.sendComunicacionExternoMultipleServicio(idIntranetColegio, idPersonaSeleccionada, tipoPersonaSeleccionda, asunto, mensaje, quienResponde, quienResponde, destinatarioSeleccionadoEliminar, copiaSeleccionadoEliminar, (adjuntos != null && adjuntos.Count > 0) ? adjuntos : null, this.PackageName);

            // A return of 0 from the service is treated as a failed send; any other value counts
            // as success.
            if (returnComunicacionCloud == 0)
            {
                // Only sends with attachments are retried. The method calls itself with the same
                // arguments, so with MAX_RETRY_ATTACH 3 a failing send is tried at most four times
                // in total, and the error dialog appears only after the last failure.
                if (adjuntos != null && adjuntos.Count > 0 && countRetry < MAX_RETRY_ATTACH)
                {
                    countRetry++;
                    enviarComunicacionFn(idIntranetColegio, idPersonaSeleccionada, tipoPersonaSeleccionda, quienResponde, asunto, mensaje);
                }
                else
                {
                    // Failure path: the form is restored with the subject and body left intact, so
                    // the user can try again.
                    RunOnUiThread(() =>
                    {
                        // ocultar loading
                        loadingIndicator.Visibility = ViewStates.Gone;
                        container.Visibility = ViewStates.Visible;

                        AndroidX.AppCompat.App.AlertDialog.Builder alerta = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                        alerta.SetTitle(this.Resources.GetString(Resource.String.error_titulo_mediano));
                        alerta.SetMessage(this.Resources.GetString(Resource.String.error_back));
                        alerta.SetNeutralButton(this.Resources.GetString(Resource.String.ok_boton), (senderAlert, args) =>
                        {
                        });

                        alerta.Show();
                    });
                }


            }
            else
            {
                // Success path: the inputs are cleared, the closing dialog is shown, and
                // COMUNICACION_REFRESH is set to 1 in the session variables so another screen can
                // tell that a new communication was sent.
                RunOnUiThread(() =>
                {
                    // ocultar loading
                    loadingIndicator.Visibility = ViewStates.Gone;
                    container.Visibility = ViewStates.Visible;
                    asuntoInput.Text = "";
                    cuerpoComunicacion.Text = "";

                    alertaComunicacionEnviada();

                    vs.PutInt(vs.COMUNICACION_REFRESH, 1);
                });
            }
        }

        /// <summary>
        /// When neither flag is set, for example on the first resume after OnCreate, only a
        /// statistics hit for this section and screen is recorded. Returning from the selector or
        /// the detail screen clears its flag and reloads recipients instead, without recording
        /// statistics.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (fromSelector == false && fromDetalle == false)
            {
                var estadisticasController = new EstadisticasController();
                estadisticasController.registrarEstadistica(SECCION, PANTALLA);
                return;
            }

            if (fromSelector)
            {
                fromSelector = false;
                if (cargandoDatos == false)
                {
                    RunOnUiThread(() => { cargaDatos(false); });
                    return;
                }
            }
            else if (fromDetalle)
            {
                fromDetalle = false;
                if (cargandoDatos == false)
                {
                    RunOnUiThread(() => { cargaDatos(false); });
                }
            }
        }

        /// <summary>
        /// Shows the loading state, hands the fetch to a worker thread, and posts the hide step
        /// right after. The hide does not wait for the work item, so the form may be visible before
        /// the recipient lists are refreshed.
        /// </summary>
        private void cargaDatos(bool actualiza)
        {
            cargandoDatos = true;
            RunOnUiThread(() =>
            {
                //mostrar loading
                loadingIndicator.Visibility = ViewStates.Visible;
                container.Visibility = ViewStates.Gone;
            });

            // The service fetch runs in the background; reloadList reads the local database after it.
            ThreadPool.QueueUserWorkItem(o => { updateData(); reloadList(); });

            RunOnUiThread(() =>
            {
                var tipo = session.Tipo; // --> tipo quien hace el envio

                //ocultar loading
                loadingIndicator.Visibility = ViewStates.Gone;
                container.Visibility = ViewStates.Visible;
            });
        }

        /// <summary>
        /// Reads the selected person's recipients from the local database and rebuilds both pools.
        /// Both queries use the same ids, so the "to" and copy pools start with the same people.
        /// The reads and the dialog wiring run on the UI thread because the click handlers touch
        /// views.
        /// </summary>
        private void reloadList()
        {
            RunOnUiThread(() =>
            {
                // The selected person's id and type come from session variables set elsewhere; -1
                // is the default when none has been stored.
                var idPersonaSeleccionada = vs.GetInt(vs.COMUNICACION_IDPERSONA_SELECCIONADA, -1);
                var tipoPersonaSeleccionda = vs.GetInt(vs.COMUNICACION_TIPO_SELECCIONADA, -1);

                if (destinatariosOriginal == null)
                {
                    destinatariosOriginal = new List<ComunicacionCloudDestinatario>();
                }
                else
                {
                    destinatariosOriginal.Clear();
                }

                destinatariosOriginal = comunicacionesDataLayer.getDestinatariosBD(idPersonaSeleccionada, tipoPersonaSeleccionda);
                // Shared reference, not a copy: removing a recipient from destinatarioSinUsar also
                // removes it from destinatariosOriginal.
                destinatarioSinUsar = destinatariosOriginal;

                if (copiaOriginal == null)
                {
                    copiaOriginal = new List<ComunicacionCloudDestinatario>();
                }
                else
                {
                    copiaOriginal.Clear();
                }

                copiaOriginal = comunicacionesDataLayer.getDestinatariosBD(idPersonaSeleccionada, tipoPersonaSeleccionda);
                copiaSinUsar = copiaOriginal;

                // Each call subscribes new click handlers with +=, so the two pickers are wired on
                // every reloadList run.
                autocompletarDestinatarios();
                autompletarCC();
            });
        }

        /// <summary>
        /// Sets up the "to" field. Tapping addPara opens a multi-choice list of unused recipients,
        /// and tapping the name label opens a list of chosen ones for removal. Both dialogs move
        /// items between destinatarioSinUsar and destinatarioSeleccionadoEliminar only when the
        /// positive button is pressed; cancel leaves both lists untouched.
        /// </summary>
        private void autocompletarDestinatarios()
        {
            addPara.Click += delegate
            {
                // The dialog arrays are sized from the unused pool at the moment of the tap, so
                // args.Which indexes directly into destinatarioSinUsar.
                string[] items1 = new string[destinatarioSinUsar.Count];
                bool[] choice = new bool[destinatarioSinUsar.Count];
                List<ComunicacionCloudDestinatario> destinatariosSeleccionados = new List<ComunicacionCloudDestinatario>();

                Android.App.AlertDialog.Builder builderPara = new Android.App.AlertDialog.Builder(this, Resource.Style.CustomAlertDialogTheme);
                builderPara.SetTitle(Resources.GetString(Resource.String.comunicaiones_para));

                for (int i = 0; i < destinatarioSinUsar.Count; i++)
                {
                    items1[i] = destinatarioSinUsar[i].nombre;
                }

                // Checks are collected in a per-dialog list and not applied yet; unchecking
                // removes the item again, so only items still checked at accept are moved.
                builderPara.SetMultiChoiceItems(items1, choice, (s, args) =>
                {
                    choice[args.Which] = args.IsChecked;

                    if (choice[args.Which]) //if user check an item
                    {
                        destinatariosSeleccionados.Add(destinatarioSinUsar[args.Which]);
                    }
                    else //if user uncheck an item
                    {
                        destinatariosSeleccionados.Remove(destinatarioSinUsar[args.Which]);
                    }
                });

                builderPara.SetPositiveButton(Resources.GetString(Resource.String.tema_dialog_aceptar), (sender, args) => {
                    //save which/what user checked/selected to a textview, when user clicked Ok
                    foreach (var destinatario in destinatariosSeleccionados)
                    {
                        destinatarioSeleccionadoEliminar.Add(destinatario);
                        destinatarioSinUsar.Remove(destinatario);
                    }


                    // The label shows the first selected name plus the count of the others. For
                    // example, with three selected it reads the first name followed by " +2"; with
                    // one selected it shows just that name.
                    string n = "";
                    foreach (var destinatario in destinatarioSeleccionadoEliminar)
                    {
                        n = destinatario.nombre;
                        break;
                    }

                    if (destinatarioSeleccionadoEliminar.Count > 1)
                    {
                        nombreDestinatariosPara.Text = n + " +" + (destinatarioSeleccionadoEliminar.Count - 1).ToString();
                    }
                    else
                    {
                        nombreDestinatariosPara.Text = n;
                    }

                });

                builderPara.SetNegativeButton(Resources.GetString(Resource.String.comunicaiones_cancelar), (sender, args) => {
                    builderPara.Dispose();
                });

                builderPara.Show();
            };

            // Opens the removal dialog only when something is selected; with an empty selection
            // the tap does nothing.
            nombreDestinatariosPara.Click += delegate
            {
                if (destinatarioSeleccionadoEliminar.Count > 0)
                {
                    string[] items1 = new string[destinatarioSeleccionadoEliminar.Count];
                    bool[] choice = new bool[destinatarioSeleccionadoEliminar.Count];
                    List<ComunicacionCloudDestinatario> destinatariosEliminar = new List<ComunicacionCloudDestinatario>();

                    Android.App.AlertDialog.Builder builderPara = new Android.App.AlertDialog.Builder(this, Resource.Style.CustomAlertDialogTheme);
                    builderPara.SetTitle(Resources.GetString(Resource.String.comunicaiones_para_eliminar));

                    for (int i = 0; i < destinatarioSeleccionadoEliminar.Count; i++)
                    {
                        items1[i] = destinatarioSeleccionadoEliminar[i].nombre;
                    }

                    builderPara.SetMultiChoiceItems(items1, choice, (s, args) =>
                    {
                        choice[args.Which] = args.IsChecked;

                        if (choice[args.Which]) //if user check an item
                        {
                            destinatariosEliminar.Add(destinatarioSeleccionadoEliminar[args.Which]);
                        }
                        else //if user uncheck an item
                        {
                            destinatariosEliminar.Remove(destinatarioSeleccionadoEliminar[args.Which]);
                        }
                    });

                    builderPara.SetPositiveButton(Resources.GetString(Resource.String.txtEliminar), (sender, args) => {
                        //save which/what user checked/selected to a textview, when user clicked Ok
                        foreach (var destinatario in destinatariosEliminar)
                        {
                            // A removed recipient returns to the end of the unused pool, so its
                            // position in the next add dialog can change.
                            destinatarioSinUsar.Add(destinatario);
                            destinatarioSeleccionadoEliminar.Remove(destinatario);
                        }

                        string n = "";
                        foreach (var destinatario in destinatarioSeleccionadoEliminar)
                        {
                            n = destinatario.nombre;
                            break;
                        }

                        if (destinatarioSeleccionadoEliminar.Count > 1)
                        {
                            nombreDestinatariosPara.Text = n + " +" + (destinatarioSeleccionadoEliminar.Count - 1).ToString();
                        }
                        else
                        {
                            nombreDestinatariosPara.Text = n;
                        }

                        // When everything has been removed, n is still "", so the label is
                        // cleared.
                        if (destinatarioSeleccionadoEliminar.Count == 0)
                        {
                            nombreDestinatariosPara.Text = n;
                        }


                    });

                    builderPara.SetNegativeButton(Resources.GetString(Resource.String.comunicaiones_cancelar), (sender, args) => {
                        builderPara.Dispose();
                    });

                    builderPara.Show();
                }
            };
        }

        /// <summary>
        /// Copy-field twin of autocompletarDestinatarios, with the same add and remove dialogs and
        /// the same "first name +N" label. It works on copiaSinUsar, copiaSeleccionadoEliminar and
        /// nombreDestinatariosCC.
        /// </summary>
        private void autompletarCC()
        {
            addCopia.Click += delegate
            {
                // Sized from the copy pool at tap time so args.Which indexes copiaSinUsar
                // directly.
                string[] items1 = new string[copiaSinUsar.Count];
                bool[] choice = new bool[copiaSinUsar.Count];
                List<ComunicacionCloudDestinatario> copiaSeleccionados = new List<ComunicacionCloudDestinatario>();

                Android.App.AlertDialog.Builder builderCopia = new Android.App.AlertDialog.Builder(this, Resource.Style.CustomAlertDialogTheme);
                builderCopia.SetTitle(Resources.GetString(Resource.String.comunicaiones_copia));

                for (int i = 0; i < copiaSinUsar.Count; i++)
                {
                    items1[i] = copiaSinUsar[i].nombre;
                }

                builderCopia.SetMultiChoiceItems(items1, choice, (s, args) =>
                {
                    choice[args.Which] = args.IsChecked;

                    if (choice[args.Which]) //if user check an item
                    {
                        copiaSeleccionados.Add(copiaSinUsar[args.Which]);
                    }
                    else //if user uncheck an item
                    {
                        copiaSeleccionados.Remove(copiaSinUsar[args.Which]);
                    }
                });

                // On accept, checked entries leave the copy pool and join the copy selection. The
                // label is then rebuilt from the first selected name.
                builderCopia.SetPositiveButton(Resources.GetString(Resource.String.tema_dialog_aceptar), (sender, args) => {
                    //save which/what user checked/selected to a textview, when user clicked Ok
                    foreach (var destinatario in copiaSeleccionados)
                    {
                        copiaSeleccionadoEliminar.Add(destinatario);
                        copiaSinUsar.Remove(destinatario);
                    }

                    string n = "";
                    foreach (var destinatario in copiaSeleccionadoEliminar)
                    {
                        n = destinatario.nombre;
                        break;
                    }


                    if (copiaSeleccionadoEliminar.Count > 1)
                    {
                        nombreDestinatariosCC.Text = n + " +" + (copiaSeleccionadoEliminar.Count - 1).ToString();
                    }
                    else
                    {
                        nombreDestinatariosCC.Text = n;
                    }

                });

                builderCopia.SetNegativeButton(Resources.GetString(Resource.String.comunicaiones_cancelar), (sender, args) => {
                    builderCopia.Dispose();
                });

                builderCopia.Show();
            };

            // The removal dialog for copies opens only when at least one copy recipient is
            // selected.
            nombreDestinatariosCC.Click += delegate
            {
                if (copiaSeleccionadoEliminar.Count > 0)
                {
                    string[] items1 = new string[copiaSeleccionadoEliminar.Count];
                    bool[] choice = new bool[copiaSeleccionadoEliminar.Count];
                    List<ComunicacionCloudDestinatario> copiasEliminar = new List<ComunicacionCloudDestinatario>();

                    Android.App.AlertDialog.Builder builderCopia = new Android.App.AlertDialog.Builder(this, Resource.Style.CustomAlertDialogTheme);
                    builderCopia.SetTitle(Resources.GetString(Resource.String.comunicaiones_copia_eliminar));

                    for (int i = 0; i < copiaSeleccionadoEliminar.Count; i++)
                    {
                        items1[i] = copiaSeleccionadoEliminar[i].nombre;
                    }

                    builderCopia.SetMultiChoiceItems(items1, choice, (s, args) =>
                    {
                        choice[args.Which] = args.IsChecked;

                        if (choice[args.Which]) //if user check an item
                        {
                            copiasEliminar.Add(copiaSeleccionadoEliminar[args.Which]);
                        }
                        else //if user uncheck an item
                        {
                            copiasEliminar.Remove(copiaSeleccionadoEliminar[args.Which]);
                        }
                    });

                    builderCopia.SetPositiveButton(Resources.GetString(Resource.String.txtEliminar), (sender, args) => {
                        //save which/what user checked/selected to a textview, when user clicked Ok
                        foreach (var copia in copiasEliminar)
                        {
                            copiaSinUsar.Add(copia);
                            copiaSeleccionadoEliminar.Remove(copia);
                        }

                        string n = "";
                        foreach (var destinatario in copiaSeleccionadoEliminar)
                        {
                            n = destinatario.nombre;
                            break;
                        }


                        if (copiaSeleccionadoEliminar.Count > 1)
                        {
                            nombreDestinatariosCC.Text = n + " +" + (copiaSeleccionadoEliminar.Count - 1).ToString();
                        }
                        else
                        {
                            nombreDestinatariosCC.Text = n;
                        }

                        // After every copy has been removed, n is "" and the copy label is
                        // cleared.
                        if (copiaSeleccionadoEliminar.Count == 0)
                        {
                            nombreDestinatariosCC.Text = n;
                        }
                    });

                    builderCopia.SetNegativeButton(Resources.GetString(Resource.String.comunicaiones_cancelar), (sender, args) => {
                        builderCopia.Dispose();
                    });

                    builderCopia.Show();
                }
            };
        }

        /// <summary>
        /// Calls the service with the school id from the session and the selected person's id and
        /// type. It always returns true, and its result is not used by cargaDatos.
        /// </summary>
        private bool updateData()
        {
            var idIntranetColegio = session.IdIntranetColegio;
            var idPersonaSeleccionada = vs.GetInt(vs.COMUNICACION_IDPERSONA_SELECCIONADA, -1);
            var tipoPersonaSeleccionda = vs.GetInt(vs.COMUNICACION_TIPO_SELECCIONADA, -1);

            comunicacionCloudController.getDestinatariosUsuarioSNServicio(idIntranetColegio, idPersonaSeleccionada, tipoPersonaSeleccionda, this.PackageName);

            return true;
        }

        #region "Toolbar"
        /// <summary>
        /// Installs the layout's toolbar as the support action bar with a back-arrow home icon;
        /// OnOptionsItemSelected finishes the activity when that icon is tapped.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.vector_toolbar_flecha_atras);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    {
                        Finish();
                        return true;
                    }
                // The send is allowed only when the subject and body are non-empty and at least
                // one "to" recipient is chosen; copy recipients are optional. Otherwise an error
                // dialog explains what is missing.
                case (Resource.Id.menuItemSend):
                    {
                        int idIntranetColegio = session.IdIntranetColegio;
                        int idPersonaSeleccionada = vs.GetInt(vs.COMUNICACION_IDPERSONA_SELECCIONADA, -1);
                        int tipoPersonaSeleccionda = vs.GetInt(vs.COMUNICACION_TIPO_SELECCIONADA, -1);
                        // The same quienResponde value is passed for two parameters of the service
                        // call inside enviarComunicacionFn.
                        string quienResponde = vs.GetString(vs.COMUNICACION_QUIEN_RESPONDE, "");


                        if (asuntoInput.Text.Length > 0 && cuerpoComunicacion.Text.Length > 0 && destinatarioSeleccionadoEliminar.Count > 0)
                        {
                            // The text is copied into fields, and the inputs are cleared only
                            // once the send succeeds.
                            asuntoString = asuntoInput.Text;
                            mensajeString = cuerpoComunicacion.Text;
                            ThreadPool.QueueUserWorkItem(o => enviarComunicacionFn(idIntranetColegio, idPersonaSeleccionada, tipoPersonaSeleccionda, quienResponde, asuntoString, mensajeString));
                        }
                        else
                        {
                            AndroidX.AppCompat.App.AlertDialog.Builder alerta = new AndroidX.AppCompat.App.AlertDialog.Builder(this);
                            alerta.SetTitle(this.Resources.GetString(Resource.String.error_titulo_mediano));
                            alerta.SetMessage(this.Resources.GetString(Resource.String.comunicaciones_para_falta));
                            alerta.SetNeutralButton(this.Resources.GetString(Resource.String.ok_boton), (senderAlert, args) =>
                            {
                            });

                            alerta.Show();
                        }

                        return true;
                    }
                // hasFiles is re-armed here so that GetDataFromResult processes the next picker
                // result; it is cleared after each accepted batch.
                case (Resource.Id.menuItemAttach):
                    {
                        hasFiles = true;
                        // MIME types offered by the picker. Files are checked again by extension
                        // in getAttachmentData, so a type the picker allows can still be rejected
                        // there.
                        getAttachments(new[] { "application/msword", "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "application/vnd.ms-powerpoint", "application/vnd.openxmlformats-officedocument.presentationml.presentation", "application/vnd.ms-excel", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "text/plain", "application/pdf", "image/*", "video/mp4", "video/quicktime" });

                        return true;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_comuNueva, menu);

            return base.OnCreateOptionsMenu(menu);
        }
        #endregion

        /// <summary>
        /// The result is handled on a worker thread because reading and base64-encoding the files
        /// can be slow.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            ThreadPool.QueueUserWorkItem(o => GetDataFromResult(requestCode, resultCode, data));
        }

        /// <summary>
        /// Guard flag for GetDataFromResult. It starts true, is set to false after a batch is
        /// processed, and is set to true again by the attach menu item.
        /// </summary>
        bool hasFiles = true;
        private string asuntoString = "";
        private string mensajeString = "";

        /// <summary>
        /// Handles the file-picker result. A multi-selection arrives in ClipData, with one
        /// getAttachmentData call per item, and a single file arrives in Data. The progress view is
        /// shown before the batch and hidden after, and then the attachment list is rebound. Any
        /// other outcome, including a cancelled picker or a different request code, shows a
        /// read-error toast.
        /// </summary>
        public void GetDataFromResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            if (!hasFiles)
            {
                return;
            }
            if (requestCode == ATTACHMENT_REQUEST_CODE && (int)resultCode == (int)Result.Ok && data != null)
            {
                RunOnUiThread(() =>
                {
                    ShowProgress();
                });


                // Lazily created on the first accepted picker result; getAttachmentData relies on
                // this list being non-null.
                if (adjuntos == null)
                {
                    adjuntos = new List<ComunicacionCloudAdjuntoEnviar>();
                }

                if (data.ClipData != null)
                {
                    for (int i = 0; i < data.ClipData.ItemCount; i++)
                    {
                        getAttachmentData(data.ClipData.GetItemAt(i).Uri);
                    }
                }
                else
                {
                    getAttachmentData(data.Data);
                }

                RunOnUiThread(() =>
                {
                    HideProgress();

                    showAttachments(adjuntos);
                });

                // Clearing the flag makes any later result ignored until the attach menu item is
                // used again.
                hasFiles = false;
                return;
            }

            RunOnUiThread(() =>
            {
                Toast.MakeText(this, Resources.GetString(Resource.String.GetReadFilesError), ToastLength.Long).Show();
            });
        }

        /// <summary>
        /// Validates one picked file and, if it passes, appends it to adjuntos. The checks run in
        /// order: readable stream and document, allowed extension, single-file size, duplicate
        /// name, successful byte read, then total size. Each rejection posts a toast, apart from a
        /// missing stream or document or a failed byte read, which return silently.
        /// </summary>
        public void getAttachmentData(Android.Net.Uri data)
        {
            if (adjuntos != null)
            {
                var document = DocumentFile.FromSingleUri(this, data);
                var stream = this.ContentResolver.OpenInputStream(data);

                if (stream == null || document == null)
                {
                    return;
                }

                if (!IsValidDocumen(Utils.GetExtensionFrom(document.Name)))
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, Resources.GetString(Resource.String.ExtensionFile), ToastLength.Long).Show();
                    });
                    return;
                }

                // Integer division by GET_MB (1000). For example, a 3,500,000-byte file gives
                // 3500, well under the 25000 limit.
                long sizeFile = stream.Length / GET_MB;

                if (sizeFile > MAX_ATTACHMENT_SIZE)
                {
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, this.Resources.GetString(Resource.String.DocumentTooBig, document.Name), ToastLength.Long).Show();
                    });
                    return;
                }


                // Duplicates are detected by display name only, so two different files with the
                // same name cannot both be attached.
                IList<ComunicacionCloudAdjuntoEnviar> repeatItems = adjuntos.Where(name => name.name == document.Name).ToList();

                byte[] decodeFile = Utils.getBytesFromFile(stream);

                if (decodeFile == null)
                {
                    return;
                }

                string mimeType = Utils.GetMimeType(document.Name);
                // Stored as a data URI, for example "data:application/pdf;base64,..." for a PDF.
                string base64 = "data:" + mimeType + ";base64," + System.Convert.ToBase64String(decodeFile);

                // This rejection comes before attachmentMap.Add, which keeps the name keys unique;
                // Dictionary.Add would throw on a repeated key.
                if (repeatItems.Count > 0)
                {
                    RunOnUiThread(() =>
                    {
                        foreach (var item in repeatItems)
                        {
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.ArchivoRepetido, document.Name), ToastLength.Long).Show();
                        }
                    });
                    return;
                }
                // The file is added to the map first so that the sum below includes it, and it is
                // removed again if the total is exceeded.
                attachmentMap.Add(document.Name, sizeFile);

                long currentSize = 0;
                foreach (KeyValuePair<string, long> entry in attachmentMap)
                {
                    currentSize += entry.Value;
                }

                // Example: 20000 already attached plus a new file of 6000 gives 26000, which
                // exceeds 25000. The new file is dropped, while the earlier ones stay.
                if (currentSize > MAX_ATTACHMENT_SIZE)
                {

                    attachmentMap.Remove(document.Name);
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, this.Resources.GetString(Resource.String.AttachmentSizeExceeded, document.Name), ToastLength.Long).Show();
                    });
                    return;
                }

                //['filename' => $archivoName, 'mimetype' => $archivoMime, 'base64' => $archivoBase64]
                adjuntos.Add(new ComunicacionCloudAdjuntoEnviar(document.Name, mimeType, base64));
            }
            else
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, Resources.GetString(Resource.String.GetReadFilesError), ToastLength.Long).Show();
                });
            }
        }

        /// <summary>
        /// HideProgress and ShowProgress touch views directly, so they must run on the UI thread;
        /// callers on worker threads wrap them in RunOnUiThread.
        /// </summary>
        private void HideProgress()
        {
            loadingIndicator.Visibility = ViewStates.Gone;
            container.Visibility = ViewStates.Visible;
        }

        private void ShowProgress()
        {
            loadingIndicator.Visibility = ViewStates.Visible;
            container.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// List.Contains uses default, case-sensitive string equality, so the extension must match
        /// one of these lowercase entries exactly.
        /// </summary>
        public bool IsValidDocumen(string extension)
        {
            var validTypes = new List<string> { "doc", "docx", "png", "jpeg", "jpg", "doc", "docx", "xls", "xlsx", "ppt", "pptx", "txt", "pdf", "mp4", "mov" };
            return validTypes.Contains(extension);
        }

        public void getAttachments(string[] types)
        {
            var intent = new Intent(Intent.ActionGetContent);
            intent.SetType("*/*");
            intent.PutExtra(Intent.ExtraAllowMultiple, true);
            intent.PutExtra(Intent.ExtraMimeTypes, types);
            intent.AddCategory(Intent.CategoryOpenable);

            try
            {
                // If no app can handle the chooser, starting it throws and the user gets a short
                // toast instead.
                StartActivityForResult(Intent.CreateChooser(intent, Resources.GetString(Resource.String.ChoseFileTitle)), ATTACHMENT_REQUEST_CODE);
            }
            catch (System.Exception e)
            {
                System.Console.WriteLine(e.StackTrace);
                Toast.MakeText(this, Resources.GetString(Resource.String.NoneFilePickerApp), ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// A new adapter is built over the current attachment list on each call and attached with a
        /// horizontal layout. The item-click handler removes an attachment when it is tapped.
        /// </summary>
        public void showAttachments(List<ComunicacionCloudAdjuntoEnviar> attachments)
        {
            adjuntoListAdapter = new ComunicacionNuevaAdjuntoListAdapter(attachments);
            adjuntoListAdapter.AttachmentItemClick += OnAttachmentsItemClick;
            recyclerViewAdjuntos.SetLayoutManager(new LinearLayoutManager(this, LinearLayoutManager.Horizontal, false));
            recyclerViewAdjuntos.HasFixedSize = true;
            recyclerViewAdjuntos.SetAdapter(adjuntoListAdapter);
        }

        /// <summary>
        /// e is the tapped position in adjuntos. The map entry is removed first, while the name can
        /// still be read at that index, so the freed size counts toward later total-size checks.
        /// </summary>
        private void OnAttachmentsItemClick(object sender, int e)
        {
            attachmentMap.Remove(adjuntos[e].name);
            adjuntos.RemoveAt(e);
            adjuntoListAdapter.NotifyDataSetChanged();
        }
        /// <summary>
        /// Non-cancelable success dialog. Both the close icon and the footer finish the activity,
        /// so the screen always closes after a successful send.
        /// </summary>
        private void alertaComunicacionEnviada()
        {
            AndroidX.AppCompat.App.AlertDialog.Builder alerta = new AndroidX.AppCompat.App.AlertDialog.Builder(this);

            var inflater = this.LayoutInflater;
            alerta.SetCancelable(false);
            var view_alertDialog = inflater.Inflate(Resource.Layout.alertDialogStyle, null);

            // Success
            ImageView icon = view_alertDialog.FindViewById<ImageView>(Resource.Id.close);

            icon.Click += delegate
            {
                Finish();
            };

            LinearLayout ok = view_alertDialog.FindViewById<LinearLayout>(Resource.Id.footer);

            ok.Click += delegate
            {
                Finish();
            };

            alerta.SetView(view_alertDialog);
            alerta.Create();

            alerta.Show();
        }

        /// <summary>
        /// Chooses the theme by the running app's package name. Two package names share the second
        /// theme, and every other package falls back to AppTheme.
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
                    this.SetTheme(Resource.Style.AppThemePelrefen);
                    break;
                default:
                    this.SetTheme(Resource.Style.AppTheme);
                    break;
            }
        }

        /// <summary>
        /// Applies background and toolbar colours per package name. Only the first and default
        /// branches can replace the toolbar colour with the custom look-and-feel colour, and only
        /// when LookAndFeelController.showCustoColors returns true.
        /// </summary>
        private void SetColores()
        {
            switch (this.PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    linearLayout_comunicacionNueva.SetBackgroundColor(Resources.GetColor(Resource.Color.fondo2_app_schoolnet));
                    mToolbar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.toolbarApp)));
                    if(LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    linearLayout_comunicacionNueva.SetBackgroundColor(Resources.GetColor(Resource.Color.edu_fondo2_app));
                    mToolbar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.edu_default_colorPrimary)));
                    cuerpoComunicacion.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.edu_cuerpoComunicacion));
                    break;
                default:
                    linearLayout_comunicacionNueva.SetBackgroundColor(Resources.GetColor(Resource.Color.fondo2_app_schoolnet));
                    mToolbar.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.toolbarApp)));
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /// <summary>
        /// Paints the status bar and toolbar with the principal colour. DrawsSystemBarBackgrounds
        /// must be set for SetStatusBarColor to take effect, and Color.ParseColor throws if the hex
        /// string cannot be parsed.
        /// </summary>
        private void SetCustomColors()
        {
            var lookAndFeel = LookAndFeelUtils.GenerateLookAndFeel(this);
            var color = Android.Graphics.Color.ParseColor(lookAndFeel.PrincipalHexColor);

            var window = Window;
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(color);
            mToolbar.SetBackgroundColor(color);
        }
    }
}
