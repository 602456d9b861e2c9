/*
 * Maps one JSON object of grade data into a flat row of properties, then serves those properties
 * back by numeric slot. The constructor stores the caller's student id, period and grade type, and
 * reads every other value from the JObject with SelectToken, using the JSON_* key constants and
 * literal keys for the coefficients. Each of the fourteen numbered slots has a score, origin,
 * color, date, weight, coefficient and name. The get* switch methods turn a slot number 1 to 14
 * into the matching property, and the count and position methods walk those slots in order. The
 * static INDEX_MAXIMO_PARCIALES bounds those walks and sizes the array from getParciales, and
 * PERIODO_RESUMEN is the period value that getPromedio and getColorPromedio send to Nf and
 * ColorNf.
 */
using System;
using Newtonsoft.Json.Linq;
namespace ZalvoTra
{
	public class CalificacionesRow
	{
		/// <summary>
		/// Period value 0. getPromedio and getColorPromedio map period 0 to Nf and ColorNf rather
		/// than to a numbered period average. It is a mutable static field, not a const, so any
		/// assignment to it changes it for every instance and every caller.
		/// </summary>
		public static int PERIODO_RESUMEN = 0;
		/// <summary>
		/// Upper bound for every slot walk in this class and the length of the array built by
		/// getParciales. It is a mutable static shared by all rows. getParciales writes array
		/// indexes 0 through 13, so a value below 14 makes that method throw
		/// IndexOutOfRangeException. A value above 14 only adds loop iterations that reach the
		/// default branches (null or 0), and those are never counted.
		/// </summary>
		public static int INDEX_MAXIMO_PARCIALES = 14;
		/// <summary>
		/// JSON property names read by the constructor through SelectToken. None contains a dot or
		/// bracket, so each resolves as a single top-level property of the object passed in.
		/// </summary>
		public const string JSON_ID_ASIGNATURA = "idasignatura";
		public const string JSON_CODIGO_PORCENTAJE_COEF = "codigo_porcentaje_coef";
		public const string JSON_NOMBRE_OFICIAL = "nombreoficial";
		public const string JSON_NOMBRE_INTERNO = "nombreinterno";
		public const string JSON_INCIDE_PROM_OFICIAL = "incidepromoficial";
		public const string JSON_INCIDE_PROM_INTERNO = "incideprominterno";
		public const string JSON_ORDEN_GENERAL = "ordengeneral";
		public const string JSON_ES_MADRE = "esmadre";
		public const string JSON_ES_HIJA = "eshija";
		public const string JSON_DESPLEGAR_ESFUERZO = "desplegaresfuerzo";
		public const string JSON_DESPLEGAR_EXPA= "desplegarexpa";
		public const string JSON_DESPLEGAR_EXX = "desplegarexx";
		public const string JSON_DESPLEGAR_CP= "desplegarcp";
		public const string JSON_PONDERACION = "desplegarpond";
		/// <summary>
		/// Keys for the fourteen slot scores. Slot n here lines up with OrigenParcialn,
		/// ColorParcialn, fechaParcialn, ponderacionn, coeficienten and nombren, and every get*
		/// method relies on that shared numbering.
		/// </summary>
		public const string JSON_PARCIAL_1 = "parcial1";
		public const string JSON_PARCIAL_2 = "parcial2";
		public const string JSON_PARCIAL_3 = "parcial3";
		public const string JSON_PARCIAL_4 = "parcial4";
		public const string JSON_PARCIAL_5 = "parcial5";
		public const string JSON_PARCIAL_6 = "parcial6";
		public const string JSON_PARCIAL_7 = "parcial7";
		public const string JSON_PARCIAL_8 = "parcial8";
		public const string JSON_PARCIAL_9 = "parcial9";
		public const string JSON_PARCIAL_10 = "parcial10";
		public const string JSON_PARCIAL_11 = "parcial11";
		public const string JSON_PARCIAL_12 = "parcial12";
		public const string JSON_PARCIAL_13 = "parcial13";
		public const string JSON_PARCIAL_14 = "parcial14";
		/// <summary>
		/// Keys for the per-slot origin codes, read as ints. A slot whose origin stays 0 is skipped
		/// by countOrigenes and getParcialIndexFromOrigen.
		/// </summary>
		public const string JSON_ORIGEN_PARCIAL_1 = "origenparcial1";
		public const string JSON_ORIGEN_PARCIAL_2 = "origenparcial2";
		public const string JSON_ORIGEN_PARCIAL_3 = "origenparcial3";
		public const string JSON_ORIGEN_PARCIAL_4 = "origenparcial4";
		public const string JSON_ORIGEN_PARCIAL_5 = "origenparcial5";
		public const string JSON_ORIGEN_PARCIAL_6 = "origenparcial6";
		public const string JSON_ORIGEN_PARCIAL_7 = "origenparcial7";
		public const string JSON_ORIGEN_PARCIAL_8 = "origenparcial8";
		public const string JSON_ORIGEN_PARCIAL_9 = "origenparcial9";
		public const string JSON_ORIGEN_PARCIAL_10 = "origenparcial10";
		public const string JSON_ORIGEN_PARCIAL_11 = "origenparcial11";
		public const string JSON_ORIGEN_PARCIAL_12 = "origenparcial12";
		public const string JSON_ORIGEN_PARCIAL_13 = "origenparcial13";
		public const string JSON_ORIGEN_PARCIAL_14 = "origenparcial14";
		/// <summary>
		/// Keys for the per-slot color strings returned by getColorParcial.
		/// </summary>
		public const string JSON_COLOR_PARCIAL_1 = "colorparcial1";
		public const string JSON_COLOR_PARCIAL_2 = "colorparcial2";
		public const string JSON_COLOR_PARCIAL_3 = "colorparcial3";
		public const string JSON_COLOR_PARCIAL_4 = "colorparcial4";
		public const string JSON_COLOR_PARCIAL_5 = "colorparcial5";
		public const string JSON_COLOR_PARCIAL_6 = "colorparcial6";
		public const string JSON_COLOR_PARCIAL_7 = "colorparcial7";
		public const string JSON_COLOR_PARCIAL_8 = "colorparcial8";
		public const string JSON_COLOR_PARCIAL_9 = "colorparcial9";
		public const string JSON_COLOR_PARCIAL_10 = "colorparcial10";
		public const string JSON_COLOR_PARCIAL_11 = "colorparcial11";
		public const string JSON_COLOR_PARCIAL_12 = "colorparcial12";
		public const string JSON_COLOR_PARCIAL_13 = "colorparcial13";
		public const string JSON_COLOR_PARCIAL_14 = "colorparcial14";
		/// <summary>
		/// Keys for the per-slot date strings, kept as text and parsed only by thereIsNewContent
		/// with DateTime.Parse.
		/// </summary>
		public const string JSON_FECHA_PARCIAL_1 = "fechaparcial1";
		public const string JSON_FECHA_PARCIAL_2 = "fechaparcial2";
		public const string JSON_FECHA_PARCIAL_3 = "fechaparcial3";
		public const string JSON_FECHA_PARCIAL_4 = "fechaparcial4";
		public const string JSON_FECHA_PARCIAL_5 = "fechaparcial5";
		public const string JSON_FECHA_PARCIAL_6 = "fechaparcial6";
		public const string JSON_FECHA_PARCIAL_7 = "fechaparcial7";
		public const string JSON_FECHA_PARCIAL_8 = "fechaparcial8";
		public const string JSON_FECHA_PARCIAL_9 = "fechaparcial9";
		public const string JSON_FECHA_PARCIAL_10 = "fechaparcial10";
		public const string JSON_FECHA_PARCIAL_11 = "fechaparcial11";
		public const string JSON_FECHA_PARCIAL_12 = "fechaparcial12";
		public const string JSON_FECHA_PARCIAL_13 = "fechaparcial13";
		public const string JSON_FECHA_PARCIAL_14 = "fechaparcial14";
		/// <summary>
		/// Keys for the per-slot weights, kept as strings. JSON_PONDERACION above is a different
		/// key: it feeds the int DesplegarPond, not any numbered weight.
		/// </summary>
		public const string JSON_PONDERACION_1 = "ponderacion1";
		public const string JSON_PONDERACION_2 = "ponderacion2";
		public const string JSON_PONDERACION_3 = "ponderacion3";
		public const string JSON_PONDERACION_4 = "ponderacion4";
		public const string JSON_PONDERACION_5 = "ponderacion5";
		public const string JSON_PONDERACION_6 = "ponderacion6";
		public const string JSON_PONDERACION_7 = "ponderacion7";
		public const string JSON_PONDERACION_8 = "ponderacion8";
		public const string JSON_PONDERACION_9 = "ponderacion9";
		public const string JSON_PONDERACION_10 = "ponderacion10";
		public const string JSON_PONDERACION_11 = "ponderacion11";
		public const string JSON_PONDERACION_12 = "ponderacion12";
		public const string JSON_PONDERACION_13 = "ponderacion13";
		public const string JSON_PONDERACION_14 = "ponderacion14";
		/// <summary>
		/// Keys for the per-slot names. A non-null name is what countNombreSinParcial and the
		/// name-based position methods count.
		/// </summary>
		public const string JSON_NOMBRE_1 = "nombre1";
		public const string JSON_NOMBRE_2 = "nombre2";
		public const string JSON_NOMBRE_3 = "nombre3";
		public const string JSON_NOMBRE_4 = "nombre4";
		public const string JSON_NOMBRE_5 = "nombre5";
		public const string JSON_NOMBRE_6 = "nombre6";
		public const string JSON_NOMBRE_7 = "nombre7";
		public const string JSON_NOMBRE_8 = "nombre8";
		public const string JSON_NOMBRE_9 = "nombre9";
		public const string JSON_NOMBRE_10 = "nombre10";
		public const string JSON_NOMBRE_11 = "nombre11";
		public const string JSON_NOMBRE_12 = "nombre12";
		public const string JSON_NOMBRE_13 = "nombre13";
		public const string JSON_NOMBRE_14 = "nombre14";
		/// <summary>
		/// Keys for the summary values. These, along with the color, date, effort, G and nombres
		/// keys below, are read without try blocks, so a failing cast on any of them leaves the
		/// constructor by exception.
		/// </summary>
		public const string JSON_PF  = "pf";
		public const string JSON_CP  = "cp";
		public const string JSON_P1 = "p1";
		public const string JSON_P2 = "p2";
		public const string JSON_P3 = "p3";
		public const string JSON_P4 = "p4";
		public const string JSON_P5 = "p5";
		public const string JSON_PA = "pa";
		public const string JSON_EX = "ex";
		public const string JSON_EXX = "exx";
		public const string JSON_NF = "nf";
		/// <summary>
		/// Colors for the summary values. getColorPromedio reaches only ColorNf and ColorP1 to
		/// ColorP5; the rest are read by property.
		/// </summary>
		public const string JSON_COLOR_PF = "colorpf";
		public const string JSON_COLOR_CP = "colorcp";
		public const string JSON_COLOR_P1 = "colorp1";
		public const string JSON_COLOR_P2 = "colorp2";
		public const string JSON_COLOR_P3 = "colorp3";
		public const string JSON_COLOR_P4 = "colorp4";
		public const string JSON_COLOR_P5 = "colorp5";
		public const string JSON_COLOR_PA = "colorpa";
		public const string JSON_COLOR_EX = "colorex";
		public const string JSON_COLOR_EXX = "colorexx";
		public const string JSON_COLOR_NF = "colornf";
		public const string JSON_FECHA_PF = "fechapf";
		public const string JSON_FECHA_CP = "fechacp";
		public const string JSON_FECHA_P1 = "fechap1";
		public const string JSON_FECHA_P2 = "fechap2";
		public const string JSON_FECHA_P3 = "fechap3";
		public const string JSON_FECHA_P4 = "fechap4";
		public const string JSON_FECHA_P5 = "fechap5";
		public const string JSON_FECHA_PA = "fechapa";
		public const string JSON_FECHA_EX = "fechaex";
		public const string JSON_FECHA_EXX = "fechaexx";
		public const string JSON_FECHA_NF = "fechanf";
		/// <summary>
		/// Effort value and its date are stored as strings and are not part of any slot walk.
		/// </summary>
		public const string JSON_ESFUERZO = "esfuerzo";
		public const string JSON_FECHA_ESFUERZO = "fechaesfuerzo";
		public const string JSON_GMIN = "gmin";
		public const string JSON_GPROM = "gprom";
		public const string JSON_GMAX = "gmax";
		public const string JSON_NOMBRES = "nombres";
		/// <summary>
		/// Nivel is the last key read and, like the other int values, is read inside a try block.
		/// </summary>
		public const string JSON_NIVEL = "nivel";

