/*
 * Expandable list adapter that shows school activities as month groups, each with a label and
 * per-status count badges, and as child rows with title, type, subject, status badge and date.
 * Data arrives either as a ready header list plus a dictionary keyed by each header's UuidTarea,
 * or as a flat list that LoadData groups by year and month. Every group position resolves through
 * _listDataHeader[groupPosition].UuidTarea into _listDataChild, so GroupCount, GetChildrenCount,
 * GetChild, GetChildView and GetGroupView all depend on that key existing. The view-building
 * methods rebind shared view fields on each call, so those fields describe only the last row
 * drawn. Child clicks go out through the ChildItemClick event, and a one-shot global layout
 * listener triggers a refresh after a new header is laid out.
 */
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.App;
using System;
using AndroidX.LocalBroadcastManager.Content;
using ZalvoTra;
using System.Globalization;
using AndroidX.ConstraintLayout.Widget;
using System.Linq;
using AndroidX.CardView.Widget;
using Newtonsoft.Json;
using Android.Runtime;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Graphics;
using System.Timers;

namespace ZalvoTra.AndroidPlatform
{
    public class ActividadesEscolaresAdapter : BaseExpandableListAdapter, View.IOnClickListener, ViewTreeObserver.IOnGlobalLayoutListener
    {
        /// <summary>
        /// Backing delegate for ChildItemClick; it is null until someone subscribes, which OnClick
        /// and OnChildItemClick check before raising it.
        /// </summary>
        private System.EventHandler<ZalvoTra.ActividadesEscolares> childItemClick;

        /// <summary>
        /// One representative activity per group; its UuidTarea is the key into _listDataChild and
        /// its dates give the group label.
        /// </summary>
        List<ZalvoTra.ActividadesEscolares> _listDataHeader;
        /// <summary>
        /// Children of each group, keyed by the header's UuidTarea; each header must have a
        /// matching key or the lookups throw KeyNotFoundException.
        /// </summary>
        Dictionary<string, List<ZalvoTra.ActividadesEscolares>> _listDataChild;

        public event EventHandler<ZalvoTra.ActividadesEscolares> ChildItemClick
        {
            add => childItemClick += value;
            remove => childItemClick -= value;
        }


        /// <summary>
        /// Last child bound by GetChildView; OnClick reports this item.
        /// </summary>
        ZalvoTra.ActividadesEscolares _child;
        Activity _context;
        /// <summary>
        /// Written by OnGroupExpanded and OnGroupCollapsed with the position that changed.
        /// </summary>
        int _groupPosition;
        /// <summary>
        /// es-CL culture used both to parse the "yyyy-MM-dd HH:mm:ss" date strings and to format
        /// day and month names.
        /// </summary>
        CultureInfo _provider;
        /// <summary>
        /// Header and row view fields below are reassigned on every GetGroupView or GetChildView
        /// call and hold only the most recent row.
        /// </summary>
        ConstraintLayout _constraintLayout_itemActividadesEscolares;
        CardView _borderCardView;
        View _headerView;
        View _childView;
        TextView _textView_diaTexto;
        TextView _textView_diaNumero;
        TextView _textview_hora;
        TextView _textView_nombre;
        TextView _textView_tipo;
        TextView _textView_asignatura;
        TextView _textView_fechaEntregaTitulo;
        TextView _textView_fechaEntrega;
        TextView _textView_status;

        /// <summary>
        /// Pair handed to the tuple constructor; Item1 and Item2 become the header list and child
        /// dictionary.
        /// </summary>
        Tuple<List<ZalvoTra.ActividadesEscolares>, Dictionary<string, List<ZalvoTra.ActividadesEscolares>>> _tuple;


        TextView _textView_actividadesFecha;
        TextView _textView_actividadesCantidad;
        TextView _textView_actividadesCantidad2;
        LinearLayout _linearLayout_ac;

