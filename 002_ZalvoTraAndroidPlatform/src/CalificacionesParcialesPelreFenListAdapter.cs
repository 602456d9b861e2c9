/*
 * Builds one list row per partial grade of a single grade record, plus an extra last row for the
 * extraordinary exam when the visualization config asks for it. Count and GetView use the same
 * rule: positions below countParciales are partials, and the position just past them is the exam
 * row. Each partial row takes its label from one of three sources, chosen by getOrigenParcial: a
 * plain numbered label, the name of a linked child grade, or the name of a linked sub-subject. It
 * then shows the grade value with a red or blue color code and an optional coefficient or
 * percentage.
 */
using AndroidX.CardView.Widget;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System;
using Android.Text;
using Android.Text.Style;
using Android.Content.Res;
using Google.Android.Material.Snackbar;

namespace ZalvoTra.AndroidPlatform
{
    public class CalificacionesParcialesPelreFenListAdapter : BaseAdapter<String>
    {
        /// <summary>
        /// Source record for every row; all indexes, values and color codes are read from it.
        /// </summary>
        private CalificacionesRow calificacionRow;
        /// <summary>
        /// Applied to each row's card on every bind, so recycled rows take the same color.
        /// </summary>
        private Color backgroundColor;
        private Activity context;
        private ConfigVisualizacionCalificaciones configCalificaciones;

        /// <summary>
        /// The adapter only keeps the references it is given; row content is read from the record
        /// each time GetView runs.
        /// </summary>
        public CalificacionesParcialesPelreFenListAdapter(Activity context, CalificacionesRow calificacionesRow, ConfigVisualizacionCalificaciones configCalificaciones, Color backgroundColor)
        {

            this.context = context;
            this.calificacionRow = calificacionesRow;
            this.configCalificaciones = configCalificaciones;
            this.backgroundColor = backgroundColor;
        }

        /// <summary>
        /// Maps a list position to the record's own partial index; the indexer feeds this value
        /// back into getParcial.
        /// </summary>
        public override long GetItemId(int position)
        {
            return calificacionRow.getParcialIndexFromContinuousPosition(position);
        }

        public override string this[int position]
        {
            get
            {
                return calificacionRow.getParcial((int)GetItemId(position));
            }
        }

