/*
 * Produces the app's six theme colors as hex strings, based on the colors from
 * LookAndFeelController and on whether the device is in night mode. In night mode the three
 * background colors use their dark-mode versions and the three content colors become white. In day
 * mode each content color equals its background color.
 */
using Android.Content;
using Android.Content.Res;

namespace ZalvoTra.AndroidPlatform
{
    public class LookAndFeelUtils
    {
        public class LookAndFeelColors
        {
            public string PrincipalHexColor { get; set; }
            public string SelectedHexColor { get; set; }
            public string DarkHexColor { get; set; }

            public string PrincipalHexColorContent { get; set; }
            public string SelectedHexColorContent { get; set; }
            public string DarkHexColorContent { get; set; }

        }

        public LookAndFeelUtils()
        {
        }


        public static LookAndFeelColors GenerateLookAndFeel(Context context)
        {
            LookAndFeel lookAndFelBean = LookAndFeelController.GetColors();
            LookAndFeelColors lookAndFeelColors = new LookAndFeelColors();
            // Masks the configuration so only the night bits are compared; other UI mode bits do
            // not affect the choice.
            UiMode mode = context.Resources.Configuration.UiMode & UiMode.NightMask;

            lookAndFeelColors.PrincipalHexColor = mode == UiMode.NightYes ? lookAndFelBean.PrincipalHexColorDarkMode : lookAndFelBean.PrincipalHexColor;
            lookAndFeelColors.DarkHexColor = mode == UiMode.NightYes ? lookAndFelBean.DarkHexColorDarkMode : lookAndFelBean.DarkHexColor;
            lookAndFeelColors.SelectedHexColor = mode == UiMode.NightYes ? lookAndFelBean.SelectedHexColorDarkMode : lookAndFelBean.SelectedHexColor;

            // Content colors are forced to white in night mode so content stays visible on the
            // dark-mode backgrounds.
            lookAndFeelColors.PrincipalHexColorContent = mode == UiMode.NightYes ? "#ffffff" : lookAndFelBean.PrincipalHexColor;
            lookAndFeelColors.DarkHexColorContent = mode == UiMode.NightYes ? "#ffffff" : lookAndFelBean.DarkHexColor;
            lookAndFeelColors.SelectedHexColorContent = mode == UiMode.NightYes ? "#ffffff" : lookAndFelBean.SelectedHexColor;


            return lookAndFeelColors;
        }
    }
}
