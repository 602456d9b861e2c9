using System;
using System.IO;
using Android.Webkit;
using Android.Widget;
using Autofac;
using Java.Interop;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Interfaz "Android" del WebView de ActividadesEscolares: recibe en base64 los archivos que la
    /// página entrega como blob y los guarda.
    /// </summary>
    public class JavaScriptInterface : Java.Lang.Object
    {
        private ActividadesEscolares fragment;

        public JavaScriptInterface(ActividadesEscolares fragment)
        {
            this.fragment = fragment;
        }

        /// <summary>
        /// URL javascript: que lee el blob y pasa su data URL a getBase64FromBlobData.
        /// </summary>
        public static string GetBase64StringFromBlobUrl(string url)
        {
            if (url == null || !url.StartsWith("blob"))
                return "javascript: console.log('No es una URL blob');";
            return "javascript: var xhr = new XMLHttpRequest();" +
                "xhr.open('GET', '" + url + "', true);" +
                "xhr.responseType = 'blob';" +
                "xhr.onload = function(e) {" +
                "  if (this.status == 200) {" +
                "    var reader = new FileReader();" +
                "    reader.readAsDataURL(this.response);" +
                "    reader.onloadend = function() { Android.getBase64FromBlobData(reader.result); };" +
                "  }" +
                "};" +
                "xhr.send();";
        }

        /// <summary>
        /// Recibe "data:tipo/subtipo;base64,...", guarda el archivo con IUtils y avisa con un toast.
        /// </summary>
        [JavascriptInterface]
        [Export("getBase64FromBlobData")]
        public void getBase64FromBlobData(string base64Data)
        {
            try
            {
                int coma = base64Data.IndexOf(',');
                string mime = base64Data.Substring(5, base64Data.IndexOf(';') - 5);
                string nombre = "descarga_" + DateTime.Now.ToString("yyyyMMddHHmmss") + "." + mime.Substring(mime.IndexOf('/') + 1);
                IUtils utils = AppContainer.Container.Resolve<IUtils>();
                string ruta = utils.crearArchivo(new MemoryStream(Convert.FromBase64String(base64Data.Substring(coma + 1))), nombre);
                fragment.Activity.RunOnUiThread(() => Toast.MakeText(fragment.Activity, string.Format(fragment.Activity.Resources.GetString(Resource.String.archivo_guardado), ruta), ToastLength.Long).Show());
            }
            catch (Exception e)
            {
                Console.WriteLine("JavaScriptInterface::getBase64FromBlobData: " + e.Message);
                fragment.Activity.RunOnUiThread(() => Toast.MakeText(fragment.Activity, Resource.String.mensaje_error_archivo, ToastLength.Long).Show());
            }
        }
    }
}
