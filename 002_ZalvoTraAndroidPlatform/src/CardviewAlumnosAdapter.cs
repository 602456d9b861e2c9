using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Adapter that shows each entry of the list as a student card; colours and the two click
    /// handlers are passed unchanged to every holder it creates.
    /// </summary>
    public class CardviewAlumnosAdapter : RecyclerView.Adapter
    {
        List<Object> list;
        Context context;
        Color mBackgroundColor;
        Color mBorderColor;
        EventHandler OnGoToGradesClick;
        EventHandler OnGoToAttendanceClick;

        public CardviewAlumnosAdapter(List<Object> list, Context context, Color backgroundColor, Color borderColor, EventHandler OnGoToGradesClick, EventHandler OnGoToAttendanceClick)
        {
            this.list = list;
            this.context = context;
            this.mBackgroundColor = backgroundColor;
            this.mBorderColor = borderColor;
            this.OnGoToGradesClick = OnGoToGradesClick;
            this.OnGoToAttendanceClick = OnGoToAttendanceClick;
        }

        /// <summary>
        /// Obtiene el largo de la lista
        /// </summary>
        public override int ItemCount { get {
                System.Console.WriteLine("Largo de la lista: " + list.Count.ToString());
                return list.Count;
            }
        }

        /// <summary>
        /// Asocia cada elemento de la lista con un elemento del holder
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolderAlumno holderAlumno = holder as ViewHolderAlumno;
            // The item is cast to dynamic, so the bind overload is chosen at run time from the
            // item's real type; an item with no matching overload fails only when its card is
            // bound.
            holderAlumno.bind((dynamic)list[position]);
        }

        /// <summary>
        /// Crea el holder (se necesita por que mi adapter hereda de RecyclerView.Adapter). 
        /// El holder es el que se encarga del binding de la lista con los elementos
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            // attachToRoot is false because the RecyclerView adds the view itself.
            Android.Views.View inflatedView = Android.Views.LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cardview_alumno, parent, false);
            // Replaces the context given to the constructor with the parent's, so holders get the
            // context of the view they are inflated into.
            context = parent.Context;
            return new ViewHolderAlumno(inflatedView, context, mBackgroundColor, mBorderColor, OnGoToGradesClick, OnGoToAttendanceClick);
        }
    }
}