        /// <summary>
        /// Uses the caller's list and dictionary as they are and only logs both as JSON, so the
        /// caller must already keep the header-to-key pairing.
        /// </summary>
        public ActividadesEscolaresAdapter(List<ZalvoTra.ActividadesEscolares> listDataHeader, Dictionary<string, List<ZalvoTra.ActividadesEscolares>> listDataChild, Activity context)
        {
            _listDataHeader = listDataHeader;
            _listDataChild = listDataChild;
            _context = context;

            Console.WriteLine("_listDataHeader");
            Console.WriteLine(JsonConvert.SerializeObject(_listDataHeader));

            Console.WriteLine("_listDataChild");
            Console.WriteLine(JsonConvert.SerializeObject(_listDataChild));
            _provider = new CultureInfo("es-CL");
        }
        /// <summary>
        /// Builds the groups itself from a flat list; _provider is set before LoadData because
        /// GetYearMonthKey parses with it.
        /// </summary>
        public ActividadesEscolaresAdapter(List<ZalvoTra.ActividadesEscolares> listData, Activity context)
        {
            _listDataHeader = new List<ZalvoTra.ActividadesEscolares>();
            _listDataChild = new Dictionary<string, List<ZalvoTra.ActividadesEscolares>>();
            _context = context;
            _provider = new CultureInfo("es-CL");


            LoadData(listData);
        }


        /// <summary>
        /// Takes both collections from the tuple; the same pair shape is accepted later by
        /// UpdateData.
        /// </summary>
        public ActividadesEscolaresAdapter(Tuple<List<ZalvoTra.ActividadesEscolares>, Dictionary<string, List<ZalvoTra.ActividadesEscolares>>> tuple, Activity activity)
        {

            _provider = new CultureInfo("es-CL");
            _tuple = tuple;
            _context = activity;
            _listDataHeader = _tuple.Item1;
            _listDataChild = _tuple.Item2;


            System.Console.WriteLine("ActividadesEscolaresAdapter:3: " + _listDataHeader.Count.ToString());
            System.Console.WriteLine("ActividadesEscolaresAdapter:4: " + _listDataChild.Count.ToString());

        }

        /// <summary>
        /// Groups activities by their "yyyy-MM" key and sorts keys descending, so zero-padded keys
        /// run newest month first, e.g. "2024-05" before "2024-03"; a null key sorts last.
        /// </summary>
        void LoadData(List<ZalvoTra.ActividadesEscolares> listData)
        {
            foreach (var item1 in
                from x in listData
                group x by GetYearMonthKey(x) into grp
                orderby grp.Key descending
                select grp)
            {
                Console.WriteLine("item1 " + item1.Key);

                Console.WriteLine("item2 " + JsonConvert.SerializeObject((from x in item1 select x).First()));
                // The first activity in each group becomes the group header.
                _listDataHeader.Add((from x in item1 select x).First());

                // strore the actividades items in a List.
                List<ZalvoTra.ActividadesEscolares> allItems = new List<ZalvoTra.ActividadesEscolares>();
                foreach (var x in item1)
                {
                    Console.WriteLine("item3 " + x.Titulo);
                    allItems.Add(x);
                }

                // The child list is stored under the first item's UuidTarea; two groups whose
                // first items share a UuidTarea make Dictionary.Add throw ArgumentException.
                _listDataChild.Add((from x in item1 select x.UuidTarea).First(), allItems);
            }
        }

        /// <summary>
        /// Picks the date that decides an activity's month: FechaAtrasos if both it and FechaLimite
        /// are set, else FechaLimite, else VCFechaInicio, else null; e.g. FechaLimite "2024-05-10
        /// 23:59:00" with no FechaAtrasos gives "2024-05". A string in another format makes
        /// ParseExact throw FormatException.
        /// </summary>
        string GetYearMonthKey(ZalvoTra.ActividadesEscolares actividadesEscolares)
        {

            // FechaAtrasos is only consulted when FechaLimite is present; with no FechaLimite the
            // start date is used.
            if (string.IsNullOrEmpty(actividadesEscolares.FechaLimite))
            {
                if (string.IsNullOrEmpty(actividadesEscolares.VCFechaInicio))
                {
                    return null;
                }
                return DateTime.ParseExact(actividadesEscolares.VCFechaInicio, "yyyy-MM-dd HH:mm:ss", _provider)
                    .ToString("yyyy-MM", _provider);
            }

            if (string.IsNullOrEmpty(actividadesEscolares.FechaAtrasos))
            {
                return DateTime.ParseExact(actividadesEscolares.FechaLimite, "yyyy-MM-dd HH:mm:ss", _provider)
                    .ToString("yyyy-MM", _provider);
            }

            return DateTime.ParseExact(actividadesEscolares.FechaAtrasos, "yyyy-MM-dd HH:mm:ss", _provider)
                .ToString("yyyy-MM", _provider);
        }

