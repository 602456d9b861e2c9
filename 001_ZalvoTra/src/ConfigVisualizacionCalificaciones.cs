/*
 * Holds one set of grade display settings as a row type whose properties are ints, apart from the
 * CreatedAt, UpdatedAt and PeriodosVisibles strings. One constructor fills it from a JToken whose
 * keys carry the cal_ prefix. The other fills it from a JObject whose keys are the same text
 * without the prefix. Both read each key on its own and swallow any failure, so a missing or
 * unusable entry leaves only that property at its default while the rest still load. Nivel carries
 * [SQLite.PrimaryKey], so a local table keeps at most one row per Nivel value. Neither constructor
 * sets IdAlumno or PeriodosVisibles.
 */
using Newtonsoft.Json.Linq;
using System;

namespace ZalvoTra
{
    public class ConfigVisualizacionCalificaciones
    {
        /// <summary>
        /// The JToken constructor reads the keys through these cal_ constants, while the JObject
        /// constructor spells the same keys as literals without the prefix. Renaming a key
        /// therefore means editing both places. A mismatch fails silently, because every read sits
        /// behind an empty catch and the property just stays 0.
        /// </summary>
        public const string JSON_NIVEL = "cal_nivel";
        public const string JSON_PUBLICAR = "cal_publicar";
        public const string JSON_PROMEDIOS_GENERALES = "cal_promediosgenerales";
        public const string JSON_DESIGNACION_NOMBRE_INTERNO = "cal_designacion_nombreinterno";
        public const string JSON_DESIGNACION_NOMBRE_OFICIAL = "cal_designacion_nombreoficial";
        public const string JSON_RES_GENERALES_ASIG_PUBLICAR = "cal_resgeneralesasig_publicar";
        public const string JSON_RES_GENERALES_ASIG_MINIMO = "cal_resgeneralesasig_minimo";
        public const string JSON_RES_GENERALES_ASIG_MEDIA = "cal_resgeneralesasig_media";
        /// <summary>
        /// The key text ends in maximo although the property it fills is ResgeneralesAsigMaxima.
        /// The unprefixed literal in the second constructor keeps the same maximo spelling, so
        /// search by the key text rather than the property name.
        /// </summary>
        public const string JSON_RES_GENERALES_ASIG_MAXIMA = "cal_resgeneralesasig_maximo";
        public const string JSON_OPCIONES_HIJAS_DETALLE = "cal_opcioneshijas_detalle";
        public const string JSON_OPCIONES_HIJAS_OCULTAR_PARCIALES_MADRE = "cal_opcioneshijas_ocultarparcialesmadre";
        public const string JSON_CREATED_AT = "cal_created_at";
        public const string JSON_UPDATED_AT = "cal_updated_at";
        public const string JSON_COLUMNAS_ESFUERZO = "cal_columnas_esfuerzo";
        public const string JSON_COLUMNAS_PARCIALES = "cal_columnas_parciales";
        public const string JSON_COLUMNAS_CP = "cal_columnas_cp";
        public const string JSON_COLUMNAS_PPS = "cal_columnas_pps";
        public const string JSON_COLUMNAS_PA = "cal_columnas_pa";
        public const string JSON_COLUMNAS_EX = "cal_columnas_ex";
        public const string JSON_COLUMNAS_EXX = "cal_columnas_exx";
        public const string JSON_COLUMNAS_NF = "cal_columnas_nf";
        public const string JSON_OPCIONES_HIJAS_PONDERACION = "cal_opcioneshijas_ponderacion";
        public const string JSON_OPCIONES_HIJAS_HIJAS_DESPLEGADAS = "cal_opcioneshijas_hijasdesplegadas";
        public const string JSON_DESIGNACION_PROMEDIO_INTERNO = "cal_designacion_promediointerno";
        public const string JSON_DESIGNACION_PROMEDIO_OFICIAL = "cal_designacion_promediooficial";
        public const string JSON_OPCIONES_VISUALIZACION_CALIF_NOTA_NUM = "cal_opcionvisualizacioncalif_notanum";
        public const string JSON_OPCIONES_VISUALIZACION_CALIF_PUNTOS = "cal_opcionvisualizacioncalif_puntos";
        public const string JSON_OPCIONES_VISUALIZACION_CALIF_PORCENTAJE = "cal_opcionvisualizacioncalif_porcentaje";
        public const string JSON_OPCIONES_VISUALIZACION_CALIF_SIMBOLOS = "cal_opcionvisualizacioncalif_simbolos";
        public const string JSON_PERIODOS_VISIBLES = "cal_periodos_visibles";

