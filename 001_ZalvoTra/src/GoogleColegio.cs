/*
 * Holds a school's Google sign-in settings as a SQLite row keyed by idintranet, built from a JSON
 * object whose keys are the JSON_ constants.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;


namespace ZalvoTra
{
    public class GoogleColegio
    {
        public const string JSON_ROL = "rol";
        public const string JSON_IDINTRANET = "idintranet";


        public const string JSON_GOOGLE_SIGNIN = "googlesignin";
        public const string JSON_MOD_GOOGLE_USER = "modgoogleuser";
        public const string JSON_MODPWD = "modpwd";



        public GoogleColegio()
        {
        }

        public GoogleColegio(JToken jsonColegio)
        {
            rol = (string)jsonColegio[JSON_ROL];
            idintranet = (string)jsonColegio[JSON_IDINTRANET];

            // The int casts throw on a missing or non-numeric value, so each is caught on its own
            // and only that flag stays 0.
            try { googlesignin = (int)jsonColegio[JSON_GOOGLE_SIGNIN]; } catch { }
            try { modgoogleuser = (int)jsonColegio[JSON_MOD_GOOGLE_USER]; } catch { }
            try { modpwd = (int)jsonColegio[JSON_MODPWD]; } catch { }

        }

        [PrimaryKey]
        public string idintranet { get; set; }

        public string rol { get; set; }

        public int googlesignin { get; set; }

        public int modgoogleuser { get; set; }

        public int modpwd { get; set; }

    }
}
