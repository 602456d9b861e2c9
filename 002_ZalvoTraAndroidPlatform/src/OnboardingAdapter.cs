/*
 * Supplies a ViewPager2 with five onboarding pages. For each position it creates a new
 * OnboardingPageFragment whose arguments bundle stores that position under "position", which the
 * page reads in OnViewCreated.
 */
using Android.OS;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;

namespace ZalvoTra.AndroidPlatform
{
    public class OnboardingAdapter : FragmentStateAdapter
    {
        public OnboardingAdapter(Fragment  fragment) : base(fragment)
        {
        }

        public override int ItemCount => 5;

        public override Fragment CreateFragment(int position)
        {
            var onboardingPageFragment = new OnboardingPageFragment();
            var bundle = new Bundle();
            bundle.PutInt("position", position);
            onboardingPageFragment.Arguments = bundle;
            return onboardingPageFragment;
        }
    }
}
