/*
 * Shows a four-page swipeable wizard and dismisses it when any page's button is pressed.
 * ActividadesEscolaresWizard hosts a ViewPager whose ViewPagerAdapter builds one AELayouWizard per
 * index, and each page fills its text, image and button from that index. The pages share a static
 * context that NewInstance sets; it is used for the package-name checks, the preferences file and
 * the fragment transaction. A button press stores a false "visibilidadWizard" flag, then swaps the
 * activity's contenedorMenu container to ActividadesEscolaresFragment.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Android.Views;
using Android.Widget;
using static Android.Graphics.ColorSpace;
using ZalvoTra.AndroidPlatform;
using static AndroidX.ViewPager.Widget.ViewPager;
using Android.Graphics;
using Android.Telephony.Data;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Creates a new page for each index the pager asks for; the number of pages comes from the
    /// shared static _totalPage.
    /// </summary>
    public class ViewPagerAdapter : FragmentStatePagerAdapter
    {
        Context _context;
        Fragment fragment;
        /// <summary>
        /// Static, so changing it changes Count for every adapter instance. GetItem only knows
        /// indexes 0 to 3, so with _totalPage set to 5, position 4 would show page 0's content.
        /// </summary>
        public static int _totalPage = 4;

        public ViewPagerAdapter(Context context, FragmentManager fm) : base(fm)
        {
            _context = context;

        }

        public override int Count => _totalPage;

        /// <summary>
        /// Each index from 0 to 3 maps to the page of the same number, and any other index falls
        /// back to page 0; every call returns a new fragment.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            if (position == 0)
            {
                return AELayouWizard.NewInstance(_context, 0);
            }
            else if (position == 1)
            {
                return AELayouWizard.NewInstance(_context, 1);
            }
            else if (position == 2)
            {
                return AELayouWizard.NewInstance(_context, 2);
            }
            else if (position == 3)
            {
                return AELayouWizard.NewInstance(_context, 3);
            }

            return AELayouWizard.NewInstance(_context, 0);
        }

        /// <summary>
        /// Returning null means this adapter adds no saved state of its own, and RestoreState just
        /// passes whatever it receives to the base class.
        /// </summary>
        public override IParcelable SaveState()
        {
            return null;
        }


        public override void RestoreState(IParcelable state, Java.Lang.ClassLoader loader)
        {
            base.RestoreState(state, loader);
        }

    }

    /// <summary>
    /// One wizard page, which also handles clicks on its own button.
    /// </summary>
    public class AELayouWizard : Fragment, View.IOnClickListener
    {


        /// <summary>
        /// Static, so it is shared by every page; the last NewInstance call sets it for all of
        /// them, and OnCreate only refills it when it is still null.
        /// </summary>
        private static Context _thiscontext;
        LinearLayout _linearLayout;
        ImageView _imageView_img;
        TextView _textView_texto;
        Button _button_btn;
        int _position;

        /// <summary>
        /// Stores the context in the shared static field and puts the index in the arguments under
        /// "pos", where OnCreate reads it back.
        /// </summary>
        public static Fragment NewInstance(Context context, int pos)
        {
            _thiscontext = context;
            var frag1 = new AELayouWizard();
            var b1 = new Bundle();
            b1.PutInt("pos", pos);
            frag1.Arguments = b1;
            return frag1;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Covers a page created without a prior NewInstance call in this process, such as one
            // the system recreates; the host activity is then used as the context.
            if (_thiscontext == null)
            {
                _thiscontext = Activity;
            }
            // The page index is read back from the bundle on every creation, including recreation
            // after process death, and is kept per page, so each page shows its own content.
            _position = Arguments.GetInt("pos", -1);
        }

        /// <summary>
        /// Inflates the page, finds its four views, registers this fragment as the button's click
        /// listener, and then styles the views for the page index and the app's package name.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = (ViewGroup)inflater.Inflate(Resource.Layout.layout_aewizard, container, false);
            _linearLayout = view.FindViewById<LinearLayout>(Resource.Id.llInfoWizard);
            _imageView_img = view.FindViewById<ImageView>(Resource.Id.ivImagenWizard);
            _textView_texto = view.FindViewById<TextView>(Resource.Id.tvTextoWizard);
            _button_btn = view.FindViewById<Button>(Resource.Id.btnWizard);
            _button_btn.SetOnClickListener(this);

            view.Visibility = ViewStates.Visible;
            // Each of two specific package names selects colorActEscolar, and any other package
            // selects colorPumpkin; every case below repeats the same test to choose its image.
            _textView_texto.SetTextColor(Resources.GetColor(_thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName== "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Color.colorActEscolar : Resource.Color.colorPumpkin));
            

            // Pages 0 to 2 get a transparent button labelled Omitir with colorPrimaryDark text.
            // Page 3 only changes the label to Entendido, so its button keeps the look from the
            // layout. A missing "pos" reads as -1 and lands in default, which leaves the inflated
            // layout unchanged apart from the text color set above.
            switch (_position)
            {
                case 0:
                    _textView_texto.Text = Resources.GetString(Resource.String.wizard_1_info);
                    _textView_texto.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
                    _imageView_img.SetImageDrawable(Resources.GetDrawable(_thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Drawable.img_wizard_aeef : Resource.Drawable.img_agenda));
                    _button_btn.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _button_btn.Text = GetString(Resource.String.Omitir);
                    _button_btn.SetTextColor(Resources.GetColor(Resource.Color.colorPrimaryDark));

                    break;
                case 1:
                    _textView_texto.Text = Resources.GetString(Resource.String.wizard_2_info) ?? "";
                    _textView_texto.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
                    _imageView_img.SetImageDrawable(Resources.GetDrawable(_thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Drawable.img_wizard_aeef_guardar : Resource.Drawable.img_notificaciones));
                    _button_btn.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent)); 
                    _button_btn.Text = GetString(Resource.String.Omitir); 
                    _button_btn.SetTextColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
                    break;
                case 2:
                    _textView_texto.Text = Resources.GetString(Resource.String.wizard_3_info) ?? "";
                    _textView_texto.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
                    _imageView_img.SetImageDrawable(Resources.GetDrawable(_thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Drawable.img_wizard_aeef_historial : Resource.Drawable.img_comentarios));
                    _button_btn.SetBackgroundColor(Resources.GetColor(Android.Resource.Color.Transparent));
                    _button_btn.Text = GetString(Resource.String.Omitir); 
                    _button_btn.SetTextColor(Resources.GetColor(Resource.Color.colorPrimaryDark));
                    break;
                case 3:
                    _textView_texto.Text = Resources.GetString(Resource.String.wizard_4_info) ?? "";
                    _textView_texto.Gravity = GravityFlags.Bottom | GravityFlags.CenterHorizontal;
                    _imageView_img.SetImageDrawable(Resources.GetDrawable(_thiscontext.PackageName == "cl.fenbetor.pelrefenfamilia" || _thiscontext.PackageName == "com.fenbetor.pelrefenfamilia.huawei" ? Resource.Drawable.img_wizard_aeef_asignacion : Resource.Drawable.img_eventosasiganturas));
                    _button_btn.Text = GetString(Resource.String.Entendido);
                    break;

                default:
                    break;
            }

            return view;

        }

        /// <summary>
        /// Every page runs the same action, so "Omitir" and "Entendido" have the same effect.
        /// Commit writes the flag synchronously before the fragment swap begins.
        /// </summary>
        public void OnClick(View v)
        {
            if (v.Id == Resource.Id.btnWizard)
            {

                ISharedPreferences preferencias = _thiscontext.GetSharedPreferences("datos_actividadesEscolares", FileCreationMode.Private);
                ISharedPreferencesEditor editor = preferencias.Edit();
                editor.PutBoolean("visibilidadWizard", false);
                editor.Commit();

                // The shared context must be an AppCompatActivity, or this cast throws. The
                // transaction uses the activity's SupportFragmentManager, not this fragment's own
                // manager.
                FragmentTransaction fragmentTx = ((FragmentActivity)(AppCompatActivity)_thiscontext).SupportFragmentManager.BeginTransaction();
                Fragment fragment = null;
                

                fragment = new ActividadesEscolaresFragment();

                fragmentTx.Replace(Resource.Id.contenedorMenu, fragment);
                // Allows the commit even after the activity has saved its state; in that case the
                // swap may not survive an activity restore.
                fragmentTx.CommitAllowingStateLoss();
            }
        }
    }

    /// <summary>
    /// Host fragment that places the wizard pages in a ViewPager.
    /// </summary>
    public class ActividadesEscolaresWizard : Fragment {
        private const string SECCION = "actividad_escolar";
        Context _thiscontext;
        View _rootView;
        ViewPager _viewPager;
        ViewPagerAdapter _adapter;
        
        /// <summary>
        /// These fields are only set by SetCustomColors; when custom colors are off they keep
        /// Color's default value.
        /// </summary>
        private Color _colorPrincipal;
        private Color _colorSeleccionado;
        private Color _colorFooter;

        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            // The context is taken from the container, so this assumes the fragment is inflated
            // into a non-null parent view.
            _thiscontext = container.Context;
            _rootView = inflater.Inflate(Resource.Layout.layout_actividades_escolares_wizard, container, false);
            SetUpView();

            // Custom colors are read only when LookAndFeelController.showCustoColors returns true.
            if (LookAndFeelController.showCustoColors()) {
                SetCustomColors();
            }
            return _rootView;
        }

        private void SetUpView() {
            _viewPager = _rootView.FindViewById<ViewPager>(Resource.Id.vpWizard);

            // The adapter is given this fragment's ChildFragmentManager, so the pages are
            // attached to this fragment.
            _adapter = new ViewPagerAdapter(_thiscontext, ChildFragmentManager);
            _viewPager.Adapter = _adapter;

            _viewPager.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Parses three hex strings from the generated look-and-feel. Color.ParseColor throws on a
        /// string it cannot parse. The results are only stored in fields; no view is recolored
        /// here.
        /// </summary>
        private void SetCustomColors() {
            var webLAF = LookAndFeelUtils.GenerateLookAndFeel(_thiscontext);
            var principal = Color.ParseColor(webLAF.PrincipalHexColor);
            var footer = Color.ParseColor(webLAF.DarkHexColor);
            var seleccionado = Color.ParseColor(webLAF.SelectedHexColor);
            _colorPrincipal = principal;
            _colorFooter = footer;
            _colorSeleccionado = seleccionado;
        }        
    }
}
