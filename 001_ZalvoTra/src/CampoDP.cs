// Clase para recibir y manipular información de los Campos de Datos Personales.

using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using SQLite;

namespace ZalvoTra
{

    public class CampoDP
	{
		// NAME CAMPOS DEL JSON
		public const string JSON_ALIAS = "alias";
		public const string JSON_TAG = "tag";
		public const string JSON_ID_GRUPO = "idgrupo";
		public const string JSON_ID_NIVEL = "idnivel";
		public const string JSON_ORDEN = "orden";
		public const string JSON_NO_EDITABLE = "no_editable";
		public const string JSON_ID_PERSONA = "idpersona";
		public const string JSON_VALOR = "valor";
		public const string JSON_TIPO = "tipo";
		public const string JSON_DESC_GRUPO = "desc_grupo";
		public const string JSON_REPLICABLE = "replicable";

		//VALOR PARA INDICAR UN STATUS DE ALUMNO O FAMILIA
		public const string INHABILIDAD_UNDEFINED = "";
		/// <summary>
		/// The status values are kept as strings, not ints, so callers must compare them as text.
		/// </summary>
		public const string INHABILIDAD_YES = "2";
		public const string INHABILIDAD_NO = "1";

        /// <summary>
        /// These match the text that bool.ToString() produces, with a leading capital.
        /// </summary>
        public const string FROM_API_COLACION_YES = "True";
        public const string FROM_API_COLACION_NO = "False";

        /// <summary>
        /// Writes the same keys the JObject constructor reads, so the two round-trip. A null string
        /// property is written as JSON null, which the constructor reads back as "". newValue,
        /// otherNewValue, opts and the UI flags are not written.
        /// </summary>
        public JObject toJson()
        {
            return new JObject
            {
				{JSON_ALIAS, this.Alias},
				{JSON_TAG, this.Tag},
				{JSON_ID_GRUPO, this.IdGrupo},
				{JSON_ID_NIVEL, this.IdNivel},
				{JSON_ORDEN, this.Orden},
				{JSON_NO_EDITABLE, this.No_Editable},
				{JSON_ID_PERSONA, this.IdPersona},
				{JSON_VALOR, this.Valor},
				{JSON_TIPO, this.Tipo},
                {JSON_DESC_GRUPO, this.Desc_Grupo},
                {JSON_REPLICABLE, this.Replicable}
            };
        }

        /// <summary>
        /// Same output as toJson(), except that valor carries the given value. Valor itself is left
        /// unchanged.
        /// </summary>
        public JObject toJson(string value)
        {
            return new JObject
            {
				{JSON_ALIAS, this.Alias},
				{JSON_TAG, this.Tag},
				{JSON_ID_GRUPO, this.IdGrupo},
				{JSON_ID_NIVEL, this.IdNivel},
				{JSON_ORDEN, this.Orden},
				{JSON_NO_EDITABLE, this.No_Editable},
				{JSON_ID_PERSONA, this.IdPersona},
                {JSON_VALOR, value},
				{JSON_TIPO, this.Tipo},
                {JSON_DESC_GRUPO, this.Desc_Grupo},
                {JSON_REPLICABLE, this.Replicable},
            };
        }


        public bool isEditable()
        {
            // Any value other than 0 counts as not editable, so 2 behaves like 1.
            return No_Editable == 0;
        }

        public void setEditable(bool editable)
        {
            // The setter only ever stores 0 or 1.
            No_Editable = editable == true ? 0 : 1;
        }

        public bool mustShowEditable()
        {
            // Exact, case-sensitive comparison: Tipo "Text" returns false.
            return Tipo == "text" && (Desc_Grupo == "obligatorios_alumno" || Desc_Grupo == "obligatorios_relfam");
        }

        /// <summary>
        /// Leaves every property at its type default, so strings are null here, whereas the JObject
        /// constructor sets them to "".
        /// </summary>
        public CampoDP()
        {

        }

