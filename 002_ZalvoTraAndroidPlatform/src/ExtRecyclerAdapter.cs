/*
 * Shows one row per ExtracurricularesActividad, with name, schedule, teacher, cost, a dated label
 * and one action button. All texts and colors come in through the constructor. OnBindViewHolder
 * chooses the row's look from Section: "inscrita" rows show the start date and a cart or paid
 * state, "abierta" rows show the closing date and a postulate, enroll or add action, and any other
 * section hides the button. A tap on the row raises CellClick with the position read at tap time.
 * A tap on the button goes through MyOnClick, which holds the position given at bind time, and
 * raises AddToCartClick, AddedToCartClick or PostulateClick. Every event carries an index into the
 * activities list.
 */
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.CardView.Widget;
using AndroidX.RecyclerView.Widget;
using ZalvoTra.AndroidPlatform;
using Google.Android.Material.Button;

namespace ZalvoTra.AndroidPlatform
{
    public class ExtRecyclerAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The list is held by reference, and ItemCount reads its Count on each call.
        /// </summary>
        private List<ExtracurricularesActividad> activities;
        /// <summary>
        /// When this is false, no cart actions appear: pending "inscrita" rows hide the button, and
        /// "abierta" rows show the enroll text instead of add.
        /// </summary>
        private bool PermitirPagoEnLinea;
        private Drawable drawableAdd;
        private Drawable drawableAdded;
        private Drawable drawablePostulate;
        private Drawable drawablePaid;
        private String textAdd;
        private String textAdded;
        private String textPostulate;
        private String textEnroll;
        private String textPaid;
        private Drawable drawableCartIcon;
        private String textNoCost;
        private String textWithoutInfo;
        private String textInicio;
        private String textCierre;
        private Color addedToCartColor;
        private Color addedToCartTextColor;
        private Color addToCartColor;
        private Color addToCartTextColor;
        private Color paidColor;
        private Color paidTextColor;
        private Color postulateColor;
        private Color postulateTextColor;
        private Color extBeginningDateColor;
        private Color extClosingDateColor;

        /// <summary>
        /// Each event's int argument is the row's index in activities.
        /// </summary>
        public event EventHandler<int> CellClick;
        public event EventHandler<int> AddToCartClick;
        public event EventHandler<int> AddedToCartClick;
        public event EventHandler<int> PostulateClick;

        /// <summary>
        /// The constructor only stores the values it is given and does no validation or resource
        /// lookup.
        /// </summary>
        public ExtRecyclerAdapter(List<ExtracurricularesActividad> activities, bool PermitirPagoEnLinea, 
            Drawable drawableAdd, Drawable drawableAdded, Drawable drawablePostulate, Drawable drawablePaid, 
            String textAdd, String textAdded, String textPostulate, String textEnroll, String textPaid, Drawable drawableCartIcon,
            String textNoCost, String textWithoutInfo, String textInicio, String textCierre, Color addedToCartColor, Color addedToCartTextColor, 
            Color addToCartColor, Color addToCartTextColor, Color paidColor, Color paidTextColor, 
            Color postulateColor, Color postulateTextColor, Color extBeginningDateColor, Color extClosingDateColor)
        {
            this.activities = activities;
            this.PermitirPagoEnLinea = PermitirPagoEnLinea;
            this.drawableAdd = drawableAdd;
            this.drawableAdded = drawableAdded;
            this.drawablePostulate = drawablePostulate;
            this.drawablePaid = drawablePaid;
            this.textAdd = textAdd;
            this.textAdded = textAdded;
            this.textPostulate = textPostulate;
            this.textEnroll = textEnroll;
            this.textPaid = textPaid;
            this.drawableCartIcon = drawableCartIcon;
            this.textNoCost = textNoCost;
            this.textWithoutInfo = textWithoutInfo;
            this.textInicio = textInicio;
            this.textCierre = textCierre;
            this.addedToCartColor = addedToCartColor;
            this.addedToCartTextColor = addedToCartTextColor;
            this.addToCartColor = addToCartColor;
            this.addToCartTextColor = addToCartTextColor;
            this.paidColor = paidColor;
            this.paidTextColor = paidTextColor;
            this.postulateColor = postulateColor;
            this.postulateTextColor = postulateTextColor;
            this.extBeginningDateColor = extBeginningDateColor;
            this.extClosingDateColor = extClosingDateColor;
        }


