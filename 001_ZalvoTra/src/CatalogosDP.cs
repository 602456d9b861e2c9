/*
 * Models one catalogue option and turns a catalogue JSON object into a list of options.
 * parserCatalogo reads tag and es_enriquecible once and copies both onto one CatalogosDP for each
 * entry in lista, each with its own opcion. CatalogoDPDAO stores these rows and fetches them back
 * by tag.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using SQLite;

namespace ZalvoTra
{

    // ReSharper disable once InconsistentNaming
    public class CatalogosDP
    {
        public const string JSON_TAG = "tag";
        public const string JSON_ENRIQUECIBLE = "es_enriquecible";
        public const string JSON_OPCION = "opcion";
        public static string TEXT_OTHER = "Otro...";
        public static string TAG_ENFERMEDADES = "enfermedad";
        public static string TAG_VACUNAS = "vacuna";
        public static string TAG_ALERGIAS = "tipoalergia";


        public CatalogosDP()
        {

        }

        public string Tag { get; set; }
        public int EsEnriquecible { get; set; }
        public string Opcion { get; set; }

        /// <summary>
        /// [Ignore] keeps this flag out of the SQLite table, so it is lost when an option is saved
        /// and read back.
        /// </summary>
        [Ignore]
        public bool isOtherOpt { get; set; }

        public static List<CatalogosDP> parserCatalogo(JObject json)
        {
            List<CatalogosDP> catalog = new List<CatalogosDP>();

            string tag = "";
            int esEnriquecible = 0;

            try
            {
                // A missing tag key casts to null, not "". Only a cast that throws is swallowed,
                // leaving "".
                tag = (string)json[JSON_TAG];
            }
            catch { }

            try
            {
                // A failed int cast, which includes a missing or null key, is swallowed and leaves
                // 0.
                esEnriquecible = (int)json[JSON_ENRIQUECIBLE];
            }
            catch { }

            // A missing or null lista returns an empty list. A present lista must be an array
            // whose elements are objects, or the casts here throw.
            if (json.ContainsKey("lista") && json.GetValue("lista").Type != JTokenType.Null)
            {
                foreach (JObject optionJson in ((JArray)json.SelectToken("lista")).Children())
                {
                    string opcion = "";

                    try
                    {
                        opcion = (string)optionJson[JSON_OPCION];
                    }
                    catch { }

                    CatalogosDP item = new CatalogosDP();
                    // Example:
                    // {"tag":"t","es_enriquecible":1,"lista":[{"opcion":"A"},{"opcion":"B"}]}
                    // gives two items, both with Tag "t" and EsEnriquecible 1, and with Opcion "A"
                    // and "B".
                    item.Tag = tag;
                    item.EsEnriquecible = esEnriquecible;
                    item.Opcion = opcion;
                    catalog.Add(item);
                }
            }

            return catalog;
        }
    }
}
