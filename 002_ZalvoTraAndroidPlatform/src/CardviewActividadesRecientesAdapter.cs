/*
 * Shows a list of recent activity notifications in a RecyclerView, reading them from a Home
 * controller rather than keeping its own copy. The adapter inflates a card layout for each row and
 * hands it to a view holder. On bind, the holder turns the notification at its position into
 * display data through NovedadesController and fills a title, a description and a date. It also
 * draws a square avatar bitmap with the student's initials.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Graphics;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Holds no list of its own, so the count and every bind read ct.notificacionesList as it
    /// stands at that moment.
    /// </summary>
    public class CardviewActividadesRecientesAdapter : RecyclerView.Adapter
    {

        Home ct;
        /// <summary>
        /// Set from the parent in OnCreateViewHolder and passed to each new holder, which needs it
        /// to look up colors.
        /// </summary>
        Android.Content.Context context;

        public CardviewActividadesRecientesAdapter(Home controller)
        {
            ct = controller;
        }



        public override int ItemCount
        {
            get
            {
                // Logs the length each time RecyclerView asks for the count.
                System.Console.WriteLine("Largo de la lista: " + ct.notificacionesList.Count.ToString());
                return ct.notificacionesList.Count;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            ViewHolderActividadesRecientes vw = holder as ViewHolderActividadesRecientes;
            // Passes the whole controller and the position, so the holder does its own lookup and
            // range check.
            vw.bind(ct, position);

        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // attachToRoot is false because RecyclerView attaches the row view itself.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.cardview_actividadesrecientes, parent, false);
            context = parent.Context;
            ViewHolderActividadesRecientes vw = new ViewHolderActividadesRecientes(itemView, context);
            return vw;
        }

       
    }

    public class ViewHolderActividadesRecientes : RecyclerView.ViewHolder
    {
        public TextView textViewTituloEvento { get; private set; }
        public TextView textViewDescripcion { get; private set; }
        public ImageView imageViewFotoAlumno { get; private set; }
        public TextView textViewFecha { get; private set; }
        public Context context { get; private set; }
        public View v { get; private set; }
        public Action<int> a { get; private set; }


        public ViewHolderActividadesRecientes(View itemView, Context context) : base(itemView)
        {
            // The four views are looked up once here, so every later bind on this recycled holder
            // reuses them.
            textViewTituloEvento = itemView.FindViewById<TextView>(Resource.Id.textViewTituloEvento);
            textViewDescripcion = itemView.FindViewById<TextView>(Resource.Id.textViewDescripcion);
            textViewFecha = itemView.FindViewById<TextView>(Resource.Id.textViewFecha);
            imageViewFotoAlumno = itemView.FindViewById<ImageView>(Resource.Id.imageViewFotoAlumno);
          
            this.context = context;
            v = itemView;
        }

        public void bind(Home ct, int position)
        {
            // If the position is out of range, the item is null or no UI data comes back, nothing
            // is set and the views keep what they showed before.
            if (ct.notificacionesList.Count > position)
            {
                var notificacion = ct.notificacionesList[position];
                if (notificacion != null)
                {
                    var notificacionUIData = NovedadesController.GetNotificacionParaUI(notificacion, ct.listHistorialNotificaciones, "android");

                    if (notificacionUIData != null)
                    {
                        textViewTituloEvento.Text = notificacionUIData.Titulo;
                        textViewDescripcion.Text = notificacionUIData.Subtitulo1;
                        textViewFecha.Text = notificacionUIData.Subtitulo2;


                        System.Console.WriteLine("ViewHolderActividadesRecientes::bind: notificacionUIData.NombreAlumno: " + notificacionUIData.NombreAlumno);

                        // The name is trimmed and split on single spaces, so "Ana María" gives
                        // "AM", while "Ana  María" with two spaces has an empty second part and
                        // gives only "A".
                        var splitName = notificacionUIData.NombreAlumno.Trim().Split(' ');

                        if (splitName.Count() > 0)
                        {
                            var primerNombre = splitName[0];

                            if (primerNombre.Length > 0)
                            {
                                // The first initial is drawn here and replaced just below when a
                                // second word exists.
                                imageViewFotoAlumno.SetImageBitmap(GenerateImageFromText(primerNombre.Substring(0, 1) ?? ""));
                            }

                            if (splitName.Count() > 1)
                            {
                                var segundoNombre = splitName[1];

                                if (segundoNombre.Length > 0)
                                {
                                    imageViewFotoAlumno.SetImageBitmap(GenerateImageFromText(primerNombre.Substring(0, 1) + segundoNombre.Substring(0, 1)));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws msg in white, at size 40, on a 100 by 100 square filled with the blue_naranja
        /// color.
        /// </summary>
        public Bitmap GenerateImageFromText(String msg)
        {
    
    Bitmap bitmap = Bitmap.CreateBitmap(100, 100, Android.Graphics.Bitmap.Config.Argb8888);
    Canvas canvas = new Canvas(bitmap);
    canvas.DrawColor(context.Resources.GetColor(Resource.Color.blue_naranja));
            // Apply text to the Canvas

            Paint paint = new Paint();
    paint.TextAlign= Android.Graphics.Paint.Align.Left;
    paint.AntiAlias= true;
          
                paint.Color = context.Resources.GetColor(Resource.Color.blanco);
            
         paint.TextSize= 40;
        
        

    float widthGp = paint.MeasureText(msg);
   
    // Centres horizontally, so a 50 px wide text starts at x 25. Ascent is negative, so with
    // ascent -37 and descent 10 the baseline is (100 - 10 + 37) / 2 = 63.5, which centres the
    // glyphs vertically.
    canvas.DrawText(msg, (100 - widthGp) / 2, ((100 - paint.Descent()-paint.Ascent()) / 2), paint);
    canvas.Save();
    canvas.Restore();
    return bitmap;
            }
             

    }
}