        /// <summary>
        /// For each key, a missing key or a JSON null gives the default ("" for strings, 0 for
        /// ints, false for Replicable). A present value is cast, and a value the cast cannot
        /// convert throws. For example, {"orden":null} gives Orden 0, while {"orden":"x"} throws. A
        /// null json throws before any property is set.
        /// </summary>
        public CampoDP(JObject json)
        {
            if (json.ContainsKey(JSON_ALIAS) && json.GetValue(JSON_ALIAS).Type != JTokenType.Null)
            {
                this.Alias = (string)json[JSON_ALIAS];
            }
            else
            {
                this.Alias = "";
            }

            if (json.ContainsKey(JSON_TAG) && json.GetValue(JSON_TAG).Type != JTokenType.Null)
            {
                this.Tag = (string)json[JSON_TAG];
            }
            else
            {
                this.Tag = "";
            }

            if (json.ContainsKey(JSON_ID_GRUPO) && json.GetValue(JSON_ID_GRUPO).Type != JTokenType.Null)
            {
                this.IdGrupo = (int)json[JSON_ID_GRUPO];
            }
            else
            {
                this.IdGrupo = 0;
            }

            if (json.ContainsKey(JSON_ID_NIVEL) && json.GetValue(JSON_ID_NIVEL).Type != JTokenType.Null)
            {
                this.IdNivel = (int)json[JSON_ID_NIVEL];
            }
            else
            {
                this.IdNivel = 0;
            }

			if (json.ContainsKey(JSON_ORDEN) && json.GetValue(JSON_ORDEN).Type != JTokenType.Null)
            {
                this.Orden = (int)json[JSON_ORDEN];
            }
            else
            {
                this.Orden = 0;
            }

            if (json.ContainsKey(JSON_NO_EDITABLE) && json.GetValue(JSON_NO_EDITABLE).Type != JTokenType.Null)
            {
                // A missing no_editable leaves 0, so the field defaults to editable.
                this.No_Editable = (int)json[JSON_NO_EDITABLE];
            }
            else
            {
                this.No_Editable = 0;
            }

            if (json.ContainsKey(JSON_ID_PERSONA) && json.GetValue(JSON_ID_PERSONA).Type != JTokenType.Null)
            {
                this.IdPersona = (int)json[JSON_ID_PERSONA];
            }
            else
            {
                this.IdPersona = 0;
            }

            if (json.ContainsKey(JSON_VALOR) && json.GetValue(JSON_VALOR).Type != JTokenType.Null)
            {
                this.Valor = (string)json[JSON_VALOR];
            }
            else
            {
                this.Valor = "";
            }

            if (json.ContainsKey(JSON_TIPO) && json.GetValue(JSON_TIPO).Type != JTokenType.Null)
            {
                this.Tipo = (string)json[JSON_TIPO];
            }
            else
            {
                this.Tipo = "";
            }

            if (json.ContainsKey(JSON_DESC_GRUPO) && json.GetValue(JSON_DESC_GRUPO).Type != JTokenType.Null)
            {
                this.Desc_Grupo = (string)json[JSON_DESC_GRUPO];
            }
            else
            {
                this.Desc_Grupo = "";
            }

            if (json.ContainsKey(JSON_REPLICABLE) && json.GetValue(JSON_REPLICABLE).Type != JTokenType.Null)
            {
                this.Replicable = (bool)json[JSON_REPLICABLE];
            }
            else
            {
                this.Replicable = false;
            }

            // Only txtEditable is reset here. newValue, otherNewValue, opts, showOtherTxt and
            // disableTxt keep their defaults (null or false).
            this.txtEditable = false;

        }

        public string Alias { get; set; }
        public string Tag { get; set; }
        public int IdGrupo { get; set; }
        public int IdNivel { get; set; }
		public int Orden { get; set; }
        public int No_Editable { get; set; }
        public int IdPersona { get; set; }
        public string Valor { get; set; }
        public string Tipo { get; set; }
        public string Desc_Grupo { get; set; }
        /// <summary>
        /// Not filled by the JObject constructor and not written by either toJson.
        /// </summary>
        public string newValue { get; set; }
        public bool Replicable { get; set; }
        public string otherNewValue { get; set; }

        /// <summary>
        /// [Ignore] keeps the option list out of the SQLite table, so it must be filled again after
        /// a row is read.
        /// </summary>
        [Ignore]
        public List<CatalogosDP> opts { get; set; }

        public bool txtEditable { get; set; }

        public bool showOtherTxt { get; set; }

        public bool disableTxt { get; set; }


    }
}
