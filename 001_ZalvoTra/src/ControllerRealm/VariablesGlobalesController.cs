/*
 * Reads and writes named settings kept as text rows in the local Realm database, through one
 * VariablesGlobalesDAO that the constructor opens. The Get methods turn a missing or unparsable
 * entry into the caller's default. The Put and Insert methods pass text and a project tag down to
 * the DAO and drop any exception it throws. Most public string fields are the key names callers
 * pass in, and keys are matched character for character. Because the DAO holds a Realm instance, a
 * controller must be used on the thread that built it.
 */
using System;
using ZalvoTra.ModelsRealm;
using ZalvoTra.DataRealm;

namespace ZalvoTra.ControllerRealm
{
    public class VariablesGlobalesController
    {
        /// <summary>
        /// Created once per controller; every method except GetString goes through this instance
        /// and its Realm.
        /// </summary>
        VariablesGlobalesDAO vgDao;

        // Nombre de las variables
        public string VERSION_VALORACION = "version";
        public string CONTADOR_VALORACION = "0"; // valor incremental de cada valoracion sincronizada exitosamente
        public string DTS_INIT_VALORACION = "DTS_INIT_VALORACION"; // Timestamp de inicio del proceso de valoraciones
        public string RESQUEST_VALORACION = "RESQUEST_VALORACION"; // Datos del request de la valoracion

        public string CULTURA_SELECCIONADA = "CULTURA_SELECCIONADA)";
        public string IDIOMA_SELECCIONADO = "IDIOMA_SELECCIONADO";
        public string PAIS_SELECCIONADO = "PAIS_SELECCIONADO";
        /// <summary>
        /// The three DEFAULT_ fields hold values such as a language or country code, not storage
        /// keys.
        /// </summary>
        public string DEFAULT_LANGUAGE = "es";
        public string DEFAULT_COUNTRY = "CL";
        public string DEFAULT_CULTURE = "CL";
        public string USR_USERNAME = "USR_USERNAME";
        public string USR_PASSWD = "USR_PASSWD";
        public string USR_ROL = "USR_ROL";
        public string USR_CODIGOPAIS = "USR_CODIGOPAIS";
        public string USR_TIPO = "USR_TIPO";
        public string USR_IDRELFAMILIAR = "USR_IDRELFAMILIAR";
        public string USR_IDALUMNO = "USR_IDALUMNO";
        public string USR_IDPROFESOR = "USR_IDPROFESOR";
        public string USR_INACTIVO = "USR_INACTIVO";
        public string USR_MOTIVOINACTIVACION = "USR_MOTIVOINACTIVACION";
        public string USR_IDIOMAPREFERIDO = "USR_IDIOMAPREFERIDO";
        public string USR_EMAIL = "USR_EMAIL";
        public string USR_IDENTIFICADOR = "USR_IDENTIFICADOR";
        public string USR_IDNACIONAL = "USR_IDNACIONAL";
        public string USR_IDINTRANETCOLEGIO = "USR_IDINTRANETCOLEGIO";
        public string USR_NOMBRECOLEGIO = "USR_NOMBRECOLEGIO";
        public string USR_ACTIVOCOLEGIO = "USR_ACTIVOCOLEGIO";
        public string USR_DESACTIVAPUBCOLEGIO = "USR_DESACTIVAPUBCOLEGIO";

        /// <summary>
        /// Building the DAO opens the Realm right away, so constructing the controller throws if
        /// the database cannot be opened.
        /// </summary>
        public VariablesGlobalesController()
        {
            vgDao = new VariablesGlobalesDAO();
        }

        /// <summary>
        /// Returns the stored text as object. Get returns "" rather than null for a missing entry,
        /// and that gives defValue too.
        /// </summary>
        public object GetKey(string nombre_variable, string defValue)
        {
            string dato = vgDao.Get(nombre_variable);

            if(string.IsNullOrEmpty(dato))
            {
                return defValue;
            }

            try
            {
                return dato;
            }
            catch (Exception ex)
            {
                return defValue;
            }
        }

        /// <summary>
        /// Returns defValue when the key is missing, which Get reports as "", or when the text is
        /// not an int. For example, a stored "abc" and a stored "3000000000", which overflows int,
        /// both make GetInt(key, 5) return 5.
        /// </summary>
        public int GetInt(string nombre_variable, int defValue)
        {
            string dato = vgDao.Get(nombre_variable);

            // A row whose value is null passes this check and reaches int.Parse, which throws, so
            // it still ends in defValue.
            if (dato == "")
            {
                return defValue;
            }

            try
            {
                return int.Parse(dato);
            }
            catch (Exception ex)
            {
                return defValue;
            }
        }

        /// <summary>
        /// A missing entry, which Get returns as "", or text that is not a long gives defValue.
        /// </summary>
        public long GetLong(string nombre_variable, long defValue)
        {
            string dato = vgDao.Get(nombre_variable);

            if (string.IsNullOrEmpty(dato))
            {
                return defValue;
            }

            try
            {
                // A value such as "3000000000", which GetInt rejects, parses here to 3000000000.
                // long.Parse's default style allows a sign and surrounding spaces, but not a
                // decimal point.
                return long.Parse(dato);
            }
            catch (Exception ex)
            {
                return defValue;
            }
        }

        /// <summary>
        /// Returns Get's result as is: the empty string for a missing key, or null for a row with
        /// no value, with no parsing.
        /// </summary>
        public string GetString(string nombre_variable, string defValue)
        {
            VariablesGlobalesDAO vgDao = new VariablesGlobalesDAO();

            return vgDao.Get(nombre_variable);
        }

        /// <summary>
        /// Stores the number as its decimal text and returns the row count that Put reports. A
        /// successful Put leaves at least one row, so 0 only comes from the catch, and callers can
        /// test for 0 to detect failure.
        /// </summary>
        public int PutInt(string nombre_variable, int valor_variable, string proyecto)
        {
            try
            {
                return vgDao.Put(nombre_variable, valor_variable.ToString(), proyecto);
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// This overload, like PutLong and PutString, stores valor_variable unchanged without
        /// checking its format. A failure is dropped silently, so the caller cannot tell whether
        /// the write happened.
        /// </summary>
        public void PutInt(string nombre_variable, string valor_variable, string proyecto)
        {
            try
            {
                vgDao.Put(nombre_variable, valor_variable, proyecto);
            }
            catch (Exception ex)
            {
            }
        }

        public void PutLong(string nombre_variable, string valor_variable, string proyecto)
        {
            try
            {
                vgDao.Put(nombre_variable, valor_variable, proyecto);
            }
            catch (Exception ex)
            {
            }
        }

        public void PutString(string nombre_variable, string valor_variable, string proyecto)
        {
            try
            {
                vgDao.Put(nombre_variable, valor_variable, proyecto);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Always adds a new row, even when the name already exists; Put is the method that updates
        /// an existing entry. With two rows of one name, Get returns whichever one the query yields
        /// first.
        /// </summary>
        public void Insert(string nombre_variable, string valor_variable, string proyecto)
        {
            try
            {
                vgDao.Insert(nombre_variable, valor_variable, proyecto);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