        /// <summary>
        /// Leaves every int at 0 and every string null. A public parameterless constructor is also
        /// what sqlite-net's generic reads need to build rows of this type.
        /// </summary>
        public ConfigVisualizacionCalificaciones() { }

        /// <summary>
        /// Reads each prefixed key in its own try block, so one failing cast affects only its own
        /// property and later keys still load. A missing key or a JSON null cannot be cast to int
        /// and throws; the exception is swallowed and the property keeps 0. For example,
        /// {"cal_nivel": 2, "cal_publicar": null} yields Nivel 2, Publicar 0 and every other int 0.
        /// Nothing records which keys failed, so a 0 here cannot be told apart from a real 0 sent
        /// in the JSON.
        /// </summary>
        public ConfigVisualizacionCalificaciones(JToken json)
        {

            try
            {
                // Nivel is the SQLite primary key. When cal_nivel is absent the row is keyed 0,
                // and two such configurations would collide on that key when stored.
                Nivel = (int)json[JSON_NIVEL];
            }
            catch (Exception e)
            {

            }
            try
            {
                Publicar = (int)json[JSON_PUBLICAR];
            }
            catch (Exception e)
            {
               
            }

            try
            {
                PromediosGenerales = (int)json[JSON_PROMEDIOS_GENERALES];
            }
            catch (Exception e)
            {

            }
            try
            {
                DesignacionNombreInterno = (int)json[JSON_DESIGNACION_NOMBRE_INTERNO];
            }
            catch (Exception e)
            {

            }
            try
            {
                DesignacionNombreOficial = (int)json[JSON_DESIGNACION_NOMBRE_OFICIAL];
            }
            catch (Exception e)
            {

            }
            try
            {
                ResgeneralesAsigPublicar = (int)json[JSON_RES_GENERALES_ASIG_PUBLICAR];
            }
            catch (Exception e)
            {

            }
            try
            {
                ResgeneralesAsigMinimo = (int)json[JSON_RES_GENERALES_ASIG_MINIMO];
            }
            catch (Exception e)
            {

            }
            try
            {
                ResgeneralesAsigMedia = (int)json[JSON_RES_GENERALES_ASIG_MEDIA];
            }
            catch (Exception e)
            {

            }
            try
            {
               ResgeneralesAsigMaxima = (int)json[JSON_RES_GENERALES_ASIG_MAXIMA];
            }
            catch (Exception e)
            {

            }
            try
            {
               OpcionesHijasDetalle = (int)json[JSON_OPCIONES_HIJAS_DETALLE];
            }
            catch (Exception e)
            {

            }
            try
            {
                OpcionesHijasOcultarParcialesMadre = (int)json[JSON_OPCIONES_HIJAS_OCULTAR_PARCIALES_MADRE];
            }
            catch (Exception e)
            {

            }
            // These two reads sit outside any try block. A missing key just gives null, because
            // casting an absent token to string returns null instead of throwing. If json itself
            // is null, every int read above fails into its empty catch, and this line is the first
            // to throw out of the constructor. Callers must therefore pass a non-null token.
            CreatedAt = (string)json[JSON_CREATED_AT];
            UpdatedAt = (string)json[JSON_UPDATED_AT];
            try
            {
                ColumnasEsfuerzo = (int)json[JSON_COLUMNAS_ESFUERZO];
            }
            catch (Exception e)
            {

            }
            try
            {
               ColumnasParciales = (int)json[JSON_COLUMNAS_PARCIALES];
            }
            catch (Exception e)
            {

            }
            try
            {
                ColumnasCp = (int)json[JSON_COLUMNAS_CP];
            }
            catch (Exception e)
            {

            }
            try
            {
                ColumnasPps = (int)json[JSON_COLUMNAS_PPS];
            }
            catch (Exception e)
            {

            }
            try
            {
                ColumnasPa = (int)json[JSON_COLUMNAS_PA];
            }
            catch (Exception e)
            {

            }
            try
            {
               ColumnasEx = (int)json[JSON_COLUMNAS_EX];
            }
            catch (Exception e)
            {

            }
            try
            {
                ColumnasExx = (int)json[JSON_COLUMNAS_EXX];
            }
            catch (Exception e)
            {

            }
            try
            {
                ColumnasNf = (int)json[JSON_COLUMNAS_NF];
            }
            catch (Exception e)
            {

            }
            try
            {
                OpcionesHijasPonderacion = (int)json[JSON_OPCIONES_HIJAS_PONDERACION];
            }
            catch (Exception e)
            {

            }
            try
            {
                OpcionesHijasHijasDesplegadas = (int)json[JSON_OPCIONES_HIJAS_HIJAS_DESPLEGADAS];
            }
            catch (Exception e)
            {

            }
            try
            {
                DesignacionPromedioInterno = (int)json[JSON_DESIGNACION_PROMEDIO_INTERNO];
            }
            catch (Exception e)
            {

            }
            try
            {
                DesignacionPromedioOficial = (int)json[JSON_DESIGNACION_PROMEDIO_OFICIAL];
            }
            catch (Exception e)
            {

            }
            try
            {
               OpcionesVisualizacionCalifNotaNum = (int)json[JSON_OPCIONES_VISUALIZACION_CALIF_NOTA_NUM];
            }
            catch (Exception e)
            {

            }
            try
            {
                OpcionesVisualizacionCalifPuntos = (int)json[JSON_OPCIONES_VISUALIZACION_CALIF_PUNTOS];
            }
            catch (Exception e)
            {

            }
            try
            {
               OpcionesVisualizacionCalifPorcentaje = (int)json[JSON_OPCIONES_VISUALIZACION_CALIF_PORCENTAJE];
            }
            catch (Exception e)
            {

            }
            try
            {
                OpcionesVisualizacionCalifSimbolos = (int)json[JSON_OPCIONES_VISUALIZACION_CALIF_SIMBOLOS];
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Fills the same properties as the JToken constructor, reading keys without the cal_
        /// prefix, each in its own try with an empty catch. Here CreatedAt and UpdatedAt are
        /// guarded too. A null json therefore produces an object with every int at 0 and both
        /// timestamps null instead of throwing. For {"nivel": 4}, only Nivel becomes 4 and
        /// everything else keeps its default.
        /// </summary>
        public ConfigVisualizacionCalificaciones(JObject json, int numero)
        {
            try
            {
                Nivel = (int)json["nivel"];
            }
            catch { }
            try
            {
                Publicar = (int)json["publicar"];
            }
            catch { }
            try
            {
                PromediosGenerales = (int)json["promediosgenerales"];
            }
            catch { }
            try
            {
                DesignacionNombreInterno = (int)json["designacion_nombreinterno"];
            }
            catch { }
            try
            {
                DesignacionNombreOficial = (int)json["designacion_nombreoficial"];
            }
            catch { }
            try
            {
                ResgeneralesAsigPublicar = (int)json["resgeneralesasig_publicar"];
            }
            catch { }
            try
            {
                ResgeneralesAsigMinimo = (int)json["resgeneralesasig_minimo"];
            }
            catch { }
            try
            {
                ResgeneralesAsigMedia = (int)json["resgeneralesasig_media"];
            }
            catch { }
            try
            {
                ResgeneralesAsigMaxima = (int)json["resgeneralesasig_maximo"];
            }
            catch { }
            try
            {
                OpcionesHijasDetalle = (int)json["opcioneshijas_detalle"];
            }
            catch { }
            try
            {
                OpcionesHijasOcultarParcialesMadre = (int)json["opcioneshijas_ocultarparcialesmadre"];
            }
            catch { }
            // Unlike the other constructor, the timestamp reads are guarded. A value that cannot
            // be turned into a string leaves CreatedAt null, and the remaining keys still load.
            try
            {
                CreatedAt = (string)json["created_at"];
            }
            catch { }
            try
            {
                UpdatedAt = (string)json["updated_at"];
            }
            catch { }
            try
            {
                ColumnasEsfuerzo = (int)json["columnas_esfuerzo"];
            }
            catch { }
            try
            {
                ColumnasParciales = (int)json["columnas_parciales"];
            }
            catch { }
            try
            {
                ColumnasCp = (int)json["columnas_cp"];
            }
            catch { }
            try
            {
                ColumnasPps = (int)json["columnas_pps"];
            }
            catch { }
            try
            {
                ColumnasPa = (int)json["columnas_pa"];
            }
            catch { }
            try
            {
                ColumnasEx = (int)json["columnas_ex"];
            }
            catch { }
            try
            {
                ColumnasExx = (int)json["columnas_exx"];
            }
            catch { }
            try
            {
                ColumnasNf = (int)json["columnas_nf"];
            }
            catch { }
            try
            {
                OpcionesHijasPonderacion = (int)json["opcioneshijas_ponderacion"];
            }
            catch { }
            try
            {
                OpcionesHijasHijasDesplegadas = (int)json["opcioneshijas_hijasdesplegadas"];
            }
            catch { }
            try
            {
                DesignacionPromedioInterno = (int)json["designacion_promediointerno"];
            }
            catch { }
            try
            {
                DesignacionPromedioOficial = (int)json["designacion_promediooficial"];
            }
            catch { }
            try
            {
                OpcionesVisualizacionCalifNotaNum = (int)json["opcionvisualizacioncalif_notanum"];
            }
            catch { }
            try
            {
                OpcionesVisualizacionCalifPuntos = (int)json["opcionvisualizacioncalif_puntos"];
            }
            catch { }
            try
            {
                OpcionesVisualizacionCalifPorcentaje = (int)json["opcionvisualizacioncalif_porcentaje"];
            }
            catch { }
            try
            {
                OpcionesVisualizacionCalifSimbolos = (int)json["opcionvisualizacioncalif_simbolos"];
            }
            catch { }
        }


        //solo sirve para guardar localmente, no tiene ningun valor
        [SQLite.PrimaryKey]
        public int Nivel { get; set; }
        //SE USA
        public int IdAlumno { get; set; }
        public int Publicar { get; set; }
        public int PromediosGenerales { get; set; }
        public int DesignacionNombreInterno { get; set; }
        public int DesignacionNombreOficial { get; set; }
        public int ResgeneralesAsigPublicar { get; set; }
        public int ResgeneralesAsigMinimo { get; set; }
        public int ResgeneralesAsigMedia { get; set; }
        public int ResgeneralesAsigMaxima { get; set; }
        public int OpcionesHijasDetalle { get; set; }
        public int OpcionesHijasOcultarParcialesMadre { get; set; }
        /// <summary>
        /// CreatedAt and UpdatedAt keep the JSON text as received. Nothing here parses them as
        /// dates, so any ordering done on them is string ordering.
        /// </summary>
        public string CreatedAt { get; set; }
        public string UpdatedAt { get; set; }
        public int ColumnasEsfuerzo { get; set; }
        public int ColumnasParciales { get; set; }
        public int ColumnasCp { get; set; }
        public int ColumnasPps { get; set; }
        public int ColumnasPa { get; set; }
        public int ColumnasEx { get; set; }
        public int ColumnasExx { get; set; }
        public int ColumnasNf { get; set; }
        public int OpcionesHijasPonderacion { get; set; }
        public int OpcionesHijasHijasDesplegadas { get; set; }
        public int DesignacionPromedioInterno { get; set; }
        public int DesignacionPromedioOficial { get; set; }
        public int OpcionesVisualizacionCalifNotaNum { get; set; }
        public int OpcionesVisualizacionCalifPuntos { get; set; }
        public int OpcionesVisualizacionCalifPorcentaje { get; set; }
        public int OpcionesVisualizacionCalifSimbolos { get; set; }
        /// <summary>
        /// Neither constructor assigns this property. It stays null on objects built from JSON and
        /// holds a value only when set afterwards or filled as a column by sqlite-net.
        /// </summary>
        public string PeriodosVisibles { get; set; }
    }
}
