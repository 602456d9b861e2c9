/*
 * Shows one onboarding page, chosen by the position stored in its arguments, and handles its four
 * buttons. Back and next ask the parent OnboardingBaseFragment to move the pager one page. Skip
 * and start record in shared preferences that the payments onboarding was seen, then ask the
 * hosting ContainerActivity to switch fragments. The first page hides back, and the last page
 * replaces skip and next with start.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using Google.Android.Material.Button;
using static Android.Icu.Text.CaseMap;
using AndroidX.ViewPager2.Widget;

namespace ZalvoTra.AndroidPlatform
{
    public class OnboardingPageFragment : Fragment, View.IOnClickListener
    {
        /// <summary>
        /// Page index taken from the arguments in OnViewCreated; OnClick uses it to compute the
        /// neighbouring pages.
        /// </summary>
        int position;
        public void OnClick(View v)
        {
            switch (v.Id)
            {
                case Resource.Id.btn_payment_onboarding_skip:
                case Resource.Id.btn_payment_onboarding_start:
                    // Skip and start share this path. The "payments" flag in the private
                    // "onboarding_show" preferences is set to false, and Commit writes it
                    // synchronously before the fragment switch.
                    ISharedPreferencesEditor editor = Context.GetSharedPreferences("onboarding_show", FileCreationMode.Private).Edit();
                    editor.PutBoolean("payments", false);
                    editor.Commit();
                    ((ContainerActivity)this.Activity).selectFragment(9, true, true);
                    break;

                // On page 2, next calls ChangePosition(3). The cast requires the parent fragment
                // to be an OnboardingBaseFragment, and RequireParentFragment throws when there is
                // no parent.
                case Resource.Id.btn_payment_onboarding_next:
                    ((OnboardingBaseFragment)this.RequireParentFragment()).ChangePosition(this.position + 1);
                    break;
                // Back mirrors next with position - 1. It is hidden on page 0, so the UI never
                // requests -1.
                case Resource.Id.btn_payment_onboarding_before:
                    ((OnboardingBaseFragment)this.RequireParentFragment()).ChangePosition(this.position - 1);
                    break;
                default:
                    break;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = (ViewGroup)inflater.Inflate(Resource.Layout.fragment_payment_onboarding_item, container, false);

            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            TextView tv_pm_title = view.FindViewById<TextView>(Resource.Id.tv_pm_title);
            TextView tv_pm_details = view.FindViewById<TextView>(Resource.Id.tv_pm_details);

            ImageView iv_onboarding = view.FindViewById<ImageView>(Resource.Id.iv_onboarding);

            MaterialButton btn_payment_onboarding_before = view.FindViewById<MaterialButton>(Resource.Id.btn_payment_onboarding_before);
            btn_payment_onboarding_before.SetOnClickListener(this);
            btn_payment_onboarding_before.Visibility = ViewStates.Visible;

            MaterialButton btn_payment_onboarding_skip = view.FindViewById<MaterialButton>(Resource.Id.btn_payment_onboarding_skip);
            btn_payment_onboarding_skip.SetOnClickListener(this);
            btn_payment_onboarding_skip.Visibility = ViewStates.Visible;

            MaterialButton btn_payment_onboarding_next = view.FindViewById<MaterialButton>(Resource.Id.btn_payment_onboarding_next);
            btn_payment_onboarding_next.SetOnClickListener(this);
            btn_payment_onboarding_next.Visibility = ViewStates.Visible;

            MaterialButton btn_payment_onboarding_start = view.FindViewById<MaterialButton>(Resource.Id.btn_payment_onboarding_start);
            btn_payment_onboarding_start.SetOnClickListener(this);
            btn_payment_onboarding_start.Visibility = ViewStates.Gone;

            // OnboardingAdapter always sets this argument, with values 0 to 4 for its five pages.
            position = this.Arguments.GetInt("position");

            // Every button starts visible except start; each case then hides what does not apply
            // to its page.
            switch (position)
            {
                case 1:
                    tv_pm_title.Text = Context.Resources.GetString(Resource.String.pm_ob_scr1_title);
                    tv_pm_details.Text = Context.Resources.GetString(Resource.String.pm_ob_scr1_desc);
                    iv_onboarding.SetImageDrawable(Context.GetDrawable(Resource.Drawable.pm_ob_scr1));
                    break;
                case 2:
                    tv_pm_title.Text = Context.Resources.GetString(Resource.String.pm_ob_scr2_title);
                    tv_pm_details.Text = Context.Resources.GetString(Resource.String.pm_ob_scr2_desc);
                    iv_onboarding.SetImageDrawable(Context.GetDrawable(Resource.Drawable.pm_ob_scr2));
                    break;
                case 3:
                    tv_pm_title.Text = Context.Resources.GetString(Resource.String.pm_ob_scr3_title);
                    tv_pm_details.Text = Context.Resources.GetString(Resource.String.pm_ob_scr3_desc);
                    iv_onboarding.SetImageDrawable(Context.GetDrawable(Resource.Drawable.pm_ob_scr3));
                    break;
                // Page 4 is the last of five, so skip and next give way to start, which leads to
                // the same exit as skip.
                case 4:
                    tv_pm_title.Text = Context.Resources.GetString(Resource.String.pm_ob_scr4_title);
                    tv_pm_details.Text = Context.Resources.GetString(Resource.String.pm_ob_scr4_desc);
                    iv_onboarding.SetImageDrawable(Context.GetDrawable(Resource.Drawable.pm_ob_scr4));
                    btn_payment_onboarding_skip.Visibility = ViewStates.Gone;
                    btn_payment_onboarding_next.Visibility = ViewStates.Gone;
                    btn_payment_onboarding_start.Visibility = ViewStates.Visible;
                    break;

                // Covers page 0 and any unexpected position: it shows the first page's content and
                // hides back, since there is no earlier page.
                default:
                    tv_pm_title.Text = Context.Resources.GetString(Resource.String.pm_ob_scr0_title);
                    tv_pm_details.Text = Context.Resources.GetString(Resource.String.pm_ob_scr0_desc);
                    iv_onboarding.SetImageDrawable(Context.GetDrawable(Resource.Drawable.pm_ob_scr0));
                    btn_payment_onboarding_before.Visibility = ViewStates.Gone;
                    break;
            }
        }
    }
}
