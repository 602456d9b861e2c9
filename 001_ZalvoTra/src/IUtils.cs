using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;

namespace ZalvoTra
{
    /// <summary>
    /// Device-specific helpers for connectivity, files, tokens and environment values.
    /// </summary>
    public interface IUtils
    {
        bool hasInternetConnection();

        /// <summary>
        /// Defaults the file name to descarga.pdf when none is given.
        /// </summary>
        string crearArchivo(Stream informeBinario, string nombreArchivo = "descarga.pdf");

        string crearArchivoInforme(Stream informeBinario, Informe informe);

        string crearArchivoAdjunto(Stream adjuntoBinario, PlanesAdjuntos adjuntos);

        /// <summary>
        /// Returns the path of the stored report file for the student and event.
        /// </summary>
        string existeArchivoInforme(int idAlumno, long idEvento);

        /// <summary>
        /// Returns the path of the stored attachment for the intranet id and file id.
        /// </summary>
        string existeArchivoAdjunto(int idintranet, long internalfileid);


        void updateArchivosInformes(List<Informe> informes);

        /// <summary>
        /// Escribe 'stream' en un archivo con nombre 'name' dentro de la carpeta 'folder'
        /// 
        /// Retorna el path del nuevo archivo
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="name"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        string creaArchivo(Stream stream, string name, string folder);

        /// <summary>
        /// Comprueba la existencia del archivo 'name' dentro de la carpeta 'folder'
        /// 
        /// Retorna el path del archivo
        /// </summary>
        /// <param name="name"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        string existeArchivo(string name, string folder);

        /// <summary>
        /// Comprueba y elimina el archivo 'name' dentro de la carpeta 'folder'
        /// </summary>
        /// <param name="name"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        void eliminarArchivo(string name, string folder);

        string getVersion();

        string getOS();

        string getDebugUrlBase();

        string getBuildConfiguration();

        string GetExtracurricularesToken(string uuidAlumno, string uuidActividad);

        string getTokenPagoEnLinea(string rol, string codpais, string idpersona);

        /// <summary>
        /// Same inputs as getTokenPagoEnLinea, but returns JSON.
        /// </summary>
        JArray getGenericToken(string rol, string codpais, string idpersona);

        string GetSectionIconPath(string codigoSeccion);

        string GetDeviceToken();

        string GetNombreDispositivo();

        /// <summary>
        /// Takes a text value and returns nothing, so any result is only a side effect.
        /// </summary>
        void tipoUrl(string texto);

        string getUrlFenbetorCloud();

        string getUrlSN4();

        string getUrlSN4_ActividadesEscolares();

        string GetCultureName();

        bool isEFFM();
    }
}
