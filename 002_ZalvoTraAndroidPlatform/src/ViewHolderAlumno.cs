/*
 * Fills one RecyclerView row card with a student's name, course, attendance, average and picture,
 * and forwards the row's two button clicks to handlers supplied by the caller. The constructor
 * looks up every child view once, stores the two colours and handlers, and subscribes the two
 * button layouts' Click events. Each call to bind then paints one data item and records the
 * student's Id in kidId. The click wrappers put that Id into the clicked view's Tag before
 * forwarding, so a click always reports the student from the most recent bind.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Provider;
using lib_carousel_android;
using Android.Media.Audiofx;
using AndroidX.Core.Content;
using Autofac;
using Android.Widget;

namespace ZalvoTra.AndroidPlatform
{
    public class ViewHolderAlumno: AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        /// <summary>
        /// Caller's handlers, reached only through the private wrappers below so the student Id can
        /// be attached first.
        /// </summary>
        EventHandler OnGoToGradesClick, OnGoToAttendanceClick;

        Android.Graphics.Color mBackgroundColor, mBorderColor;
        /// <summary>
        /// Stays -1 until the first bind, so a click before any bind tags the view with -1.
        /// </summary>
        int kidId = -1;

        public CardView borderCardView { get; private set; }
        public CardView borderCardViewAlumno { get; private set; }
        public CardView borderCardViewAvatarAlumno { get; private set; }
        public TextView textViewNombreAlumno { get; private set; }
        public TextView textViewCursoAlumno { get; private set; }
        public ImageView imageViewFotoAlumno { get; private set; }
        public ProgressBar progressBarAsistencia { get; private set; }
        public ImageView imageViewPromedio { get; private set; }
        public TextView textViewAsistencia { get; private set; }
        public TextView textViewAsistenciaPorcentaje { get; private set; }
        public TextView textViewPromedio { get; private set; }
        public TextView textViewPromedioPromedio { get; private set; }
        public Android.Content.Context context { get; private set; }
        public View v { get; private set; }
        public Action<int> a { get; private set; }

        private void _OnGoToGradesClick(object sender, EventArgs e)
        {
            // The Tag carries the row's student Id, which lets one shared handler serve every row.
            // For example, after binding a student with Id 42, tapping the grades button forwards
            // a view whose Tag is 42.
            var im = (View)sender;
            im.Tag = kidId;
            OnGoToGradesClick(im, e);
        }

        private void _OnGoToAttendanceClick(object sender, EventArgs e)
        {
            var im = (View)sender;
            im.Tag = kidId;
            OnGoToAttendanceClick(im, e);
        }

        /// <summary>
        /// Every FindViewById call assumes the item layout contains all these ids. Both button
        /// layouts get their Click subscription here, once per holder, rather than in bind, so
        /// reusing a holder does not add duplicate subscriptions.
        /// </summary>
        public ViewHolderAlumno(View itemView, Android.Content.Context context, Android.Graphics.Color backgroundColor, Android.Graphics.Color borderColor, EventHandler OnGoToGradesClick, EventHandler OnGoToAttendanceClick) : base(itemView)
        {
            borderCardView = itemView.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.borderCardView);
            borderCardViewAlumno = itemView.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.borderCardViewAlumno);
            borderCardViewAvatarAlumno = itemView.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.borderCardViewAvatarAlumno);
            textViewNombreAlumno = itemView.FindViewById<TextView>(Resource.Id.textViewNombreAlumno);
            textViewCursoAlumno = itemView.FindViewById<TextView>(Resource.Id.textViewCursoAlumno);
            imageViewFotoAlumno = itemView.FindViewById <ImageView>(Resource.Id.imageViewFotoAlumno);
            progressBarAsistencia = itemView.FindViewById<ProgressBar>(Resource.Id.progressBarAsistencia);
            imageViewPromedio = itemView.FindViewById<ImageView>(Resource.Id.imageViewPromedio);
            textViewAsistencia = itemView.FindViewById<TextView>(Resource.Id.textViewAsistencia);
            textViewAsistenciaPorcentaje = itemView.FindViewById<TextView>(Resource.Id.textViewAsistenciaPorcentaje);
            textViewPromedio = itemView.FindViewById<TextView>(Resource.Id.textViewPromedio);
            textViewPromedioPromedio = itemView.FindViewById<TextView>(Resource.Id.textViewPromedioPromedio);
            var mGoToGrades = itemView.FindViewById<LinearLayout>(Resource.Id.lnlBtnGoToGrades);
            var mGoToAttendance = itemView.FindViewById<LinearLayout>(Resource.Id.lnlBtnGoToAttendance);

            this.OnGoToGradesClick = OnGoToGradesClick;
            this.OnGoToAttendanceClick = OnGoToAttendanceClick;
            mGoToGrades.Click += _OnGoToGradesClick;
            mGoToAttendance.Click += _OnGoToAttendanceClick;

            mBackgroundColor = backgroundColor;
            mBorderColor = borderColor;
            this.context = context;
            v = itemView;
        }

        /// <summary>
        /// Reads result dynamically, so member names and types are checked only at run time. Every
        /// visibility is set in both directions on each call because a recycled holder may still
        /// show the state left by an earlier student.
        /// </summary>
        public void bind(dynamic result)
        {
            Alumno alumno = result.alumno;
            kidId = alumno.Id;

            borderCardView.SetCardBackgroundColor(mBorderColor);
            borderCardViewAlumno.SetCardBackgroundColor(mBackgroundColor);
            borderCardViewAvatarAlumno.SetCardBackgroundColor(mBorderColor);
            
            // The surname is added only when present, with a single joining space. "Ana" with
            // "Pérez" gives "Ana Pérez"; with an empty surname the result is just "Ana".
            String nombreCompleto = String.IsNullOrEmpty(result.apellidosAlumno) ? "" : " " + result.apellidosAlumno;
            nombreCompleto = result.nombreAlumno + nombreCompleto;

            textViewNombreAlumno.Text = nombreCompleto;
            textViewCursoAlumno.Text = alumno.Curso;
            // An empty attendance gives "%", but the block below hides that label in the same
            // case.
            textViewAsistenciaPorcentaje.Text = result.asistenciaAlumno + "%";
            textViewPromedioPromedio.Text = result.promedioAlumno;
            // Keeps only the whole-number part, splitting on either a comma or a dot, so "87,5"
            // and "87.5" both give 87. Empty or null gives 0. Text that is not numeric makes
            // Convert.ToInt32 throw.
            progressBarAsistencia.Progress = String.IsNullOrEmpty(result.asistenciaAlumno) ? 0 : Convert.ToInt32(result.asistenciaAlumno.Split(',', '.')[0]);

            // The attendance label, percentage and bar are shown only when a value exists and the
            // item's own flag allows it.
            if (String.IsNullOrEmpty(result.asistenciaAlumno) || !result.visualizaAsistenciaAlumno)
            {
                textViewAsistencia.Visibility = ViewStates.Gone;
                textViewAsistenciaPorcentaje.Visibility = ViewStates.Gone;
                progressBarAsistencia.Visibility = ViewStates.Gone;
            }
            else
            {
                textViewAsistencia.Visibility = ViewStates.Visible;
                textViewAsistenciaPorcentaje.Visibility = ViewStates.Visible;
                progressBarAsistencia.Visibility = ViewStates.Visible;
            }

            // The average group follows the same rule, using its own value and flag.
            if (String.IsNullOrEmpty(result.promedioAlumno) || !result.visualizaPromedioAlumno)
            {
                textViewPromedio.Visibility = ViewStates.Gone;
                textViewPromedioPromedio.Visibility = ViewStates.Gone;
                imageViewPromedio.Visibility = ViewStates.Gone;
            }
            else
            {
                textViewPromedio.Visibility = ViewStates.Visible;
                textViewPromedioPromedio.Visibility = ViewStates.Visible;
                imageViewPromedio.Visibility = ViewStates.Visible;
            }

            // Builds the avatar from the image URL and the student's names, using the text and
            // background colours from app resources.
            var childPicture = CarouselUtil.GetChildPicture(result.imageUrl, result.nombreAlumno, alumno.ApPaterno, new Android.Graphics.Color(context.GetColor(Resource.Color.colorGenericChildPictureText)), new Android.Graphics.Color(context.GetColor(Resource.Color.colorGenericChildPictureBg)));

            // If no picture could be built, the row falls back to the generic student icon.
            if (childPicture == null)
            {
                imageViewFotoAlumno.SetImageResource(Resource.Drawable.ic_popup_student_selected);
            }
            else
            {
                imageViewFotoAlumno.SetImageDrawable(childPicture);
            }
        }
    }
}
