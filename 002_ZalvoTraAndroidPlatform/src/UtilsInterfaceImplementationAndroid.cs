using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Preferences;
using Firebase.Iid;
using Newtonsoft.Json.Linq;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Android implementation of IUtils. Downloaded files live under the "Schoolnet" folder of the
    /// external storage, which SQLiteAndroid.ClearUserDocuments wipes on logout. The server
    /// addresses are settings: string resources read from values/.
    /// </summary>
    public class UtilsInterfaceImplementationAndroid : IUtils
    {
        private static string Raiz => Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "Schoolnet");

        public bool hasInternetConnection()
        {
            return Utils.HasInternetConnection();
        }

        public string crearArchivo(Stream informeBinario, string nombreArchivo = "descarga.pdf")
        {
            return Guardar(informeBinario, Path.Combine(Raiz, nombreArchivo));
        }

        /// <summary>
        /// Each report is kept in a folder named "IdAlumno.IdEvento", the name eliminarArchivo is
        /// given to remove earlier copies.
        /// </summary>
        public string crearArchivoInforme(Stream informeBinario, Informe informe)
        {
            return Guardar(informeBinario, Path.Combine(Raiz, InformesController.CODIGO, informe.IdAlumno + "." + informe.IdEvento, NombreConExtension(informe.Nombre)));
        }

        public string crearArchivoAdjunto(Stream adjuntoBinario, PlanesAdjuntos adjuntos)
        {
            return Guardar(adjuntoBinario, Path.Combine(Raiz, PlanesClaseController.CODIGO, adjuntos.internalfileid.ToString(), NombreConExtension(adjuntos.nombre)));
        }

        public string existeArchivoInforme(int idAlumno, long idEvento)
        {
            return PrimerArchivo(Path.Combine(Raiz, InformesController.CODIGO, idAlumno + "." + idEvento));
        }

        public string existeArchivoAdjunto(int idintranet, long internalfileid)
        {
            return PrimerArchivo(Path.Combine(Raiz, PlanesClaseController.CODIGO, internalfileid.ToString()));
        }

        /// <summary>
        /// Removes the stored reports that are no longer in the list.
        /// </summary>
        public void updateArchivosInformes(List<Informe> informes)
        {
            var carpeta = Path.Combine(Raiz, InformesController.CODIGO);
            if (!Directory.Exists(carpeta))
                return;
            var vigentes = informes.Select(i => i.IdAlumno + "." + i.IdEvento).ToList();
            foreach (var dir in Directory.GetDirectories(carpeta).Where(d => !vigentes.Contains(Path.GetFileName(d))))
                Directory.Delete(dir, true);
        }

        public string creaArchivo(Stream stream, string name, string folder)
        {
            return Guardar(stream, Path.Combine(Raiz, folder, name));
        }

        public string existeArchivo(string name, string folder)
        {
            var path = Path.Combine(Raiz, folder, name);
            return File.Exists(path) ? path : null;
        }

        public void eliminarArchivo(string name, string folder)
        {
            var path = Path.Combine(Raiz, folder, name);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            else if (File.Exists(path))
                File.Delete(path);
        }

        public string getVersion()
        {
            return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
        }

        public string getOS()
        {
            return "android";
        }

        public string getDebugUrlBase()
        {
            return Application.Context.GetString(Resource.String.url_base_api);
        }

        public string getBuildConfiguration()
        {
#if DEBUG
            return "Debug";
#else
            return "Release";
#endif
        }

        public string GetExtracurricularesToken(string uuidAlumno, string uuidActividad)
        {
            return Utils.GetExtracurricularesToken(uuidAlumno, uuidActividad);
        }

        public string getTokenPagoEnLinea(string rol, string codpais, string idpersona)
        {
            return Utils.getTokenPagoEnLinea(rol, codpais, idpersona);
        }

        public JArray getGenericToken(string rol, string codpais, string idpersona)
        {
            return Utils.getGenericToken(rol, codpais, idpersona);
        }

        /// <summary>
        /// The section's menu icon, a drawable resource name.
        /// </summary>
        public string GetSectionIconPath(string codigoSeccion)
        {
            return "menu_" + codigoSeccion;
        }

        /// <summary>
        /// The token the messaging service stored, else the one Firebase holds now.
        /// </summary>
        public string GetDeviceToken()
        {
            var token = PreferenceManager.GetDefaultSharedPreferences(Application.Context).GetString("device_token", "");
            return string.IsNullOrEmpty(token) ? FirebaseInstanceId.Instance.Token : token;
        }

        public string GetNombreDispositivo()
        {
            return Build.Manufacturer + " " + Build.Model;
        }

        public void tipoUrl(string texto)
        {
        }

        public string getUrlFenbetorCloud()
        {
            return Application.Context.GetString(Resource.String.url_fenbetor_cloud);
        }

        public string getUrlSN4()
        {
            return Application.Context.GetString(Resource.String.url_sn4);
        }

        public string getUrlSN4_ActividadesEscolares()
        {
            return Application.Context.GetString(Resource.String.url_sn4_actividades_escolares);
        }

        public string GetCultureName()
        {
            return Utils.GetCultureCode();
        }

        public bool isEFFM()
        {
            var app = Application.Context.PackageName;
            return app == "cl.fenbetor.pelrefenfamilia" || app == "com.fenbetor.pelrefenfamilia.huawei";
        }

        private static string NombreConExtension(string nombre)
        {
            return string.IsNullOrEmpty(Path.GetExtension(nombre)) ? nombre + ".pdf" : nombre;
        }

        private static string PrimerArchivo(string carpeta)
        {
            return Directory.Exists(carpeta) ? Directory.GetFiles(carpeta).FirstOrDefault() : null;
        }

        private static string Guardar(Stream stream, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var file = File.Create(path))
            {
                stream.CopyTo(file);
            }
            return path;
        }
    }
}