        /// <summary>
        /// Raises ChildItemClick for the given activity only when there are subscribers.
        /// </summary>
        void OnChildItemClick(ZalvoTra.ActividadesEscolares actividadesEscolares)
        {
            childItemClick?.Invoke(this, actividadesEscolares);
        }

        /// <summary>
        /// Redraws all rows so the expanded header hides its status badges in GetGroupView.
        /// </summary>
        public override void OnGroupExpanded(int groupPosition)
        {
            _groupPosition = groupPosition;
            NotifyDataSetChanged();

            System.Console.WriteLine("OnGroupExpanded:: " + groupPosition.ToString());
        }

        /// <summary>
        /// Redraws so the collapsed header shows its status badges again.
        /// </summary>
        public override void OnGroupCollapsed(int groupPosition)
        {
            _groupPosition = groupPosition;
            NotifyDataSetChanged();

            System.Console.WriteLine("OnGroupCollapsed:: " + groupPosition.ToString());
        }


        public override int GroupCount
        {
            get
            {
                return _listDataHeader.Count;
            }
        }

        /// <summary>
        /// Swaps in a new header list and dictionary together and refreshes; the new pair must keep
        /// every header's UuidTarea as a key.
        /// </summary>
        public void UpdateData(Tuple<List<ZalvoTra.ActividadesEscolares>, Dictionary<string, List<ZalvoTra.ActividadesEscolares>>> tuple)
        {
            _listDataHeader = tuple.Item1;
            _listDataChild = tuple.Item2;
            NotifyDataSetChanged();
        }

        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the child's ToString text, converted to a Java object for the list view.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return _listDataChild[_listDataHeader[groupPosition].UuidTarea][childPosition].ToString();

        }

