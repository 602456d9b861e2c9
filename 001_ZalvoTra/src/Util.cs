/*
 * Holds static helpers that convert dates between "yyyy-MM-dd" and "dd-MM-yyyy" text, strip accent
 * marks from strings, and decode the JSON payload of a dot-separated base64url token. A final
 * helper builds a small HTML page. Most date helpers catch parse failures and return the current
 * time or an empty string. FormatDate has no such catch.
 */
using System;
using Newtonsoft.Json.Linq;
using System.Text;
using System.Globalization;

namespace ZalvoTra
{
    public class Util
    {
        /// <summary>
        /// Reorders a "yyyy-MM-dd" string into "dd-MM-yyyy". There is no try/catch here, so a
        /// string not in the input pattern makes ParseExact throw to the caller.
        /// </summary>
        static public string FormatDate(string dateText)
        {
            string pattern = "yyyy-MM-dd";
            string formato = "dd-MM-yyyy";
            DateTime day = DateTime.ParseExact(dateText, pattern, null);
            return day.ToString(formato);
        }


        static public string EliminarCaracteres(string s)
        {
            // FormD splits accented letters into a base letter plus combining marks. Dropping the
            // marks turns "á" into "a" and "ñ" into "n".
            string normalizedString = s.Normalize(NormalizationForm.FormD);
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0; i < normalizedString.Length; i++)
            {
                char c = normalizedString[i];
                // Only NonSpacingMark characters are removed; the output is left in decomposed
                // form.
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) !=
                    System.Globalization.UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Takes the second dot-separated segment, converts base64url characters to standard
        /// base64, and parses the decoded text as JSON.
        /// </summary>
        static public JObject GetDataToken(string tk) {
            string data = "";
            string[] toks = tk.Split('.');
            // Assumes at least one '.' in tk; otherwise toks[1] is out of range.
            toks[1] = toks[1].Replace('-', '+').Replace('_', '/');
            // Base64 length must be a multiple of 4, so the unpadded segment is tried with "", "="
            // and "==". A 10-character segment fails bare and with "=" (11 characters), then
            // decodes with "==" (12 characters).
            if (Util.Base64Decode(toks[1], "") != "")
            {
                data = Util.Base64Decode(toks[1], "");
                return JObject.Parse(data);
            }
            else if (Util.Base64Decode(toks[1], "=") != "")
            {
                data = Util.Base64Decode(toks[1], "=");
            }
            else if (Util.Base64Decode(toks[1], "==") != "")
            {
                data = Util.Base64Decode(toks[1], "==");
            }
            return JObject.Parse(data);
        }

        /// <summary>
        /// Appends caracter before decoding and returns "" for any decode failure, which
        /// GetDataToken treats as "try the next padding".
        /// </summary>
        static public string Base64Decode(string base64EncodedData, string caracter)
        {
            try
            {

                var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData + caracter);
                return System.Text.Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);

            }
            catch (Exception)
            {
                return "";
            }
        }

        static public DateTime valueToDateTime(string value)
        {
            try
            {
                // Text carrying an offset is shifted to UTC. On any parse failure the method
                // returns local DateTime.Now instead.
                DateTimeOffset creado = DateTimeOffset.Parse(value, CultureInfo.InvariantCulture);
                return creado.UtcDateTime;
            }
            catch
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Inverse of getFormatedDate; an unparseable string yields DateTime.Now.
        /// </summary>
        static public DateTime newValueToDateTime(string newValue)
        {
            try
            {
                return DateTime.ParseExact(newValue, "dd-MM-yyyy", CultureInfo.InvariantCulture);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        static public string getFormatedDate(DateTime date)
        {
            try
            {
                return date.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Inverse of getTreatmentFormatedDate for "yyyy-MM-dd" text, with DateTime.Now on failure.
        /// </summary>
        static public DateTime treatmentStrDateToDateTime(string strDate)
        {
            try
            {
                return DateTime.ParseExact(strDate, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch
            {
                return DateTime.Now;
            }
        }

        static public string getTreatmentFormatedDate(DateTime date)
        {
            try
            {
                return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Builds a full HTML page in an interpolated verbatim string, where doubled braces emit
        /// literal CSS braces. isDarkMode switches the body colors and the h2 color. title and body
        /// are inserted into the markup as given.
        /// </summary>
        static public string createHtmlStringAcercaDe(bool isDarkMode, string title, string body)
        {
            return
            $@"
			<!DOCTYPE html>
			<html lang=""en"">
			<head>
				<meta charset=""UTF-8"">
				<title>RallaVel Mobile</title>
				<style>
					html {{
					font-size: 14px;
					text-rendering: optimizeLegibility;
					-moz-osx-font-smoothing: grayscale;
					}}
					body {{
						font-family: Roboto, -apple-system, BlinkMacSystemFont, ""Segoe UI"", ""Helvetica Neue"", Arial, sans-serif, ""Apple Color Emoji"", ""Segoe UI Emoji"", ""Segoe UI Symbol"";
						{(isDarkMode
					? "background: #000000; color: white;"
					: "color: rgba(0, 0, 0, .87) !important;")}
					}}
					h2 {{
						padding: 10px 0;
						font-weight: bold;
						color: {(isDarkMode ? "#ffffff" : "#000000")};
						font-size: 1.5em;
						text-transform: uppercase;
						font-family: Arial, Helvetica, sans-serif;
					}}
					.ef-spacing {{
						padding: 1rem;
					}}
					h3 {{
						color: #15549C;
					}}
				</style>	
				<meta name=""viewport"" content=""width=device-width, initial-scale=1.0"">
			</head>
			<body>
				<section class=""ef-spacing"">
					<h2>{title}</h2>
					<p> {body} </p>
				   </ section >
			   </body>
			   </html>
			   ";
        }
    }
}
