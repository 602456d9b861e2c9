/*
 * Provides the Android app's shared helpers: hash-based tokens, e-mail and base64 checks, image
 * decoding and resizing, MIME and extension lookup, version-change detection, language settings,
 * flag images, date formatting and carousel data. The token methods all build on GetMd5Hash and
 * SHA1HashStringForUTF8String, which turn UTF-8 text into lowercase hex digests that are
 * concatenated and hashed again. The language methods share three keys in
 * VariablesGlobalesController: the culture label, the language and the country.
 * SetPersistentLanguage and insertDefaultLocaleOnDB write these keys, and setContextCulture,
 * GetLanguageConfig and GetCultureCode read them, fill in defaults and push the result into the
 * Java default Locale, the Resources configuration and the default thread CultureInfo. The date
 * formatters then choose their pattern from that locale or culture, so their output follows
 * whatever those calls last set.
 */
using System;
using System.IO;
using System.Globalization;
using ZalvoTra.AL;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.Content;
using Android.App;
using Android.Net;
using Java.Util;
using Android.Content.Res;
using Newtonsoft.Json.Linq;

using Android.Text;
using Android.Widget;
using Android.Text.Style;
using System.Linq;
using Android.Content.PM;
using ZalvoTra.ControllerRealm;
using VariablesGlobalesController = ZalvoTra.ControllerRealm.VariablesGlobalesController;
using System.Collections.Generic;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace ZalvoTra.AndroidPlatform
{
	/// <summary>
	/// Mixes static helpers with instance members. IsValidEmail relies on the per-instance invalid
	/// flag, and the DTS, culture-date and carousel methods are instance methods, so callers must
	/// create a Utils to use them, as tinyDate does.
	/// </summary>
	public class Utils
	{
		public Utils ()
		{
		}

		//Ayuda con los Estados respectivos a cada actividad en Actividades Escolares
		public static (string, Drawable) getActividadesEscolaresItemResources(Context context, string status)
		{
			switch (status)
			{
				case "aceptada":
					return (context.GetString(Resource.String.actividad_aprobada), context.GetDrawable(Resource.Drawable.ic_check_circle));
				case "rechazada":
					return (context.GetString(Resource.String.actividad_rechazada), context.GetDrawable(Resource.Drawable.ic_cancel));
				case "no_revisada":
					return (context.GetString(Resource.String.notreviewed), context.GetDrawable(Resource.Drawable.ic_recomendation));
				case "en_revision":
					return (context.GetString(Resource.String.actividad_enrevision), context.GetDrawable(Resource.Drawable.ic_revision));
				case "vista_por_alumno":
					return (context.GetString(Resource.String.actividad_vistaporalumno), context.GetDrawable(Resource.Drawable.ic_observation));
				case "todos":
					return (context.GetString(Resource.String.all), context.GetDrawable(Resource.Drawable.ic_revision));
				default://sin estado
					return (context.GetString(Resource.String.actividad_notificada), context.GetDrawable(Resource.Drawable.ic_revision));
			}
		}

		/**
		* Creación de token de login
		*/
		public static string getLoginToken (string user, string pass)  {
			// The password is hashed with MD5 into 32 lowercase hex characters, the user name is
			// appended unchanged, and the whole string is SHA-1 hashed into 40 hex characters.
			// Neither input is trimmed or case-folded, so an extra space or a different letter
			// case gives a different token.
			return SHA1HashStringForUTF8String (GetMd5Hash (MD5.Create (), pass) + user);
		}

		/// <summary>
		/// Hashes the e-mail address to MD5 hex and then takes SHA-1 of that hex, with nothing
		/// appended. The result depends on the exact letter case of the address.
		/// </summary>
		public static string getGoogleToken(string correo)
		{
			return SHA1HashStringForUTF8String(GetMd5Hash(MD5.Create(), correo));
		}

		/// <summary>
		/// Hashes each UUID separately with one shared MD5 instance, which is possible because each
		/// ComputeHash call is independent. It then SHA-1 hashes the two 32-character hex strings
		/// joined in student-then-activity order, so swapping the arguments gives a different
		/// token.
		/// </summary>
		public static string GetExtracurricularesToken(string uuidAlumno, string uuidActividad)
		{
			MD5 md5Hash = MD5.Create ();
			var hashedAlumnoUUID = GetMd5Hash (md5Hash, uuidAlumno);
			var hashedActividadUUID = GetMd5Hash (md5Hash, uuidActividad);
			var token = SHA1HashStringForUTF8String (hashedAlumnoUUID + hashedActividadUUID);
			return token;
		}

		/// <summary>
		/// Takes SHA-1 of MD5-hex(user) followed by the domain string as given. Only the user part
		/// is hashed before the two are joined.
		/// </summary>
		public static string getRecuperaContrasenaToken(string user, string domain)
		{
			return SHA1HashStringForUTF8String(GetMd5Hash(MD5.Create(), user) + domain);
		}

		/// <summary>
		/// Runs two SHA-1 rounds. The inner round hashes the four ids joined with dots, and the
		/// outer round hashes that 40-character hex plus a dot and the report id. With arguments R,
		/// CL, 10, 20 and 30, the inner input is R.CL.10.20 and the outer input is that digest
		/// followed by .30. A null argument is joined as an empty string, so it does not throw.
		/// </summary>
		public static string getInformeKey(string rolColegio, string paisColegio, string idEvento, string idAlumno, string idInforme)
		{
			return SHA1HashStringForUTF8String(SHA1HashStringForUTF8String(rolColegio + "." + paisColegio + "." + idEvento + "." + idAlumno) + "." + idInforme);
		}

		/**
		* Token construido con información de persona
		*/
		public static string getTokenPagoEnLinea (string rol, string codpais, string idpersona)
		{
			// The empty start value is overwritten on the token line and is never returned.
			var token = "";

            // All three inputs are upper-cased with the current culture before hashing, so the
            // token does not depend on the caller's casing. A null argument throws
            // NullReferenceException here, before anything is logged.
            rol = rol.ToUpper();
            codpais = codpais.ToUpper();
            idpersona = idpersona.ToUpper();
            System.Console.WriteLine("Utils::getTokenPagoEnLinea: rol: " + rol);
            System.Console.WriteLine("Utils::getTokenPagoEnLinea: codpais: " + codpais);
            System.Console.WriteLine("Utils::getTokenPagoEnLinea: idpersona: " + idpersona);
			// Only rol passes through MD5. codpais and idpersona enter the SHA-1 rounds as plain
			// upper-case text.
			var hRol = GetMd5Hash (MD5.Create (), rol);

            // Order matters here: codpais is appended to the MD5 hex before the first SHA-1 and
            // idpersona after it, so exchanging the two changes the token.
            token = SHA1HashStringForUTF8String(SHA1HashStringForUTF8String(hRol + codpais) + idpersona);

			return token;

			//SHA1(SHA1(md5(rol) codigopais) idpersona)
		}

		/**
		* Token construido con información de persona, más uno, pero en un arreglo
		*/
		public static JArray getGenericToken (string rol, string codpais, string idpersona)
		{
            // Uses the same upper-casing as getTokenPagoEnLinea, so both methods treat mixed-case
            // input the same way.
            rol = rol.ToUpper();
            codpais = codpais.ToUpper();
            idpersona = idpersona.ToUpper();

			// One MD5 instance hashes all four values. Each ComputeHash call is independent, so
			// reusing the instance does not change the results.
			MD5 md5Hash = MD5.Create ();
            string hashRol = GetMd5Hash(md5Hash, rol);
			string hashCodpais = GetMd5Hash (md5Hash, codpais);
			string hashIdpersona = GetMd5Hash (md5Hash, idpersona);
			// Reads the local clock to the second, with an underscore between the date and time
			// parts. Two calls within the same second produce the same hashTime and therefore the
			// same token.
			string unixTimestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
			string hashTime = GetMd5Hash (md5Hash, unixTimestamp);
			// Chains three SHA-1 rounds: the role and country hashes joined, then the person hash
			// appended, then the time hash appended. Each round takes hex text as input, so anyone
			// holding the four hashes can repeat the chain.
			string token = SHA1HashStringForUTF8String(SHA1HashStringForUTF8String(SHA1HashStringForUTF8String(hashRol + hashCodpais) + hashIdpersona) + hashTime);

			// Returns the four intermediate MD5 hex strings followed by the final token, in a
			// fixed order. A receiver can therefore recompute the token from elements 0 to 3 and
			// compare it with element 4.
			return JArray.FromObject (new string[]{ hashRol, hashCodpais, hashIdpersona, hashTime, token});
		}

		//Métodos de Hasheo. El muy bondadoso entregado por Google
		static string GetMd5Hash (MD5 md5Hash, string input)
		{
			// The input is encoded as UTF-8, so accented characters are hashed in their multi-byte
			// form. A null input makes GetBytes throw ArgumentNullException.
			byte[] data = md5Hash.ComputeHash (Encoding.UTF8.GetBytes(input));

			StringBuilder sBuilder = new StringBuilder ();

			for (int i = 0; i < data.Length; i++)
			{
				// The x2 format writes each byte as two lowercase hex digits with a leading zero,
				// so 10 becomes 0a and 255 becomes ff. The 16-byte MD5 digest therefore always
				// yields 32 characters.
				sBuilder.Append(data [i].ToString ("x2"));
			}

			return sBuilder.ToString ();
		}

		/// <summary>
		/// Follows the same UTF-8 and lowercase-hex conventions as GetMd5Hash but uses SHA-1, so
		/// the result is always 40 characters. The token methods rely on this lowercase form when
		/// they feed one digest into the next.
		/// </summary>
		static string SHA1HashStringForUTF8String (string s)
		{
			var bytes = Encoding.UTF8.GetBytes (s);

			// A new SHA1 instance is created on every call.
			var sha1 = SHA1.Create ();

			byte[] hashBytes = sha1.ComputeHash (bytes);

			return HexStringFromBytes (hashBytes);
		}

		/// <summary>
		/// Writes lowercase hex, two digits per byte. An empty array gives an empty string.
		/// </summary>
		static string HexStringFromBytes (byte[] bytes)
		{
			var sb = new StringBuilder ();

			foreach (byte b in bytes) {

				var hex = b.ToString ("x2");
				sb.Append (hex);

			}

			return sb.ToString ();
		}
		//Fin hasheo


		bool invalid = false;
		/// <summary>
		/// Validates an e-mail address in two stages. DomainMapper first converts the domain to its
		/// ASCII form, and then the whole address is matched against a format pattern. Empty input,
		/// a domain that IdnMapping rejects, or a regex timeout each return false instead of
		/// throwing.
		/// </summary>
		public bool IsValidEmail (string strIn)
		{
			// invalid is instance state that DomainMapper sets during Regex.Replace. It must be
			// reset before each call, or a failure left over from an earlier address would reject
			// this one.
			invalid = false;
			if (String.IsNullOrEmpty (strIn))
				return false;

			// Use IdnMapping class to convert Unicode domain names.
			try {
				// The pattern captures the @ as group 1 and everything after it as group 2, and
				// the callback rebuilds the string with the converted domain. The 200 ms limit
				// bounds the matching time; reaching it returns false.
				strIn = Regex.Replace (strIn, @"(@)(.+)$", this.DomainMapper,
					RegexOptions.None, TimeSpan.FromMilliseconds (200));
			} catch (RegexMatchTimeoutException) {
				return false;
			}

			// The flag is checked after Replace because DomainMapper cannot stop the replacement.
			// It can only record the failure for this check.
			if (invalid)
				return false;

			// Return true if strIn is in valid e-mail format.
			try {
				return Regex.IsMatch (strIn,
					@"^(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
					@"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
					RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds (250));
			} catch (RegexMatchTimeoutException) {
				return false;
			}
		}

		/// <summary>
		/// Callback for Regex.Replace in IsValidEmail. It returns the @ followed by the domain in
		/// ASCII form. When GetAscii throws ArgumentException, it keeps the domain as it was and
		/// sets the instance flag instead.
		/// </summary>
		private string DomainMapper (Match match)
		{
			// IdnMapping class with default property values.
			IdnMapping idn = new IdnMapping ();

			string domainName = match.Groups [2].Value;
			try {
				// GetAscii turns a Unicode domain into its ASCII-compatible form and throws
				// ArgumentException for a label it cannot convert.
				domainName = idn.GetAscii (domainName);
			} catch (ArgumentException) {
				invalid = true;
			}
			return match.Groups [1].Value + domainName;
		}

		/// <summary>
		/// Decodes a base64 string into a Drawable through an in-memory stream. Any failure,
		/// including null or malformed base64, is caught, logged and turned into a null return, so
		/// callers must check for null rather than catch an exception.
		/// </summary>
		public static Android.Graphics.Drawables.Drawable base64ToDrawable(string base64)
		{
			try
			{
				Console.WriteLine("Utils::base64ToDrawable: 1");
				MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64));
				Console.WriteLine("Utils::base64ToDrawable: 2");
				// The second argument is the source name, left null because the bytes do not come
				// from a named file.
				return Android.Graphics.Drawables.Drawable.CreateFromStream(ms, null);
			}
			catch (Exception e)
			{
				Console.WriteLine("Utils::base64ToDrawable: 3");
				Console.WriteLine("Utils::base64ToDrawable: " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// The asynchronous form of base64ToDrawable. The base64 decoding runs synchronously before
		/// the await, but because it sits inside the try block of an async method, a decoding
		/// exception still produces a null result rather than a faulted task.
		/// </summary>
		public static async Task<Android.Graphics.Drawables.Drawable> base64ToDrawableAsync(string base64)
		{
			try
			{
				Console.WriteLine("Utils::base64ToDrawable: 1");
				MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64));
				Console.WriteLine("Utils::base64ToDrawable: 2");
				return await Android.Graphics.Drawables.Drawable.CreateFromStreamAsync(ms, null);
			}
			catch (Exception e)
			{
				Console.WriteLine("Utils::base64ToDrawable: 3");
				Console.WriteLine("Utils::base64ToDrawable: " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// An overload that also reports success through flag. flag becomes true as soon as the
		/// base64 text decodes into bytes, before the Drawable is built, and the catch resets it to
		/// false if either step throws. Callers therefore see true only when no exception occurred.
		/// </summary>
		public static Android.Graphics.Drawables.Drawable base64ToDrawable(string base64, ref bool flag)
		{
			try
			{
				Console.WriteLine("Utils::base64ToDrawable: 1");
				MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64));
				Console.WriteLine("Utils::base64ToDrawable: 2");
				flag = true;
				Console.WriteLine("Utils::base64ToDrawable: 3");
				Android.Graphics.Drawables.Drawable image = Android.Graphics.Drawables.Drawable.CreateFromStream(ms, null);
				// The stream is closed only after CreateFromStream has read from it.
				ms.Close();
				Console.WriteLine("Utils::base64ToDrawable: 4");
				return image;
			}
			catch (Exception e)
			{
				flag = false;
				Console.WriteLine("Utils::base64ToDrawable: 5");
				Console.WriteLine("Utils::base64ToDrawable: " + e.Message);
				return null;
			}
		}

		/// <summary>
		/// Retorna <c>true</c> si el string es válido en Base64
		/// </summary>
		/// <returns><c>true</c> si el string es válido en Base64 <c>false</c>.</returns>
		public static bool IsBase64String(string s)
		{
			// Trimming first lets surrounding whitespace pass. A null argument throws
			// NullReferenceException here.
			s = s.Trim();
			// Requires a length that is a multiple of four and only base64 alphabet characters,
			// followed by up to three = signs. For example, QUJD passes with length 4, while QUJ
			// fails on length. The bytes are never actually decoded, and an empty string passes
			// because 0 % 4 is 0.
			return (s.Length % 4 == 0) && Regex.IsMatch(s, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None);

		}

		/// <summary>
		/// Returns a base64 image that fits within 400 by 400. If both the height and the width are
		/// at most 400, the very same string comes back without re-encoding. Larger images are
		/// scaled to exactly 400 by 400 and re-encoded as PNG.
		/// </summary>
		public static string resizeBase64Image(string base64image)
		{
			byte[] bArrayBitmap = Convert.FromBase64String(base64image);

			var options = new BitmapFactory.Options();
			options.InPurgeable = true;

			// DecodeByteArray returns null for bytes that are not a decodable image, so the input
			// must hold a real image for the size check below to work.
			var bitmap = BitmapFactory.DecodeByteArray(bArrayBitmap, 0, bArrayBitmap.Length, options);

			// Scaling is skipped only when both sides are within 400. For example, a 300x500 image
			// is scaled because its height exceeds 400.
			if (bitmap.Height <= 400 && bitmap.Width <= 400)
			{
				return base64image;
			}

			// The target size is fixed at 400x400 whatever the source proportions, so an 800x400
			// image becomes a square. The final false argument turns off filtering during scaling.
			bitmap = Bitmap.CreateScaledBitmap(bitmap, 400, 400, false);

			MemoryStream ms = new MemoryStream();

			// PNG is lossless, so the quality value of 100 has no effect on the output.
			bitmap.Compress(Bitmap.CompressFormat.Png, 100, ms);

			return Convert.ToBase64String(ms.ToArray());
		}

		/// <summary>
		/// Upper-cases the first character and lower-cases the rest using the current culture, so
		/// hELLO becomes Hello. Null or empty input throws ArgumentException instead of returning a
		/// value.
		/// </summary>
		public static string FirstCharToUpper(string input)
		{
			if (String.IsNullOrEmpty(input))
				throw new ArgumentException("ARGH!");
			char first = input.First();
			return first.ToString().ToUpper() + input.Substring(1).ToLower();
		}

		/// <summary>
		/// Queries the system ConnectivityManager through the application context, so it needs no
		/// Context argument. It returns true only when an active network exists and reports itself
		/// connected. With no active network, ActiveNetworkInfo is null and the result is false.
		/// </summary>
		public static bool HasInternetConnection()
		{
			// The cast is needed because GetSystemService returns a general Java object.
			ConnectivityManager connectivityManager = (ConnectivityManager)Application.Context.ApplicationContext.GetSystemService(Application.ConnectivityService);
			NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            if ((activeConnection != null) && activeConnection.IsConnected)
            {
                return true;
            }
			else
            {
                return false;
            }
		}

		/// <summary>
		/// Detects an app update by comparing the version name stored in the Default shared
		/// preferences with the installed VersionName. On the first run it stores the version and
		/// returns false. Any difference, upgrade or downgrade, stores the new version, asks
		/// LoginController to update the database and returns true. An equal version returns false
		/// without writing anything.
		/// </summary>
		public static bool onUpdateVersion(Context context)
        {
            System.Console.WriteLine("Utils:::::onUpdateVersion:::::");
            // Uses a private preferences file named Default, where the key version holds the last
            // VersionName seen.
            ISharedPreferences preferences = context.GetSharedPreferences("Default", FileCreationMode.Private);
			// The null default means a missing key reads as null, which the IsNullOrEmpty check
			// below treats as a first run.
			string variableVersion = preferences.GetString("version", null);
			string versionActual = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;

            System.Console.WriteLine("Utils::onUpdateVersion: variableVersion:" + variableVersion + ". versionActual:" + versionActual);

            if (string.IsNullOrEmpty(variableVersion))
            {
                System.Console.WriteLine("Utils::onUpdateVersion: No hay registro previo de version. No actualiza BBDD");
                //Obtener la version actual y poner en el Shared Preferences
                ISharedPreferencesEditor editor = preferences.Edit();
                // Commit writes synchronously, so the stored version is saved before the method
                // returns.
                editor.PutString("version", versionActual);
                editor.Commit();
                return false;
            }
            else if(variableVersion.CompareTo(versionActual) != 0)
            {
                //Si se actualizó, poner la nueva version en el share Preference y actualizar la base de datos
                ISharedPreferencesEditor editor = preferences.Edit();
                // The new version is committed before updateDatabase runs. If that call throws,
                // the next launch finds matching versions and does not run the update again.
                editor.PutString("version", versionActual);
                editor.Commit();
                System.Console.WriteLine("Utils::onUpdateVersion: Se va a actualizar la bbdd");
                LoginController.Instance.updateDatabase();
                return true;
			}
			System.Console.WriteLine("Utils::onUpdateVersion: No corresponde borrar BD");
			return false;
		}

        /**
		 * Método encargado de aplicar estilo en negritas al texto que se le aplica este método a un view en tiempo de ejecución.
		 * @param tv elemento al cual se le aplicará el efecto, bold los booleano que determina si se aplica negritas o no, true aplica negritas
		 * */
        public static void SetBold(TextView tv, bool bold)
        {
            // The span covers the whole current text, from 0 to its length, such as 0 to 4 for
            // Hola. Text set on the view later replaces this styled copy.
            SpannableString s = new SpannableString(tv.Text);
            if (bold)
                s.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Bold), 0, tv.Text.Length, SpanTypes.ExclusiveExclusive);
            else
                s.SetSpan(new StyleSpan(Android.Graphics.TypefaceStyle.Normal), 0, tv.Text.Length, SpanTypes.ExclusiveExclusive);
            // Assigning TextFormatted replaces the view's text with the styled copy.
            tv.TextFormatted = s;
        }

        /// <summary>
        /// Looks up a MIME type from the text after the last dot, lower-cased with the current
        /// culture, so photo.JPG is looked up as jpg. A name with no dot, or whose only dot is the
        /// first character, returns null. Everything after the dot is used, so a trailing ?v=1
        /// becomes part of the extension passed to MimeTypeMap.
        /// </summary>
        public static string GetMimeType(String url)
        {
            String type = null;
            String extension = null;
            int index = url.LastIndexOf('.');
            if (index > 0)
            {
                extension = url.Substring(index + 1);
            }
            if (extension != null)
            {
                // MimeTypeMap returns null for an extension it does not recognise, so callers must
                // handle null in both cases.
                type = Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension.ToLower(CultureInfo.CurrentCulture));
            }
            return type;
        }

        /// <summary>
        /// Uses the same dot rule as GetMimeType but returns the raw text after the last dot
        /// without changing its case. It returns an empty string rather than null when there is no
        /// extension: archivo.tar.gz gives gz, and .bashrc gives an empty string.
        /// </summary>
        public static string GetExtensionFrom(String file)
        {
            String extencion = "";
            int index = file.LastIndexOf('.');
            if (index > 0)
            {
                extencion = file.Substring(index + 1);
            }

            return extencion;
        }

        /// <summary>
        /// Switches the app's language to the given language and optional country. It sets the Java
        /// default Locale and pushes a fresh Configuration holding that locale into the context's
        /// Resources, so resource strings loaded afterwards follow the new language.
        /// CultureInfo.CurrentCulture is only logged here, not changed.
        /// </summary>
        public static void CambioIdioma(Context context, string cultura, string pais = "")
        {
            Console.WriteLine("Utils::CambioIdioma:: cultura: " + cultura);
            Console.WriteLine("Utils::CambioIdioma:: pais: " + pais);
            Console.WriteLine("Utils::CambioIdioma:: CultureInfo.CurrentCulture(1): " + CultureInfo.CurrentCulture);
            // With the default empty pais, the Locale carries only a language, for example en
            // rather than en_GB.
            Locale locale = new Locale(cultura, pais);
            Locale.Default = locale;
            Android.Content.Res.Configuration config = new Android.Content.Res.Configuration();
            config.SetLocale(locale);
            context.Resources.UpdateConfiguration(config, context.Resources.DisplayMetrics);
            Console.WriteLine("Utils::CambioIdioma:: CultureInfo.CurrentCulture: " + CultureInfo.CurrentCulture);
            // Reads back the first locale of the updated configuration so it can be logged.
            Locale primaryLocale = context.Resources.Configuration.Locales.Get(0);
            Console.WriteLine("Utils::CambioIdioma:: primaryLocale.DisplayName: " + primaryLocale.DisplayName);
        }

        /// <summary>
        /// Applies the stored language and country to both runtimes. The Locale goes to the Java
        /// default and to the context's Resources, and the CultureInfo becomes the default thread
        /// culture. Both values come from the two verify helpers, which fill in and store defaults
        /// when no language is saved.
        /// </summary>
        public static void setContextCulture(Context context)
        {
            string routeName = "setContextLocale::";
            // The culture helper runs first and may store the default language and country. The
            // locale helper then reads those stored values, so both results describe the same
            // language-country pair.
            CultureInfo currentCultureInfo = verifyUpdateAndReturnCultureFromDB();
            Locale locale = verifyUpdateAndReturnLocaleFromDB();

            Locale.Default = locale;
            Android.Content.Res.Configuration config = new Android.Content.Res.Configuration();

            config.SetLocale(locale);
            context.Resources.UpdateConfiguration(config, context.Resources.DisplayMetrics);
            // DefaultThreadCurrentCulture applies to threads that have not been given an explicit
            // culture.
            CultureInfo.DefaultThreadCurrentCulture = currentCultureInfo;

            Locale primaryLocale = context.Resources.Configuration.Locales.Get(0);

            System.Console.WriteLine(routeName + "primaryLocale.DisplayName: " + primaryLocale.DisplayName);
            System.Console.WriteLine(routeName + "CultureInfo.CurrentCulture: " + CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Reads the stored language and country and substitutes the controller defaults for both
        /// when the language is empty. It writes back only the values that changed and returns them
        /// as a Locale. A stored country is discarded when the language is empty, while a stored
        /// language with an empty country keeps the empty country.
        /// </summary>
        private static Locale verifyUpdateAndReturnLocaleFromDB()
        {
            String routeName = "verifyUpdateAndReturnLocaleFromDB::";

            string newIdioma = "";
            string newPais = "";

            // A new controller is created on every call. The values it reads and writes are the
            // same stored keys the other language helpers use.
            VariablesGlobalesController vgRealm = new VariablesGlobalesController();

            string idioma = vgRealm.GetString(vgRealm.IDIOMA_SELECCIONADO, "");
            string pais = vgRealm.GetString(vgRealm.PAIS_SELECCIONADO, "");

            newIdioma = idioma;
            newPais = pais;

            if (newIdioma.Equals(""))
            {
                newIdioma = vgRealm.DEFAULT_LANGUAGE;
                newPais = vgRealm.DEFAULT_COUNTRY;
            }

            // Each value is compared with what was read at the start, so an unchanged setting
            // causes no write.
            if (!idioma.Equals(newIdioma))
            {
                vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, newIdioma, "");
            }

            if (!pais.Equals(newPais))
            {
                vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, newPais, "");
            }

            System.Console.WriteLine(routeName + "idioma: " + newIdioma);
            System.Console.WriteLine(routeName + "pais: " + newPais);

            Locale returnLocale = new Locale(newIdioma, newPais);

            return returnLocale;
        }

        /// <summary>
        /// Performs the same read, default and write-back steps as
        /// verifyUpdateAndReturnLocaleFromDB, but returns a CultureInfo named language-country; es
        /// and CL give es-CL.
        /// </summary>
        private static System.Globalization.CultureInfo verifyUpdateAndReturnCultureFromDB()
        {
            string routeName = "GetLanguageConfig2::";

            string newIdioma = "";
            string newPais = "";

            VariablesGlobalesController vgRealm = new VariablesGlobalesController();

            string idioma = vgRealm.GetString(vgRealm.IDIOMA_SELECCIONADO, "");
            string pais = vgRealm.GetString(vgRealm.PAIS_SELECCIONADO, "");

            newIdioma = idioma;
            newPais = pais;

            if (newIdioma.Equals(""))
            {
                newIdioma = vgRealm.DEFAULT_LANGUAGE;
                newPais = vgRealm.DEFAULT_COUNTRY;
            }

            if (!idioma.Equals(newIdioma))
            {
                vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, newIdioma, "");
            }

            if (!pais.Equals(newPais))
            {
                vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, newPais, "");
            }

            System.Console.WriteLine(routeName + "idioma: " + newIdioma);
            System.Console.WriteLine(routeName + "pais: " + newPais);

            // The name is always built with a hyphen, so the stored pair must form a culture name
            // that CultureInfo accepts.
            return new System.Globalization.CultureInfo(newIdioma + "-" + newPais);
        }

        /// <summary>
        /// Builds a Configuration for the stored language but does not apply it. As side effects it
        /// sets the Java default Locale and the default thread culture. The caller must still pass
        /// the returned Configuration to its Resources or context for strings to change.
        /// </summary>
        public static Android.Content.Res.Configuration GetLanguageConfig()
        {
            VariablesGlobalesController vgRealm = new VariablesGlobalesController();

            string idioma = vgRealm.GetString(vgRealm.IDIOMA_SELECCIONADO, "");
            string pais = vgRealm.GetString(vgRealm.PAIS_SELECCIONADO, "");

            Console.WriteLine("Utils::CambioIdioma:: idioma: " + idioma);
            Console.WriteLine("Utils::CambioIdioma:: pais: " + pais);
            Console.WriteLine("Utils::CambioIdioma:: CultureInfo.CurrentCulture(1): " + CultureInfo.CurrentCulture);

            // When no language is stored, es and CL are used, and all three keys, including the
            // culture label shown to the user, are written so later reads find a consistent
            // selection. This fallback is hard-coded here, whereas the verify helpers use the
            // controller defaults.
            if (idioma.Equals(""))
            {
                idioma = "es";
                pais = "CL";

                vgRealm.PutString(vgRealm.CULTURA_SELECCIONADA, "Español (Chile)", "android");
                vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "es", "Android");
                vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "CL", "android");
            }

            Locale locale;
            CultureInfo cultureInfo;
            // A stored language with an empty country gives a language-only Locale and
            // CultureInfo, for example pt rather than pt-BR.
            if (pais.Equals(""))
            {
                locale = new Locale(idioma);
                cultureInfo = new CultureInfo(idioma);
            }
            else
            {
                locale = new Locale(idioma, pais);
                cultureInfo = new CultureInfo(idioma + "-" + pais);
            }

            // Both global defaults are changed here, before the Configuration is returned, even if
            // the caller never applies it.
            Locale.Default = locale;
            Android.Content.Res.Configuration config = new Android.Content.Res.Configuration();
            config.SetLocale(locale);
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;

            return config;
        }

        /// <summary>
        /// Returns the stored pair as language-country; pt and BR give pt-BR. If either part is
        /// missing, all three keys are reset to the controller defaults, overwriting the part that
        /// was present, and the pair is read again.
        /// </summary>
        public static string GetCultureCode()
        {
            VariablesGlobalesController vgRealm = new VariablesGlobalesController();

            string idioma = vgRealm.GetString(vgRealm.IDIOMA_SELECCIONADO, "");
            string pais = vgRealm.GetString(vgRealm.PAIS_SELECCIONADO, "");

            if (idioma.Equals("") || pais.Equals(""))
            {
                insertDefaultLocaleOnDB(vgRealm);

                idioma = vgRealm.GetString(vgRealm.IDIOMA_SELECCIONADO, "");
                pais = vgRealm.GetString(vgRealm.PAIS_SELECCIONADO, "");
            }

            return idioma + "-" + pais;
        }

        /// <summary>
        /// Returns the stored culture label, first writing the defaults if it is empty. Those
        /// defaults also replace the stored language and country, so the three keys stay
        /// consistent.
        /// </summary>
        public static string getSelectedCulture(VariablesGlobalesController vgRealm)
		{
            if (vgRealm.GetString(vgRealm.CULTURA_SELECCIONADA, "").Equals(""))
            {
				insertDefaultLocaleOnDB(vgRealm);
            }
			return vgRealm.GetString(vgRealm.CULTURA_SELECCIONADA, "");
		}

        /// <summary>
        /// Writes the default culture label, language and country together. GetCultureCode and
        /// getSelectedCulture call it when part of the selection is missing.
        /// </summary>
        private static void insertDefaultLocaleOnDB(VariablesGlobalesController vgRealm)
        {
            vgRealm.PutString(vgRealm.CULTURA_SELECCIONADA, vgRealm.DEFAULT_CULTURE, "");
            vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, vgRealm.DEFAULT_LANGUAGE, "");
            vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, vgRealm.DEFAULT_COUNTRY, "");
        }

		/// <summary>
		/// Stores a user-chosen culture label together with the language and country it maps to. A
		/// label equal to the stored one returns early without writing. An unrecognised label falls
		/// to the default branch, which stores es and CL and replaces the label with Español
		/// (Chile), so this method never stores a label outside the switch.
		/// </summary>
		public static void SetPersistentLanguage(VariablesGlobalesController vgRealm, string newCulture)
		{
			string oldCulture = vgRealm.GetString(vgRealm.CULTURA_SELECCIONADA, "");

            System.Console.WriteLine("SetPersistentLanguage::oldCulture: " + oldCulture + " newCulture: " + newCulture);

            // CompareTo returning 0 means the labels are equal, so choosing the current culture
            // again changes neither the language nor the country.
            if (newCulture.CompareTo(oldCulture) == 0)
			{
				return;
			}

			// Labels must match exactly, accents and parentheses included. For example, Creol
			// (Haití) stores fr and HT, and Mapudungún (Chile) stores es and VE.
			switch (newCulture)
			{
                case "Español (Chile)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "es", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "CL", "Android");
                    break;
                case "Español (Colombia)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "es", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "CO", "Android");
                    break;
                case "Español (México)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "es", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "MX", "Android");
                    break;
				case "English (UK)":
                    System.Console.WriteLine("entra en switch ingles");
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "en", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "GB", "Android");
                    break;
                case "Português (Brasil)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "pt", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "BR", "Android");
                    break;
                case "Deutsch (Deutschland)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "de", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "DE", "Android");
                    break;
                case "Español (Uruguay)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "es", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "UY", "Android");
                    break;
                case "Español (Argentina)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "es", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "AR", "Android");
                    break;
                case "Español (España)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "es", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "ES", "Android");
					break;
                case "עברית (ישראל)":
                    System.Console.WriteLine("Switch hebreo!!!!");
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "he", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "IL", "Android");
					break;
                case "Italiano (Italia)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "it", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "IT", "Android");
					break;
                case "中国 (中国)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "zh", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "CN", "Android");
					break;
                case "Français (France)":
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "fr", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "FR", "Android");
					break;
                case "Creol (Haití)":
                    System.Console.WriteLine("ENTRO AL Haití");
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "fr", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "HT", "Android");
					break;
                case "Mapudungún (Chile)":
                    System.Console.WriteLine("ENTRO AL MAPUCHE");
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "es", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "VE", "Android");
					break;
				default:
                    System.Console.WriteLine("Utils::SetPersistentLanguage:: Entra default");
                    vgRealm.PutString(vgRealm.IDIOMA_SELECCIONADO, "es", "Android");
                    vgRealm.PutString(vgRealm.PAIS_SELECCIONADO, "CL", "Android");
                    newCulture = "Español (Chile)";
					break;
			}
			// The label is written last, after the language and country. By this point the default
			// branch may have replaced newCulture.
			vgRealm.PutString(vgRealm.CULTURA_SELECCIONADA, newCulture, "Android");
		}

        /// <summary>
        /// Returns the flag image for a culture label by decoding an embedded base64 image with
        /// base64ToDrawable. The labels match those in SetPersistentLanguage, and an unknown label
        /// is logged and falls to the default image. Because base64ToDrawable catches errors, a
        /// literal that fails to decode yields null rather than an exception.
        /// </summary>
        public static Drawable GetCountryFlag(string culture)
        {
            switch (culture)
            {
                case "Español (Chile)":
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAYAAACaq43EAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyRpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw / eHBhY2tldCBiZWdpbj0i77u / IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8 + IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoTWFjaW50b3NoKSIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDo1NDUwRENDODE3NzQxMUUyODY3Q0FBOTFCQzlGNjlDRiIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDo1NDUwRENDOTE3NzQxMUUyODY3Q0FBOTFCQzlGNjlDRiI + IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOjIxNEQxRUZEMTc3NDExRTI4NjdDQUE5MUJDOUY2OUNGIiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOjIxNEQxRUZFMTc3NDExRTI4NjdDQUE5MUJDOUY2OUNGIi8 + IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY + IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8 + KpHXrgAAAXlJREFUeNrsVrtKA0EUPbOv7CZZNSIqQkCxsrHLR9hY2QuC + A12Pr7DT7ATrAQLbUJKC1tZI2rQVZNsspvMjHd3QxLwgcUONjkwu3fuFGfOfQyXoXJaB7BEq4nv8B4hv + DAO9vA7JSFDODSejAGRurQGdDup7sCHXEJRXCNoRlzdDimHR1Ej7eAA5aGZKMAWvIVEhYR4r6Fnc1l7G2tAvVW6hNqVKeKI4GIcewfVXCwuwbT0OCULByf3AJdrlCxTcqeAlxUn2GZGhiF97LWAPfagGMoVByDCPOU0 + 3DGoSg9MaFpjDHI + I5G9UbH1fnHhFL5MpFYN4B / FARMSukFikLQpK6aCOOdadHRWWSk5m07GFWMiO2pT9qJ33sJLbpHl1EyAkHMgzIUYQIs4kAu14vf4w9Il8g6UIaiZ1xreQvs + muprEiH38ve4o2p456ueuhL9J9JqF + Ze6fmk4rUZFn3sf / gAnxhFgZjMHI4 / 44 + iiYPmKuTwEGAHthZNcUQvnKAAAAAElFTkSuQmCC");
                case "Español (Colombia)":
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAIAAAAVyRqTAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyRpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoTWFjaW50b3NoKSIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDpDNEMzNjBDRjE3NzQxMUUyODY3Q0FBOTFCQzlGNjlDRiIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDpDNEMzNjBEMDE3NzQxMUUyODY3Q0FBOTFCQzlGNjlDRiI+IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOkM0QzM2MENEMTc3NDExRTI4NjdDQUE5MUJDOUY2OUNGIiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOkM0QzM2MENFMTc3NDExRTI4NjdDQUE5MUJDOUY2OUNGIi8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+jvkEygAAAC9JREFUeNpi/HNRjIE2gImBZmDU6FGjh6PRjAzac0cDZOhH4zlBtdEAGfJGAwQYAIs9A9bKIFNYAAAAAElFTkSuQmCC");
                case "Español (México)":
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAYAAACaq43EAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyRpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoTWFjaW50b3NoKSIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDoxOUI5NTczNTE3ODMxMUUyQTcxNDlDNEFCRkNENzc2NiIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDoxOUI5NTczNjE3ODMxMUUyQTcxNDlDNEFCRkNENzc2NiI+IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOkUxRjE5ODIwMTc4MjExRTJBNzE0OUM0QUJGQ0Q3NzY2IiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOjE5Qjk1NzM0MTc4MzExRTJBNzE0OUM0QUJGQ0Q3NzY2Ii8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+0LwZHQAAAaBJREFUeNpiZMhw/8SAD7x4zODm6M+wM6+NgVjwKKeS4enUTgYOQVWcaliAmJdhAAATwwCBUYtJAv///aOfxf+B+Pev7wzPr51g2NwWydDkb8Rw5dQR2lvMCMTvX19guLWrleHW+bMMBw6cZygPtGV4fvsyLSz+D2f9/PWK4T87N4OgmgvD1TuvGBz8XRnEeRgYVk1sRKj+/5+giSxE+ZKJGUy/fHmLgecfJwPTh6sMHB9PM/z5+oXh4zdWBo+CLoZf/9kYnr+6zSAupsrAwsJKLR8zgskvnx8xHHv0jGHJ+a8MD8UcGFyqehg+Pj/J8OXjdwZbHy+GJ88voain2OL///6CaW4ucQZx9tsM/zS9GJZ8MWa4zf6HQaK0kYHZ0ovh8/MzDCJCsmAD//z9Rd3EJSGlyyDCI8WgzXKZIUDoFoPj48MM7L/5GYT5XzJwCIkxKMqaQf3LSJ04RgaSKk4M/C/OMdz8+53ht0kOgz/7WwZhEXEGaRkTksxhISc7cUsYMRgBMcM/YOplYhyAIpNMS0crCboCUOL6PBAWAwQYAIwVfZVkoDrqAAAAAElFTkSuQmCC");
				case "English (UK)":
                    System.Console.WriteLine("entra en switch ingles");
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAYAAACaq43EAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyRpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoTWFjaW50b3NoKSIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDpBMjExNEYyMDE3OEExMUUyQTcxNDlDNEFCRkNENzc2NiIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDpBMjExNEYyMTE3OEExMUUyQTcxNDlDNEFCRkNENzc2NiI+IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOkEyMTE0RjFFMTc4QTExRTJBNzE0OUM0QUJGQ0Q3NzY2IiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOkEyMTE0RjFGMTc4QTExRTJBNzE0OUM0QUJGQ0Q3NzY2Ii8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+EXnauAAABW1JREFUeNrEVm1QVGUUfu7dXZBYvuRj1yATNT5FxCClTNLUFNBJrfxRZjOKkVLqGA2okGGDhA44ToqT1pigA9qAhkho4kiCqRhgCKwBg5IiLCDs8rEid0/vvVfWGD/K/nR27u7Ofc85z/Oe9znnXi52S4Eh49sy9DS1AE6OgJsdYDYDhOFWr8fi+Ej8kByBuoDX0FOtA6dUwVrrignNlxG1vQT7Yg8B492Gx3HsUvBAmxHoNEAdFoyYqDAoUzeF2322djbS0k9h53el6NXdAEY6Aa6PIfBvTQTkGaBeBOxmgCFYFz0Dy5z0GJe7FbzxdAlc1CokJ4SjoSoRsQkLoXawAXTNLKhHZss9JaAY085idbdgN9EbcQfWo2JTIJLOpoCbOw0VR8+BvzUrDFe8X4Th5Blo7K2RmjQfjZWJiE9aBHtnW5lAe69IH9wTCMhrDLCD+epuwiHIFwmHGGCcH5LPpYCfHYrKY2VwPJyHoNYGoKXwNAlvRVItK2qVTzAZi0toyNqNAxT7eT6px2xkBQ+nsI+OSPdrJ4TRJWipXPkc/e4xWbq3OKGI+USSOmwPxX1fQ01nLhB9+AHVs7y/uXpSR3auJa+JXYB/Gi1LKaXiXTlUExRKvzDHinGB1L430+LYqjfS8k8yacmmEyQMCg8BCwN3KSqthN5dtZ+u7s4iYekS+kPMM8qL2nPyLHkq6jto6apDBJuPCVOXHSSvyH0UnVVPOrbYf7Gc6uYtpLqIt6kzt4AeZdV+IrCGyhUeVOkeRGbpw6zpGvVGR1PtjHl0p/DnYTFX20y08ouT5D13D730/kHiSNo2s/4+GE1m2DmpLec2qO8Ap1KxtlGAFwWj4iEYTagJjcTdaw1SOyldRsL31+Ow0joDBna+Ls6WeBIEUL9J+t9nuge1rTVgYyNromb8VBqSI+MNQSBwCgXTCSe3khhMw3vK3Nsnt9p9VfG2z7Af5q9UyqoW/QeFYZ2oUDA/jsdQfyp7G5ufukWVjg7si5dzMJB7f7Y8RO6fjMf/ZEqbMR4PGpGxFszDmXPi9JGalKTyihuTSi08KLXKYxT+3uTc0NSCnJNYHM+OjruPIflYxMUSm7qMsGJCkhZUSnDW1g8YiGAsl8BEUsvEZRoSlysTV1k+E5eLRMZsloFEwrza1hJ+19gHazsrca/yjhfFF+B2UycCfLWIWfkqArQjLM791XW4uXUbnNlIdYpbC3j6QGEjKYXxNMsCEzU1ij0YrKyGnV33ybPQ7z8gbg2jN3wKvb8f0nOv43xeKVw1avB5KbkYYerFmzPHW0CNpRdRHTwDTQG+eL6tAb0+gVifcRkrvipmIjdLupIQWekUolJZ0dZ8XYaYuBx0G+X2cZg1BXYhITCeKcWlCf4whM7E67fK4f6CB37MY3OyubXH0uTGkjK6Mmka1bBUg/PfoJajJyg9V0djlxxmx7GQQpdnP3ZkLogvZD7zyNk7kRKTC6mzX7Dk7TpeRJWeE6VpZn7vHbp+oph4Dzdb9F24jOrJ03F9+svwfXYE3PILsSc6A1Myu7Bu0Q405rNBCi3cNXaPValGfKBgDDpuG5C04TDGTtyML7efgmGA4BAxB4GNVXA5Voiqs9Uwhc8ELwI2TQ2G32hbaAqKsGvFboRkGRATsQ03fjoPeLkC7k6S+J7Uq/IaO3M3e8B7NLraepAQmw3PgM1gFUD3gBmOC+Zi0o2r0OQXQemjscKd3HxkWPkjPfMSGrLT2FhTyYBSrqd8ExAJsOknvclo7NHZasCWjUew+8AFrF3xCtasmQ2HyDlQ7lr9jXFnVjkac1IZIJO6l9t/A3wUAbpPQGuPjpZuqQI79p7D6qhp+EuAAQB9e+n65ZcRTgAAAABJRU5ErkJggg==");
                case "Português (Brasil)":
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAYAAACaq43EAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyRpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoTWFjaW50b3NoKSIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDpCRDhGOEMxMTE3NzIxMUUyODY3Q0FBOTFCQzlGNjlDRiIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDpCRDhGOEMxMjE3NzIxMUUyODY3Q0FBOTFCQzlGNjlDRiI+IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOkJEOEY4QzBGMTc3MjExRTI4NjdDQUE5MUJDOUY2OUNGIiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOkJEOEY4QzEwMTc3MjExRTI4NjdDQUE5MUJDOUY2OUNGIi8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+TFbakQAABKdJREFUeNq8ll1sU2UYx3+n7en6uZVa1oGDwtYxnCw0EhiCxjgjH14oiV6Ampj4GRONRpQ4ZZEYvTAhwSxGjRFilO2GDy8gZuEGTAS2xUHmBvuAuVG70U0o++ranq6tz2mHc8YB48KTnL7pec/7/p////k/z3kV6h4ZAJz8v9e4SX4Wz3uZkoGEFWQgL343wE6Djj4vwJTEOpHPA64/qXIPw6Qj90yfmwdjw529N72pDjJlYufybloD52gKnOfDkk55ZpQ55+x3b8dBcjx2yxzrTJJmiFtYt2CIH9adY0VJCq5PY3ggeEXhueY1/HK9SKRPgFnujHJLxnMD64D6YmFpMCX4pOQSNRuvQKeRfYeqaOv2kpa4K/3DvPd0CwQ09p1ZQs3lMhJJG1gnwJCeK4A5gLPmsWSZbiocoK60i/LKGCe/9/HMru1Eki5MJNG3TGLGbR6j/tMjbHmpm76OPN7qXcmxcDGoU6JA7L/Ax41sXVaje3OGpeQr6qTAEqOu7AKf+3vw+KY4edBF9c7XUdIKRWoILX0VG2N4raPEkk72n6ii2tdD4OEIO8xDlNjHOT1ewGS0AEzJHHv+DkCbYayDxkWitIEdi4LsW96F1y4Ri2K4TRxsq+NseDXL3EFsihOTptLRc4X2kyEutPZzjWKqK4Y40XAAY1L2kvgjk0Z29pfz3eDSHKg1epP9DGNFSmKVbYKvy9rZXdKPQ0mTEJWMLujtdPPlkScYutjDxeYQkXCUPNWE11/A5h2VrKpeQrhjkKZujSfX9LO4YpK4mM9pzrCtSMrOHuGikBrWLGRydaSZssOUSrGq0bT6LPYFZB0bE2UMEpySD6FwHocOt4mBY7icZnpbhvkx+SsWye8Kv5fHX72f3Q1bqf8mTGjwOGt0frI2Jua2agi3CJtdzfhbH6JPwHXpc8DGKa6mjGzqWEvtkl62FEawSlrisghpTIWuKL4FThxWG+lUFNVqodCejyqsB4IR9u5qJFDp5/nabWzwecgMhciI2lapQomNU0EXe4KlhISgjqVfhpummjKmODPiYetvVbzSeR/jkmuL9AvxD+WrR6RsBgjd8OB2W9CSKWFkkFvBas9j+T0uLrRbOFa7n4X2ThTJr742LuBvdpXzaNt6fr5RSFI32HSHm+lcmenkSwP49o9Syls30jDozXrCKMO7LzQyGosRDOfjcJjErfHsnZ9vImNeKkG4eefln6BA9BUdj4YXslL2+KJ/hbDWcnv/45pdTjqKHpGAT4gZjg4V0x6zUpUeIfDYCGvdA9QfLyU46mE8qnJtTCUkKtnUNF99cICnXuxhsE/lte4Kai9XMJoSne0T0yxn1bJ2684lchNziIMn2VvWwxsPSu7OW/i4YT0dl4qkYyqU+8LUbG/CsSHG/pZFvN21komEHWzC0JCaZ+f6dwCaCJLIo9ozSP36cxRJUyI83asXwY2r8OzZAI3D94qsydyn8q579Rx9WzoHe3yX+cjfl5367Hcf7/eXSe+UMrHpsqZvBzoP4FlfKjV7CNjoDaHK/1Pig+zXSPrAHQDOOoHc+bFH39gkdaiOcfq6N2cYneXNuXmcQP4SYAD5sNLFPECeSAAAAABJRU5ErkJggg==");
                case "Deutsch (Deutschland)":
					return  base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAIAAAAVyRqTAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyRpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoTWFjaW50b3NoKSIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDo2RjU5RkIzOTE3N0ExMUUyODY3Q0FBOTFCQzlGNjlDRiIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDo2RjU5RkIzQTE3N0ExMUUyODY3Q0FBOTFCQzlGNjlDRiI+IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOjZGNTlGQjM3MTc3QTExRTI4NjdDQUE5MUJDOUY2OUNGIiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOjZGNTlGQjM4MTc3QTExRTI4NjdDQUE5MUJDOUY2OUNGIi8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+aBEH3AAAAChJREFUeNpiYBgFo2CAAOMNmhnNxDBq9KjReBPf/3OjATJqNB4AEGAA+2UCvgLMJf0AAAAASUVORK5CYII=");
                case "Español (Uruguay)":
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAYAAACaq43EAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyRpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoTWFjaW50b3NoKSIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDpERTc5MkI4NzE3OEExMUUyQTcxNDlDNEFCRkNENzc2NiIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDpERTc5MkI4ODE3OEExMUUyQTcxNDlDNEFCRkNENzc2NiI+IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOkRFNzkyQjg1MTc4QTExRTJBNzE0OUM0QUJGQ0Q3NzY2IiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOkRFNzkyQjg2MTc4QTExRTJBNzE0OUM0QUJGQ0Q3NzY2Ii8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+/+foYgAAAXJJREFUeNrsls9KAlEUxn93nCadUbISM03BWraofbRq07JV79GL5KZdqx6h1wjaBBkGQVCNWmo1M47jn7xdw4L2ji7qg3M5Bw5897sf53KElPIJyKpwmQ4SKmyhiJ1xgec6CE2jPxB0uwGWGSUet0Jh178TvxNwU74kqnuqEjTqt+SKu6zmN0nEzXCIh0NJq+XQ9yr41RM8547l1DrNh4CXxhs7u3uqS0OI0sSItdHheH1atQsM54ymfU3SUortMv3aKaZu0+tp4Sg25g26gUf98YpCPoKlfDVNQbV6z4IcMJCqR/VJeTRZxSMIITFiabr+B+22j+/6JJJ5Ws0HXpvP4SienxtlGaKZQ4bOOXajghVbwUgekCrsk8umx5crTZY4onQXN7Z5X87xVltHT/sMpWSgrVEoboUyTr/mOOi0CYLO1xwjA3Q9wuJSJgxed0QsmQE0ZgT1psd/TPG/x3/C458PZIpw9fHKk5jy6uN+CjAArpeUjQlCP/MAAAAASUVORK5CYII=");
                case "Español (Argentina)":
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAYAAACaq43EAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyRpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw/eHBhY2tldCBiZWdpbj0i77u/IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8+IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoTWFjaW50b3NoKSIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDpDMzA3QTc5QTE3NzAxMUUyODY3Q0FBOTFCQzlGNjlDRiIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDpDMzA3QTc5QjE3NzAxMUUyODY3Q0FBOTFCQzlGNjlDRiI+IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOjM2MDExNEM1MTc3MDExRTI4NjdDQUE5MUJDOUY2OUNGIiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOjM2MDExNEM2MTc3MDExRTI4NjdDQUE5MUJDOUY2OUNGIi8+IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY+IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8+VveEGAAAASFJREFUeNrklE1OAkEQhV/3DD8ODEQgxBBXwIa4YMUNPIJX4VK4NN6BxM0k7tQYI5FkMgzE4U8ZpttihAN0J9ALqlO9q3zdr+oV6w9evwC4OHHYlA0YCE45NwXGWYFtP9poFbL0oltKSB3wbaeioROHlXEIyOhIiHgFKYTaw6WUkZadxDfwswAuqJSV1BXTAW9mIwTePeLgGZlqB7XuHXK1prKPlSL5XSJ8GyL+fITLX7AYvSMsXKNerMPOF4841ek87borYKXVyb6/4rg/trIOqq0egugDoe8h17hBpd2j37qnGq4psKJSp0y6XaoLN3jy1cGMg5Od/t1MPt6uSe5ETeoHbwLdDcIOYI0NYl+Vs+e1q42CXRPgnY/HJuB/AgwAxP5dJ04ev60AAAAASUVORK5CYII=");
                case "Español (España)":
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAIAAAAVyRqTAAAA5klEQVRIx2M4xi1HI8QwajT9jP5/hFYIp8Tn3QyTitkmFLEBGdQ0+vhMFn9jrigLtnAz9iATLiCXOkZn+zGHuzKH2bDoqzCbaTMHW7Nk+DPlBTJRweiZdZLVqWLJqlyJapzJIaGxPr7t+bJtORJUMHpyvEKevaSbtpCDqqibseW+Wavq/OUbA6WoYPTUFJU0J6lYTT5HDdkYR+WJ2Tx1Yar1QfJUMHpeo3p9lmKKBUeaJcf+Kez7+tln1Wl05itRweikCOnoQOnuBKl0f736RKMdzXKxoTIxobJUS9dUyDKjxdNwMBoAc/z3YAcWdMQAAAAASUVORK5CYII=");
                case "עברית (ישראל)":
                    System.Console.WriteLine("Switch hebreo!!!!");
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAABwAAAAUBAMAAABscEDKAAAAMFBMVEUAQMAqYMo0aM02aM1AcNBjithojtmBoeCWsOW/zu/X4fXf5/fh6fj4+v38/f7///8PP/VDAAAAQElEQVQY02P4jwIYdqMABpIAxIi/96FGQajv9cjcU1M81yBxm0UDLZC4j/K/6eHmoilGMwrNIoQzSAJo3kcNHAA4B65jqvGgrwAAAABJRU5ErkJggg==");
                case "Italiano (Italia)":
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAIAAAAVyRqTAAAAJ0lEQVRIx2NgmOSGB/3HC85pm+NBDKNGjxo9avSo0aNGjxo9FI0GAJs77BZqPSxuAAAAAElFTkSuQmCC");
                case "中国 (中国)":
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAIAAAAVyRqTAAAAnUlEQVRIx2O4pylAI8SAR+5tBee7eg7qGP0smAeIEEZXcr5vp5LRn6azARGaine1HG+rOMk3+mUa9++TTP/vMgARkPEynRuu4kM3+9saTopc/SyU5/89kNFABpWj8UMf++dZbJ9nsgEZyCqAwf2+hYMiox878qExoJFZy0lpgGBJfNWc75s4aJOu6zjJCwrCRtMwN44aPWr0qNEYCADuepykH+FanwAAAABJRU5ErkJggg==");
                case "Français (France)":
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAHgAAAB4CAMAAAAOusbgAAAABGdBTUEAALGPC/xhBQAAACBjSFJNAAB6JgAAgIQAAPoAAACA6AAAdTAAAOpgAAA6mAAAF3CculE8AAAA81BMVEUAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAQIDCBEEChMECRMECRMEChMVFxofHh4eHh4eHx8cFRUZBgUZBgUZBgUZBgUWBQQDAQEDCRIXPnwbR44aR40aRo0bR42aqsPk5OLh4eHi5OTToJ25KiO5KSK5KSK7KiOiJB4XBQQEChQaR40eUaMeUaEeUaEfUaKvwd7////wtbLUMCjULyfULyfVMCi5KSIbBgUEChQaRoweUaEeUKAeUKAfUaCvwd3vtbLSMCjSLyfSLyfULye4KSIaBgUQGDWsAAAAEXRSTlMAAS1YWlot2P79/Vj8W/1b/YACPEMAAAABYktHRDs5DvRsAAAAB3RJTUUH5AUWDjcjxG2ISwAAALZJREFUaN7t2b0JAkEQBlAH0UTkwBbswP4TK7ADWxAVE0XG9NBgL9rh5E2+39u/7ItF0QQYDAaDwWAwGAyePRwR0WMPmZk5htcd4ecY3sSq0xW/8jGGt7Fsnbn9GjEh4vLO+xgeInZd4HPm9QveT4BbP7UdcfqFD+1VtwY8tCOOYDAYDAaDwWAwGAwGg8FgMBgMBoPB4D+HywqvmoqvrNQsq3HLiuuyqr7/gMFgMBgMBoPB4BnDH6XhSohw23l/AAAAJXRFWHRkYXRlOmNyZWF0ZQAyMDIwLTA1LTIyVDE0OjU1OjI1KzAwOjAwu1+a0AAAACV0RVh0ZGF0ZTptb2RpZnkAMjAyMC0wNS0yMlQxNDo1NToyNSswMDowMMoCImwAAAAASUVORK5CYII=");
                case "Creol (Haití)":
                    System.Console.WriteLine("ENTRO AL Haití");
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAYAAACaq43EAAAABGdBTUEAALGPC/xhBQAAACBjSFJNAAB6JgAAgIQAAPoAAACA6AAAdTAAAOpgAAA6mAAAF3CculE8AAAAeGVYSWZNTQAqAAAACAAFARIAAwAAAAEAAQAAARoABQAAAAEAAABKARsABQAAAAEAAABSASgAAwAAAAEAAgAAh2kABAAAAAEAAABaAAAAAAAAAEgAAAABAAAASAAAAAEAAqACAAQAAAABAAAAHqADAAQAAAABAAAAFAAAAAA8A8oVAAAACXBIWXMAAAsTAAALEwEAmpwYAAABWWlUWHRYTUw6Y29tLmFkb2JlLnhtcAAAAAAAPHg6eG1wbWV0YSB4bWxuczp4PSJhZG9iZTpuczptZXRhLyIgeDp4bXB0az0iWE1QIENvcmUgNi4wLjAiPgogICA8cmRmOlJERiB4bWxuczpyZGY9Imh0dHA6Ly93d3cudzMub3JnLzE5OTkvMDIvMjItcmRmLXN5bnRheC1ucyMiPgogICAgICA8cmRmOkRlc2NyaXB0aW9uIHJkZjphYm91dD0iIgogICAgICAgICAgICB4bWxuczp0aWZmPSJodHRwOi8vbnMuYWRvYmUuY29tL3RpZmYvMS4wLyI+CiAgICAgICAgIDx0aWZmOk9yaWVudGF0aW9uPjE8L3RpZmY6T3JpZW50YXRpb24+CiAgICAgIDwvcmRmOkRlc2NyaXB0aW9uPgogICA8L3JkZjpSREY+CjwveDp4bXBtZXRhPgoZXuEHAAAB5UlEQVRIDe2UTWvUYBDHf0+SmmjXbUS2YEHoHlYUD72oFBX15FU8eO738FvoFyh4EfQk3jyKeFgQaQ8FEa2iYJGNrpt9ibubPM6kh942TxXcSwcmrzPze+b/TGJY3bTMwbw5MEvkEdhNeZkKI5GeHv5yQgI30kFUc8ljQbLSrGA0tSzXfCY57HaLgyCHq0OBfelwd2soZafiJ8QDuqRy9vGbEfkhug8WJa3KVFGF/kotz55fp7Fc592HzyS9lPW1GyRJnzsbbep1j0LgLvxgUO5WBbokS0yn4NbNFvWTIe+TF5w9HXFtfZVemkHSpndKAkV2F3Jw1U4qqPuvjRTsUjDORrx685alUY0wjHj9ss25Cy0uivxxXmC1XYeWg4e9x7PB2q24ldmx/Ca2d9nZ+Uj45AHBaMCXjftcOd9kk0eYbojRP4MDPIhsMhusReS7sYMx/kqdvc5X4tYnft7uy0iZ8vqbPKudycl/7GEWj1Fu9OyqmK34crUw2rWMrHc8ZPteg+9RROTpVBuyfEAjG7L2tEORjfensLoiZju+5BBWMmBS4PdzZHZ1JeKaGsidT14TjRfE3apJlqtpQSk8XZEUIxLod6OmeyrrMPJDcYVqmjtYo4Vlhtrtv5uudy52BP5vsv8BbKSdxKnudpUAAAAASUVORK5CYII=");
                case "Mapudungún (Chile)":
                    System.Console.WriteLine("ENTRO AL MAPUCHE");
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAYAAACaq43EAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyRpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw / eHBhY2tldCBiZWdpbj0i77u / IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8 + IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoTWFjaW50b3NoKSIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDo1NDUwRENDODE3NzQxMUUyODY3Q0FBOTFCQzlGNjlDRiIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDo1NDUwRENDOTE3NzQxMUUyODY3Q0FBOTFCQzlGNjlDRiI + IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOjIxNEQxRUZEMTc3NDExRTI4NjdDQUE5MUJDOUY2OUNGIiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOjIxNEQxRUZFMTc3NDExRTI4NjdDQUE5MUJDOUY2OUNGIi8 + IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY + IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8 + KpHXrgAAAXlJREFUeNrsVrtKA0EUPbOv7CZZNSIqQkCxsrHLR9hY2QuC + A12Pr7DT7ATrAQLbUJKC1tZI2rQVZNsspvMjHd3QxLwgcUONjkwu3fuFGfOfQyXoXJaB7BEq4nv8B4hv + DAO9vA7JSFDODSejAGRurQGdDup7sCHXEJRXCNoRlzdDimHR1Ej7eAA5aGZKMAWvIVEhYR4r6Fnc1l7G2tAvVW6hNqVKeKI4GIcewfVXCwuwbT0OCULByf3AJdrlCxTcqeAlxUn2GZGhiF97LWAPfagGMoVByDCPOU0 + 3DGoSg9MaFpjDHI + I5G9UbH1fnHhFL5MpFYN4B / FARMSukFikLQpK6aCOOdadHRWWSk5m07GFWMiO2pT9qJ33sJLbpHl1EyAkHMgzIUYQIs4kAu14vf4w9Il8g6UIaiZ1xreQvs + muprEiH38ve4o2p456ueuhL9J9JqF + Ze6fmk4rUZFn3sf / gAnxhFgZjMHI4 / 44 + iiYPmKuTwEGAHthZNcUQvnKAAAAAElFTkSuQmCC");
                default:
                    System.Console.WriteLine("Utils::GetCountryFlag:: Entra default");
					return base64ToDrawable("iVBORw0KGgoAAAANSUhEUgAAAB4AAAAUCAYAAACaq43EAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAyRpVFh0WE1MOmNvbS5hZG9iZS54bXAAAAAAADw / eHBhY2tldCBiZWdpbj0i77u / IiBpZD0iVzVNME1wQ2VoaUh6cmVTek5UY3prYzlkIj8 + IDx4OnhtcG1ldGEgeG1sbnM6eD0iYWRvYmU6bnM6bWV0YS8iIHg6eG1wdGs9IkFkb2JlIFhNUCBDb3JlIDUuMy1jMDExIDY2LjE0NTY2MSwgMjAxMi8wMi8wNi0xNDo1NjoyNyAgICAgICAgIj4gPHJkZjpSREYgeG1sbnM6cmRmPSJodHRwOi8vd3d3LnczLm9yZy8xOTk5LzAyLzIyLXJkZi1zeW50YXgtbnMjIj4gPHJkZjpEZXNjcmlwdGlvbiByZGY6YWJvdXQ9IiIgeG1sbnM6eG1wPSJodHRwOi8vbnMuYWRvYmUuY29tL3hhcC8xLjAvIiB4bWxuczp4bXBNTT0iaHR0cDovL25zLmFkb2JlLmNvbS94YXAvMS4wL21tLyIgeG1sbnM6c3RSZWY9Imh0dHA6Ly9ucy5hZG9iZS5jb20veGFwLzEuMC9zVHlwZS9SZXNvdXJjZVJlZiMiIHhtcDpDcmVhdG9yVG9vbD0iQWRvYmUgUGhvdG9zaG9wIENTNiAoTWFjaW50b3NoKSIgeG1wTU06SW5zdGFuY2VJRD0ieG1wLmlpZDo1NDUwRENDODE3NzQxMUUyODY3Q0FBOTFCQzlGNjlDRiIgeG1wTU06RG9jdW1lbnRJRD0ieG1wLmRpZDo1NDUwRENDOTE3NzQxMUUyODY3Q0FBOTFCQzlGNjlDRiI + IDx4bXBNTTpEZXJpdmVkRnJvbSBzdFJlZjppbnN0YW5jZUlEPSJ4bXAuaWlkOjIxNEQxRUZEMTc3NDExRTI4NjdDQUE5MUJDOUY2OUNGIiBzdFJlZjpkb2N1bWVudElEPSJ4bXAuZGlkOjIxNEQxRUZFMTc3NDExRTI4NjdDQUE5MUJDOUY2OUNGIi8 + IDwvcmRmOkRlc2NyaXB0aW9uPiA8L3JkZjpSREY + IDwveDp4bXBtZXRhPiA8P3hwYWNrZXQgZW5kPSJyIj8 + KpHXrgAAAXlJREFUeNrsVrtKA0EUPbOv7CZZNSIqQkCxsrHLR9hY2QuC + A12Pr7DT7ATrAQLbUJKC1tZI2rQVZNsspvMjHd3QxLwgcUONjkwu3fuFGfOfQyXoXJaB7BEq4nv8B4hv + DAO9vA7JSFDODSejAGRurQGdDup7sCHXEJRXCNoRlzdDimHR1Ej7eAA5aGZKMAWvIVEhYR4r6Fnc1l7G2tAvVW6hNqVKeKI4GIcewfVXCwuwbT0OCULByf3AJdrlCxTcqeAlxUn2GZGhiF97LWAPfagGMoVByDCPOU0 + 3DGoSg9MaFpjDHI + I5G9UbH1fnHhFL5MpFYN4B / FARMSukFikLQpK6aCOOdadHRWWSk5m07GFWMiO2pT9qJ33sJLbpHl1EyAkHMgzIUYQIs4kAu14vf4w9Il8g6UIaiZ1xreQvs + muprEiH38ve4o2p456ueuhL9J9JqF + Ze6fmk4rUZFn3sf / gAnxhFgZjMHI4 / 44 + iiYPmKuTwEGAHthZNcUQvnKAAAAAElFTkSuQmCC");
            }
        }

        /// <summary>
        /// Retorna el tiempo entre dos DateTimeStrings (estilo +18)
        /// </summary>
        /// <returns>El tiempo entre dos datetimes.</returns>
        public TimeSpan getTiempoEntreDTS(string dts1, string dts2)
		{
			// Both strings must use the fourteen-digit year, month, day, hour, minute and second
			// layout that getDateTimeFromDTS parses.
			DateTime date1 = getDateTimeFromDTS(dts1);
			DateTime date2 = getDateTimeFromDTS(dts2);

			// Computes dts1 minus dts2, so the result is positive when dts1 is later. If dts1 is
			// ninety minutes after dts2, the result is 01:30:00 with Days equal to 0; swapping
			// them gives -01:30:00.
			TimeSpan diff = date1.Subtract(date2);//Restar una datetime de la otra
            System.Console.WriteLine("Utils::getTiempoEntreDTS:: diff: " + diff.ToString());
            System.Console.WriteLine("Utils::getTiempoEntreDTS:: diff.Days: " + diff.Days.ToString());
            return diff;
		}

		/// <summary>
		/// Retorna la DateTime de un dts (DateTimeString estilo +18)
		/// </summary>
		/// <returns>la DateTime.</returns>
		public DateTime getDateTimeFromDTS(string dts)
		{
			// Fields sit at fixed positions: characters 0-3 are the year, 4-5 the month, 6-7 the
			// day, 8-9 the hour, 10-11 the minute and 12-13 the second. Input shorter than 14
			// characters throws ArgumentOutOfRangeException, non-digit fields throw
			// FormatException, and anything after position 13 is ignored.
			int intyear = Int32.Parse(dts.Substring(0, 4));
			int intmonth = Int32.Parse(dts.Substring(4, 2));
			int intday = Int32.Parse(dts.Substring(6, 2));
			int inthours = Int32.Parse(dts.Substring(8, 2));
			int intminutes = Int32.Parse(dts.Substring(10, 2));
			int intseconds = Int32.Parse(dts.Substring(12, 2));


			// Out-of-range fields such as month 13 or hour 24 make the constructor throw. The
			// result has DateTimeKind.Unspecified, so no time zone is attached.
			DateTime date = new DateTime(intyear, intmonth, intday, inthours, intminutes, intseconds);
			return date;
		}

		/// <summary>
		/// Retorna el contenido de un stream como arreglo de bytes
		/// </summary>
		/// <returns>Los bytes leídos del stream, o null si la lectura falla</returns>
		public static byte[] getBytesFromFile(Stream inputStream)
		{
			try
			{
				byte[] pimage;

				using (MemoryStream ms = new MemoryStream())
				{
					// Copies from the stream's current position to its end. The input stream is
					// neither rewound nor closed, and an empty remainder yields an empty array.
					inputStream.CopyTo(ms);
					pimage = ms.ToArray();
				}

				return pimage;
			}
			catch (Exception)
			{
				// Any read failure is reported as null rather than as an exception.
				return null;
			}
		}

        /// <summary>
        /// Formats a date as day and month name, plus the year unless conAnio is false. It follows
        /// the first locale of the Resources configuration, not CultureInfo. English uses
        /// month-first order with en-US names, and every other language uses the d 'de' MMMM
        /// pattern in that locale's own culture.
        /// </summary>
        public string obtenerFechaPorCultura_conAnio(Context context, DateTime date, bool conAnio = true)
        {
            // Locale.ToString gives a form such as en_GB, so splitting on the underscore leaves
            // the language code. Any English locale, British included, therefore gets the en-US
            // month-first pattern.
            if (context.Resources.Configuration.Locales.Get(0).ToString().Split('_')[0].Equals("en")) {
                return date.ToString("MMMM d" + (conAnio ? ", yyyy" : ""), CultureInfo.CreateSpecificCulture("en-US"));
            }
            // The underscore is replaced with a hyphen so that es_CL becomes the .NET culture name
            // es-CL. The literal de is written for every non-English language, and when conAnio is
            // true the pattern appends a comma and the four-digit year.
            return date.ToString("d 'de' MMMM" + (conAnio ? ", yyyy" : ""), CultureInfo.CreateSpecificCulture(context.Resources.Configuration.Locales.Get(0).ToString().Replace('_','-')));
        }

        /// <summary>
        /// Collects the people shown in the carousel and finds the position of the person currently
        /// selected in the session. The parallel lists of ids, names, courses and photos follow the
        /// order of alumnosCarousel, so one index refers to the same person in every list.
        /// </summary>
        public DataCarousel integraCarousel(Context context, int idSeccion)
        {
            MenuController mc = new MenuController();
            DataCarousel dataCarousel = new DataCarousel();
            List<Alumno> Alumnos = mc.getAlumnos();
            VariablesSesionController vsc = new VariablesSesionController();

            List<Persona> listaPersonasEnSesion = new List<Persona>();

            // Only section 7 in one of two specific app packages puts the family-relation person
            // first, with Tipo 1 and no level. Everywhere else the list holds students only.
            if (idSeccion == 7)
                if (context.PackageName == "cl.fenbetor.pelrefenfamilia" || context.PackageName == "com.fenbetor.pelrefenfamilia.huawei")
                {
                    RelFam relFam = mc.getRelFam();
                    if (relFam != null)
                    {
                        Persona relfam = new Persona();

                        relfam.Id = relFam.Id;
                        relfam.Tipo = 1;
                        relfam.Nombre = relFam.Nombres;
                        relfam.Nivel = null;

                        listaPersonasEnSesion.Add(relfam);
                    }
                }

            //Se agregan a la colección de personas los demás alumnos
            foreach (Alumno a in Alumnos)
            {
                Persona alumno = new Persona();

                alumno.Id = a.Id;
                // Students get Tipo 2, which distinguishes them from the family-relation entry.
                alumno.Tipo = 2;
                alumno.Nombre = a.Nombres;
                alumno.Nivel = a.NivelNumero;

                //Busca en la BD los valores del config de la foto de ese nivel en ESTE colegio
                ConfigVisualizacionFotografias cfgFoto = mc.getConfigFotos(a.NivelNumero);

                // The photo is kept only when the photo configuration for the student's level has
                // Publicar equal to 1. Otherwise null is added to the photo list, so the lists
                // stay aligned.
                alumno.Foto = cfgFoto.Publicar == 1 ? a.Foto : null;

                alumno.Curso = a.Curso;

                alumno.ApPaterno = a.ApPaterno;

                listaPersonasEnSesion.Add(alumno);
            }

            List<int> lIdPersonas = new List<int>();
            List<string> lNombrePersonas = new List<string>();
            List<string> lFotoPersonas = new List<string>();

            List<String> lCursoPersonas = new List<String>();

            // Copies each person's fields into the parallel lists in list order.
            foreach (Persona p in listaPersonasEnSesion)
            {
                lNombrePersonas.Add(p.Nombre);
                lCursoPersonas.Add(p.Curso);
                lIdPersonas.Add(p.Id);
                lFotoPersonas.Add(p.Foto);
            }

            // The default of -1 means no selected person is stored in the session.
            int returnIdAlumnoFromVariablesSesionController = vsc.GetInt(vsc.ID_ALUMNO, -1);

            //Primera iteración que sea independiente de la sesión, se comprueba que la persona esté en la sesión actual, al considerar cuando se borra la sesión.
            if (returnIdAlumnoFromVariablesSesionController >= 0)
            {
                // contador counts positions in lIdPersonas, so on a match it equals the selected
                // index. For example, with a relative and two students, matching the second
                // student gives 2. The first matching id wins.
                int contador = 0;
                foreach (int idPersona in lIdPersonas)
                {
                    if (idPersona == returnIdAlumnoFromVariablesSesionController)
                    {
                        // The fields are filled only on a match. If the stored id is not in the
                        // list, no field of dataCarousel is set and the object is returned as
                        // constructed.
                        dataCarousel.idalumnosCarousel = lIdPersonas;
                        dataCarousel.namesCarousel = lNombrePersonas;
                        dataCarousel.photosCarousel = lFotoPersonas;
                        //Se agrega la información de todos los alumnos al carrusel
                        dataCarousel.alumnosCarousel = listaPersonasEnSesion;
                        dataCarousel.indexSelectedCarousel = contador;

                        dataCarousel.cursoCarousel = lCursoPersonas;
                        break;
                    }
                    contador++;
                }
            }
            else
            {
                // When no selection is stored, every list is filled and the first person is
                // selected.
                dataCarousel.idalumnosCarousel = lIdPersonas;
                dataCarousel.namesCarousel = lNombrePersonas;

                dataCarousel.cursoCarousel = lCursoPersonas;
                dataCarousel.photosCarousel = lFotoPersonas;

                //Se agrega la información de todos los alumnos al carrusel
                dataCarousel.alumnosCarousel = listaPersonasEnSesion;

                //index del alumno seleccionado en el carrusel
                dataCarousel.indexSelectedCarousel = 0;
            }

            return dataCarousel;
        }

        /// <summary>
        /// Formats a date as a two-digit day and month with a four-digit year. The order depends on
        /// the language of CultureInfo.CurrentCulture: month first for English, day first
        /// otherwise.
        /// </summary>
        public static string obtenerFechaCompletaPorCultura2Digitos(Context context, DateTime date)
        {
            //En Dispositivos mobiles, los strings configurados para cada idioma son parsedos en el Resources.Configuraration.Locales, no en el CultureInfo.CurrentCulture, por lo que hay que establecer 
            //el current culture de acuerdo a los strings configurados

            Console.WriteLine("obtenerFechaCompletaPorCultura2Digitos:: 1 : context.Resources.Configuration.Locales.Get(0) : " + context.Resources.Configuration.Locales.Get(0).DisplayName);
            Console.WriteLine("obtenerFechaCompletaPorCultura2Digitos:: 1 : context.Resources.Configuration.Locales.Get(0) : " + context.Resources.Configuration.Locales.Get(0).Language);
            Console.WriteLine("obtenerFechaCompletaPorCultura2Digitos:: 1 : CultureInfo.CurrentCulture : " + CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

            // The choice here depends on CultureInfo.CurrentCulture, not on the Resources locale
            // logged just above. setContextCulture and GetLanguageConfig influence that culture
            // through DefaultThreadCurrentCulture.
            string idioma = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

            Console.WriteLine("obtenerFechaCompletaPorCultura2Digitos:: 2 : idioma : " + idioma);
            if (idioma.Equals("en"))
            {
                Console.WriteLine("obtenerFechaCompletaPorCultura2Digitos:: 3");
                // Escaping the slash makes it a literal, so the separator is / whatever the
                // culture's own date separator is. MM, dd and yyyy are zero-padded, so month 3,
                // day 5 gives 03/05/ followed by the year.
                return date.ToString("MM\\/dd\\/yyyy", CultureInfo.CreateSpecificCulture("en-US"));
            }
            Console.WriteLine("obtenerFechaCompletaPorCultura2Digitos:: 4");
            // Puts the day first, so day 5 of month 3 gives 05/03/ followed by the year.
            // CreateSpecificCulture turns the two-letter language name into a specific culture.
            return date.ToString("dd\\/MM\\/yyyy", CultureInfo.CreateSpecificCulture(CultureInfo.CurrentCulture.TwoLetterISOLanguageName));
           
        }

        /// <summary>
        /// Método encargado de establecer fechas a una notificación por el sistema.
        /// Se toma en cuenta al hacer el peticionamiento, el idioma y país seleccionados.
        /// Las fechas se adaptan de acuerdo al país.
        /// </summary>
        /// <returns>String con la fecha requerida.</returns>
        /// <param name="context">Context de la clase a la que le pertenece el método.</param>
        /// <param name="date">DateTime del día seleccionado.</param>
        public static string tinyDate(Context context, DateTime date)
        {
            // Today's times always use es-CL formatting, whatever language is selected.
            CultureInfo currentCultureInfo = new CultureInfo("es-CL");
            // Handles three cases by age: today shows only the time, dates in the current year
            // show day and month without the year, and older dates show the full numeric date.
            if (date.Date == DateTime.Today)
            {
                // hh is a 12-hour clock with a leading zero and tt is the es-CL day-period
                // designator, so 15:07 appears as 03:07 followed by that designator.
                return date.ToString("hh:mm tt", currentCultureInfo);
            }
            else
            {
                if (date.Date.Year == DateTime.Now.Year)
                {
                    // obtenerFechaPorCultura_conAnio is an instance method, so a temporary Utils
                    // is created for the call. Passing false leaves out the year.
                    return new Utils().obtenerFechaPorCultura_conAnio(context, date, false);
                }
                else
                {
                    return obtenerFechaCompletaPorCultura2Digitos(context, date);
                }
            }
        }

		/// <summary>
		/// Método encargado de establecer fechas a una notificación por el sistema. Válido tanto para notificación como para fecha ultima actualización.
		/// Se toma en cuenta al hacer el peticionamiento, el idioma y país seleccionados.
		/// Las fechas se adaptan de acuerdo al país.
		/// </summary>
		/// <returns>String con la fecha requerida.</returns>
		/// <param name="context">Context de la clase a la que le pertenece el método.</param>
		/// <param name="date">DateTime del día seleccionado.</param>
		public static string tinyDate2(Context context, DateTime date)
        {
			// Only the calendar days are compared; the time of day in date does not matter.
			if (date.Date == DateTime.Today)
			{
                // Today is shown as the localized today string, a dash and a 24-hour time such as
                // 15:07. HH:mm is formatted with the current culture.
                return context.Resources.GetString(Resource.String.today) + " - " + date.ToString("HH:mm");
			}
			else
			{
				// Other days use the two-digit numeric date from
				// obtenerFechaCompletaPorCultura2Digitos, followed by the same dash and 24-hour
				// time.
				return obtenerFechaCompletaPorCultura2Digitos(context, date) + " - " + date.ToString("HH:mm");
			}
		}
	}
}
