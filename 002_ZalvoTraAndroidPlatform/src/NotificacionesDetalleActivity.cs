/*
 * Shows one notification's message and date. OnCreate reads a uuid and a text from the intent
 * extras and looks the notification up through MenuController. If that lookup has an empty Uuid,
 * it stores the notification and reads it again. The stored message is shown unless it is empty,
 * in which case the extra's text is used. The theme is chosen by package name before
 * base.OnCreate, and the colours are applied after the views are found.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using ZalvoTra.AL;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// The push notification the pelrefenfamilia edition opened (extras NOTIFICACIONDETALLE = its
    /// uuid, NOTIFICACIONMENSAJE = its text), read back from the notifications ContainerActivity
    /// stored.
    /// </summary>
    [Activity(Label = "@string/Notificaciones", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NotificacionesDetalleActivity : AppCompatActivity
    {
        /// <summary>
        /// The name sent to Firebase Analytics each time the activity resumes.
        /// </summary>
        private string screenName = "Detalle_Notificacion";
        private LinearLayout linearLayoutNotificacionDetalle;
        private TextView fechaNotificacion;
        private TextView mensajeNotificacion;
        private AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Bundle bundle)
        {
            // The theme is set before base.OnCreate so that the layout inflates with it.
            SetTema();
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.notificaciones_detalle);
            Utils.setContextCulture(this);

            // Toolbar has to run first, because SetTitleFragment looks up the title view inside
            // mToolbar.
            Toolbar();
            SetTitleFragment(Resources.GetString(Resource.String.Notificaciones));

            linearLayoutNotificacionDetalle = FindViewById<LinearLayout>(Resource.Id.linearLayoutNotificacionDetalle);
            fechaNotificacion = FindViewById<TextView>(Resource.Id.fechaNotificacion);
            mensajeNotificacion = FindViewById<TextView>(Resource.Id.mensajeNotificacion);

            string uuid = Intent.GetStringExtra("NOTIFICACIONDETALLE");
            string mensaje = Intent.GetStringExtra("NOTIFICACIONMENSAJE");

            MenuController menuDataLayer = new MenuController();
            Notificacion notificacion = menuDataLayer.getNotificacionesByUuid(uuid);
            // An empty Uuid on the result means no row is stored for this uuid.
            if (string.IsNullOrEmpty(notificacion.Uuid))
            {
                // Not stored yet: keep it, as ContainerActivity does, so it is listed afterwards.
                menuDataLayer.insertarNotificacionPush(uuid, mensaje);
                notificacion = menuDataLayer.getNotificacionesByUuid(uuid);
            }

            // Falls back to the extra's text when the stored message is empty.
            mensajeNotificacion.Text = string.IsNullOrEmpty(notificacion.Mensaje) ? mensaje : notificacion.Mensaje;
            // A null date is shown as empty text.
            fechaNotificacion.Text = notificacion.Fecha ?? "";

            // Runs after the FindViewById calls, because it colours the layout and the date view.
            SetColores();
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarNotificacionDetalle);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.abc_ic_ab_back_material);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }

        public void SetTitleFragment(string title)
        {
            // This toolbar's title view has the id titleContenido, unlike the toolbar_title id
            // that other screens use.
            TextView titulo = (TextView)mToolbar.FindViewById(Resource.Id.titleContenido);
            titulo.Text = title;
            this.Title = string.Empty;
        }

        protected override void OnResume()
        {
            base.OnResume();
            new UtilesFirebase().trackFirebaseAnalytics(this, this, screenName);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                Finish();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void SetTema()
        {
            switch (PackageName)
            {
                case EnumApp.PELREFEN:
                case EnumApp.PELREFEN_HUAWEI:
                    SetTheme(Resource.Style.Theme_Fam);
                    break;
                default:
                    SetTheme(Resource.Style.ThemeColegios);
                    break;
            }
        }

        private void SetColores()
        {
            switch (PackageName)
            {
                case EnumApp.PELREFEN:
                case EnumApp.PELREFEN_HUAWEI:
                    linearLayoutNotificacionDetalle.SetBackgroundColor(Resources.GetColor(Resource.Color.color_pelrefen_familia_background));
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.color_familia_principal));
                    fechaNotificacion.SetTextColor(Resources.GetColor(Resource.Color.color_familia_principal));
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.color_colegios_background));
                    if (LookAndFeelController.showCustoColors())
                    {
                        // The school's principal colour replaces the default toolbar colour and
                        // also paints the status bar, which requires the DrawsSystemBarBackgrounds
                        // flag.
                        Color colorPrimary = Color.ParseColor(LookAndFeelUtils.GenerateLookAndFeel(this).PrincipalHexColor);
                        Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                        Window.SetStatusBarColor(colorPrimary);
                        mToolbar.SetBackgroundColor(colorPrimary);
                    }
                    break;
            }
        }
    }
}
