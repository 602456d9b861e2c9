/*
 * Hosts the onboarding pager. Once the view exists, it attaches an OnboardingAdapter built on this
 * fragment, so the pages are child fragments with this one as their parent. Pages call
 * ChangePosition to move the pager.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Fragment = AndroidX.Fragment.App.Fragment;
using Google.Android.Material.Button;
using static Android.Icu.Text.CaseMap;
using AndroidX.ViewPager2.Widget;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using Android.OS;

namespace ZalvoTra.AndroidPlatform
{
    public class OnboardingBaseFragment : Fragment
    {
        private const string TAG = "OnboardingBaseFragment";
        ViewPager2 vp2Onboarding;
        

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = (ViewGroup)inflater.Inflate(Resource.Layout.fragment_onboarding, container, false);
            return view;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            vp2Onboarding = view.FindViewById<ViewPager2>(Resource.Id.vp2_onboarding);

            OnboardingAdapter onboardingAdapter = new OnboardingAdapter(this);
            vp2Onboarding.Adapter = onboardingAdapter;

        }

        public void ChangePosition(int position)
        {
            Log.Debug(TAG, "ChangePosition detectado! position: " + position.ToString());

            // Scrolls with animation. vp2Onboarding is set in OnViewCreated, so calls made before
            // that fail. ViewPager2 clamps an out-of-range index to the first or last page.
            vp2Onboarding.SetCurrentItem(position, true);

        }
    }
}
