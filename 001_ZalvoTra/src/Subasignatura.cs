/*
 * Holds one row of partial grades, together with their names and colors and a control,
 * presentation and average value, for one student, period and grade type. The JSON constructor
 * copies each key into a property inside its own try block, so a key that is missing or of the
 * wrong shape leaves only that property at its default. The getters getParcial, getNombreParcial
 * and getColorParcial map a 1-based index onto twelve parallel property sets. countParciales and
 * getParcialIndexFromContinuousPosition walk getParcial up to INDEX_MAXIMO_PARCIALES so that they
 * skip empty slots.
 */
using System;
using Newtonsoft.Json.Linq;

namespace ZalvoTra
{
    public class Subasignatura
    {

        /// <summary>
        /// Keys read from the JSON token by the constructor; idsubasignatura fills Id and
        /// idasignatura fills IdAsignatura, and the rest fill the property of matching name.
        /// </summary>
        public const string JSON_ID = "idsubasignatura";
        public const string JSON_ID_ASIGNATURA = "idasignatura";
        public const string JSON_NOMBRE = "nombre";
        public const string JSON_COLUMNA = "columna";
        public const string JSON_PONDERACION = "ponderacion";
        /// <summary>
        /// Twelve numbered grade keys, whose suffix is the same 1-based index that getParcial
        /// takes.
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
        public const string JSON_CONTROL = "control";
        public const string JSON_PRESENTACION = "presentacion";
        public const string JSON_PROMEDIO = "promedio";
        /// <summary>
        /// Color keys kept in step with the grade keys, so colorparcialN belongs to parcialN and is
        /// returned by getColorParcial(N).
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
        /// <summary>
        /// Name keys kept in step with the grade keys, so nombreparcialN labels parcialN and is
        /// returned by getNombreParcial(N).
        /// </summary>
        public const string JSON_NOMBRE_PARCIAL_1 = "nombreparcial1";
        public const string JSON_NOMBRE_PARCIAL_2 = "nombreparcial2";
        public const string JSON_NOMBRE_PARCIAL_3 = "nombreparcial3";
        public const string JSON_NOMBRE_PARCIAL_4 = "nombreparcial4";
        public const string JSON_NOMBRE_PARCIAL_5 = "nombreparcial5";
        public const string JSON_NOMBRE_PARCIAL_6 = "nombreparcial6";
        public const string JSON_NOMBRE_PARCIAL_7 = "nombreparcial7";
        public const string JSON_NOMBRE_PARCIAL_8 = "nombreparcial8";
        public const string JSON_NOMBRE_PARCIAL_9 = "nombreparcial9";
        public const string JSON_NOMBRE_PARCIAL_10 = "nombreparcial10";
        public const string JSON_NOMBRE_PARCIAL_11 = "nombreparcial11";
        public const string JSON_NOMBRE_PARCIAL_12 = "nombreparcial12";
        /// <summary>
        /// Colors for the three summary values, which are read only through their properties
        /// because they have no indexed getter.
        /// </summary>
        public const string JSON_COLOR_CONTROL = "colorcontrol";
        public const string JSON_COLOR_PRESENTACION = "colorpresentacion";
        public const string JSON_COLOR_PROMEDIO = "colorpromedio";

        //LOCAL
        public static int INDEX_MAXIMO_PARCIALES = 12;

        /// <summary>
        /// Leaves every property at its default, 0 for the ints and null for the strings, so
        /// getParcial returns null for every index and countParciales returns 0.
        /// </summary>
        public Subasignatura() { }

