/*
 * Shows a horizontal row of children, building each item in code as a vertical LinearLayout that
 * holds a picture and two text lines, with no XML layout. The data arrives as parallel lists
 * indexed by position. Only names sets the item count; the other lists may be null or shorter, and
 * a missing entry is treated as blank. The adapter keeps the selected position itself. A tap
 * stores the new position, rebinds every row so the colours move, and then raises
 * CarouselItemClick.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace lib_carousel_android
{
    /// <summary>
    /// Horizontal carousel of the children: picture, name and course. The chosen child is drawn
    /// with the selected colours; a child whose section is not published is drawn faded. A tap
    /// selects the child and raises CarouselItemClick with its position.
    /// </summary>
    public class CarouselViewAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The int argument is the holder's adapter position, read at the moment of the tap.
        /// </summary>
        public event EventHandler<int> CarouselItemClick;

        private readonly Context context;
        private readonly List<string> names;
        private readonly List<string> imageUrls;
        /// <summary>
        /// A null list, or a position past its end, gives an empty course line.
        /// </summary>
        private readonly List<string> courses;
        /// <summary>
        /// An entry of 0 draws the row at half opacity. Any other value, or a missing entry, draws
        /// it fully opaque.
        /// </summary>
        private readonly List<int> publics;
        private readonly Color selected;
        private readonly Color selectedText;
        private readonly Color notSelected;
        private readonly Color background;
        /// <summary>
        /// The initial value is not checked against the list size, so a value outside 0..Count-1
        /// leaves every row unhighlighted.
        /// </summary>
        private int selectedPosition;

        public CarouselViewAdapter(Context context, List<string> names, List<string> imageUrls, List<string> courses, List<int> publics, int initialSelect, Color selected, Color selectedText, Color notSelected, Color background)
        {
            this.context = context;
            this.names = names;
            this.imageUrls = imageUrls;
            this.courses = courses;
            this.publics = publics;
            this.selectedPosition = initialSelect;
            this.selected = selected;
            this.selectedText = selectedText;
            this.notSelected = notSelected;
            this.background = background;
        }

        public override int ItemCount => names.Count;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new CarouselViewHolder(context);
            // The handler is attached once per holder, and RecyclerView reuses holders for other
            // positions. So it reads AdapterPosition at tap time instead of capturing a position.
            holder.ItemView.Click += (sender, e) =>
            {
                selectedPosition = holder.AdapterPosition;
                // Rebinds all rows, so the previously selected row loses the selected colours as
                // well as the new row gaining them.
                NotifyDataSetChanged();
                CarouselItemClick?.Invoke(this, holder.AdapterPosition);
            };
            return holder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var holder = (CarouselViewHolder)viewHolder;
            bool isSelected = position == selectedPosition;
            string course = courses != null && position < courses.Count ? courses[position] : "";
            holder.Name.Text = names[position];
            holder.Course.Text = course;
            holder.Name.SetTextColor(isSelected ? selectedText : notSelected);
            holder.Course.SetTextColor(isSelected ? selectedText : notSelected);
            holder.ItemView.SetBackgroundColor(isSelected ? selected : background);
            // With publics = [1, 0], row 1 gets Alpha 0.5 and row 0 gets Alpha 1.
            holder.ItemView.Alpha = publics != null && position < publics.Count && publics[position] == 0 ? 0.5f : 1f;
            string url = imageUrls != null && position < imageUrls.Count ? imageUrls[position] : null;
            // The surname is passed as "", so a child without a readable picture gets a single
            // initial. For example, name "ana" gives "A", drawn in selectedText on the selected
            // colour whether or not this row is the selected one.
            holder.Picture.SetImageDrawable(CarouselUtil.GetChildPicture(url, names[position], "", selectedText, selected));
        }

        private class CarouselViewHolder : RecyclerView.ViewHolder
        {
            public readonly ImageView Picture;
            public readonly TextView Name;
            public readonly TextView Course;

            /// <summary>
            /// Chains to the private constructor so the new LinearLayout can be handed to the base
            /// class as ItemView before the child views are added to it.
            /// </summary>
            public CarouselViewHolder(Context context) : this(new LinearLayout(context) { Orientation = Orientation.Vertical })
            {
            }

            private CarouselViewHolder(LinearLayout item) : base(item)
            {
                Picture = new ImageView(item.Context);
                Name = new TextView(item.Context);
                Course = new TextView(item.Context);
                item.AddView(Picture);
                item.AddView(Name);
                item.AddView(Course);
            }
        }
    }
}
