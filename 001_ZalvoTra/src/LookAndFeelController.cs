/*
 * Supplies a fixed color palette and decides whether custom colors apply. showCustoColors reads
 * the JWT string, takes the clienteActual object from its data and compares its uuid with one
 * fixed value.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra {
        public class LookAndFeelController {
                public LookAndFeelController ()
		{
                }
                /// <summary>
                /// Each call builds a new instance, so a caller that changes it does not affect
                /// other callers.
                /// </summary>
                public static LookAndFeel GetColors() {
                        return new LookAndFeel {
                                PrincipalHexColor = "#AD2023",
                                SelectedHexColor = "#BD4D4F",
                                DarkHexColor = "#8A1A1C",
                                PrincipalHexColorDarkMode = "#320506",
                                SelectedHexColorDarkMode = "#5B3738",
                                DarkHexColorDarkMode = "#280405"
                        };
                }

                public static bool showCustoColors(){
                        // Any exception is caught and means no custom colors. This covers reading
                        // the token, casting clienteActual to JObject and reading uuid.
                        try {
                                var uuid = (string) ((JObject)Util.GetDataToken (new TokenFenbetorAPIController().getStringTokenJWT()).GetValue("clienteActual")).GetValue("uuid");
                                return "6d9e924e-3df5-47bf-aeed-5dff45f79d1d" == uuid;
                        } catch (System.Exception){
                                return false;
                        }
                }
        }
}
