using System;
using Newtonsoft.Json;
using ZalvoTra.NL;
using ZalvoTra.DAL;


namespace ZalvoTra.AL
{
    public class VariablesGlobalesController
    {

        private VariablesGlobalesDao vgDao;

        /// <summary>
        /// These are public instance fields, not constants; each new instance starts with these
        /// values.
        /// </summary>
        public string VERSION_VALORACION = "version";
        public string VALORAR_APP = "valorar";
        public string VALORACION_MOSTRADA = "true";
        public string CAMBIO_IDIOMA_LOGIN = "false";
        public string CULTURA_SELECCIONADA = "Español (Chile)";
        public string IDIOMA_SELECCIONADO = "es";
        public string PAIS_SELECCIONADO = "CL";

        /// <summary>
        /// constructor de la clase para la administracion de variables globales
        /// </summary>
        public VariablesGlobalesController()
        {
            vgDao = new VariablesGlobalesDao();
        }
      
        /// <summary>
        /// permite obtener el valor de una variable y retorna el valor por defecto en caso de que el valor sea vacío
        /// </summary>
        /// <param name="nombre_variable">Nombre de la variable que se desea obtener</param>
        /// <param name="defValue">valor por defecto en caso de que no tenga valor</param>
        public string GetKey(string nombre_variable, string defValue)
        {
            string tmp = vgDao.Get(nombre_variable);

            // Only an empty string maps to defValue; a null from the DAO is returned as null.
            if (tmp == "")
            {
                return defValue;
            }
            else
            {
                try
                {
                    return tmp;
                }
                catch (Exception e)
                {
                    return defValue;
                }
            }
        }
        /// <summary>
        /// permite obtener el valor de una variable de tipo entero y retorna el valor por defecto en caso de que el valor sea null
        /// </summary>
        /// <param name="nombre_variable">Nombre de la variable que se desea obtener</param>
        /// <param name="defValue">valor por defecto en caso de que no tenga valor</param>
        public int GetInt(string nombre_variable, int defValue)
        {
            string tmp = vgDao.Get(nombre_variable);

            // Only an empty string returns the default here. A null value reaches int.Parse, whose
            // exception is caught, so null also yields defValue.
            if (tmp == "")
            {
                return defValue;
            }

            // Any parse failure returns defValue: "12a" and "3000000000" (beyond int range) both
            // give defValue.
            try
            {
                return int.Parse(tmp);
            }
            catch (Exception e)
            {
                return defValue;
            }
        }

        public long GetLong(string nombre_variable, long defValue)
        {
            string tmp = vgDao.Get(nombre_variable);

            // Null and empty both give defValue. An unparsable or out-of-range value such as
            // "9223372036854775808" also falls back.
            if (string.IsNullOrEmpty(tmp))
            {
                return defValue;
            }

            try
            {
                return long.Parse(tmp);
            }
            catch (Exception e)
            {
                return defValue;
            }
        }

        /// <summary>
        /// permite obtener el valor de una variable de tipo string y retorna el valor por defecto en caso de que el valor sea null
        /// </summary>
        /// <param name="nombre_variable">Nombre de la variable que se desea obtener</param>
        /// <param name="defValue">valor por defecto en caso de que no tenga valor</param>
        public string GetString(string nombre_variable, string defValue)
        {
            string tmp = vgDao.Get(nombre_variable);
            // Null and empty both give defValue, unlike GetKey, which passes null through.
            if (string.IsNullOrEmpty(tmp))
            {
                return defValue;
            }

            return tmp;
        }

        /// <summary>
        /// Permite actualizar o insertar segun corresponda un valor en la base de datos
        /// </summary>
        /// <param name="nombre_variable">nombre de la variable a actualizar o insertar</param>
        /// <param name="valor_variable">valor de la variable a actualizar</param>
        /// <param name="proyecto">proyecto al que pertenece la variable</param>
        public int PutInt(string nombre_variable, string valor_variable, string proyecto)
        {   
            // Any exception from Put is caught and reported as 0, so callers cannot tell a failure
            // from a result of 0.
            try
            {                 
                int tmp = vgDao.Put(nombre_variable, valor_variable, proyecto);
                return tmp;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Same as PutInt: the value is stored as the given string, and failures return 0.
        /// </summary>
        public int PutLong(string nombre_variable, string valor_variable, string proyecto)
        {
            try
            {
                int tmp = vgDao.Put(nombre_variable, valor_variable, proyecto);
                return tmp;
            }
            catch (Exception e)
            {
                return 0;
            }
        }

        /// <summary>
        /// Permite actualizar o insertar segun corresponda un valor en la base de datos
        /// </summary>
        /// <param name="nombre_variable">nombre de la variable a actualizar o insertar</param>
        /// <param name="valor_variable">valor de la variable a actualizar</param>
        /// <param name="proyecto">proyecto al que pertenece la variable</param>
        public int PutString(string nombre_variable, string valor_variable, string proyecto)
        {
            // Unlike PutInt and PutLong, exceptions from Put reach the caller.
            return vgDao.Put(nombre_variable, valor_variable, proyecto);
        }

        public int insert(string nombre_variable, string valor_variable, string proyecto)
        {
            return vgDao.Insert(nombre_variable, valor_variable, proyecto);
        }

    }
}
