/*
 * Shows a school benefit. It takes the first benefit stored locally and shows its name and
 * description. Then, behind a fading loading indicator, it fetches a redeem code on a background
 * thread. If a code comes back, it is shown and can be copied by tapping. An empty code switches
 * the screen to a coupon image and a fallback message. The screen is reported to Firebase
 * analytics on each resume.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Com.Airbnb.Lottie;
using ZalvoTra.AndroidPlatform;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;
namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// The fields are filled in OnCreateView, and LoadBeneficioCodigoAsync and DoWorkAsync later
    /// update them.
    /// </summary>
    public class miCuenta_Beneficio : Fragment
    {
        public const string SECCION = "beneficios";
        public TextView beneficio_label_principal, beneficio_codigo;
        public TextView beneficio_mensaje_principal;
        public ImageView beneficio_imagen;
        public View beneficio_linea;

        private RelativeLayout beneficio_arriba, contenedorCodigo;
        private LinearLayout beneficio_centro;
        private LinearLayout linearLayoutLoadingIndicator;
        public LottieAnimationView loadingIndicator;
        public BeneficioColegioController beneficioColegioController;

        public Beneficio beneficioMostar;
        private readonly string screenName = "Modulo_Mi_Cuenta_Beneficio";
        private Context _thiscontext;
        private Android.Graphics.Color _colorPrincipal;
        private Android.Graphics.Color _colorSeleccionado;
        private Android.Graphics.Color _colorFooter;

        /// <summary>
        /// Lets this fragment take part in the host's options-menu callbacks.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Expects a non-null container. Its context later supplies the package name, the
            // analytics context and the colors.
            _thiscontext = container.Context;
            View view = inflater.Inflate(Resource.Layout.activity_beneficios, container, false);

            beneficio_label_principal = view.FindViewById<TextView>(Resource.Id.beneficio_label_principal);
            beneficio_codigo = view.FindViewById<TextView>(Resource.Id.beneficio_codigo);
            beneficio_mensaje_principal = view.FindViewById<TextView>(Resource.Id.beneficio_mensaje_principal);
            beneficio_imagen = view.FindViewById<ImageView>(Resource.Id.beneficio_imagen);
            beneficio_linea = view.FindViewById<View>(Resource.Id.beneficio_linea);
            linearLayoutLoadingIndicator = view.FindViewById<LinearLayout>(Resource.Id.linearLayout_loadingIndicator);
            loadingIndicator = view.FindViewById<LottieAnimationView>(Resource.Id.loadingIndicator);
            beneficio_arriba = view.FindViewById<RelativeLayout>(Resource.Id.beneficio_arriba);
            beneficio_centro = view.FindViewById<LinearLayout>(Resource.Id.beneficio_centro);
            contenedorCodigo = view.FindViewById<RelativeLayout>(Resource.Id.contenedorCodigo);

            // Runs after the views are found, because SetCustomColors colors the loading
            // container.
            if (LookAndFeelController.showCustoColors())
                SetCustomColors();

            // Not awaited, so the view is returned while the code is fetched. The part before the
            // first await, the database read and the message text, runs before the return.
            LoadBeneficioCodigoAsync();

            return view;
        }
        public override void OnResume()
        {
            base.OnResume();
            UtilesFirebase uf = new UtilesFirebase();
            uf.trackFirebaseAnalytics(this._thiscontext, this.Activity, screenName);
        }
        private async Task LoadBeneficioCodigoAsync()
        {
            beneficioColegioController = new BeneficioColegioController();
            List<Beneficio> listaBeneficios = beneficioColegioController.getListaBeneficiosBD();
            // Only the first benefit is used. An empty list throws here, and because the method is
            // async, the exception faults the returned task instead of OnCreateView.
            beneficioMostar = listaBeneficios[0];
            beneficio_mensaje_principal.Text = beneficioMostar.nombre_beneficio + " " + beneficioMostar.descripcion_beneficio;
            // RunOnUiThread runs at once when already on the UI thread. The order is: show
            // loading, await the fetch, hide loading.
            Activity.RunOnUiThread(() =>
            {
                ShowLoading(true);
            });
            await DoWorkAsync();
            Activity.RunOnUiThread(() =>
            {
                ShowLoading(false);
            });

        }
        /// <summary>
        /// With show true, both content sections fade out and end Gone while the indicator fades
        /// in. With false, the reverse happens. Each view is first set to its starting state, then
        /// animated, then set to its final state. The animations are loaded anew on each call.
        /// </summary>
        public void ShowLoading(bool show)
        {
            Animation fadeIn = AnimationUtils.LoadAnimation(Activity, Resource.Animation.fade_in);
            Animation fadeOut = AnimationUtils.LoadAnimation(Activity, Resource.Animation.fade_out);

            if (show)
            {
                beneficio_centro.Visibility = ViewStates.Visible;
                beneficio_centro.StartAnimation(fadeOut);
                beneficio_centro.Visibility = ViewStates.Gone;

                beneficio_arriba.Visibility = ViewStates.Visible;
                beneficio_arriba.StartAnimation(fadeOut);
                beneficio_arriba.Visibility = ViewStates.Gone;

                loadingIndicator.Visibility = ViewStates.Gone;
                loadingIndicator.StartAnimation(fadeIn);
                loadingIndicator.Visibility = ViewStates.Visible;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
            }
            else
            {
                beneficio_centro.Visibility = ViewStates.Gone;
                beneficio_centro.StartAnimation(fadeIn);
                beneficio_centro.Visibility = ViewStates.Visible;

                beneficio_arriba.Visibility = ViewStates.Gone;
                beneficio_arriba.StartAnimation(fadeIn);
                beneficio_arriba.Visibility = ViewStates.Visible;

                loadingIndicator.Visibility = ViewStates.Visible;
                loadingIndicator.StartAnimation(fadeOut);
                loadingIndicator.Visibility = ViewStates.Gone;
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// The service call runs on a thread-pool thread. The views are changed only inside the
        /// RunOnUiThread block it posts.
        /// </summary>
        public async Task DoWorkAsync()
        {
            await Task.Run(() =>
            {
                string codigo = beneficioColegioController.getCodigoCanjeServicio(beneficioMostar.uuid_beneficio, _thiscontext.PackageName);
                Activity.RunOnUiThread(() =>
                {
                    // An empty string means no code was returned for this benefit and package.
                    if (!codigo.Equals(""))
                    {
                        beneficio_label_principal.Visibility = ViewStates.Visible;
                        beneficio_codigo.Visibility = ViewStates.Visible;
                        beneficio_codigo.Text = codigo;

                        beneficio_mensaje_principal.Visibility = ViewStates.Visible;

                        beneficio_linea.Visibility = ViewStates.Visible;
                        beneficio_imagen.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.icono_benefiicios_2));
                        contenedorCodigo.Visibility = ViewStates.Visible;

                        // Reads beneficio_codigo.Text when clicked, so it copies the code shown at
                        // that moment, under the clip label "ok".
                        contenedorCodigo.Click += (s, e) =>
                        {
                            ClipboardManager clipboard = (ClipboardManager)Activity.GetSystemService(Context.ClipboardService);
                            ClipData clip = ClipData.NewPlainText("ok", beneficio_codigo.Text);
                            clipboard.PrimaryClip = clip;
                        };

                    }
                    else
                    {
                        // Invisible rather than Gone keeps the space of the hidden views, so the
                        // layout does not shift in the fallback case.
                        beneficio_label_principal.Visibility = ViewStates.Invisible;
                        beneficio_codigo.Visibility = ViewStates.Invisible;
                        beneficio_mensaje_principal.Visibility = ViewStates.Visible;
                        beneficio_mensaje_principal.Text = Resources.GetString(Resource.String.cod_cupon_desc);
                        beneficio_imagen.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.cupon));
                        beneficio_linea.Visibility = ViewStates.Invisible;
                        contenedorCodigo.Visibility = ViewStates.Invisible;

                    }
                });
            });

        }
        /// <summary>
        /// Needs _thiscontext and linearLayoutLoadingIndicator to be set already. It paints the
        /// loading container with the main color.
        /// </summary>
        void SetCustomColors()
        {
            var LookAndFeel = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);
            var colorPrincipal = Android.Graphics.Color.ParseColor(LookAndFeel.PrincipalHexColor);
            var colorSeleccionado = Android.Graphics.Color.ParseColor(LookAndFeel.SelectedHexColor);
            var colorFooter = Android.Graphics.Color.ParseColor(LookAndFeel.DarkHexColor);

            _colorPrincipal = colorPrincipal;
            _colorFooter = colorFooter;
            _colorSeleccionado = colorSeleccionado;

            linearLayoutLoadingIndicator.SetBackgroundColor(_colorPrincipal);
        }
    }
}
