/*
 * Stores named text settings as VariablesGlobales rows in a Realm opened when the DAO is built.
 * Get looks a name up and returns the first match's value, or the empty string when there is none.
 * Put checks VariableGlobalExiste and then either adds a row or rewrites the existing value inside
 * a write transaction. Insert always adds a row, and every lookup compares names exactly.
 */
using System;
using System.Linq;
using Realms;
using ZalvoTra.ModelsRealm;

namespace ZalvoTra.DataRealm
{
    public class VariablesGlobalesDAO
    {
        /// <summary>
        /// Held for the DAO's whole lifetime; a Realm instance is bound to the thread that opened
        /// it.
        /// </summary>
        Realm realm;

        public VariablesGlobalesDAO()
        {
            realm = ConfiguracionDAO.ConfiguracionRealm();
        }

        public string Get(string nombre_variable)
        {
            IQueryable<ModelsRealm.VariablesGlobales> lista = realm.All<ModelsRealm.VariablesGlobales>();
            
            // First() throws when nothing matches, and the catch maps that, or any other query
            // error, to "".
            try
            {
                // Retorno el primero porque solo deberia haber uno
                return lista.Where(v => v.Nombre_Variable == nombre_variable).First().Valor_Variable;
            }
            catch (Exception ex)
            {
                // Si no existe la variable global, retorno vacio
                return "";
            }
        }

        /// <summary>
        /// Realm exceptions are not caught here, so they reach the controller's Put methods, which
        /// catch them.
        /// </summary>
        public int Put (string nombre_variable, string valor_variable, string proyecto)
        {
            // Si la variable no existe, la creo, si existe la actualizo
            if (!VariableGlobalExiste(nombre_variable))
            {
                realm.Write(() =>
                {
                    var newVariableGlobal = new ModelsRealm.VariablesGlobales();

                    newVariableGlobal.Nombre_Variable = nombre_variable;
                    newVariableGlobal.Valor_Variable = valor_variable;
                    newVariableGlobal.Proyecto = proyecto;

                    realm.Add(newVariableGlobal);
                });
            }
            else
            {
                // Fetched before the write and changed inside Write, because a managed object's
                // properties may only be set within a write transaction; Proyecto keeps its
                // original value.
                var variableGlobal = realm.All<ModelsRealm.VariablesGlobales>().Where(v => v.Nombre_Variable == nombre_variable).First();
                realm.Write(() =>
                {
                    variableGlobal.Valor_Variable = valor_variable;
                    realm.Add(variableGlobal);
                });
            }

            // Retorno la cantidad de variables globales para ver si funciono el put
            return realm.All<ModelsRealm.VariablesGlobales>().Count();
        }

        public void Insert(string nombre_variable, string valor_variable, string proyecto)
        {
            realm.Write(() =>
            {
                var newVariableGlobal = new ModelsRealm.VariablesGlobales();

                newVariableGlobal.Nombre_Variable = nombre_variable;
                newVariableGlobal.Valor_Variable = valor_variable;
                newVariableGlobal.Proyecto = proyecto;

                realm.Add(newVariableGlobal);
            });
        }

        public bool VariableGlobalExiste (string nombre_variable)
        {
            IQueryable<ModelsRealm.VariablesGlobales> lista = realm.All<ModelsRealm.VariablesGlobales>();

            // Counts every match, so any count above zero, including duplicates left by Insert,
            // means the name exists.
            if (lista.Where(v => v.Nombre_Variable == nombre_variable).Count() > 0)
            {
                return true;
            }

            return false;
        }
    }
}
