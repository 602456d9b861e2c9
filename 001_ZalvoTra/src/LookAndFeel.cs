/*
 * Holds six hex color strings, a principal, selected and dark shade for both light mode and dark
 * mode, which LookAndFeelController.GetColors fills.
 */
namespace ZalvoTra {
        public class LookAndFeel {
                public LookAndFeel ()
		{
                }
                public string PrincipalHexColor { get; set; }
                public string SelectedHexColor { get; set; }
                public string DarkHexColor { get; set; }
                public string PrincipalHexColorDarkMode { get; set; }
                public string SelectedHexColorDarkMode { get; set; }
                public string DarkHexColorDarkMode { get; set; }
        }
}
