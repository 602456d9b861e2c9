/*
 * Shows one class session in detail. OnCreate sets the theme, inflates the layout, configures the
 * toolbar, binds views and applies colors before loading any data. It then fetches the session
 * from a new SesionesDeClaseController using SC_ASIGNATURA_ID (default 0) and SC_FECHA (default
 * "") from session variables. setUIElements fills the rows, hiding any text row whose value is
 * null or empty; Horas is always shown. The toolbar's home button finishes the activity.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using ZalvoTra.AL;
using ZalvoTra;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Locked to portrait orientation; the label is a string resource.
    /// </summary>
    [Activity(Label = "@string/sidebar_sesiones_de_clase", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SesionesDeClaseDetalle : AppCompatActivity
    {
      private ZalvoTra.SesionesDeClase Sesiones;
      private ScrollView scrollViewSesionesDetalle;
      private TextView fechaText, profesorText, horasText, contenidosText, actividadesText, observacionesText;
      private Toolbar mToolbar;
      private LinearLayout fechaLayout, profesorLayout, horasLayout, contenidosLayout, actividadesLayout, obervacionesLayout;

      private string screenName = "Modulo_Sesiones_de_Clase_Detalle";

        protected override void OnCreate(Bundle bundle)
        {
          // Must run before base.OnCreate and SetContentView so the theme applies when the window
          // and views are created.
          this.SetTema();
          base.OnCreate(bundle);
          this.SetContentView(Resource.Layout.LayoutDetalleSesionDeClase);
          Utils.setContextCulture(this);
          var variablesSesion = new VariablesSesionController();
          // Must precede SetColores, which colors mToolbar.
          this.Toolbar();
          this.SetTitleFragment(this.Resources.GetString(Resource.String.sesiones_de_clase_title));
          this.scrollViewSesionesDetalle = base.FindViewById<ScrollView>(Resource.Id.scroll_view_sesiones_de_clase_detalle);
          this.fechaText = base.FindViewById<TextView>(Resource.Id.SCDTVFecha);
          this.profesorText = base.FindViewById<TextView>(Resource.Id.SCDTVProfesor);
          this.horasText = base.FindViewById<TextView>(Resource.Id.SCDTVHoras);
          this.contenidosText = base.FindViewById<TextView>(Resource.Id.SCDTVContenidos);
          this.actividadesText = base.FindViewById<TextView>(Resource.Id.SCDTVActividades);
          this.observacionesText = base.FindViewById<TextView>(Resource.Id.SCDTVObservaciones);
          fechaLayout = base.FindViewById<LinearLayout>(Resource.Id.sesiones_de_clase_fecha_linear_layout);
          profesorLayout = base.FindViewById<LinearLayout>(Resource.Id.sesiones_de_clase_profesor_linear_layout);
          horasLayout = base.FindViewById<LinearLayout>(Resource.Id.sesiones_de_clase_horas_linear_layout);
          contenidosLayout = base.FindViewById<LinearLayout>(Resource.Id.sesiones_de_clase_contenidos_linear_layout);
          actividadesLayout = base.FindViewById<LinearLayout>(Resource.Id.sesiones_de_clase_actividades_linear_layout);
          obervacionesLayout = base.FindViewById<LinearLayout>(Resource.Id.sesiones_de_clase_observaciones_linear_layout);
          // Runs after the scroll view lookup because some branches set its background.
          SetColores();
          var sesionesDeClaseController = new SesionesDeClaseController();
          this.Sesiones = sesionesDeClaseController.getDatos(variablesSesion.GetInt(variablesSesion.SC_ASIGNATURA_ID, 0), variablesSesion.GetString(variablesSesion.SC_FECHA, ""));
          var menuController = new MenuController();
          this.setUIElements();
        }

      private void Toolbar()
      {
        mToolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
        this.SetSupportActionBar(this.mToolbar);
        this.SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_black_24dp);
        this.SupportActionBar.SetHomeButtonEnabled(true);
        this.SupportActionBar.SetDisplayHomeAsUpEnabled(true);
      }

      /// <summary>
      /// Title is emptied so the action bar does not show a second title next to the custom
      /// toolbar_title text.
      /// </summary>
      public void SetTitleFragment(string title)
      {
        ((TextView) ((View) this.FindViewById<Toolbar>(Resource.Id.toolbar)).FindViewById(Resource.Id.toolbar_title)).Text = title;
        this.Title = string.Empty;
      }

      protected override void OnResume()
      {
        base.OnResume();
        var utilesFirebase = new UtilesFirebase();
        utilesFirebase.trackFirebaseAnalytics(this, this, screenName);
      }

      public override bool OnOptionsItemSelected(IMenuItem item)
      {
        // The up arrow closes this activity instead of navigating elsewhere.
        if (item.ItemId == Android.Resource.Id.Home)
        {
          this.Finish();
          return true;
        }
        return base.OnOptionsItemSelected(item);
      }

      private void setUIElements()
      {
        // With no session found, the layout keeps its default content and no row is hidden.
        if (this.Sesiones == null)
          return;

        if (!string.IsNullOrEmpty(this.Sesiones.Fecha))
        {
          // Labels are filled only for rows that stay visible.
          this.FindViewById<TextView>(Resource.Id.SCDTVFechaL).Text = this.Resources.GetString(Resource.String.lbl_fecha);
          this.fechaText.Text = this.Sesiones.Fecha;
        }
        else
        {
          this.fechaLayout.Visibility = ViewStates.Gone;
        }

        if (!string.IsNullOrEmpty(this.Sesiones.Nombre))
        {
          this.FindViewById<TextView>(Resource.Id.SCDTVProfesorL).Text = this.Resources.GetString(Resource.String.lbl_profesor);
          this.profesorText.Text = this.Sesiones.Nombre;
        }
        else
        {
          this.profesorLayout.Visibility = ViewStates.Gone;
        }

        this.FindViewById<TextView>(Resource.Id.SCDTVHorasL).Text = this.Resources.GetString(Resource.String.lbl_horas);
        // Horas has no empty check; its ToString value is always shown.
        this.horasText.Text = this.Sesiones.Horas.ToString();

        if (!string.IsNullOrEmpty(this.Sesiones.Contenidos))
        {
          this.FindViewById<TextView>(Resource.Id.SCDTVContenidosL).Text = this.Resources.GetString(Resource.String.lbl_contenidos);
          this.contenidosText.Text = this.Sesiones.Contenidos;
        }
        else
        {
          this.contenidosLayout.Visibility = ViewStates.Gone;
        }

        if (!string.IsNullOrEmpty(this.Sesiones.Actividades))
        {
          this.FindViewById<TextView>(Resource.Id.SCDTVActividadesL).Text = this.Resources.GetString(Resource.String.lbl_actividades);
          this.actividadesText.Text = this.Sesiones.Actividades;
        }
        else
        {
          this.actividadesLayout.Visibility = ViewStates.Gone;
        }

        if (!string.IsNullOrEmpty(this.Sesiones.Observaciones))
        {
          this.FindViewById<TextView>(Resource.Id.SCDTVObservacionesL).Text = this.Resources.GetString(Resource.String.lbl_observaciones);
          this.observacionesText.Text = this.Sesiones.Observaciones;
          // The return skips hiding the observaciones row, which acts as an else branch.
          return;
        }
        this.obervacionesLayout.Visibility = ViewStates.Gone;
      }
      
      private void SetTema()
      {
        // Same package-name split as SetColores, so the theme and colors stay in step.
        switch(PackageName)
        {
          case "cl.fenbetor.SchoolNet_Mobile":
            this.SetTheme(Resource.Style.AppThemeColegio);
            break;
          case "cl.fenbetor.pelrefenfamilia":
          case "com.fenbetor.pelrefenfamilia.huawei":
            this.SetTheme(Resource.Style.AppThemeColegiPelreFenFamilia);
            break;
          default:
            this.SetTheme(Resource.Style.AppThemeColegio);
            break;
        }
      }

      private void SetColores()
      {
        switch(PackageName)
        {
          case "cl.fenbetor.SchoolNet_Mobile":
            this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.SN_BACKGROUNDLOADING));
            // Custom colors override the toolbar color set just above.
            if (LookAndFeelController.showCustoColors())
            {
              this.SetCustomColors();
            }
            break;
          case "cl.fenbetor.pelrefenfamilia":
          case "com.fenbetor.pelrefenfamilia.huawei":
            this.scrollViewSesionesDetalle.SetBackgroundColor(this.Resources.GetColor(Resource.Color.EFF_BACKGROUNDCOLOR));
            this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.EFF_BACKGROUNDLOADING));
            break;
          default:
            this.mToolbar.SetBackgroundColor(this.Resources.GetColor(Resource.Color.SN_BACKGROUNDLOADING));
            if (LookAndFeelController.showCustoColors())
            {
              this.SetCustomColors();
            }
            break;
        }
      }

      private void SetCustomColors()
      {
        LookAndFeelUtils.LookAndFeelColors lookAndFeelColors = LookAndFeelUtils.GenerateLookAndFeel(this);

        Android.Graphics.Color color = Android.Graphics.Color.ParseColor(lookAndFeelColors.PrincipalHexColor);
        Window window = this.Window;
        // Without DrawsSystemBarBackgrounds the window does not draw the status bar color set
        // next.
        window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
        window.SetStatusBarColor(color);

        this.mToolbar.SetBackgroundColor(color);
        this.scrollViewSesionesDetalle.SetBackgroundColor(this.Resources.GetColor(Resource.Color.EFF_BACKGROUNDCOLOR));
      }
    }
}