        public override int ItemCount  => activities.Count;
        


        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // OnCellClick is passed as the holder's row-click callback, so row taps come back to
            // this adapter as CellClick.
            return new ViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.recyclerview_fragment_extracurricular_items, parent, false), OnCellClick);
        }
        /// <summary>
        /// A RippleDrawable is a LayerDrawable, so the cast lets the layer with id desc be
        /// replaced. Any exception is caught and only written to the console.
        /// </summary>
        private void SetRippleDrawable(RippleDrawable ripple, Drawable drawable)
        {
                try
                {
                    ((LayerDrawable)ripple).SetDrawableByLayerId(Resource.Id.desc, drawable);
                }
                catch (Exception e) {
                    Console.WriteLine("Adapter:: Error al acceder al RippleDrawable, err: " + e);
                }
       
        }
        /// <summary>
        /// Holders are recycled, so Enabled and Icon are reset first, and every branch below sets
        /// the button's visibility. This keeps the state of a previously bound row from showing on
        /// this one.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            
            var item = holder as ViewHolder;
            var activity = activities[position];
            item.nombre_actividad.Text = activity.Nombre;
            item.horario.Text = activity.Horario;
            item.nombre_profesor.Text = activity.Profesor;
            item.btn_ext_action.Enabled = true;
            item.btn_ext_action.Icon = null;
            // The cost is compared as a string. Exactly "0" shows textNoCost, and any other value
            // shows the formatted Costo.
            if (activity.CostoSinFormato == "0"){
                item.tv_ext_cost.Text = textNoCost;
            }else{
                item.tv_ext_cost.Text = activity.Costo;
            }


            // The Section comparison is an exact, case-sensitive string match.
            if (activity.Section.Equals("inscrita"))
            {
                // Branches for "inscrita": a cost of "0" hides the button. A pending payment that
                // is in the cart with online payment allowed shows textAdded and AddedToCartClick.
                // A pending payment not in the cart, with online payment allowed, shows textAdd
                // and AddToCartClick. A pending payment without online payment disables and hides
                // the button. A payment that is not pending shows a disabled textPaid button.
                if (activity.CostoSinFormato == "0")
                {
                    item.btn_ext_action.Visibility = ViewStates.Gone;
                }else if (activity.PagoPendiente){
                    if (activity.InTheCart && PermitirPagoEnLinea){
                        item.btn_ext_action.Text = textAdded;
                        item.btn_ext_action.SetIconResource(Resource.Drawable.outline_add_white_18dp);
                        item.btn_ext_action.IconGravity = MaterialButton.IconGravityTextEnd;
                        item.btn_ext_action.SetIconTintResource(Resource.Color.addedToCartColor);
                        item.btn_ext_action.SetTextColor(addedToCartTextColor);
                        // The single empty state set matches every view state, so the one color in
                        // colors is used whether the button is pressed, focused or disabled.
                        var states = new int[][]
                    {
                        new int[]{}
                    };

                        var colors = new int[]
                    {
                        (int)addedToCartColor
                    };

                        var colorStateList = new ColorStateList(states, colors);

                        item.btn_ext_action.BackgroundTintList = colorStateList;
                        item.btn_ext_action.Visibility = ViewStates.Visible;
                        // MyOnClick stores the bind-time position, and the method group resolves
                        // to the OnAddedClick(int) overload, which raises the event with the
                        // adapter as sender.
                        item.btn_ext_action.SetOnClickListener(new MyOnClick(position, OnAddedClick));
                    }
                        else if (PermitirPagoEnLinea){
                            item.btn_ext_action.Text = textAdd;
                            item.btn_ext_action.SetIconResource(Resource.Drawable.outline_add_white_18dp);
                            item.btn_ext_action.IconGravity = MaterialButton.IconGravityTextEnd;
                            item.btn_ext_action.SetIconTintResource(Resource.Color.addToCartColor);
                            item.btn_ext_action.SetTextColor(addToCartTextColor);


                            var states = new int[][]
                            {
                        new int[]{ }
                            };

                            var colors = new int[]
                            {
                        ((int)addToCartColor)
                            };

                            var colorStateList = new ColorStateList(states, colors);

                            item.btn_ext_action.BackgroundTintList = colorStateList;
                            item.btn_ext_action.Visibility = ViewStates.Visible;
                            Console.WriteLine("OnBindViewHolder::position: " + position.ToString());
                            // This uses the OnAddClick(int) overload, so AddToCartClick is raised
                            // with the adapter as sender.
                            item.btn_ext_action.SetOnClickListener(new MyOnClick(position, OnAddClick));

                        }
                        else
                        {
                            item.btn_ext_action.Enabled = false;
                            item.btn_ext_action.Visibility = ViewStates.Gone;
                        }
                }else{
                    // A paid row shows a visible but disabled button, and a disabled button
                    // delivers no clicks, so no listener is set here.
                    item.btn_ext_action.Text = textPaid;
                    item.btn_ext_action.SetTextColor(paidTextColor);
                    var states = new int[][]
                    {
                        new int[]{ }
                    };

                    var colors = new int[]
                    {
                        ((int)paidColor)
                    };

                    var colorStateList = new ColorStateList(states, colors);

                    item.btn_ext_action.BackgroundTintList = colorStateList;


                    item.btn_ext_action.Visibility = ViewStates.Visible;
                    item.btn_ext_action.Enabled = false;
                }
                // "inscrita" rows label and color the start date; a null FechaInicio shows
                // textWithoutInfo.
                item.tv_ext_date_label.Text = textInicio;
                item.tv_ext_date_label.SetTextColor(ColorStateList.ValueOf(this.extBeginningDateColor));
                item.tv_ext_date.Text = GetFormatedDate(activity.FechaInicio, textWithoutInfo);
                item.tv_ext_date.SetTextColor(ColorStateList.ValueOf(this.extBeginningDateColor));
            }
            else if (activity.Section.Equals("abierta"))
            {
                // "abierta" rows show the closing date instead, using the closing-date color.
                item.tv_ext_date_label.Text = textCierre;
                item.tv_ext_date_label.SetTextColor(ColorStateList.ValueOf(this.extClosingDateColor));
                item.tv_ext_date.Text = GetFormatedDate(activity.FechaTermino, textWithoutInfo);
                item.tv_ext_date.SetTextColor(ColorStateList.ValueOf(this.extClosingDateColor));


                // EsPorPostulacion selects textPostulate. Otherwise a cost of "0" or disabled
                // online payment gives textEnroll, and any other case gives textAdd with the plus
                // icon. Example: a cost of "5000" with online payment allowed shows textAdd.
                if (activity.EsPorPostulacion()){
                    item.btn_ext_action.Text = textPostulate;
                    item.btn_ext_action.SetTextColor(postulateTextColor);
                    var states = new int[][]
                    {
                        new int[]{ }
                    };

                    var colors = new int[]
                    {
                        ((int)postulateColor)
                    };

                    var colorStateList = new ColorStateList(states, colors);

                    item.btn_ext_action.BackgroundTintList = colorStateList;

                }else{ // Por inscripcion.
                    if (activity.CostoSinFormato == "0" || PermitirPagoEnLinea == false){
                        item.btn_ext_action.Text = textEnroll;
                        item.btn_ext_action.SetTextColor(postulateTextColor);
                        var states = new int[][]
                    {
                        new int[]{ }
                    };

                        var colors = new int[]
                    {
                        ((int)postulateColor)
                    };

                        var colorStateList = new ColorStateList(states, colors);

                        item.btn_ext_action.BackgroundTintList = colorStateList;
                    }else{
                        item.btn_ext_action.Text = textAdd;
                        item.btn_ext_action.SetIconResource(Resource.Drawable.outline_add_white_18dp);
                        item.btn_ext_action.IconGravity = MaterialButton.IconGravityTextEnd;
                        item.btn_ext_action.SetIconTintResource(Resource.Color.addToCartColor);
                        item.btn_ext_action.SetTextColor(addToCartTextColor);
                        var states = new int[][]
                    {
                        new int[]{ }
                    };

                        var colors = new int[]
                    {
                        ((int)addToCartColor)
                    };

                        var colorStateList = new ColorStateList(states, colors);

                        item.btn_ext_action.BackgroundTintList = colorStateList;
                    }
                }
                item.btn_ext_action.Visibility = ViewStates.Visible;
                // Whichever of the three labels is shown, a tap on an "abierta" row's button
                // raises PostulateClick.
                item.btn_ext_action.SetOnClickListener(new MyOnClick(position, OnPostulateClick));

            }
            else
            {
                // Any section other than "inscrita" or "abierta" hides the button and still shows
                // the closing date.
                item.btn_ext_action.Visibility = ViewStates.Gone;
                item.tv_ext_date_label.Text = textCierre;
                item.tv_ext_date_label.SetTextColor(ColorStateList.ValueOf(this.extClosingDateColor));
                item.tv_ext_date.Text = GetFormatedDate(activity.FechaTermino, textWithoutInfo);
                item.tv_ext_date.SetTextColor(ColorStateList.ValueOf(this.extClosingDateColor));
            }
            
        }

        /// <summary>
        /// A null date returns altText. The slashes are escaped so they stay literal instead of
        /// taking the culture's date separator, and the day and month are zero-padded to two
        /// digits.
        /// </summary>
        private string GetFormatedDate(DateTime? date, String altText)
        {
            if (date == null){
                return altText;
            }else{
                return date?.ToString("dd\\/MM\\/yyyy", System.Globalization.CultureInfo.CreateSpecificCulture("es-CL"));
            }
        }

       
        /// <summary>
        /// The row click is re-raised with the adapter as sender. The holder's LayoutPosition
        /// arrives as the int.
        /// </summary>
        void OnCellClick(object sender,int position)
        {
            CellClick?.Invoke(this, position);
        }


        /// <summary>
        /// The (object, int) overloads forward the sender they receive. The int-only overloads
        /// below are the ones MyOnClick calls, and they pass the adapter as sender.
        /// </summary>
        void OnAddClick(object sender, int position)
        {

            AddToCartClick?.Invoke(sender, position);
        }

        void OnAddedClick(object sender, int position)
        {

            AddedToCartClick?.Invoke(sender, position);
        }

        void OnPostulateClick(object sender, int position)
        {

            PostulateClick?.Invoke(sender, position);
        }

        void OnAddClick(int position)
        {
            Console.WriteLine("OnAddClick2::invocado...");
            AddToCartClick?.Invoke(this, position);
        }

        void OnAddedClick(int position)
        {
            AddedToCartClick?.Invoke(this, position);
        }

        void OnPostulateClick(int position)
        {
            PostulateClick?.Invoke(this, position);
        }

        /// <summary>
        /// This is a Java.Lang.Object subclass so it can implement the Java click-listener
        /// interface. The position is fixed when the row is bound and is not re-read at tap time.
        /// </summary>
        class MyOnClick : Java.Lang.Object, View.IOnClickListener
        {
            int position;
            Action<int> action;
            public MyOnClick(int position, Action<int> action)
            {
                this.position = position;
                this.action = action;
            }

            public void OnClick(View v)
            {
                action(position);
                
            }
        }

        /// <summary>
        /// The view references are looked up once per holder and reused across binds.
        /// </summary>
        public class ViewHolder : RecyclerView.ViewHolder
        {

            public TextView nombre_actividad;
            public TextView horario;
            public TextView tv_ext_date_label;
            public TextView tv_ext_date;
            public TextView tv_ext_cost;
            public TextView nombre_profesor;
            public MaterialButton btn_ext_action;
            public ViewHolder(View itemView, Action<Object,int> cellListener) : base(itemView)
            {

                nombre_actividad = (TextView)itemView.FindViewById(Resource.Id.nombre_actividad);
                horario = (TextView)itemView.FindViewById(Resource.Id.horario);
                tv_ext_date_label = (TextView)itemView.FindViewById(Resource.Id.tv_ext_date_label);
                tv_ext_date = (TextView)itemView.FindViewById(Resource.Id.tv_ext_date);
                tv_ext_cost = (TextView)itemView.FindViewById(Resource.Id.tv_ext_cost);
                nombre_profesor = (TextView)itemView.FindViewById(Resource.Id.nombre_profesor);
                // Row taps read LayoutPosition when the tap happens and pass the holder as sender.
                // The action button instead uses the position captured at bind time.
                itemView.Click += (sender, e) => cellListener(this, LayoutPosition);
                btn_ext_action = (MaterialButton)itemView.FindViewById(Resource.Id.btn_ext_action);

            }




        }
    }
}
