/*
 * Holds one student's average grades for a given grade type as strings read from a JSON object:
 * five period values plus an annual and a final one. The constructor copies each key into its
 * property, and getPromedioByPeriodo hands the values back by period number, turning an absent
 * value into an empty string.
 */
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class CalificacionesPromedios2
    {
        
        /// <summary>
        /// Keys of the JSON object, one per string property; JSON_ANUAL fills Anual, which
        /// getPromedioByPeriodo has no case for.
        /// </summary>
        public const string JSON_P1 = "p1";
        public const string JSON_P2 = "p2";
        public const string JSON_P3 = "p3";
        public const string JSON_P4 = "p4";
        public const string JSON_P5 = "p5";
        public const string JSON_ANUAL = "anual";
        public const string JSON_FINAL = "final";

        public CalificacionesPromedios2() { }

        /// <summary>
        /// idAlumno and tipoCalificacion come from the caller and every other property comes from
        /// json. A string cast of a missing key yields null rather than throwing, so absent periods
        /// simply stay null, while a null json throws on the first SelectToken after the two caller
        /// values are set.
        /// </summary>
        public CalificacionesPromedios2(JObject json, int idAlumno, string tipoCalificacion)
        {
            this.IdAlumno = idAlumno;
            this.TipoCalificacion = tipoCalificacion;
            this.P1 = (string)json.SelectToken(JSON_P1);
            this.P2 = (string)json.SelectToken(JSON_P2);
            this.P3 = (string)json.SelectToken(JSON_P3);
            this.P4 = (string)json.SelectToken(JSON_P4);
            this.P5 = (string)json.SelectToken(JSON_P5);
            this.Anual = (string)json.SelectToken(JSON_ANUAL);
            this.Final = (string)json.SelectToken(JSON_FINAL);
        }

        public int IdAlumno { get; set; }

        public string TipoCalificacion { get; set; }

        public string P1 { get; set; }

        public string P2 { get; set; }

        public string P3 { get; set; }

        public string P4 { get; set; }

        public string P5 { get; set; }

        public string Anual { get; set; }

        public string Final { get; set; }


        /// <summary>
        /// Period 0 selects Final and 1 to 5 select P1 to P5; a null value and any other number,
        /// such as 6 or -1, come back as "", so callers never receive null. Example: periodo 3 with
        /// P3 unset returns "", and with P3 set to "6.2" it returns "6.2".
        /// </summary>
        public string getPromedioByPeriodo(int periodo)
        {
            switch (periodo)
            {
                case 0: //final
                    {
                        if (Final != null)
                        {
                            return Final;
                        }
                        else
                        {
                            return "";
                        }
                    }
                case 1:
                    {
                        if (P1 != null)
                        {
                            return P1;
                        }
                        else
                        {
                            return "";
                        }
                    }
                case 2:
                    {
                        if (P2 != null)
                        {
                            return P2;
                        }
                        else
                        {
                            return "";
                        }
                    }
                case 3:
                    {
                        if (P3 != null)
                        {
                            return P3;
                        }
                        else
                        {
                            return "";
                        }
                    }
                case 4:
                    {
                        if (P4 != null)
                        {
                            return P4;
                        }
                        else
                        {
                            return "";
                        }
                    }
                case 5:
                    {
                        if (P5 != null)
                        {
                            return P5;
                        }
                        else
                        {
                            return "";
                        }
                    }
                default:
                    {
                        return "";
                    }
            }
        }
    }
}