        /// <summary>
        /// Example: 3 partials with the exam shown gives 4 rows, and position 3 is the exam row.
        /// </summary>
        public override int Count
        {
            get
            {
                int count = calificacionRow.countParciales();
                if (calificacionRow.MostrarExamen(configCalificaciones))
                {
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Reuses convertView when Android supplies one. So every field below is set again on each
        /// bind, whatever a row showed before.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View itemView = convertView;
            if (itemView == null)
            {
                itemView = context.LayoutInflater.Inflate(Resource.Layout.layout_item_parcial_pelreFen, null);
            }
            CardView cv = itemView.FindViewById<CardView>(Resource.Id.contentCard);
            cv.SetBackgroundColor(backgroundColor);

            String description = "";
            TextView descriptionTextView = itemView.FindViewById<TextView>(Resource.Id.txtParcialDescription);
            ImageView iconUnOrigenCalifParcial = itemView.FindViewById<ImageView>(Resource.Id.iconUnOrigenCalifParcial);
            TextView txtValCalifParcial = itemView.FindViewById<TextView>(Resource.Id.txtValCalifParcial);
            TextView txtCoeficientePonderacion = itemView.FindViewById<TextView>(Resource.Id.txtCoefPonderacion);
            // Reset first because some branches below hide this field, and a reused row may still
            // be hidden from its last use.
            txtCoeficientePonderacion.Visibility = ViewStates.Visible;

            // Both tests are needed. Positions past the partials are the exam row only when the
            // exam is shown.
            if (position >= calificacionRow.countParciales() && calificacionRow.MostrarExamen(configCalificaciones))
            {

                description = context.Resources.GetString(Resource.String.txtExtraordinario);
                setItalic(description, descriptionTextView);
                txtValCalifParcial.Text = calificacionRow.Ex;
                // The exam row has no coefficient and no source icon, so both are hidden.
                txtCoeficientePonderacion.Visibility = ViewStates.Invisible;
                iconUnOrigenCalifParcial.Visibility = ViewStates.Invisible;

                // Only the codes "R" and "A" change the value color; any other code leaves the
                // current color as it is.
                if (calificacionRow.ColorEx.CompareTo("R") == 0)
                {
                    txtValCalifParcial.SetTextColor(Color.Red);
                }
                else if (calificacionRow.ColorEx.CompareTo("A") == 0)
                {
                    txtValCalifParcial.SetTextColor(Color.Blue);
                }
            }
            else
            {

                // Translates the continuous list position into the partial index used by every
                // later lookup in this branch.
                int parcialIndex = calificacionRow.getParcialIndexFromContinuousPosition(position);
                int origenParcial = calificacionRow.getOrigenParcial(parcialIndex);

                // Zero means the partial has no linked source. A positive value is used as the
                // child grade's key, and a negative value sends the code to the sub-subject lookup
                // by partial index.
                if (origenParcial == 0)
                {
                    iconUnOrigenCalifParcial.Visibility = ViewStates.Invisible;
                    descriptionTextView.Ellipsize = TextUtils.TruncateAt.Middle;
                    description = context.Resources.GetString(Resource.String.txtParcial) + " " + parcialIndex.ToString();
                    int coeficiente;
                    // The coefficient is added to the label only when it parses as an integer
                    // above 1. For example, "2" gives a label suffixed with the coefficient text
                    // and 2, while "1", "0" or non-numeric text leave the label as is.
                    if (Int32.TryParse(calificacionRow.getCoeficiente(parcialIndex), out coeficiente) && coeficiente > 1)
                    {
                        description = description + " (" + context.Resources.GetString(Resource.String.txtCoeficiente) + " " + coeficiente.ToString() + ")";
                    }
                    setItalic(description, descriptionTextView);
                }
                else if (origenParcial > 0)
                {
                    // Looks up the child grade with the same student, period and grade type, using
                    // origenParcial as its identifier.
                    CalificacionesController calificacionesController = new CalificacionesController();

                    CalificacionesRow calificacionHijo = calificacionesController.getCalificacion(calificacionRow.IdAlumno, calificacionRow.Periodo, calificacionRow.TipoCalificacion, origenParcial);
                    if (calificacionHijo != null)
                    {
                        iconUnOrigenCalifParcial.Visibility = ViewStates.Visible;
                        // Plain text in the darker primary color, unlike the italic fallback
                        // labels.
                        description = calificacionHijo.NombreInterno;
                        descriptionTextView.Text = description;
                        descriptionTextView.SetTextColor(context.Resources.GetColor(Resource.Color.colorPrimaryDark));
                    }
                    else
                    {
                        iconUnOrigenCalifParcial.Visibility = ViewStates.Invisible;
                        description = context.Resources.GetString(Resource.String.txtParcial) + " " + parcialIndex.ToString();
                        setItalic(description, descriptionTextView);
                    }
                }
                else
                {
                    CalificacionesController calificacionesController = new CalificacionesController();

                    // Looks up the sub-subject by student, period, grade type, subject and partial
                    // index.
                    Subasignatura subasignaturaHijo = calificacionesController.getSubasignatura(calificacionRow.IdAlumno, calificacionRow.Periodo, calificacionRow.TipoCalificacion, calificacionRow.IdAsignatura, parcialIndex);
                    if (subasignaturaHijo != null)
                    {
                        iconUnOrigenCalifParcial.Visibility = ViewStates.Visible;
                        description = subasignaturaHijo.Nombre;
                        descriptionTextView.Text = description;
                        setItalic(description, txtCoeficientePonderacion);
                        descriptionTextView.SetTextColor(context.Resources.GetColor(Resource.Color.colorPrimary));
                    }
                    else
                    {
                        iconUnOrigenCalifParcial.Visibility = ViewStates.Invisible;
                        description = context.Resources.GetString(Resource.String.txtParcial) + " " + parcialIndex.ToString();
                        setItalic(description, descriptionTextView);
                    }
                }

                // A null value is shown as "-" and its color is left unchanged.
                String parcialCalif = calificacionRow.getParcial(parcialIndex);
                if (parcialCalif != null)
                {
                    txtValCalifParcial.Text = parcialCalif;
                    String colorParcial = calificacionRow.getColorParcial(parcialIndex);
                    if (colorParcial.CompareTo("R") == 0)
                    {
                        txtValCalifParcial.SetTextColor(Color.Red);
                    }
                    else if (colorParcial.CompareTo("A") == 0)
                    {
                        txtValCalifParcial.SetTextColor(Color.Blue);
                    }
                }
                else
                {
                    txtValCalifParcial.Text = "-";
                }

                // Code 1 shows the coefficient as "Coef. n". Code 2 shows the weighting as "n%". A
                // null, empty or "0" value hides the field. With any other code the field stays
                // visible.
                if (calificacionRow.CodigoPorcentajeCoef == 1)
                {
                    description = calificacionRow.getCoeficiente(parcialIndex);
                    if (description != null && description != "" && description != "0")
                    {
                        String descriptionCoeficiente = "Coef. " + description;
                        setItalic(descriptionCoeficiente, txtCoeficientePonderacion);
                    }
                    else
                    {
                        txtCoeficientePonderacion.Visibility = ViewStates.Invisible;
                    }
                }
                if (calificacionRow.CodigoPorcentajeCoef == 2)
                {
                    description = calificacionRow.getPonderacion(parcialIndex);
                    if (description != null && description != "" && description != "0")
                    {
                        description = description + "%";
                        setItalic(description, txtCoeficientePonderacion);
                    }
                    else
                    {
                        txtCoeficientePonderacion.Visibility = ViewStates.Invisible;
                    }
                }




            }

            return itemView;
        }

        /// <summary>
        /// Makes the whole text italic with a span that covers it from start to end. It also sets
        /// the primary color, replacing any color set on the view before.
        /// </summary>
        private void setItalic(String text, TextView tv)
        {
            SpannableString content = new SpannableString(text);
            content.SetSpan(new StyleSpan(TypefaceStyle.Italic), 0, text.Length, SpanTypes.InclusiveInclusive);

            tv.TextFormatted = content;
            tv.SetTextColor(context.Resources.GetColor(Resource.Color.colorPrimary));
        }
    }
}