        /// <summary>
        /// Ids are positions within the group, so the same id repeats across groups.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        /// <summary>
        /// Counts children through the header's UuidTarea key.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return _listDataChild[_listDataHeader[groupPosition].UuidTarea].Count;
        }

        /// <summary>
        /// Inflates a fresh row each time without reusing convertView, fills text from the
        /// activity, then picks a date with the same precedence as GetYearMonthKey.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            _child = _listDataChild[_listDataHeader[groupPosition].UuidTarea][childPosition];
            convertView = _context.LayoutInflater.Inflate(Resource.Layout.listview_item_row_actividades_escolares, null);

            _textView_diaTexto = convertView.FindViewById<TextView>(Resource.Id.textView_diaTexto);
            _textView_diaNumero = convertView.FindViewById<TextView>(Resource.Id.textView_diaNumero);
            _textview_hora = convertView.FindViewById<TextView>(Resource.Id.textview_hora);
            _textView_nombre = convertView.FindViewById<TextView>(Resource.Id.textView_nombre);
            _textView_tipo = convertView.FindViewById<TextView>(Resource.Id.textView_tipo);
            _textView_asignatura = convertView.FindViewById<TextView>(Resource.Id.textView_asignatura);
            _textView_fechaEntregaTitulo = convertView.FindViewById<TextView>(Resource.Id.textView_fechaEntregaTitulo);
            _textView_fechaEntrega = convertView.FindViewById<TextView>(Resource.Id.textView_fechaEntrega);
            _textView_status = convertView.FindViewById<TextView>(Resource.Id.textView_status);


            _textView_nombre.Text = _child.Titulo;
            _textView_tipo.Text = _child.TipoTarea;
            _textView_asignatura.Text = _child.NombreAsignatura;
            // Utils returns the status label text in Item1 and its background drawable in Item2.
            var colorDrawable = Utils.getActividadesEscolaresItemResources(_context, _child.Status);
            var txt = colorDrawable.Item1;
            Drawable drawable = colorDrawable.Item2;
            _textView_status.Text = txt;
            _textView_status.SetBackgroundDrawable(drawable);



            // For this one task type identifier the delivery-date fields are hidden; Invisible
            // keeps their space in the layout, unlike Gone.
            if ("c2e31008-1984-44ed-83fb-b6c9f08f1e4f".Equals(_child.UuidTipoTarea))
            {
                _textView_fechaEntregaTitulo.Visibility = ViewStates.Invisible;
                _textView_fechaEntrega.Visibility = ViewStates.Invisible;
            }
            else
            {
                _textView_fechaEntregaTitulo.Visibility = ViewStates.Visible;
                _textView_fechaEntrega.Visibility = ViewStates.Visible;
            }

            // Example: FechaAtrasos "2024-05-10 14:30:00" gives day number "10", hour "14:30" and
            // the uppercased es-CL short name of that weekday, and the delivery text shows the raw
            // string after the label.
            if (!string.IsNullOrEmpty(_child.FechaLimite))
            {
                if (!string.IsNullOrEmpty(_child.FechaAtrasos))
                {
                    DateTime dateTime = DateTime.ParseExact(_child.FechaAtrasos, "yyyy-MM-dd HH:mm:ss", _provider);

                    _textView_fechaEntrega.Text = $"{_context.GetString(Resource.String.actividadescolares_nuevo_label_fecha_entrega)} {_child.FechaAtrasos}";
                    _textView_diaTexto.Text = dateTime.ToString("ddd", _provider).ToUpper();
                    _textView_diaNumero.Text = dateTime.ToString("dd", _provider);
                    _textview_hora.Text = dateTime.ToString("HH:mm", _provider);
                }
                else
                {
                    DateTime dateTime = DateTime.ParseExact(_child.FechaLimite, "yyyy-MM-dd HH:mm:ss",
                        new CultureInfo("es-CL"));

                    _textView_fechaEntrega.Text = $"{_context.GetString(Resource.String.actividadescolares_nuevo_label_fecha_entrega)} {_child.FechaLimite}";
                    _textView_diaTexto.Text = dateTime.ToString("ddd", _provider).ToUpper();
                    _textView_diaNumero.Text = dateTime.ToString("dd", _provider);
                    _textview_hora.Text = dateTime.ToString("HH:mm", _provider);
                }
            }
            else if (!string.IsNullOrEmpty(_child.VCFechaInicio))
            {
                DateTime dateTime = DateTime.ParseExact(_child.VCFechaInicio, "yyyy-MM-dd HH:mm:ss",
                    new CultureInfo("es-CL"));

                _textView_fechaEntrega.Text = $"{_context.GetString(Resource.String.actividadescolares_nuevo_label_fecha_entrega)} {_child.VCFechaInicio}";
                _textView_diaTexto.Text = dateTime.ToString("ddd", _provider).ToUpper();
                _textView_diaNumero.Text = dateTime.ToString("dd", _provider);
                _textview_hora.Text = dateTime.ToString("HH:mm", _provider);
            }
            else
            {
                // With no date at all the weekday slot shows the compacted label and day and hour
                // are blank; the delivery-date text keeps its layout default because the row was
                // just inflated.
                _textView_diaTexto.Text = _context.GetString(Resource.String.actividadescolares_nuevo_label_compactado);
                _textView_diaNumero.Text = string.Empty;
                _textview_hora.Text = string.Empty;
            }

            return convertView;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            // Returns the header activity's ToString text as the group object.
            return _listDataHeader[groupPosition].ToString();

        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        /// <summary>
        /// Inflates a header only when there is no view to reuse and registers the global layout
        /// listener on that new view; reused views go straight to rebinding.
        /// </summary>
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {

            if (convertView == null)
            {
                convertView = _context.LayoutInflater.Inflate(Resource.Layout.listview_group_row_actividades_escolares, null);
                _headerView = convertView;
                convertView.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            }
            _constraintLayout_itemActividadesEscolares = convertView.FindViewById<ConstraintLayout>(Resource.Id.constraintLayout_itemActividadesEscolares);
            _borderCardView = convertView.FindViewById<CardView>(Resource.Id.borderCardView);
            _textView_actividadesFecha = convertView.FindViewById<TextView>(Resource.Id.textView_actividadesFecha);
            _textView_actividadesCantidad = convertView.FindViewById<TextView>(Resource.Id.textView_actividadesCantidad);
            _textView_actividadesCantidad2 = convertView.FindViewById<TextView>(Resource.Id.textView_actividadesCantidad2);
            _linearLayout_ac = convertView.FindViewById<LinearLayout>(Resource.Id.linearLayout_ac);
            // A reused header may still hold badges from another group, so they are cleared before
            // the counts are rebuilt.
            _linearLayout_ac.RemoveAllViews();



            ZalvoTra.ActividadesEscolares child = _listDataHeader[groupPosition];
            // Child count for the group, shown as a number next to the label.
            int childs = _listDataChild[_listDataHeader[groupPosition].UuidTarea].Count;


            // ToTitleCase capitalises each word of the label plus month name, e.g. the label
            // followed by "mayo" ends as "... Mayo".
            TextInfo ti = _provider.TextInfo;

            _textView_actividadesCantidad.Text = childs.ToString();
            if (!string.IsNullOrEmpty(child.FechaLimite))
            {
                if (!string.IsNullOrEmpty(child.FechaAtrasos))
                {
                    DateTime dateTime = DateTime.ParseExact(child.FechaAtrasos, "yyyy-MM-dd HH:mm:ss", _provider);
                    _textView_actividadesFecha.Text = ti.ToTitleCase(_context.GetString(Resource.String.actividadescolares_label_fecha_entrega) + " " + dateTime.ToString("MMMM", _provider));
                }
                else
                {
                    DateTime dateTime = DateTime.ParseExact(child.FechaLimite, "yyyy-MM-dd HH:mm:ss", _provider);
                    _textView_actividadesFecha.Text = ti.ToTitleCase(_context.GetString(Resource.String.actividadescolares_label_fecha_entrega) + " " + dateTime.ToString("MMMM", _provider));
                }
            }
            else if (!string.IsNullOrEmpty(child.VCFechaInicio))
            {
                DateTime dateTime = DateTime.ParseExact(child.VCFechaInicio, "yyyy-MM-dd HH:mm:ss", _provider);
                _textView_actividadesFecha.Text = ti.ToTitleCase(_context.GetString(Resource.String.actividadescolares_label_fecha_entrega) + " " + dateTime.ToString("MMMM", _provider));
            }
            else
            {
                _textView_actividadesFecha.Text = _context.GetString(Resource.String.actividadescolares_nuevo_label_compactado);
            }


            // Tallies the group's children by status string; any status not listed, including
            // null, falls into the undefined count.
            int countActividadesRevisadas = 0;
            int countActividadesSinRevisar = 0;
            int countActividadesAceptadas = 0;
            int countActividadesRechazadas = 0;
            int countActividadesProgreso = 0;
            int countActividadesSinDefinir = 0;

            foreach (var actividadesEscolares in _listDataChild[_listDataHeader[groupPosition].UuidTarea])
            {
                switch (actividadesEscolares.Status)
                {
                    case "vista_por_alumno":
                        countActividadesRevisadas += 1;
                        break;
                    case "no_revisada":
                        countActividadesSinRevisar += 1;
                        break;
                    case "aceptada":
                        countActividadesAceptadas += 1;
                        break;
                    case "rechazada":
                        countActividadesRechazadas += 1;
                        break;
                    case "en_revision":
                        countActividadesProgreso += 1;
                        break;
                    default:
                        countActividadesSinDefinir += 1;
                        break;
                }
            }

            // One LayoutParams instance with 10-pixel margins is shared by every badge added
            // below.
            var layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            layoutParams.SetMargins(10, 10, 10, 10);

            // Badges are added in fixed order (viewed, unreviewed, accepted, rejected, in review,
            // undefined), and only for counts above zero, so a group of 2 accepted and 1 rejected
            // shows two badges, "2" then "1".
            if (countActividadesRevisadas > 0)
            {
                TextView textView = new TextView(_context);
                textView.Text = string.Empty;
                textView.Text = countActividadesRevisadas.ToString();
                textView.SetTextColor(_context.Resources.GetColor(Resource.Color.white));
                textView.SetBackgroundDrawable(_context.GetDrawable(Resource.Drawable.action_bar_default_activity_visible));
                textView.LayoutParameters = layoutParams;
                _linearLayout_ac.AddView(textView);
            }
            if (countActividadesSinRevisar > 0)
            {
                TextView textView = new TextView(_context);
                textView.Text = string.Empty;
                textView.Text = countActividadesSinRevisar.ToString();
                textView.SetTextColor(_context.Resources.GetColor(Resource.Color.white));
                textView.SetBackgroundDrawable(_context.GetDrawable(Resource.Drawable.action_bar_default_activity_status_nueva));
                textView.LayoutParameters = layoutParams;
                _linearLayout_ac.AddView(textView);
            }
            if (countActividadesAceptadas > 0)
            {
                TextView textView = new TextView(_context);
                textView.Text = string.Empty;
                textView.Text = countActividadesAceptadas.ToString();
                textView.SetTextColor(_context.Resources.GetColor(Resource.Color.white));
                textView.SetBackgroundDrawable(_context.GetDrawable(Resource.Drawable.action_bar_default_activity_status_aceptada));
                textView.LayoutParameters = layoutParams;
                _linearLayout_ac.AddView(textView);
            }
            if (countActividadesRechazadas > 0)
            {
                TextView textView = new TextView(_context);
                textView.Text = string.Empty;
                textView.Text = countActividadesRechazadas.ToString();
                textView.SetTextColor(_context.Resources.GetColor(Resource.Color.white));
                textView.SetBackgroundDrawable(_context.GetDrawable(Resource.Drawable.action_bar_default_activity_status_rechazada));
                textView.LayoutParameters = layoutParams;
                _linearLayout_ac.AddView(textView);
            }
            if (countActividadesProgreso > 0)
            {
                TextView textView = new TextView(_context);
                textView.Text = string.Empty;
                textView.Text = countActividadesProgreso.ToString();
                textView.SetTextColor(_context.Resources.GetColor(Resource.Color.white));
                textView.SetBackgroundDrawable(_context.GetDrawable(Resource.Drawable.action_bar_default_activity_status_progreso));
                textView.LayoutParameters = layoutParams;
                _linearLayout_ac.AddView(textView);
            }
            if (countActividadesSinDefinir > 0)
            {
                TextView textView = new TextView(_context);
                textView.Text = string.Empty;
                textView.Text = countActividadesSinDefinir.ToString();
                textView.SetTextColor(_context.Resources.GetColor(Resource.Color.white));
                textView.SetBackgroundDrawable(_context.GetDrawable(Resource.Drawable.action_bar_default_activity_status_sindefinir));
                textView.LayoutParameters = layoutParams;
                _linearLayout_ac.AddView(textView);
            }
            // An expanded group hides and empties its badge row; a collapsed one shows the badges
            // just built.
            if (isExpanded)
            {
                _linearLayout_ac.Visibility = ViewStates.Gone;
                _linearLayout_ac.RemoveAllViews();
            }
            else
            {
                _linearLayout_ac.Visibility = ViewStates.Visible;
            }

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// Only acts when ChildItemClick has subscribers; it reports _child, the child most
        /// recently bound by GetChildView, then redraws the list.
        /// </summary>
        public void OnClick(View v)
        {
            if (childItemClick != null)
            {
                var position = (int)v.Tag;
                childItemClick(this, _child);

                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Unregisters itself from the header and child views so each registration fires once, then
        /// redraws; the null-conditional calls skip views that were never set.
        /// </summary>
        public void OnGlobalLayout()
        {
            _headerView?.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            _childView?.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);
            NotifyDataSetChanged();
        }
    }
}
