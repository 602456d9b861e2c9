/*
 * Holds the locally stored API JWT together with a count of failed token requests, plus the JSON
 * keys under which responses deliver tokens.
 */
using Newtonsoft.Json.Linq;
using ZalvoTra.AL;
using Autofac;
using ZalvoTra.DAL;
using SQLite;

namespace ZalvoTra
{
    public class TokenFenbetorAPI
    {
        public const string JSON_TOKEN = "token";
        public const string JSON_TOKEN2 = "newToken";
        public const int MaxRetries = 2;
        public TokenFenbetorAPI()
        {
            tokenJWT = "";
            Retries = 0;
        }

        public TokenFenbetorAPI(string tk, int retries)
        {
            tokenJWT = tk;
            Retries = retries;
        }

        /// <summary>
        /// A token that cannot be cast to a string is stored as the empty string instead of failing
        /// construction.
        /// </summary>
        public TokenFenbetorAPI(JToken json, int retries)
        {
            try
            {
                tokenJWT = (string)(json as JToken);
            }
            catch
            {
                tokenJWT = "";
            }
            Retries = retries;
        }

        public string tokenJWT { get; set; }
        public int Retries { get; set; }
    }
}