        /// <summary>
        /// Fills the row from one JSON token, taking idAlumno, Periodo and tipoCalificacion as
        /// given and never from the token. Every token access sits in its own try, so even a null
        /// json does not throw: each SelectToken fails and is swallowed, and the object keeps only
        /// the three caller values.
        /// </summary>
        public Subasignatura(JToken json, int idAlumno, int Periodo, string tipoCalificacion)
        {
            // An int cast of a missing or null key throws, so the catch leaves Id at 0; the same
            // fallback to 0 applies to Columna, Ponderacion and IdAsignatura below.
            try
            {
                this.Id = (int)json.SelectToken(JSON_ID);
            }
            catch
            {

            }
            // These three assignments are outside any try and always take effect, whatever the
            // token holds.
            this.IdAlumno = idAlumno;
            this.Periodo = Periodo;
            this.TipoCalificacion = tipoCalificacion;
            try
            {
                // A string cast of a missing key yields null without throwing, so for the string
                // fields the catch only matters when a token can't be turned into a string, such
                // as an object or an array.
                this.Nombre = (string)json.SelectToken(JSON_NOMBRE);
            }
            catch
            {

            }
            try
            {
                // Columna and Ponderacion keep 0 whenever the int cast rejects their value, so a 0
                // here can mean either a real zero or an absent key.
                this.Columna = (int)json.SelectToken(JSON_COLUMNA);
            }
            catch
            {

            }
            try
            {
                this.Ponderacion = (int)json.SelectToken(JSON_PONDERACION);
            }
            catch
            {

            }
            try
            {
                // IdAsignatura is read from the idasignatura key and falls back to 0 in the same
                // way as Id.
                this.IdAsignatura = (int)json.SelectToken(JSON_ID_ASIGNATURA);
            }
            catch
            {

            }
            try
            {
                // Grades are kept as strings, so a numeric JSON grade becomes its string form and
                // a missing slot stays null, which countParciales and
                // getParcialIndexFromContinuousPosition treat as an empty slot.
                this.Parcial1 = (string)json.SelectToken(JSON_PARCIAL_1);
            }
            catch
            {

            }
            try
            {
                this.Parcial2 = (string)json.SelectToken(JSON_PARCIAL_2);
            }
            catch
            {

            }
            try
            {
                this.Parcial3 = (string)json.SelectToken(JSON_PARCIAL_3);
            }
            catch
            {

            }
            try
            {
                this.Parcial4 = (string)json.SelectToken(JSON_PARCIAL_4);
            }
            catch
            {

            }
            try
            {
                this.Parcial5 = (string)json.SelectToken(JSON_PARCIAL_5);
            }
            catch
            {

            }
            try
            {
                this.Parcial6 = (string)json.SelectToken(JSON_PARCIAL_6);
            }
            catch
            {

            }
            try
            {
                this.Parcial7 = (string)json.SelectToken(JSON_PARCIAL_7);
            }
            catch
            {

            }
            try
            {
                this.Parcial8 = (string)json.SelectToken(JSON_PARCIAL_8);
            }
            catch
            {

            }
            try
            {
                this.Parcial9 = (string)json.SelectToken(JSON_PARCIAL_9);
            }
            catch
            {

            }
            try
            {
                this.Parcial10 = (string)json.SelectToken(JSON_PARCIAL_10);
            }
            catch
            {

            }
            try
            {
                this.Parcial11 = (string)json.SelectToken(JSON_PARCIAL_11);
            }
            catch
            {

            }
            try
            {
                this.Parcial12 = (string)json.SelectToken(JSON_PARCIAL_12);
            }
            catch
            {

            }
            try
            {
                // Control, Presentacion and Promedio are single summary values outside the twelve
                // indexed slots, and like the grades they stay null when absent.
                this.Control = (string)json.SelectToken(JSON_CONTROL);
            }
            catch
            {

            }
            try
            {
                this.Presentacion = (string)json.SelectToken(JSON_PRESENTACION);
            }
            catch
            {

            }
            try
            {
                this.Promedio = (string)json.SelectToken(JSON_PROMEDIO);
            }
            catch
            {

            }
            try
            {
                // Colors are copied as plain strings and stay null when their key is absent;
                // getColorParcial passes that null through for an index in range.
                this.ColorParcial1 = (string)json.SelectToken(JSON_COLOR_PARCIAL_1);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial2 = (string)json.SelectToken(JSON_COLOR_PARCIAL_2);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial3 = (string)json.SelectToken(JSON_COLOR_PARCIAL_3);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial4 = (string)json.SelectToken(JSON_COLOR_PARCIAL_4);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial5 = (string)json.SelectToken(JSON_COLOR_PARCIAL_5);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial6 = (string)json.SelectToken(JSON_COLOR_PARCIAL_6);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial7 = (string)json.SelectToken(JSON_COLOR_PARCIAL_7);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial8 = (string)json.SelectToken(JSON_COLOR_PARCIAL_8);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial9 = (string)json.SelectToken(JSON_COLOR_PARCIAL_9);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial10 = (string)json.SelectToken(JSON_COLOR_PARCIAL_10);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial11 = (string)json.SelectToken(JSON_COLOR_PARCIAL_11);
            }
            catch
            {

            }
            try
            {
                this.ColorParcial12 = (string)json.SelectToken(JSON_COLOR_PARCIAL_12);
            }
            catch
            {

            }
            try
            {
                // Slot names stay null when absent, and getNombreParcial returns that null as it
                // does for an index outside 1 to 12.
                this.NombreParcial1 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_1);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial2 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_2);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial3 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_3);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial4 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_4);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial5 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_5);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial6 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_6);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial7 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_7);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial8 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_8);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial9 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_9);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial10 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_10);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial11 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_11);
            }
            catch
            {

            }
            try
            {
                this.NombreParcial12 = (string)json.SelectToken(JSON_NOMBRE_PARCIAL_12);
            }
            catch
            {

            }
            // The summary colors are read last, and because each read has its own try, a failure
            // here undoes none of the properties already set.
            try {
                this.ColorControl = (string)json.SelectToken(JSON_COLOR_CONTROL);
            }
            catch{

            }
            try {
                this.ColorPresentacion = (string)json.SelectToken(JSON_COLOR_PRESENTACION);
            }
            catch
            {

            }
            try {
                this.ColorPromedio = (string)json.SelectToken(JSON_COLOR_PROMEDIO);
            }
            catch
            {

            }
            
        }

        /// <summary>
        /// Only index 1 has a weighting: it returns Ponderacion as text, so a missing key gives
        /// "0", and every other index, including 0 and 2, returns null.
        /// </summary>
        public string getPonderacion(int index)
        {
            if (index == 1)
                return Convert.ToString(Ponderacion);
            else
                return null;
        }

        /// <summary>
        /// Id, Columna, Ponderacion and IdAsignatura default to 0 when the JSON lacks them or holds
        /// a value the int cast rejects.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// IdAlumno, Periodo and TipoCalificacion are the caller-supplied values that place this
        /// row under a student, a period and a grade type.
        /// </summary>
        public int IdAlumno { get; set; }

        public int Periodo { get; set; }

        public string TipoCalificacion { get; set; }

        public string Nombre { get; set; }

        public int Columna { get; set; }

        public int Ponderacion { get; set; }

        public int IdAsignatura { get; set; }

        /// <summary>
        /// Twelve grade slots in which null means empty; an empty string is not null, so it still
        /// counts as present in countParciales.
        /// </summary>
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

        /// <summary>
        /// Summary values for the whole row, returned directly rather than through an index.
        /// </summary>
        public string Control { get; set; }

        public string Presentacion { get; set; }

        public string Promedio { get; set; }

        /// <summary>
        /// Twelve color slots paired by number with the grade slots and returned by
        /// getColorParcial.
        /// </summary>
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

        public string ColorControl { get; set; }

        public string ColorPresentacion { get; set; }

        public string ColorPromedio { get; set; }

        /// <summary>
        /// Twelve name slots paired by number with the grade slots and returned by
        /// getNombreParcial.
        /// </summary>
        public string NombreParcial1 { get; set; }

        public string NombreParcial2 { get; set; }

        public string NombreParcial3 { get; set; }

        public string NombreParcial4 { get; set; }

        public string NombreParcial5 { get; set; }

        public string NombreParcial6 { get; set; }

        public string NombreParcial7 { get; set; }

        public string NombreParcial8 { get; set; }

        public string NombreParcial9 { get; set; }

        public string NombreParcial10 { get; set; }

        public string NombreParcial11 { get; set; }

        public string NombreParcial12 { get; set; }

        /// <summary>
        /// Maps a 1-based index to its grade slot. An index of 0, a negative one or one above 12
        /// returns null, the same result as an empty slot, so the loops below can't tell the two
        /// apart.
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
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same 1-to-12 mapping as getParcial but over the name slots, so an out-of-range index and
        /// an unnamed slot both give null.
        /// </summary>
        public string getNombreParcial(int index)
        {
            switch (index)
            {
                case 1:
                    return NombreParcial1;
                case 2:
                    return NombreParcial2;
                case 3:
                    return NombreParcial3;
                case 4:
                    return NombreParcial4;
                case 5:
                    return NombreParcial5;
                case 6:
                    return NombreParcial6;
                case 7:
                    return NombreParcial7;
                case 8:
                    return NombreParcial8;
                case 9:
                    return NombreParcial9;
                case 10:
                    return NombreParcial10;
                case 11:
                    return NombreParcial11;
                case 12:
                    return NombreParcial12;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Unlike the other two getters, an index outside 1 to 12 yields "N" rather than null,
        /// while an index in range with no color still returns null.
        /// </summary>
        public string getColorParcial(int califParcial)
        {
            switch (califParcial)
            {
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
                default:
                    return "N";

            }
        }

        /// <summary>
        /// Counts the non-null grade slots from 1 up to INDEX_MAXIMO_PARCIALES; for example, with
        /// only Parcial2 and Parcial7 set it returns 2. Because INDEX_MAXIMO_PARCIALES is a mutable
        /// static shared by all instances, lowering it hides the higher slots, while raising it
        /// above 12 adds nothing since getParcial returns null past 12.
        /// </summary>
        public int countParciales()
        {
            int i = 0;
            for (int j = 1; j <= INDEX_MAXIMO_PARCIALES; j++)
            {
                if (getParcial(j) != null)
                    i++;
            }
            return i;
        }

        /// <summary>
        /// Turns a 0-based position among the non-empty slots into the 1-based slot index behind
        /// it. Example: with slots 2, 5 and 9 filled, position 1 becomes 2 after the shift, the
        /// second filled slot found is 5, and the method returns 5.
        /// </summary>
        public int getParcialIndexFromContinuousPosition(int position)
        {
            // The shift lines the position up with parcialesEncontrados, which counts filled slots
            // starting from 1.
            position = position + 1; // recorremos los parciales desde 1, no desde cero
            int parcialesEncontrados = 0;
            for (int j = 1; j <= INDEX_MAXIMO_PARCIALES; j++)
            {
                // Empty slots are skipped without counting, so the position refers only to the
                // filled slots, in ascending index order.
                if (getParcial(j) != null)
                {
                    parcialesEncontrados++;
                    if (parcialesEncontrados == position)
                        return j;
                }
            }
            // A position that is negative or not below countParciales() never matches and falls
            // back to 1, even when slot 1 is empty; for example, position 3 with three filled
            // slots returns 1.
            return 1; //default
        }
    }
}
