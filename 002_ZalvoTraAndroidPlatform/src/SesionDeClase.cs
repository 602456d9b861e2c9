/*
 * Shows the session dates in fechasList for the SesionesDeClaseController singleton's
 * asignaturaSeleccionadaId and opens the detail screen for a tapped date. OnCreate themes and
 * colours the screen and shows the loading indicator. Then setUIElement asks the controller to
 * reload fechasList; on success SCFechasListAdapter renders it, otherwise the activity finishes.
 * The adapter and OnItemClick both sort fechasList newest first by parsing each Fecha, so a row's
 * position points to the same entry in both. The tapped date is stored on the controller before
 * SesionesDeClaseDetalle starts.
 */
using System;
using System.Linq;
using System.Globalization;
using ZalvoTra.AL;
using ZalvoTra;
using static Android.Views.ViewGroup;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.App;
using Android.Content.PM;
using Android.Graphics;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// The attribute sets no Theme; SetTema applies one when the activity is created.
    /// </summary>
    [Activity(Label = "@string/sidebar_sesiones_de_clase", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SesionDeClase : AppCompatActivity, AdapterView.IOnItemClickListener
    {
        SesionesDeClaseController dataLayer;

        LinearLayout linearLayoutSesionesFecha;

        ListView listView;

        TextView alumnoCursoLabel;

        LinearLayout linearLayoutLoadingIndicator;
        Com.Airbnb.Lottie.LottieAnimationView loadingIndicator;

        AndroidX.AppCompat.Widget.Toolbar mToolbar;

        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            // SetTema must run before base.OnCreate and SetContentView so that the chosen theme is
            // used when the layout inflates.
            SetTema();
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.SesionDeClase);
            Utils.setContextCulture(this);

            // The controller is a shared singleton. Its fechasList and selection fields are the
            // state that the adapter and OnItemClick read and write.
            dataLayer = SesionesDeClaseController.Instance;

            SetTitleFragment(Resources.GetString(Resource.String.sidebar_sesiones_de_clase));

            linearLayoutSesionesFecha = FindViewById<LinearLayout>(Resource.Id.linearLayoutSesionesFecha);

            listView = FindViewById<ListView>(Resource.Id.listView);

            linearLayoutLoadingIndicator = FindViewById<LinearLayout>(Resource.Id.linearLayoutLoadingIndicator);
            loadingIndicator = FindViewById<Com.Airbnb.Lottie.LottieAnimationView>(Resource.Id.lottie_anim_loading_indicator);

            Toolbar();

            // SetColores writes to mToolbar, so it must follow Toolbar().
            SetColores();

            // setUIElement runs synchronously right after this and hides the indicator again on
            // both of its paths.
            ShowLoading(true);
            setUIElement();
        }

        private void Toolbar()
        {
            mToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarInfoAlumno);
            SetSupportActionBar(mToolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_white_24dp);
            SupportActionBar.SetHomeButtonEnabled(true);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
        }


        public void SetTitleFragment(string title)
        {
            // Blanks the activity title so that only the TextView inside the toolbar shows a
            // title.
            var tView = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbarInfoAlumno).FindViewById<TextView>(Resource.Id.toolbar_title);
            tView.Text = title;
            Title = string.Empty;
        }




        /// <summary>
        /// Name sent to analytics each time the screen resumes.
        /// </summary>
        string screenName = "Detalle_Modulo_Sesiones_de_Clase";
        protected override void OnResume()
        {
            base.OnResume();
            UtilesFirebase UF = new UtilesFirebase();
            UF.trackFirebaseAnalytics(this, this, screenName);
        }


        /// <summary>
        /// Reloads fechasList through the controller. Only a true result attaches the adapter and
        /// sets this activity as the click listener.
        /// </summary>
        private void setUIElement()
        {

            Console.WriteLine("setUIElement 1");
            if (dataLayer.ReloadFechasList())
            {
                Console.WriteLine("setUIElement 2");
                listView.Adapter = new SCFechasListAdapter(this, dataLayer);
                Console.WriteLine("setUIElement 3");
                listView.OnItemClickListener = this;
                Console.WriteLine("setUIElement 4");
            }
            else
            {
                Console.WriteLine("setUIElement 5");
                // Finish does not stop this method, so the indicator below is still hidden before
                // the activity closes.
                Console.WriteLine("No se pudo recargar la lista de fechas asociadas a la asignatura Id: " + dataLayer.asignaturaSeleccionadaId.ToString());
                Finish();
                Console.WriteLine("setUIElement 6");
            }
            Console.WriteLine("setUIElement 7");
            ShowLoading(false);
        }


        /// <summary>
        /// The toolbar's up arrow finishes this screen and returns to the activity that started it.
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
        /// Adapter over the controller's fechasList, which is read live on every call, so Count
        /// follows whatever the controller holds at that moment.
        /// </summary>
        public class SCFechasListAdapter : BaseAdapter<ZalvoTra.SesionesDeClase>
        {
            /// <summary>
            /// The owning activity, used only for its LayoutInflater.
            /// </summary>
            SesionDeClase ct;
            SesionesDeClaseController dataLayer;

            public SCFechasListAdapter(
                    SesionDeClase controller
            , SesionesDeClaseController dataLayer)
            {
                ct = controller;
                this.dataLayer = dataLayer;
            }

            /// <summary>
            /// Ids are row positions, not identifiers from the data.
            /// </summary>
            public override long GetItemId(int position)
            {
                return position;
            }

            public override ZalvoTra.SesionesDeClase this[int position]
            {
                get { return dataLayer.fechasList[position]; }
            }

            public override int Count
            {
                get { return dataLayer.fechasList.Count; }
            }

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // A recycled view keeps its old text, which the code below overwrites when the
                // list has entries.
                View view = convertView;
                if (view == null)
                {
                    view = ct.LayoutInflater.Inflate(Resource.Layout.SesionDeClaseFechasListItem, null);
                }


                TextView sesionesDeClaseFechaTextView = view.FindViewById<TextView>(Resource.Id.sesionesDeClaseFechaTextView);

                // When entries are present, the whole list is sorted again for every row drawn.
                if (dataLayer.fechasList != null && dataLayer.fechasList.Count > 0)
                {
                    List<ZalvoTra.SesionesDeClase> fechas;
                    try
                    {
                        // Each Fecha is first parsed as day-month-year with dashes, with one- or
                        // two-digit day and month. If any value fails, ToList throws and the whole
                        // list is sorted again with slashes. A list that mixes the two separators,
                        // or holds a null or some other format, fails both, and the second
                        // exception leaves GetView. Neither format has a time part, so TimeOfDay
                        // is always midnight and entries with the same date keep their list order,
                        // because LINQ ordering is stable.
                        fechas = dataLayer.fechasList.OrderByDescending(
                                x => DateTime.ParseExact(x.Fecha, "d-M-yyyy", CultureInfo.InvariantCulture).Date)
                                            .ThenBy(
                                                x => DateTime.ParseExact(x.Fecha, "d-M-yyyy", CultureInfo.InvariantCulture).TimeOfDay
                                            ).ToList();
                    }
                    catch (Exception)
                    {
                        fechas = dataLayer.fechasList.OrderByDescending(
                                x => DateTime.ParseExact(x.Fecha, "d/M/yyyy", CultureInfo.InvariantCulture).Date)
                                            .ThenBy(
                                                x => DateTime.ParseExact(x.Fecha, "d/M/yyyy", CultureInfo.InvariantCulture).TimeOfDay
                                            ).ToList();
                    }
                    // position indexes the sorted copy, so row 0 is the newest date.
                    var fecha = fechas[position];
                    if (!String.IsNullOrEmpty(fecha.Fecha))
                    {
                        // Rows are numbered from 1: position 0 shows "1.- " followed by that
                        // entry's Fecha.
                        sesionesDeClaseFechaTextView.Text = (position + 1).ToString() + ".- " + fecha.Fecha;
                    }
                    else
                    {
                        sesionesDeClaseFechaTextView.Text = "";
                    }
                }

                return view;
            }
        }

        /// <summary>
        /// Repeats GetView's sort with the same formats and fallback, so the tapped position finds
        /// the entry shown in that row. A change to one sort must be made to the other as well.
        /// </summary>
        public void OnItemClick(AdapterView parent, View v, int position, long id)
        {
            List<ZalvoTra.SesionesDeClase> fechas;
            try
            {
                fechas = dataLayer.fechasList.OrderByDescending(
                            x => DateTime.ParseExact(x.Fecha, "d-M-yyyy", CultureInfo.InvariantCulture).Date)
                                        .ThenBy(
                                            x => DateTime.ParseExact(x.Fecha, "d-M-yyyy", CultureInfo.InvariantCulture).TimeOfDay
                                        ).ToList();
            }
            catch (Exception)
            {
                fechas = dataLayer.fechasList.OrderByDescending(
                            x => DateTime.ParseExact(x.Fecha, "d/M/yyyy", CultureInfo.InvariantCulture).Date)
                                        .ThenBy(
                                            x => DateTime.ParseExact(x.Fecha, "d/M/yyyy", CultureInfo.InvariantCulture).TimeOfDay
                                        ).ToList();
            }
            var fechaNav = fechas[position];
            if (fechaNav != null)
            {
                // The date is kept on the controller and also passed to dataLayer.vs.PutString
                // under SC_FECHA, both before SesionesDeClaseDetalle is started.
                dataLayer.fechaSeleccionada = fechaNav.Fecha;
                dataLayer.vs.PutString(dataLayer.vs.SC_FECHA, fechaNav.Fecha);

                Intent sesionesDelDia = new Intent(this, typeof(SesionesDeClaseDetalle));
                StartActivity(sesionesDelDia);
            }
        }

        /// <summary>
        /// Gone, not Invisible, so the hidden indicator takes no layout space.
        /// </summary>
        private void ShowLoading(bool show)
        {
            if (show)
            {
                linearLayoutLoadingIndicator.Visibility = ViewStates.Visible;
                loadingIndicator.Visibility = ViewStates.Visible;
            }
            else
            {
                linearLayoutLoadingIndicator.Visibility = ViewStates.Gone;
                loadingIndicator.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Both PelreFen package names share one theme. Any other package name, including the main
        /// one, falls back to the SchoolNet theme.
        /// </summary>
        private void SetTema()
        {
            switch (PackageName)
            {
                case EnumApp.SCHOOLNET:
                    SetTheme(Resource.Style.SchoolNetTheme);
                    break;
                case EnumApp.PELREFEN:
                case EnumApp.PELREFEN_HUAWEI:
                    SetTheme(Resource.Style.PelreFenTheme);
                    break;
                default:
                    SetTheme(Resource.Style.SchoolNetTheme);
                    break;
            }
        }

        /// <summary>
        /// Custom school colours apply only to the SchoolNet builds, and they override the colours
        /// and animation set just before. The PelreFen builds never use them.
        /// </summary>
        private void SetColores()
        {
            // Must run after Toolbar(), because every case writes to mToolbar.
            switch (PackageName)
            {
                case EnumApp.SCHOOLNET:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.callout_secondary));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.callout_secondary)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    // A RepeatCount of -1 makes the Lottie animation loop until it is hidden.
                    loadingIndicator.RepeatCount = (-1);
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
                case EnumApp.PELREFEN:
                case EnumApp.PELREFEN_HUAWEI:
                    linearLayoutSesionesFecha.SetBackgroundColor(Resources.GetColor(Resource.Color.GrisclaroPelreFenFamilia));
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.RosaClaroPelrefen));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.RosaClaroPelrefen)));
                    loadingIndicator.SetAnimation("lottie/effm/loading_pelrefen.json");
                    loadingIndicator.RepeatCount = (-1);
                    break;
                default:
                    mToolbar.SetBackgroundColor(Resources.GetColor(Resource.Color.callout_secondary));
                    linearLayoutLoadingIndicator.SetBackgroundColor(new Android.Graphics.Color(AndroidX.Core.Content.ContextCompat.GetColor(this, Resource.Color.callout_secondary)));
                    loadingIndicator.SetAnimation("lottie/sn/loading_schoolnet.json");
                    loadingIndicator.RepeatCount = (-1);
                    if (LookAndFeelController.showCustoColors())
                    {
                        SetCustomColors();
                    }
                    break;
            }
        }

        /// <summary>
        /// Uses only the principal colour from the generated look and feel, for the toolbar and the
        /// loading background. It also greys the list container and swaps in the custom loading
        /// animation. An invalid hex string makes ParseColor throw.
        /// </summary>
        private void SetCustomColors()
        {
            var look = LookAndFeelUtils.GenerateLookAndFeel(this);
            var principal = Android.Graphics.Color.ParseColor(look.PrincipalHexColor);

            mToolbar.SetBackgroundColor(principal);
            linearLayoutSesionesFecha.SetBackgroundColor(Resources.GetColor(Resource.Color.GrisclaroPelreFenFamilia));
            linearLayoutLoadingIndicator.SetBackgroundColor(principal);
            loadingIndicator.SetAnimation("lottie/custom/loading_colegio.json");
            loadingIndicator.RepeatCount = (-1);
        }
    }
}
