/*
 * Shows the details of the one extracurricular activity held as `actividadSeleccionada` on the
 * shared `ExtracurricularesController` singleton, and lets a session of type 1 enrol in, apply to,
 * or withdraw from it. `OnCreate` applies a theme chosen by package name, binds the views, titles
 * the module from section 13 and sets up the toolbar and colours. It then either fills the screen
 * or closes at once when nothing is selected. `setUIElements` picks the action button's text,
 * style and click handler from the activity's `Section` value. Enrolment and withdrawal requests
 * run on a thread-pool thread, and their results come back to the UI thread as dialogs. Closing
 * after a completed request sets an Ok result carrying `MUST_RELOAD`, so the calling screen can
 * refresh.
 */
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.Button;
using ZalvoTra.AL;
using Color = Android.Graphics.Color;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Locked to portrait, so the screen is not rebuilt on rotation while a background request is
    /// running.
    /// </summary>
    [Activity(Label = "@string/sidebar_extracurriculares", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ExtracurricularesDetalle : AppCompatActivity
    {
        /// <summary>
        /// Screen name sent to Firebase Analytics each time the screen resumes.
        /// </summary>
        private const string screenName = "Detalle_Modulo_Extracurriculares";
        
        /// <summary>
        /// Shared controller singleton: the activity to show comes from its `actividadSeleccionada`
        /// rather than from the intent, and the tab choice written in `SuccessActivityPostulation`
        /// is left on it for the list screen.
        /// </summary>
        private ExtracurricularesController dataLayer;
        private VariablesSesionController vs;

        /// <summary>
        /// Only recoloured, in `SetCustomColors`; otherwise it keeps the layout's own background.
        /// </summary>
        private ConstraintLayout constraintLayout_extracurricularesDetalle;
        private TextView horarioText;
        private TextView actividadText;
        private TextView profesorText;
        private TextView lugarText;
        private TextView costoText;
        private TextView cierrePostulacionText;
        /// <summary>
        /// Label for the quota value; it is hidden together with `cuposDispText` for any activity
        /// that is not open.
        /// </summary>
        private TextView cupos_disponibles_label;
        private TextView cuposDispText;
        private TextView prioridadText;
        private TextView descripcionText;
        private TextView fechaInicioText;
        private TextView fechaTerminoText;
        private TextView periodoText;
        /// <summary>
        /// Its text, colours, icon and single click handler are all set in `setUIElements`
        /// according to the activity's section; `ShowLoading` toggles its visibility during
        /// requests.
        /// </summary>
        private MaterialButton botonAccion;
        /// <summary>
        /// Loading view that takes the place of `sv_detail` and the action button while a request
        /// runs.
        /// </summary>
        private LinearLayout ll_detail_animation_loading;
        private ScrollView sv_detail;
        /// <summary>
        /// Assigned in `Toolbar()`; `SetColores` and `SetCustomColors` use it, so both must run
        /// after `Toolbar()`.
        /// </summary>
        private Toolbar mToolbar;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme has to be set before `base.OnCreate` and `SetContentView`, otherwise the
            // views would be inflated with the manifest theme instead.
            SetTema();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.DetalleActividadExtracurricular);

            Utils.setContextCulture(this);
            vs = new VariablesSesionController();

            // Clears the action bar title; the module name is shown in its own TextView further
            // down.
            Title = string.Empty;
            
            constraintLayout_extracurricularesDetalle = FindViewById<ConstraintLayout>(Resource.Id.constraintLayout_extracurricularesDetalle);
            horarioText = FindViewById<TextView>(Resource.Id.horarioText);
            actividadText = FindViewById<TextView>(Resource.Id.actividadText);
            profesorText = FindViewById<TextView>(Resource.Id.profesorText);
            lugarText = FindViewById<TextView>(Resource.Id.lugarText);
            costoText = FindViewById<TextView>(Resource.Id.costoText);
            cierrePostulacionText = FindViewById<TextView>(Resource.Id.cierrePostulacionText);
            cupos_disponibles_label = FindViewById<TextView>(Resource.Id.cupos_disponibles_label);
            cuposDispText = FindViewById<TextView>(Resource.Id.cuposDispText); 
            prioridadText = FindViewById<TextView>(Resource.Id.prioridadText);
            descripcionText = FindViewById<TextView>(Resource.Id.descripcionText);
            fechaInicioText = FindViewById<TextView>(Resource.Id.fechaInicioText);
            fechaTerminoText = FindViewById<TextView>(Resource.Id.fechaTerminoText);
            periodoText = FindViewById<TextView>(Resource.Id.periodoText);
            //Asignar nombre en detalle modulo
            Seccion seccion = new SeccionesController().getById(13);

            // Uses the section's custom name when it has one, and falls back to the
            // `mod_extracurriculares` string when `NombreFantasia` is null or empty.
            string nombreHijo = string.IsNullOrEmpty(seccion.NombreFantasia)
                                ? this.Resources.GetString(Resource.String.mod_extracurriculares)
                                : seccion.NombreFantasia;
            FindViewById<TextView>(Resource.Id.titulo_detalle_modulo_extraescolar).Text = nombreHijo;

            botonAccion = FindViewById<MaterialButton>(Resource.Id.botonAccion);
            ll_detail_animation_loading = FindViewById<LinearLayout>(Resource.Id.ll_detail_animation_loading);
            sv_detail = FindViewById<ScrollView>(Resource.Id.sv_detail);

            // Order matters from here: `Toolbar()` sets `mToolbar`, which `SetColores` needs, and
            // `setUIElements` dereferences `actividadSeleccionada`, so it only runs after the null
            // check.
            dataLayer = ExtracurricularesController.Instance;
            Toolbar();
            SetColores();
            // With no selected activity, the screen closes without a result instead of populating
            // views from null.
            if (dataLayer.actividadSeleccionada != null)
                setUIElements();
            else
                Finish();
        }

        /// <summary>
        /// Makes the layout toolbar the support action bar with a white back arrow; a tap on the
        /// arrow arrives as the Home item in `OnOptionsItemSelected`.
        /// </summary>
        private void Toolbar()
        {
            mToolbar = (Toolbar)FindViewById(Resource.Id.toolbar);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_white_24px);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        protected override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        /// <summary>
        /// The up arrow only closes the screen and sets no result data, so the caller gets no
        /// `MUST_RELOAD` flag on this path.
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
        /// Fills every field from the selected activity. Optional text fields and nullable dates
        /// fall back to the `no_definido` string, and cost falls back to `sin_costo`, so no view
        /// keeps its layout placeholder. It then configures the action button.
        /// </summary>
        private void setUIElements()
        {
            // Cost is shown only when `Costo` is non-empty and `CostoSinFormato` is not the exact
            // string "0". For example, `CostoSinFormato` "0" shows `sin_costo` even when `Costo`
            // holds formatted text.
            var activity = dataLayer.actividadSeleccionada;
            //Nombre de la actividad
            actividadText.Text = activity.Nombre;
            //Lugar
            if (!string.IsNullOrEmpty(activity.Lugar))
                lugarText.Text = activity.Lugar;
            else
                lugarText.Text = Resources.GetString(Resource.String.no_definido);
            //Prioridad
            if (!string.IsNullOrEmpty(activity.Prioridad))
            {
                // The raw `Prioridad` value is never displayed; it only has to be non-empty. The
                // label then depends on `EsPorPostulacion`: random selection for application-based
                // activities, by preference otherwise.
                if (activity.EsPorPostulacion())
                    prioridadText.Text = Resources.GetString(Resource.String.seleccion_aleatoria);
                else
                    prioridadText.Text = Resources.GetString(Resource.String.por_preferencia);
            }
            else
                prioridadText.Text = Resources.GetString(Resource.String.no_definido);
            // Horario
            if (!string.IsNullOrEmpty(activity.Horario))
                horarioText.Text = activity.Horario;
            else
                horarioText.Text = Resources.GetString(Resource.String.no_definido);
           //Costo
            if (!string.IsNullOrEmpty(activity.Costo) && activity.CostoSinFormato != "0")
                costoText.Text = activity.Costo;
            else
                costoText.Text = Resources.GetString(Resource.String.sin_costo);
            //Profesor
            if (!string.IsNullOrEmpty(activity.Profesor))
                profesorText.Text = activity.Profesor;
            else
                profesorText.Text = Resources.GetString(Resource.String.no_definido);
            //Cupos disponibles
            if (activity.Section.Equals("abierta"))
            {
                //hacer formato
                cuposDispText.Text = string.Format(Resources.GetString(Resource.String.separador_equis),
                    activity.GetCuposDisponibles(),
                    activity.GetTotalCupos()
                );
            }
            else
            {
                // Only a "abierta" activity shows its quota, as available and total passed into
                // the `separador_equis` format. Every other section hides both the label and the
                // value.
                cupos_disponibles_label.Visibility = ViewStates.Gone;
                cuposDispText.Visibility = ViewStates.Gone;
            }

            //Fecha cierre postulaciones
            if (activity.CierrePostulaciones != null)
            {
                // `Value` is read only after the null check. The date is formatted with the same
                // culture-aware two-digit helper that is used for the start and end dates below.
                var postulationDate = activity.CierrePostulaciones.Value;
                var strDate = Utils.obtenerFechaCompletaPorCultura2Digitos(this, postulationDate);
                cierrePostulacionText.Text = strDate;
            }
            else
                cierrePostulacionText.Text = Resources.GetString(Resource.String.no_definido);
            //Periodo
            if (!string.IsNullOrEmpty(activity.Periodo))
                periodoText.Text = activity.Periodo;
            else
                periodoText.Text = Resources.GetString(Resource.String.no_definido);
            //Fecha inicio
            if (activity.FechaInicio != null)
            {
                // Start date, formatted the same way as the application deadline.
                var startDate = activity.FechaInicio.Value;
                var strDate = Utils.obtenerFechaCompletaPorCultura2Digitos(this, startDate);
                    
                fechaInicioText.Text = strDate;
            }
            else
                fechaInicioText.Text = Resources.GetString(Resource.String.no_definido);
            //Fecha término
            if (activity.FechaTermino != null)
            {
                // End date, formatted the same way as the application deadline.
                var endDate = activity.FechaTermino.Value;
                var strDate = Utils.obtenerFechaCompletaPorCultura2Digitos(this, endDate);
                fechaTerminoText.Text = strDate;
            }
            else
                fechaTerminoText.Text = Resources.GetString(Resource.String.no_definido);

            //Descripcion
            if (!string.IsNullOrEmpty(activity.Descripcion))
                descripcionText.Text = activity.Descripcion;
            else
                descripcionText.Text = Resources.GetString(Resource.String.no_definido);

            //Botón acción
            var userSession = LoginController.Instance.getSession();

            //Solo mostrar botón si es apoderado
            if (userSession != null && userSession.Tipo == 1)
            {
                // The section decides the button. Open activities get apply or enrol, waiting ones
                // get cancel, enrolled ones get cancel unless the controller says to hide it, and
                // anything else hides the button. Each case attaches its handler once, because
                // `setUIElements` is only called from `OnCreate`.
                switch (activity.Section)
                {
                    case "abierta":
                        if (activity.EsPorPostulacion())
                            botonAccion.Text = Resources.GetString(Resource.String.postular);
                        else
                        {
                            // Paid enrolment needs three things: not application-based, cost not
                            // "0", and `paymentAllowed()`. The same condition gives the
                            // confirmation dialog its bare title in `OnPostulateClick`, so the two
                            // checks must stay in step.
                            if(activity.CostoSinFormato != "0" && dataLayer.paymentAllowed())
                            {
                                botonAccion.Text = Resources.GetString(Resource.String.inscribir_y_pagar_btn);
                                botonAccion.Icon = Resources.GetDrawable(Resource.Drawable.ic_add_white_24dp);
                                botonAccion.IconGravity = MaterialButton.IconGravityTextEnd;
                                botonAccion.SetIconTintResource(Resource.Color.snWhite);
                                botonAccion.SetTextColor(Resources.GetColor(Resource.Color.snWhite));
                                // Green background with white text and a trailing white add icon
                                // marks the enrol-and-pay variant; plain `inscribir` keeps the
                                // layout's default style.
                                botonAccion.BackgroundTintList = Resources.GetColorStateList(Resource.Color.snGreen);
                            }
                            else
                            {
                                botonAccion.Text = Resources.GetString(Resource.String.inscribir);
                            }
                        }
                        
                        // Applying and enrolling share this handler; `OnPostulateClick` decides
                        // which dialog to show and whether `EnrollActivity` runs.
                        botonAccion.Click += (a, c) =>
                        {
                            OnPostulateClick(activity);
                        };
                        break;
                    // A pending application can always be cancelled; the red text on the cancel
                    // background matches the enrolled case.
                    case "espera":
                        botonAccion.Text = Resources.GetString(Resource.String.cancelar_postulacion);
                        botonAccion.SetTextColor(Resources.GetColor(Resource.Color.snRed));
                        botonAccion.BackgroundTintList = Resources.GetColorStateList(Resource.Color.snBackgroundCancel);

                        botonAccion.Click += (sender, e) => {
                            DeleteActivity(activity);
                        };
                        break;
                    case "inscrita":
                        // Enrolled activities offer cancellation only when the controller does not
                        // ask for the button to be hidden.
                        if (!dataLayer.shouldHideDeleteActivityButton())
                        {
                            botonAccion.Text = Resources.GetString(Resource.String.cancelar_postulacion);
                            botonAccion.SetTextColor(Resources.GetColor(Resource.Color.snRed));
                            botonAccion.BackgroundTintList = Resources.GetColorStateList(Resource.Color.snBackgroundCancel);

                            botonAccion.Click += (sender, e) => {
                                DeleteActivity(activity);
                            };
                        }
                        else
                        {
                            botonAccion.Visibility = ViewStates.Gone;
                        }
                        break;
                    // Any other section value, including one in a different case, hides the
                    // button.
                    default:
                        botonAccion.Visibility = ViewStates.Gone;
                        break;
                }
            }
            else
                botonAccion.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Checks the activity for schedule clashes before confirming. The weekday names are passed
        /// as localized strings from Monday to Sunday, and `GetScheduleMatch` gets them along with
        /// the activity. Any match leads to a clash dialog; no match leads to a plain confirmation
        /// dialog. Only a confirming tap reaches `EnrollActivity`.
        /// </summary>
        private void OnPostulateClick(ExtracurricularesActividad activity)
        {
            var alert = new AlertDialog.Builder(this);

            var scheduleDays = new List<string>();
            scheduleDays.Add(Resources.GetString(Resource.String.lunes));
            scheduleDays.Add(Resources.GetString(Resource.String.martes));
            scheduleDays.Add(Resources.GetString(Resource.String.miercoles));
            scheduleDays.Add(Resources.GetString(Resource.String.jueves));
            scheduleDays.Add(Resources.GetString(Resource.String.viernes));
            scheduleDays.Add(Resources.GetString(Resource.String.sabado));
            scheduleDays.Add(Resources.GetString(Resource.String.domingo));

            var matches = dataLayer.GetScheduleMatch(activity, scheduleDays);
            if (matches.Count > 0)
            {
                // Matches are listed comma-separated, so two matches "a" and "b" become "a, b",
                // followed in the message by a blank line and the continuation text.
                var matchStr = string.Join(", ", matches);

                //Permitir topes
                if (dataLayer.SchoolConfig.PermitirTopeHorario)
                {
                    // When the school allows clashes, the user sees the clash list and can still
                    // confirm, which goes on to `EnrollActivity`.
                    alert.SetTitle(Resources.GetString(Resource.String.betav3_extracurricular_tope));

                    alert.SetMessage(matchStr + "\n\n" + Resources.GetString(Resource.String.betav3_extracurricular_tope_cont_permite));

                    alert.SetNegativeButton(Resource.String.cancelar, (a, c) =>
                    {
                        alert.Dispose();
                    });

                    alert.SetPositiveButton(Resource.String.confirmar, (a, c) =>
                    {
                        alert.Dispose();
                        EnrollActivity(activity);
                    });
                }
                //No permitir tope
                else
                {
                    alert.SetTitle(Resources.GetString(Resource.String.betav3_extracurricular_tope));

                    alert.SetMessage(matchStr + "\n\n" + Resources.GetString(Resource.String.betav3_extracurricular_tope_cont_no_permite));

                    // When clashes are not allowed, only a close button is offered, so enrolment
                    // cannot proceed from this dialog.
                    alert.SetPositiveButton(Resources.GetString(Resource.String.cerrar), (a, c) =>
                    {
                        alert.Dispose();
                    });
                }
            }
            //Mostrar alerta de postulación
            else
            {
                // Paid enrolment gets only a generic confirmation title and no message; the other
                // two branches name the activity in quotes and ask for confirmation.
                if (!activity.EsPorPostulacion() && activity.CostoSinFormato != "0" && dataLayer.paymentAllowed())
                {
                    alert.SetTitle(Resources.GetString(Resource.String.confirmacion));
                }
                else if (activity.EsPorPostulacion())
                {
                    alert.SetTitle(Resources.GetString(Resource.String.confirmar_postulacion) + " \"" + activity.Nombre + "\"");
                    alert.SetMessage(Resources.GetString(Resource.String.consultar_inscripcion));
                }
                else
                {
                    alert.SetTitle(Resources.GetString(Resource.String.confirmar_inscripcion) + " \"" + activity.Nombre + "\"");
                    alert.SetMessage(Resources.GetString(Resource.String.consultar_inscripcion));
                }

                alert.SetNegativeButton(Resource.String.cancelar, (a, c) =>
                {
                    alert.Dispose();
                });

                // Confirming disposes the builder and starts the request.
                alert.SetPositiveButton(Resource.String.confirmar, (a, c) =>
                {
                    alert.Dispose();
                    EnrollActivity(activity);
                });
            }

            // One `Show` call serves every branch configured above.
            alert.Show();
        }

        /// <summary>
        /// With `true`, the detail scroll view and the action button are replaced by the loading
        /// view. With `false`, the scroll view and the button are set visible again and the loading
        /// view is hidden.
        /// </summary>
        private void ShowLoading(bool show)
        {
            if (show)
            {
                botonAccion.Visibility = ViewStates.Gone;
                sv_detail.Visibility = ViewStates.Gone;
                ll_detail_animation_loading.Visibility = ViewStates.Visible;
            }
            else
            {
                botonAccion.Visibility = ViewStates.Visible;
                sv_detail.Visibility = ViewStates.Visible;
                ll_detail_animation_loading.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Leaves the tab to open on the shared controller (2 after an application, 0 after a
        /// direct enrolment). It then returns Ok with `MUST_RELOAD` set to true and closes the
        /// screen.
        /// </summary>
        private void SuccessActivityPostulation(bool isPostulation)
        {
            if (isPostulation)  //si es actividad de postulación cambiar a tab "en espera"
                dataLayer.TabSelected = 2;
            else  //si la actividad es por prioridad hay que cambiar a tab "inscrita"
                dataLayer.TabSelected = 0;

            var data = new Intent();
            data.PutExtra(Extracurriculares.MUST_RELOAD, true);
            SetResult(Result.Ok, data);

            Finish();
        }

        /// <summary>
        /// Returns the same reload result as after an enrolment but leaves the selected tab
        /// unchanged; used after both successful and failed withdrawals.
        /// </summary>
        private void FinishActivityDeletion()
        {
            var data = new Intent();
            data.PutExtra(Extracurriculares.MUST_RELOAD, true);
            SetResult(Result.Ok, data);

            Finish();
        }

        /// <summary>
        /// Shows the loading view and sends the enrolment request on a thread-pool thread so the
        /// network call does not block the UI. Dialogs are built inside `RunOnUiThread`, because
        /// Android views may only be touched from the main thread.
        /// </summary>
        private void EnrollActivity(ExtracurricularesActividad activity)
        {
            ShowLoading(true);
            ThreadPool.QueueUserWorkItem(o => {
                var response = dataLayer.postulateOrEnrollActivities(activity);

                // If the screen was destroyed while the request ran, the response is dropped
                // rather than shown in a dialog on a dead activity.
                if (IsDestroyed)
                    return;

                RunOnUiThread(() => {
                    ShowLoading(false);

                    var resultAlert = new AlertDialog.Builder(this);
                    // Not cancelable, so the user has to press close. On success that button is
                    // what calls `SuccessActivityPostulation`, so dismissing with back cannot skip
                    // setting the result.
                    resultAlert.SetCancelable(false);

                    // Code 5 is the only success. Codes 1 to 4 are rejections with their own
                    // messages, 6 is a specific error, and any other code gets the generic error
                    // text.
                    switch (response.ResponseCode)
                    {
                        //Operación realizada exitosamente
                        case 5:

                            // The success title follows the activity kind, and the same
                            // `EsPorPostulacion` value decides which tab is selected afterwards.
                            if (activity.EsPorPostulacion())
                                resultAlert.SetTitle(Resources.GetString(Resource.String.postulacion_exitosa));
                            else
                                resultAlert.SetTitle(Resources.GetString(Resource.String.inscripcion_exitosa));

                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.cerrar), (a, c) =>
                            {
                                resultAlert.Dispose();
                                SuccessActivityPostulation(activity.EsPorPostulacion());
                            });
                            break;
                        //Topes de horario
                        case 1:
                            resultAlert.SetMessage(
                                Resources.GetString(Resource.String.activity_postulate_erro_schedule) + " \"" + activity.Nombre + "\" " + Resources.GetString(Resource.String.activity_postulate_erro_schedule_alreadypostulate)
                            );
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.cerrar), (a, c) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                        //Ya postulado
                        case 2:
                            resultAlert.SetMessage("\"" + activity.Nombre + "\" " + Resources.GetString(Resource.String.activity_postulate_erro_already));
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.cerrar), (a, c) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                        //Ya postulado a una de las pertenecientes al grupo
                        case 3:
                            resultAlert.SetMessage("\"" + activity.Nombre + "\" " + Resources.GetString(Resource.String.activity_postulate_erro_group));
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.cerrar), (a, c) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                        //No puede postular a mas actividades
                        case 4:
                            // The message is the prefix, then the limit, then a noun chosen by
                            // `IsNormal`; with `MaxActivities` 3 and `IsNormal` true it reads
                            // prefix, "3", then the `actividad` string.
                            var extraMessage = response.IsNormal ?
                                                        Resources.GetString(Resource.String.actividad) :
                                                        Resources.GetString(Resource.String.talleres);

                            resultAlert.SetMessage(
                                Resources.GetString(Resource.String.activity_postulate_erro_max_activities_church) + " " +
                                response.MaxActivities.ToString() + " " + extraMessage
                            );

                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.cerrar), (a, c) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                        // Code 6 shows `mensajeerror`, while unlisted codes fall through to
                        // `mensajeerror_generico`.
                        case 6:
                            resultAlert.SetTitle(Resources.GetString(Resource.String.error));
                            resultAlert.SetMessage(Resources.GetString(Resource.String.mensajeerror));
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.cerrar), (a, c) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                        default:
                            resultAlert.SetTitle(Resources.GetString(Resource.String.error));
                            resultAlert.SetMessage(Resources.GetString(Resource.String.mensajeerror_generico));
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.cerrar), (a, c) =>
                            {
                                resultAlert.Dispose();
                            });
                            break;
                    }

                    resultAlert.Show();
                });
            });
        }

        /// <summary>
        /// Asks for confirmation in a non-cancelable dialog before withdrawing. On confirm, the
        /// removal request runs on a thread-pool thread, and its result is shown on the UI thread
        /// the same way as in `EnrollActivity`.
        /// </summary>
        private void DeleteActivity(ExtracurricularesActividad activity)
        {
            var alert = new AlertDialog.Builder(this);
            alert.SetCancelable(false);

            alert.SetTitle(Resources.GetString(Resource.String.consultarActividad));

            // The positive button goes ahead with the withdrawal.
            alert.SetPositiveButton(Resource.String.confirmar, (a, c) =>
            {
                alert.Dispose();
                ShowLoading(true);
                ThreadPool.QueueUserWorkItem(o => {
                    var response = dataLayer.deletePostulatedOrEnrolledActivity(activity);

                    // Same check as in enrolment: results are skipped only once the screen is
                    // destroyed.
                    if (IsDestroyed)
                        return;

                    RunOnUiThread(() => {
                        ShowLoading(false);

                        var resultAlert = new AlertDialog.Builder(this);
                        resultAlert.SetCancelable(false);

                        // Both the success and the failure dialogs close through
                        // `FinishActivityDeletion`, so the screen always closes with a reload
                        // result once a withdrawal has been attempted.
                        if (!response.Error)
                        {
                            resultAlert.SetTitle(Resources.GetString(Resource.String.eliminado_exito));

                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.cerrar), (e, p) =>
                            {
                                resultAlert.Dispose();
                                FinishActivityDeletion();
                            });
                        }
                        else 
                        {
                            string message;

                            // A pending payment transaction gets its own message with the purchase
                            // order number filled into the format string; any other failure uses
                            // the general error text.
                            if (response.TransaccionPendiente)
                            {
                                message = string.Format(Resources.GetString(Resource.String.extracurricular_transaccion_pendiente), response.OrdenCompra);
                            }
                            else
                            {
                                message = Resources.GetString(Resource.String.mensajeerror);
                            }

                            resultAlert.SetTitle(Resources.GetString(Resource.String.error));
                            resultAlert.SetMessage(message);
                            resultAlert.SetNeutralButton(Resources.GetString(Resource.String.cerrar), (s, v) =>
                            {
                                resultAlert.Dispose();
                                FinishActivityDeletion();
                            });
                        }

                        resultAlert.Show();
                    });
                });
            });

            // Cancelling only disposes the builder; no request is sent and the screen stays open.
            alert.SetNegativeButton(Resource.String.cancelar, (a, c) =>
            {
                alert.Dispose();
            });

            alert.Show();
        }

        #region personalizacion
        /// <summary>
        /// Chooses the theme by application package name: the two family packages get the family
        /// theme, and every other package, including the one listed explicitly, gets the OD theme.
        /// </summary>
        private void SetTema()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    SetTheme(Resource.Style.Theme_ODTheme);
                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    SetTheme(Resource.Style.Theme_FamiliaTheme);
                    break;
                default:
                    SetTheme(Resource.Style.Theme_ODTheme);
                    break;
            }
        }

        /// <summary>
        /// Colours the toolbar and the loading view by package name. Custom look-and-feel colours
        /// are applied only for non-family packages and only when `showCustoColors()` is true. They
        /// are applied after the defaults, so they override them.
        /// </summary>
        private void SetColores()
        {
            switch (PackageName)
            {
                case "cl.fenbetor.SchoolNet_Mobile":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.snOdColor));
                    ll_detail_animation_loading.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.snOdColor)));

                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();

                    break;
                case "cl.fenbetor.pelrefenfamilia":
                case "com.fenbetor.pelrefenfamilia.huawei":
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.snFamColor));
                    ll_detail_animation_loading.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.snFamColor)));
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.snOdColor));
                    ll_detail_animation_loading.SetBackgroundColor(new Color(ContextCompat.GetColor(this, Resource.Color.snOdColor)));
                    if (LookAndFeelController.showCustoColors())
                        SetCustomColors();
                    break;
            }
        }

        /// <summary>
        /// Applies the school's look-and-feel colours. `Color.ParseColor` throws on text that is
        /// not a valid colour string, so the three hex values must be well formed.
        /// </summary>
        private void SetCustomColors()
        {
            var lookandfeel = LookAndFeelUtils.GenerateLookAndFeel(this);

            Color colorPrincipal = Color.ParseColor(lookandfeel.PrincipalHexColor);
            Color colorSecundario = Color.ParseColor(lookandfeel.SelectedHexColor);
            Color colorTerciario = Color.ParseColor(lookandfeel.DarkHexColor);

            Window window = this.Window;
            // The `DrawsSystemBarBackgrounds` flag is required for `SetStatusBarColor` to have any
            // effect.
            window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.SetStatusBarColor(colorPrincipal);

            // The primary colour is reused for the toolbar, the activity name band and the loading
            // view, so they match the status bar.
            mToolbar.SetBackgroundColor(colorPrincipal);
            actividadText.SetBackgroundColor(colorPrincipal);
            ll_detail_animation_loading.SetBackgroundColor(colorPrincipal);
            // The content background becomes the gray resource whenever custom colours are in use.
            constraintLayout_extracurricularesDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.snGris));
        }
        #endregion
    }
}
