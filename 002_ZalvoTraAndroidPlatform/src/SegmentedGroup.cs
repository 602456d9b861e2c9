/*
 * Styles the buttons in a RadioGroup as one joined segmented control. updateBackground runs after
 * inflation and again whenever the tint, the checked text color or the app id changes. It gives
 * the first, middle and last children their own drawables, or a solo drawable when there is a
 * single child. It also gives every child except the last a negative one-dp right margin, so
 * neighbouring borders overlap. Which drawable set is used depends on whether the id passed to
 * setApp equals one of two fixed identifiers. Each child receives a text-color state list and a
 * checked/unchecked background, and the checked background is tinted with mTintColor.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;

namespace ZalvoTra.AndroidPlatform
{
    public class SegmentedGroup : RadioGroup
    {
        /// <summary>
        /// One density-independent pixel converted to device pixels. The cast truncates, so on a
        /// 1.5x screen the value 1.5 becomes 1.
        /// </summary>
        int oneDP;
        Android.Content.Res.Resources resources;

        int mTintColor;
        /// <summary>
        /// Text color for a checked, unpressed segment. It stays 0, which is fully transparent,
        /// until the two-argument setTintColor sets it.
        /// </summary>
        int mCheckedTextColor;

        /// <summary>
        /// Null until setApp is called, and while it is null the default drawable set is chosen.
        /// </summary>
        private string mIdApp;

        public SegmentedGroup(Context context) : base(context)
        {
            resources = this.Resources;
            // Default tint read from a color resource. Both constructors set the same defaults.
            mTintColor = (int)resources.GetColor(Resource.Color.bg_fondo_seleccion);
            oneDP = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, resources.DisplayMetrics);
        }

        /// <summary>
        /// Constructor used when the group is inflated from XML.
        /// </summary>
        public SegmentedGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            resources = this.Resources;
            mTintColor = (int)resources.GetColor(Resource.Color.bg_fondo_seleccion);
            oneDP = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, resources.DisplayMetrics);
        }

        /// <summary>
        /// Children declared in XML exist only once inflation finishes, so styling has to wait
        /// until this point.
        /// </summary>
        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            updateBackground();
        }

        /// <summary>
        /// Changes only the tint and keeps the current checked text color.
        /// </summary>
        public void setTintColor(int tintColor)
        {
            this.mTintColor = tintColor;
            updateBackground();
        }

        public void setApp(string idApp)
        {
            this.mIdApp = idApp;
            updateBackground();
        }
        public void setTintColor(int tintColor, int checkedTextColor)
        {
            this.mTintColor = tintColor;
            this.mCheckedTextColor = checkedTextColor;
            updateBackground();
        }

        public void updateBackground()
        {
            int childCount = ChildCount;
            // With no children, neither branch runs and nothing is styled.
            if (childCount > 1)
            {
                Android.Views.View view = GetChildAt(0);
                Android.Widget.RadioGroup.LayoutParams layoutParams = (RadioGroup.LayoutParams)view.LayoutParameters;
                // The new params copy only width, height and weight, so any margins the child
                // already had are replaced.
                RadioGroup.LayoutParams newParams = new RadioGroup.LayoutParams(layoutParams.Width, layoutParams.Height, layoutParams.Weight);

                // The negative right margin slides the next segment over this one's edge, so the
                // two borders draw as a single line.
                newParams.SetMargins(0, 0, -oneDP, 0);

                view.LayoutParameters = newParams;


                if ("cl.fenbetor.pelrefenfamilia".Equals(this.mIdApp) || "com.fenbetor.pelrefenfamilia.huawei".Equals(this.mIdApp))
                {
                    updateBackground(GetChildAt(0), Resource.Drawable.selector_segment_first, Resource.Drawable.shape_segment_first);
                }
                else
                {
                    updateBackground(GetChildAt(0), Resource.Drawable.selector_segment_first_default, Resource.Drawable.shape_segment_first_default);
                }
                // Covers only the children strictly between the first and the last. With exactly
                // two children the loop body never runs.
                for (int i = 1; i < childCount - 1; i++)
                {
                    if ("cl.fenbetor.pelrefenfamilia".Equals(this.mIdApp) || "com.fenbetor.pelrefenfamilia.huawei".Equals(this.mIdApp))
                    {
                        updateBackground(GetChildAt(i), Resource.Drawable.selector_segment_middle, Resource.Drawable.shape_segment_middle);
                    }
                    else
                    {
                        updateBackground(GetChildAt(i), Resource.Drawable.selector_segment_middle_default, Resource.Drawable.shape_segment_middle_default);
                    }
                    view = GetChildAt(i);
                    layoutParams = (RadioGroup.LayoutParams)view.LayoutParameters;
                    newParams = new RadioGroup.LayoutParams(layoutParams.Width, layoutParams.Height, layoutParams.Weight);

                    newParams.SetMargins(0, 0, -oneDP, 0);

                    view.LayoutParameters = newParams;


                }
                // The last child gets its drawable but keeps its existing margins, because nothing
                // follows it to overlap.
                if ("cl.fenbetor.pelrefenfamilia".Equals(this.mIdApp) || "com.fenbetor.pelrefenfamilia.huawei".Equals(this.mIdApp))
                {
                    updateBackground(GetChildAt(childCount - 1), Resource.Drawable.selector_segment_last, Resource.Drawable.shape_segment_last);
                }
                else
                {
                    updateBackground(GetChildAt(childCount - 1), Resource.Drawable.selector_segment_last_default, Resource.Drawable.shape_segment_last_default);
                }
            }
            else if (childCount == 1)
            {
                if ("cl.fenbetor.pelrefenfamilia".Equals(this.mIdApp) || "com.fenbetor.pelrefenfamilia.huawei".Equals(this.mIdApp))
                {
                    updateBackground(GetChildAt(0), Resource.Drawable.selector_segment_solo, Resource.Drawable.shape_segment_solo);
                }
                else
                {
                    updateBackground(GetChildAt(0), Resource.Drawable.selector_segment_solo_default, Resource.Drawable.shape_segment_solo_default);
                }
            }
        }

        /// <summary>
        /// checkedd is the drawable shown when the child is checked and uncheckedd the one shown
        /// otherwise. Only the checked drawable is tinted, which requires it to be a
        /// GradientDrawable.
        /// </summary>
        private void updateBackground(Android.Views.View view, int checkedd, int uncheckedd)
        {
            // A state list uses its first matching entry: pressed gives white, unpressed and
            // unchecked gives the tint, and unpressed and checked gives mCheckedTextColor.
            int[][] states = new int[][]
            {
                new int[]{Android.Resource.Attribute.StatePressed},
                new int[]{-Android.Resource.Attribute.StatePressed, -Android.Resource.Attribute.StateChecked},
                new int[]{-Android.Resource.Attribute.StatePressed, Android.Resource.Attribute.StateChecked}
            };

            int[] colors = new int[] {
                (int)Android.Graphics.Color.White,
                mTintColor,
                mCheckedTextColor
            };

            ColorStateList colorList = new Android.Content.Res.ColorStateList(states, colors);
            // The child is treated as a Button in order to set its text color.
            Android.Widget.Button button = view.JavaCast<Android.Widget.Button>();
            button.SetTextColor(colorList);

            // Mutate gives each drawable its own state, so tinting it here does not change other
            // drawables loaded from the same resource.
            Android.Graphics.Drawables.Drawable checkedDrawable = resources.GetDrawable(checkedd).Mutate();
            Android.Graphics.Drawables.Drawable unCheckedDrawable = resources.GetDrawable(uncheckedd).Mutate();
            Android.Graphics.Drawables.GradientDrawable checkedGradient = checkedDrawable.JavaCast<Android.Graphics.Drawables.GradientDrawable>();
            checkedGradient.SetColor(mTintColor);

            Android.Graphics.Drawables.StateListDrawable drawable = new Android.Graphics.Drawables.StateListDrawable();
            // A StateListDrawable picks the first state set that matches, and these two sets are
            // mutually exclusive.
            drawable.AddState(new int[] { -Android.Resource.Attribute.StateChecked }, unCheckedDrawable);
            drawable.AddState(new int[] { Android.Resource.Attribute.StateChecked }, checkedDrawable);


            // The Background setter needs API 16 or later, so older versions fall back to
            // SetBackgroundDrawable.
            if ((int)Build.VERSION.SdkInt >= 16)
                view.Background = drawable;
            else
                view.SetBackgroundDrawable(drawable);
        }
    }
}