		/// <summary>
		/// Parameterless constructor leaves every int property at 0 and every string at null. These
		/// are the same defaults the JSON constructor keeps for values it cannot read.
		/// </summary>
		public CalificacionesRow ()
		{
		}

		/// <summary>
		/// Builds a row from one JSON object. The three arguments are stored as given, and
		/// everything else comes from json. Int properties are cast from their token inside try
		/// blocks with empty catches: a missing key or a JSON null makes the int conversion throw,
		/// and the property stays 0. The string reads near the end are not guarded. A null json
		/// throws NullReferenceException at the first unguarded read, because the guarded reads
		/// before it swallow the same exception.
		/// </summary>
		public CalificacionesRow (JObject json, int idAlumno, int periodo, string tipoCalificacion)
		{
			IdAlumno = idAlumno;
			Periodo = periodo;
			TipoCalificacion = tipoCalificacion;

			try
			{
				// Both a missing key and a JSON null leave IdAsignatura at 0, so a stored 0 cannot
				// be told apart from an absent id.
				IdAsignatura = (int)json.SelectToken(JSON_ID_ASIGNATURA);
			}
			catch (Exception e) {}

			try
			{
				// Read the same guarded way as the other ints: 0 after any failed cast.
				CodigoPorcentajeCoef = (int)json.SelectToken(JSON_CODIGO_PORCENTAJE_COEF);
			}
			catch (Exception e) {}
			// Name reads are unguarded. A missing key or JSON null yields null rather than an
			// exception, while a key holding an object or array makes the string cast throw out of
			// the constructor.
			NombreOficial = (string)json.SelectToken(JSON_NOMBRE_OFICIAL);
			NombreInterno = (string)json.SelectToken(JSON_NOMBRE_INTERNO);

			try
			{
				IncidePromOficial = (int)json.SelectToken(JSON_INCIDE_PROM_OFICIAL);
			}
			catch (Exception e) {}

			try
			{
				IncidePromInterno = (int)json.SelectToken(JSON_INCIDE_PROM_INTERNO);
			}
			catch (Exception e) {}
			// OrdenGeneral is cast to string rather than int, so a numeric JSON value is kept as
			// its text.
			OrdenGeneral = (string)json.SelectToken(JSON_ORDEN_GENERAL);

			try
			{
				// EsMadre and EsHija are stored as ints, not bools, and hold whatever number the
				// JSON sends, or 0 when absent.
				EsMadre = (int)json.SelectToken(JSON_ES_MADRE);
			}
			catch (Exception e) {}

			try
			{
				EsHija = (int)json.SelectToken(JSON_ES_HIJA);
			}
			catch (Exception e) {}

			try
			{
				// The Desplegar* values are guarded int reads. DesplegarPond, read below, comes
				// from the key JSON_PONDERACION, not from any numbered ponderacion key.
				DesplegarEsfuerzo = (int)json.SelectToken(JSON_DESPLEGAR_ESFUERZO);
			}
			catch (Exception e) {}

			try
			{
				DesplegarExpa = (int)json.SelectToken(JSON_DESPLEGAR_EXPA);
			}
			catch (Exception e) {}

			try
			{
				DesplegarExx = (int)json.SelectToken(JSON_DESPLEGAR_EXX);
			}
			catch (Exception e) {}

			try
			{
				DesplegarCp = (int)json.SelectToken(JSON_DESPLEGAR_CP);
			}
			catch (Exception e) {}

			try
			{
				DesplegarPond = (int)json.SelectToken(JSON_PONDERACION);
			}
			catch (Exception e) {}

			try
			{
				// Slot scores are strings. The try block catches a cast failure, while a missing
				// key or JSON null simply yields null, which countParciales and
				// getParcialIndexFromContinuousPosition treat as an empty slot.
				Parcial1 = (string)json.SelectToken(JSON_PARCIAL_1);
			}
			catch (Exception e) {}

			try
			{
				Parcial2 = (string)json.SelectToken(JSON_PARCIAL_2);
			}
			catch (Exception e) {}

			try
			{
				Parcial3 = (string)json.SelectToken(JSON_PARCIAL_3);
			}
			catch (Exception e) {}

			try
			{
				Parcial4 = (string)json.SelectToken(JSON_PARCIAL_4);
			}
			catch (Exception e) {}

			try
			{
				Parcial5 = (string)json.SelectToken(JSON_PARCIAL_5);
			}
			catch (Exception e) {}

			try
			{
				Parcial6 = (string)json.SelectToken(JSON_PARCIAL_6);
			}
			catch (Exception e) {}

			try
			{
				Parcial7 = (string)json.SelectToken(JSON_PARCIAL_7);
			}
			catch (Exception e) {}

			try
			{
				Parcial8 = (string)json.SelectToken(JSON_PARCIAL_8);
			}
			catch (Exception e) {}

			try
			{
				Parcial9 = (string)json.SelectToken(JSON_PARCIAL_9);
			}
			catch (Exception e) {}

			try
			{
				Parcial10 = (string)json.SelectToken(JSON_PARCIAL_10);
			}
			catch (Exception e) {}

			try
			{
				Parcial11= (string)json.SelectToken(JSON_PARCIAL_11);
			}
			catch (Exception e) {}

			try
			{
				Parcial12= (string)json.SelectToken(JSON_PARCIAL_12);
			}
			catch (Exception e) {}

			try
			{
				Parcial13= (string)json.SelectToken(JSON_PARCIAL_13);
			}
			catch (Exception e) {}

			try
			{
				Parcial14= (string)json.SelectToken(JSON_PARCIAL_14);
			}
			catch (Exception e) {}

			try
			{
				// Origin codes are ints. A 0, whether sent in the JSON or left after a failed
				// read, marks the slot as having no origin for countOrigenes and
				// getParcialIndexFromOrigen.
				OrigenParcial1 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_1);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial2 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_2);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial3 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_3);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial4 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_4);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial5 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_5);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial6 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_6);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial7 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_7);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial8 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_8);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial9 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_9);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial10 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_10);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial11 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_11);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial12 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_12);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial13 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_13);
			}
			catch (Exception e) {}

			try
			{
				OrigenParcial14 = (int)json.SelectToken(JSON_ORIGEN_PARCIAL_14);
			}
			catch (Exception e) {}

			try
			{
				// Colors stay null when absent. getColorParcial returns that null for an in-range
				// slot and "N" only for an out-of-range slot number.
				ColorParcial1 = (string)json.SelectToken(JSON_COLOR_PARCIAL_1);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial2 = (string)json.SelectToken(JSON_COLOR_PARCIAL_2);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial3 = (string)json.SelectToken(JSON_COLOR_PARCIAL_3);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial4 = (string)json.SelectToken(JSON_COLOR_PARCIAL_4);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial5 = (string)json.SelectToken(JSON_COLOR_PARCIAL_5);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial6 = (string)json.SelectToken(JSON_COLOR_PARCIAL_6);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial7 = (string)json.SelectToken(JSON_COLOR_PARCIAL_7);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial8 = (string)json.SelectToken(JSON_COLOR_PARCIAL_8);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial9 = (string)json.SelectToken(JSON_COLOR_PARCIAL_9);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial10 = (string)json.SelectToken(JSON_COLOR_PARCIAL_10);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial11 = (string)json.SelectToken(JSON_COLOR_PARCIAL_11);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial12 = (string)json.SelectToken(JSON_COLOR_PARCIAL_12);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial13 = (string)json.SelectToken(JSON_COLOR_PARCIAL_13);
			}
			catch (Exception e) {}

			try
			{
				ColorParcial14 = (string)json.SelectToken(JSON_COLOR_PARCIAL_14);
			}
			catch (Exception e) {}

			try
			{
				// Dates are kept as unparsed strings. A malformed one causes no trouble here and
				// only affects thereIsNewContent later.
				fechaParcial1 = (string)json.SelectToken(JSON_FECHA_PARCIAL_1);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial2 = (string)json.SelectToken(JSON_FECHA_PARCIAL_2);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial3 = (string)json.SelectToken(JSON_FECHA_PARCIAL_3);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial4 = (string)json.SelectToken(JSON_FECHA_PARCIAL_4);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial5 = (string)json.SelectToken(JSON_FECHA_PARCIAL_5);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial6 = (string)json.SelectToken(JSON_FECHA_PARCIAL_6);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial7 = (string)json.SelectToken(JSON_FECHA_PARCIAL_7);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial8 = (string)json.SelectToken(JSON_FECHA_PARCIAL_8);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial9 = (string)json.SelectToken(JSON_FECHA_PARCIAL_9);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial10 = (string)json.SelectToken(JSON_FECHA_PARCIAL_10);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial11 = (string)json.SelectToken(JSON_FECHA_PARCIAL_11);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial12 = (string)json.SelectToken(JSON_FECHA_PARCIAL_12);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial13 = (string)json.SelectToken(JSON_FECHA_PARCIAL_13);
			}
			catch (Exception e) {}

			try
			{
				fechaParcial14 = (string)json.SelectToken(JSON_FECHA_PARCIAL_14);
			}
			catch (Exception e) {}

			try
			{
				// Weights are kept as strings. getPonderacion returns them and falls back to an
				// empty string only for a slot number outside 1 to 14.
				ponderacion1 = (string)json.SelectToken(JSON_PONDERACION_1);
			}
			catch (Exception e) {}

			try
			{
				ponderacion2 = (string)json.SelectToken(JSON_PONDERACION_2);
			}
			catch (Exception e) {}

			try
			{
				ponderacion3 = (string)json.SelectToken(JSON_PONDERACION_3);
			}
			catch (Exception e) {}

			try
			{
				ponderacion4 = (string)json.SelectToken(JSON_PONDERACION_4);
			}
			catch (Exception e) {}

			try
			{
				ponderacion5 = (string)json.SelectToken(JSON_PONDERACION_5);
			}
			catch (Exception e) {}

			try
			{
				ponderacion6 = (string)json.SelectToken(JSON_PONDERACION_6);
			}
			catch (Exception e) {}

			try
			{
				ponderacion7 = (string)json.SelectToken(JSON_PONDERACION_7);
			}
			catch (Exception e) {}

			try
			{
				ponderacion8 = (string)json.SelectToken(JSON_PONDERACION_8);
			}
			catch (Exception e) {}

			try
			{
				ponderacion9 = (string)json.SelectToken(JSON_PONDERACION_9);
			}
			catch (Exception e) {}

			try
			{
				ponderacion10 = (string)json.SelectToken(JSON_PONDERACION_10);
			}
			catch (Exception e) {}

			try
			{
				ponderacion11 = (string)json.SelectToken(JSON_PONDERACION_11);
			}
			catch(Exception e) {}

			try
			{
				ponderacion12 = (string)json.SelectToken(JSON_PONDERACION_12);
			}
			catch (Exception e) {}

			try
			{
				ponderacion13 = (string)json.SelectToken(JSON_PONDERACION_13);
			}
			catch (Exception e) {}

			try
			{
				ponderacion14 = (string)json.SelectToken(JSON_PONDERACION_14);
			}
			catch (Exception e) {}

			try
			{
				// Coefficient keys are literal strings with no JSON_* constant, so renaming one of
				// these keys means editing each literal here.
				coeficiente1 = (string)json.SelectToken("coeficiente1");
			}
			catch (Exception e) {}

			try
			{
				coeficiente2 = (string)json.SelectToken("coeficiente2");
			}
			catch (Exception e) {}

			try
			{
				coeficiente3 = (string)json.SelectToken("coeficiente3");
			}
			catch (Exception e) {}

			try
			{
				coeficiente4 = (string)json.SelectToken("coeficiente4");
			}
			catch (Exception e) {}

			try
			{
				coeficiente5 = (string)json.SelectToken("coeficiente5");
			}
			catch (Exception e) {}

			try
			{
				coeficiente6 = (string)json.SelectToken("coeficiente6");
			}
			catch (Exception e) {}

			try
			{
				coeficiente7 = (string)json.SelectToken("coeficiente7");
			}
			catch (Exception e) {}

			try
			{
				coeficiente8 = (string)json.SelectToken("coeficiente8");
			}
			catch (Exception e) {}

			try
			{
				coeficiente9 = (string)json.SelectToken("coeficiente9");
			}
			catch (Exception e) {}

			try
			{
				coeficiente10 = (string)json.SelectToken("coeficiente10");
			}
			catch (Exception e) {}

			try
			{
				coeficiente11 = (string)json.SelectToken("coeficiente11");
			}
			catch(Exception e) {}

			try
			{
				coeficiente12 = (string)json.SelectToken("coeficiente12");
			}
			catch (Exception e) {}

			try
			{
				coeficiente13 = (string)json.SelectToken("coeficiente13");
			}
			catch (Exception e) {}

			try
			{
				coeficiente14 = (string)json.SelectToken("coeficiente14");
			}
			catch (Exception e) {}

			try
			{
				// Names drive the name-based counting and position lookups. An absent key leaves
				// null, and that slot is not counted.
				nombre1 = (string)json.SelectToken(JSON_NOMBRE_1);
			}
			catch (Exception e) {}

			try
			{
				nombre2 = (string)json.SelectToken(JSON_NOMBRE_2);
			}
			catch (Exception e) {}

			try
			{
				nombre3 = (string)json.SelectToken(JSON_NOMBRE_3);
			}
			catch (Exception e) {}

			try
			{
				nombre4 = (string)json.SelectToken(JSON_NOMBRE_4);
			}
			catch (Exception e) {}

			try
			{
				nombre5 = (string)json.SelectToken(JSON_NOMBRE_5);
			}
			catch (Exception e) {}

			try
			{
				nombre6 = (string)json.SelectToken(JSON_NOMBRE_6);
			}
			catch (Exception e) {}

			try
			{
				nombre7 = (string)json.SelectToken(JSON_NOMBRE_7);
			}
			catch (Exception e) {}

			try
			{
				nombre8 = (string)json.SelectToken(JSON_NOMBRE_8);
			}
			catch (Exception e) {}

			try
			{
				nombre9 = (string)json.SelectToken(JSON_NOMBRE_9);
			}
			catch (Exception e) {}

			try
			{
				nombre10 = (string)json.SelectToken(JSON_NOMBRE_10);
			}
			catch (Exception e) {}

			try
			{
				nombre11 = (string)json.SelectToken(JSON_NOMBRE_11);
			}
			catch(Exception e) {}

			try
			{
				nombre12 = (string)json.SelectToken(JSON_NOMBRE_12);
			}
			catch (Exception e) {}

			try
			{
				nombre13 = (string)json.SelectToken(JSON_NOMBRE_13);
			}
			catch (Exception e) {}

			try
			{
				nombre14 = (string)json.SelectToken(JSON_NOMBRE_14);
			}
			catch (Exception e) {}

			// From here the summary grades, colors, dates, effort, G values and nombres are read
			// without try blocks. A missing key gives null, but a non-scalar value throws out of
			// the constructor.
			Pf = (string)json.SelectToken(JSON_PF);
			Cp = (string)json.SelectToken(JSON_CP);
			// P1 to P5 are the values getPromedio returns for periods 1 to 5, and Nf below is its
			// value for period 0.
			P1 = (string)json.SelectToken(JSON_P1);
			P2 = (string)json.SelectToken(JSON_P2);
			P3 = (string)json.SelectToken(JSON_P3);
			P4 = (string)json.SelectToken(JSON_P4);
			P5 = (string)json.SelectToken(JSON_P5);
			Pa = (string)json.SelectToken(JSON_PA);
			Ex = (string)json.SelectToken(JSON_EX);
			Exx = (string)json.SelectToken(JSON_EXX);
			Nf = (string)json.SelectToken(JSON_NF);
			ColorPF = (string)json.SelectToken(JSON_COLOR_PF);
			ColorCP = (string)json.SelectToken(JSON_COLOR_CP);
			ColorP1 = (string)json.SelectToken(JSON_COLOR_P1);
			ColorP2 = (string)json.SelectToken(JSON_COLOR_P2);
			ColorP3 = (string)json.SelectToken(JSON_COLOR_P3);
			ColorP4 = (string)json.SelectToken(JSON_COLOR_P4);
			ColorP5 = (string)json.SelectToken(JSON_COLOR_P5);
			ColorPA = (string)json.SelectToken(JSON_COLOR_PA);
			ColorEx = (string)json.SelectToken(JSON_COLOR_EX);
			ColorExx = (string)json.SelectToken(JSON_COLOR_EXX);
			ColorNf = (string)json.SelectToken(JSON_COLOR_NF);
			FechaPF = (string)json.SelectToken(JSON_FECHA_PF);
			FechaCP = (string)json.SelectToken(JSON_FECHA_CP);
			FechaP1 = (string)json.SelectToken(JSON_FECHA_P1);
			FechaP2 = (string)json.SelectToken(JSON_FECHA_P2);
			FechaP3 = (string)json.SelectToken(JSON_FECHA_P3);
			FechaP4 = (string)json.SelectToken(JSON_FECHA_P4);
			FechaP5 = (string)json.SelectToken(JSON_FECHA_P5);
			FechaPA = (string)json.SelectToken(JSON_FECHA_PA);
			FechaEX = (string)json.SelectToken(JSON_FECHA_EX);
			FechaEXX = (string)json.SelectToken(JSON_FECHA_EXX);
			FechaNF = (string)json.SelectToken(JSON_FECHA_NF);
			Esfuerzo = (string)json.SelectToken(JSON_ESFUERZO);
			FechaEsfuerzo = (string)json.SelectToken(JSON_FECHA_ESFUERZO);
			GMin = (string)json.SelectToken(JSON_GMIN);
			GProm = (string)json.SelectToken(JSON_GPROM);
			GMax = (string)json.SelectToken(JSON_GMAX);
			Nombres = (string)json.SelectToken(JSON_NOMBRES);

			try
			{
				// A missing or null nivel leaves Nivel at 0.
				Nivel = (int)json.SelectToken(JSON_NIVEL);
			}
			catch (Exception e) {}
		}

		/// <summary>
		/// The JSON constructor fills these three from its arguments only, never from the JSON
		/// object.
		/// </summary>
		public int IdAlumno { get; set; }
		public int Periodo { get; set; }
		public String TipoCalificacion { get; set; }
		public int IdAsignatura { get; set; }
		public int CodigoPorcentajeCoef { get; set; }
		public String NombreOficial { get; set; }
		public String NombreInterno { get; set; }
		public int IncidePromOficial { get; set; }
		public int IncidePromInterno { get; set; }
		public string OrdenGeneral { get; set; }
		/// <summary>
		/// Read from the JSON as numbers. 0 means either an explicit 0 or a failed read.
		/// </summary>
		public int EsMadre { get; set; }
		public int EsHija { get; set; }
		public int DesplegarEsfuerzo { get; set; }
		public int DesplegarExpa { get; set; }
		public int DesplegarExx { get; set; }
		public int DesplegarCp { get; set; }
		public int DesplegarPond { get; set; }
		public string Parcial1 { get; set; }
		public string Parcial2 { get; set; }
		public string Parcial3 { get; set; }
		public string Parcial4 { get; set; }
		public string Parcial5 { get; set; }
		public string Parcial6 { get; set; }
		public string Parcial7 { get; set; }
		public string Parcial8 { get; set; }
		public string Parcial9 { get; set; }
		public string Parcial10 { get; set; }
		public string Parcial11 { get; set; }
		public string Parcial12 { get; set; }
		public string Parcial13 { get; set; }
		public string Parcial14 { get; set; }
		/// <summary>
		/// A default of 0 means "no origin" to countOrigenes and getParcialIndexFromOrigen.
		/// </summary>
		public int OrigenParcial1 { get; set; }
		public int OrigenParcial2 { get; set; }
		public int OrigenParcial3 { get; set; }
		public int OrigenParcial4 { get; set; }
		public int OrigenParcial5 { get; set; }
		public int OrigenParcial6 { get; set; }
		public int OrigenParcial7 { get; set; }
		public int OrigenParcial8 { get; set; }
		public int OrigenParcial9 { get; set; }
		public int OrigenParcial10 { get; set; }
		public int OrigenParcial11 { get; set; }
		public int OrigenParcial12 { get; set; }
		public int OrigenParcial13 { get; set; }
		public int OrigenParcial14 { get; set; }
		public string ColorParcial1 { get; set; }
		public string ColorParcial2 { get; set; }
		public string ColorParcial3 { get; set; }
		public string ColorParcial4 { get; set; }
		public string ColorParcial5 { get; set; }
		public string ColorParcial6 { get; set; }
		public string ColorParcial7 { get; set; }
		public string ColorParcial8 { get; set; }
		public string ColorParcial9 { get; set; }
		public string ColorParcial10 { get; set; }
		public string ColorParcial11 { get; set; }
		public string ColorParcial12 { get; set; }
		public string ColorParcial13 { get; set; }
		public string ColorParcial14 { get; set; }
		/// <summary>
		/// Lower-case property names are the ones the switch methods below return. Changing a name
		/// means updating both the constructor and the matching getter.
		/// </summary>
		public string fechaParcial1 { get; set; }
		public string fechaParcial2 { get; set; }
		public string fechaParcial3 { get; set; }
		public string fechaParcial4 { get; set; }
		public string fechaParcial5 { get; set; }
		public string fechaParcial6 { get; set; }
		public string fechaParcial7 { get; set; }
		public string fechaParcial8 { get; set; }
		public string fechaParcial9 { get; set; }
		public string fechaParcial10 { get; set; }
		public string fechaParcial11 { get; set; }
		public string fechaParcial12 { get; set; }
		public string fechaParcial13 { get; set; }
		public string fechaParcial14 { get; set; }
		public string ponderacion1 { get; set; }
		public string ponderacion2 { get; set; }
		public string ponderacion3 { get; set; }
		public string ponderacion4 { get; set; }
		public string ponderacion5 { get; set; }
		public string ponderacion6 { get; set; }
		public string ponderacion7 { get; set; }
		public string ponderacion8 { get; set; }
		public string ponderacion9 { get; set; }
		public string ponderacion10 { get; set; }
		public string ponderacion11 { get; set; }
		public string ponderacion12 { get; set; }
		public string ponderacion13 { get; set; }
		public string ponderacion14 { get; set; }
		public string coeficiente1 { get; set; }
		public string coeficiente2 { get; set; }
		public string coeficiente3 { get; set; }
		public string coeficiente4 { get; set; }
		public string coeficiente5 { get; set; }
		public string coeficiente6 { get; set; }
		public string coeficiente7 { get; set; }
		public string coeficiente8 { get; set; }
		public string coeficiente9 { get; set; }
		public string coeficiente10 { get; set; }
		public string coeficiente11 { get; set; }
		public string coeficiente12 { get; set; }
		public string coeficiente13 { get; set; }
		public string coeficiente14 { get; set; }
		public string nombre1 { get; set; }
		public string nombre2 { get; set; }
		public string nombre3 { get; set; }
		public string nombre4 { get; set; }
		public string nombre5 { get; set; }
		public string nombre6 { get; set; }
		public string nombre7 { get; set; }
		public string nombre8 { get; set; }
		public string nombre9 { get; set; }
		public string nombre10 { get; set; }
		public string nombre11 { get; set; }
		public string nombre12 { get; set; }
		public string nombre13 { get; set; }
		public string nombre14 { get; set; }
		public string Pf { get; set; }
		public string Cp { get; set; }
		public string P1 { get; set; }
		public string P2 { get; set; }
		public string P3 { get; set; }
		public string P4 { get; set; }
		public string P5 { get; set; }
		public string Pa { get; set; }
		public string Ex { get; set; }
		public string Exx { get; set; }
		public string Nf { get; set; }
		public string ColorPF { get; set; }
		public string ColorCP { get; set; }
		public string ColorP1 { get; set; }
		public string ColorP2 { get; set; }
		public string ColorP3 { get; set; }
		public string ColorP4 { get; set; }
		public string ColorP5 { get; set; }
		public string ColorPA { get; set; }
		public string ColorEx { get; set; }
		public string ColorExx { get; set; }
		public string ColorNf { get; set; }
		public string FechaPF { get; set; }
		public string FechaCP { get; set; }
		public string FechaP1 { get; set; }
		public string FechaP2 { get; set; }
		public string FechaP3 { get; set; }
		public string FechaP4 { get; set; }
		public string FechaP5 { get; set; }
		public string FechaPA { get; set; }
		public string FechaEX { get; set; }
		public string FechaEXX { get; set; }
		public string FechaNF { get; set; }
		public string Esfuerzo { get; set; }
		public string FechaEsfuerzo { get; set; }
		public string GMin { get; set; }
		public string GProm { get; set; }
		public string GMax { get; set; }
		public string Nombres { get; set; }
		public int Nivel { get; set; }

		/// <summary>
		/// Maps slot number 1 to 14 to its color. Any other number, including 0 and negatives,
		/// gives "N" rather than null, while an in-range slot whose color was absent in the JSON
		/// returns null.
		/// </summary>
		public string getColorParcial(int califParcial){
			switch (califParcial) {
			case 1:
				return ColorParcial1;
			case 2:
				return ColorParcial2;
			case 3:
				return ColorParcial3;
			case 4:
				return ColorParcial4;
			case 5:
				return ColorParcial5;
			case 6:
				return ColorParcial6;
			case 7:
				return ColorParcial7;
			case 8:
				return ColorParcial8;
			case 9:
				return ColorParcial9;
			case 10:
				return ColorParcial10;
			case 11:
				return ColorParcial11;
			case 12:
				return ColorParcial12;
			case 13:
				return ColorParcial13;
			case 14:
				return ColorParcial14;
			default:
				return "N";
			}
		}

		/// <summary>
		/// Period 0 (PERIODO_RESUMEN) gives ColorNf and periods 1 to 5 give ColorP1 to ColorP5. Any
		/// other period gives "N". Example: getColorPromedio(6) returns "N" even if every color was
		/// set.
		/// </summary>
		public string getColorPromedio(int periodo){
			switch (periodo) {
			case 0:
				return ColorNf;
			case 1:
				return ColorP1;
			case 2:
				return ColorP2;
			case 3:
				return ColorP3;
			case 4:
				return ColorP4;
			case 5:
				return ColorP5;
			default:
				return "N";
			}
		}

		/// <summary>
		/// Uses the same period mapping as getColorPromedio, but for values: 0 gives Nf, 1 to 5
		/// give P1 to P5, and any other period gives "-". An in-range period can still return null
		/// when its key was missing. Pf, Cp, Pa, Ex and Exx are not reachable through this method.
		/// </summary>
		public String getPromedio(int periodo) {
			switch (periodo) {
			case 0:
				return Nf;
			case 1:
				return P1;
			case 2:
				return P2;
			case 3:
				return P3;
			case 4:
				return P4;
			case 5:
				return P5;
			default:
				return "-";
			}
		}

		/// <summary>
		/// Returns a new array in slot order, so index 0 holds Parcial1 and index n-1 holds slot n.
		/// Null entries are kept in place, unlike the counting methods, which skip them.
		/// </summary>
		public string[] getParciales(){
			// The length follows INDEX_MAXIMO_PARCIALES, but the fills below use fixed indexes 0
			// to 13, which is why that static must be at least 14.
			string[] parciales = new string[INDEX_MAXIMO_PARCIALES];
			parciales[0] = Parcial1;
			parciales[1] = Parcial2;
			parciales[2] = Parcial3;
			parciales[3] = Parcial4;
            parciales[4] = Parcial5;
            parciales[5] = Parcial6;
            parciales[6] = Parcial7;
            parciales[7] = Parcial8;
            parciales[8] = Parcial9;
            parciales[9] = Parcial10;
            parciales[10] = Parcial11;
            parciales[11] = Parcial12;
            parciales[12] = Parcial13;
            parciales[13] = Parcial14;
            return parciales;
		}

        /// <summary>
        /// Slot lookup used by countParciales and getParcialIndexFromContinuousPosition. Any index
        /// outside 1 to 14 returns null, which those walks treat as an empty slot.
        /// </summary>
        public string getParcial(int index)
        {
            switch (index)
            {
                case 1:
                    return Parcial1;
                case 2:
                    return Parcial2;
                case 3:
                    return Parcial3;
                case 4:
                    return Parcial4;
                case 5:
                    return Parcial5;
                case 6:
                    return Parcial6;
                case 7:
                    return Parcial7;
                case 8:
                    return Parcial8;
                case 9:
                    return Parcial9;
                case 10:
                    return Parcial10;
                case 11:
                    return Parcial11;
                case 12:
                    return Parcial12;
                case 13:
                    return Parcial13;
                case 14:
                    return Parcial14;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Name lookup by slot with the same null default. countNombreSinParcial, getNombreParcial
        /// and getNombreSinParcialIndexFromContinuousPosition all depend on that null meaning "no
        /// name".
        /// </summary>
        public string getNombre(int index)
        {
            switch (index)
            {
                case 1:
                    return nombre1;
                case 2:
                    return nombre2;
                case 3:
                    return nombre3;
                case 4:
                    return nombre4;
                case 5:
                    return nombre5;
                case 6:
                    return nombre6;
                case 7:
                    return nombre7;
                case 8:
                    return nombre8;
                case 9:
                    return nombre9;
                case 10:
                    return nombre10;
                case 11:
                    return nombre11;
                case 12:
                    return nombre12;
                case 13:
                    return nombre13;
                case 14:
                    return nombre14;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Takes no argument and switches on the static INDEX_MAXIMO_PARCIALES. With its value of
        /// 14 it returns nombre14. It returns another slot's name only if that static is reassigned
        /// to a value from 1 to 13, and null for any value outside 1 to 14.
        /// </summary>
        public string getNombreSinParcial()
        {
            switch (INDEX_MAXIMO_PARCIALES)
            {
                case 1:
                    return nombre1;
                case 2:
                    return nombre2;
                case 3:
                    return nombre3;
                case 4:
                    return nombre4;
                case 5:
                    return nombre5;
                case 6:
                    return nombre6;
                case 7:
                    return nombre7;
                case 8:
                    return nombre8;
                case 9:
                    return nombre9;
                case 10:
                    return nombre10;
                case 11:
                    return nombre11;
                case 12:
                    return nombre12;
                case 13:
                    return nombre13;
                case 14:
                    return nombre14;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Counts slots 1 to INDEX_MAXIMO_PARCIALES whose name is non-null; an empty string still
        /// counts. Example: names only in slots 2 and 5 give 2.
        /// </summary>
        public int countNombreSinParcial()
        {
            int count = 0;
            for (int i = 1; i <= INDEX_MAXIMO_PARCIALES; i++)
            {
                if (getNombre(i) != null)
                {
                    count ++;
                }
            }
            return count;
        }

		/// <summary>
		/// Uses the same walk over scores, counting non-null Parcial slots, so an empty-string
		/// score still counts. Example: only Parcial1 and Parcial14 set gives 2.
		/// </summary>
		public int countParciales() {
			int count = 0; 
			for (int i = 1; i <= INDEX_MAXIMO_PARCIALES; i++) {
				if (getParcial(i) != null)
				{
					count ++;
				}
			}
			return count;
		}

        /// <summary>
        /// Counts slots whose origin code is not 0, so negative codes count too.
        /// </summary>
        public int countOrigenes()
        {
            int count = 0;
            for (int i = 1; i <= INDEX_MAXIMO_PARCIALES; i++)
            {
                if (getOrigenParcial(i) != 0)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Turns a zero-based position among named slots into a one-based slot number. Example:
        /// with names in slots 3, 7 and 9, position 1 becomes 2, the loop counts slot 3 then slot
        /// 7, and returns 7. A position at or past the number of named slots, or any negative
        /// position, falls through to return 1. That result looks the same as a real match on slot
        /// 1.
        /// </summary>
        public int getNombreParcial(int position)
        {
            // The increment is needed because count is raised before the comparison, so the first
            // matching slot is checked against count 1.
            position ++;
            int count = 0;
            for (int i = 1; i <= INDEX_MAXIMO_PARCIALES; i++)
            {
                if (getNombre(i) != null)
                {
                    count++;
                    if (count == position)
                    {
                        return i; 
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Applies the same zero-based-to-slot conversion over non-null scores. Example: with
        /// scores only in slots 2 and 4, position 0 gives 2, position 1 gives 4, and position 2
        /// gives the fallback 1.
        /// </summary>
        public int getParcialIndexFromContinuousPosition(int position)
        {
            position++;
            int count = 0;
            for (int i = 1; i <= INDEX_MAXIMO_PARCIALES; i++)
            {
                if (getParcial(i) != null)
                {
                    count++;
                    if (count == position)
                    {
                        return i;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Applies the same conversion over slots whose origin is not 0. Score presence and origin
        /// are read separately, so for the same position this can return a different slot than
        /// getParcialIndexFromContinuousPosition.
        /// </summary>
        public int getParcialIndexFromOrigen(int position)
        {
            position++;
            int count = 0;
            for (int i = 1; i <= INDEX_MAXIMO_PARCIALES; i++)
            {
                if (getOrigenParcial(i) != 0)
                {
                    count++;
                    if (count == position)
                    {
                        return i;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Performs the same walk as getNombreParcial: both map a zero-based position among
        /// non-null names to a slot number and fall back to 1.
        /// </summary>
        public int getNombreSinParcialIndexFromContinuousPosition(int position)
        {
            position++;
            int count = 0;
            for (int i = 1; i <= INDEX_MAXIMO_PARCIALES; i++)
            {
                if (getNombre(i) != null)
                {
                    count++;
                    if (count == position)
                    {
                        return i;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// Origin lookup by slot. Outside 1 to 14 it returns 0, which the origin walks read as "no
        /// origin".
        /// </summary>
        public int getOrigenParcial(int index)
        {
            switch (index)
            {
                case 1:
                    return OrigenParcial1;
                case 2:
                    return OrigenParcial2;
                case 3:
                    return OrigenParcial3;
                case 4:
                    return OrigenParcial4;
                case 5:
                    return OrigenParcial5;
                case 6:
                    return OrigenParcial6;
                case 7:
                    return OrigenParcial7;
                case 8:
                    return OrigenParcial8;
                case 9:
                    return OrigenParcial9;
                case 10:
                    return OrigenParcial10;
                case 11:
                    return OrigenParcial11;
                case 12:
                    return OrigenParcial12;
                case 13:
                    return OrigenParcial13;
                case 14:
                    return OrigenParcial14;
                default:
                    return 0;
            }
        }

		/// <summary>
		/// Weight lookup by slot. Out-of-range slots give an empty string, while in-range slots can
		/// still give null if the key was absent, so callers may see either value for "no weight".
		/// </summary>
		public String getPonderacion(int index) {
			switch (index) {
			case 1:
				return ponderacion1;
			case 2:
				return ponderacion2;
			case 3:
				return ponderacion3;
			case 4:
				return ponderacion4;
			case 5:
				return ponderacion5;
			case 6:
				return ponderacion6;
			case 7:
				return ponderacion7;
			case 8:
				return ponderacion8;
			case 9:
				return ponderacion9;
			case 10:
				return ponderacion10;
			case 11:
				return ponderacion11;
			case 12:
				return ponderacion12;
			case 13:
				return ponderacion13;
			case 14:
				return ponderacion14;
			default:
				return "";
			}
		}

		/// <summary>
		/// Date lookup by slot, with an empty string for out-of-range slots. thereIsNewContent
		/// checks for both null and empty before parsing, so neither value reaches DateTime.Parse.
		/// </summary>
		public String getFechaParcial(int index) {
			switch (index) {
			case 1:
				return fechaParcial1;
			case 2:
				return fechaParcial2;
			case 3:
				return fechaParcial3;
			case 4:
				return fechaParcial4;
			case 5:
				return fechaParcial5;
			case 6:
				return fechaParcial6;
			case 7:
				return fechaParcial7;
			case 8:
				return fechaParcial8;
			case 9:
				return fechaParcial9;
			case 10:
				return fechaParcial10;
			case 11:
				return fechaParcial11;
			case 12:
				return fechaParcial12;
			case 13:
				return fechaParcial13;
			case 14:
				return fechaParcial14;
			default:
				return "";
			}
		}

		/// <summary>
		/// Coefficient lookup by slot. It follows the same pattern as getPonderacion: an empty
		/// string out of range, and possibly null in range.
		/// </summary>
		public string getCoeficiente(int index) {
			switch (index) {
			case 1:
				return coeficiente1;
			case 2:
				return coeficiente2;
			case 3:
				return coeficiente3;
			case 4:
				return coeficiente4;
			case 5:
				return coeficiente5;
			case 6:
				return coeficiente6;
			case 7:
				return coeficiente7;
			case 8:
				return coeficiente8;
			case 9:
				return coeficiente9;
			case 10:
				return coeficiente10;
			case 11:
				return coeficiente11;
			case 12:
				return coeficiente12;
			case 13:
				return coeficiente13;
			case 14:
				return coeficiente14;
			default:
				return "";
			}
		}


		/// <summary>
		/// True only when config.ColumnasEx equals 1 and Ex holds text. config must not be null,
		/// because ColumnasEx is read first. The single &amp; also evaluates IsNullOrEmpty when the
		/// first test is already false; that extra check has no other effect.
		/// </summary>
		public bool MostrarExamen(ConfigVisualizacionCalificaciones config) {
			return (config.ColumnasEx == 1) & ! String.IsNullOrEmpty (Ex);
		}

        /// <summary>
        /// Reports whether any slot date is later than seenAt. Both seenAt and the stored dates go
        /// through DateTime.Parse with the current culture, so they must be in a format that
        /// culture accepts. Example: if seenAt is time T and slot 3 is dated one day after T, the
        /// loop returns true at slot 3. If every non-empty date is at or before T, it returns
        /// false.
        /// </summary>
        public bool thereIsNewContent(string seenAt)
        {
            try
            {
                bool newContent = false;
                // A null or empty seenAt means nothing has been seen yet, so the method returns
                // true without looking at any dates, even when every slot date is empty.
                if (seenAt == null || seenAt == "")
                {
                    return true;
                }
                // A seenAt that cannot be parsed throws FormatException, which the catch below
                // turns into false.
                DateTime seenDate = DateTime.Parse(seenAt);
                for (int i = 1; i <= ZalvoTra.CalificacionesRow.INDEX_MAXIMO_PARCIALES; i++)
                {
                    string parcial = getFechaParcial(i);
                    // Slots with no date are skipped, so a row with no dates at all reports false
                    // once seenAt is set.
                    if (parcial != null && parcial != "")
                    {
                        DateTime parcialDate = DateTime.Parse(parcial);
                        // A negative comparison means seenDate is earlier than the slot date; an
                        // equal date does not count as new.
                        if (DateTime.Compare(seenDate, parcialDate) < 0)
                        {
                            return true;
                        }
                    }
                }
                return newContent;
            } catch (FormatException e) {
                return false;
            }
        }
	}

}
