/*
 * Shows one person's personal-data rows in a RecyclerView and writes the user's edits back into
 * those row objects, setting each row's Edited flag by rules that depend on the row's kind. The
 * constructor picks the person's row list out of a list of per-person entries. Each row's type is
 * the view type, and OnCreateViewHolder maps it to one of several holders: plain fields share one
 * holder that switches layout sections, and Add rows insert new form rows beneath themselves.
 * Holders call back into the adapter's handlers and pass the row position in the sending view's
 * Tag. The handlers update the model, sometimes copy a value to other persons' matching fields,
 * and may call Notify so the row rebinds. Focus after a rebind is steered through
 * lastFocusPosition, and date dialogs report back to the adapter itself as their listener.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Preferences;
using Android.Views;
using Android.Widget;
using Java.IO;
using Org.W3c.Dom;
using Debug = System.Diagnostics.Debug;
using File = System.IO.File;
using Object = Java.Lang.Object;
using AlertDialog = Android.App.AlertDialog;
using Android.Webkit;
using Android.Graphics;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Core.App;
using AndroidX.SwipeRefreshLayout.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.AppCompat.View.Menu;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.Views.Animations;

namespace ZalvoTra.AndroidPlatform
{
    /// <summary>
    /// Implements DatePickerDialog.IOnDateSetListener so the date dialogs it opens, for plain date
    /// fields and for treatment forms alike, all report to the one OnDateSet method, which finds
    /// its row through datePickerPosition rather than through the dialog.
    /// </summary>
    public class DatosPersonalesAdapter
    : RecyclerView.Adapter, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Stored by the constructor, which uses its Id to choose the matching entry in itemsTemp;
        /// it must be non-null because that Id is read.
        /// </summary>
        private Alumno person;
        /// <summary>
        /// Position of the row that should get focus on its next bind. OnDateSet sets it to the
        /// row whose date picker was opened. Date clicks, typing and some selections all set it.
        /// </summary>
        private int lastFocusPosition;
        /// <summary>
        /// Position of the row whose date picker was opened last. Binding does not reset it.
        /// </summary>
        private int datePickerPosition;
        /// <summary>
        /// Used to open date dialogs, to read the string resources for radio text and to build
        /// spinner adapters, here and in the holders that receive it.
        /// </summary>
        private Context context;
        /// <summary>
        /// Every person's rows, including this person's; replicar walks all of them to copy one
        /// field value across persons. The constructor argument replaces the initializer.
        /// </summary>
        private List<DatosPersonalesFragment.ItemsPerson> itemsTemp = new List<DatosPersonalesFragment.ItemsPerson>();
        /// <summary>
        /// This person's rows as shown. It is the same list object held by the matching itemsTemp
        /// entry, not a copy, so inserts, removals and edits made here are also seen through
        /// itemsTemp. A row's index in this list is the adapter position that every handler reads
        /// back from a view Tag.
        /// </summary>
        private List<DatosPersonalesItem> Items = new List<DatosPersonalesItem>();

        public DatosPersonalesAdapter(Context context, List<DatosPersonalesFragment.ItemsPerson> itemsTemp, Alumno person)
        {
            this.context = context;
            this.itemsTemp = itemsTemp;
            this.person = person;
            // Runs after context, itemsTemp and person are set, because obtenerCamposTemp reads
            // both itemsTemp and person.
            Items = obtenerCamposTemp(itemsTemp, person);
        }
        /// <summary>
        /// Linear search by person Id that returns the first matching entry's list reference. When
        /// no entry matches, the adapter gets a fresh empty list, ItemCount is 0 and nothing is
        /// shown.
        /// </summary>
        private List<DatosPersonalesItem> obtenerCamposTemp( List<DatosPersonalesFragment.ItemsPerson> itemsTemp, Alumno person)
        {
            foreach (DatosPersonalesFragment.ItemsPerson ip in itemsTemp){
                if (ip.Person.Id == person.Id)
                {
                    return ip.Items;
                }
            }
            return new List<DatosPersonalesItem>();
        }
        /// <summary>
        /// Counts the shared list, so rows inserted or removed by the handlers below change it
        /// directly; every insert or removal is paired with the matching Notify call.
        /// </summary>
        public override int ItemCount => Items.Count;

        /// <summary>
        /// The enum value itself is the view type, which lets OnCreateViewHolder cast it back. Each
        /// row kind therefore gets its own pool of recycled holders, and an Add row's holder is
        /// only ever reused for that same Add kind.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return (int)Items[position].Type;
        }

        /// <summary>
        /// Binds by row type, casting the holder to the class that OnCreateViewHolder creates for
        /// that same type. The two switches must stay in step: a mismatch makes the as-cast yield
        /// null, and the bind call then throws.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            DatosPersonalesItem item = Items[position];
            // A row is bound with focus only if a handler last named it in lastFocusPosition. Any
            // bind clears that value, not only the target row's bind, so the target gets focus
            // only when it is the next row bound.
            bool focus = (lastFocusPosition == position);
            lastFocusPosition = 0;

            switch (item.Type) {
                case DatosPersonalesType.Text:
                case DatosPersonalesType.Number:
                    (holder as ViewHolderField).bindText(item, position, focus);
                    break;
                // bindDate takes no focus flag, so date rows never request focus here.
                case DatosPersonalesType.Date:
                    (holder as ViewHolderField).bindDate(item, position);
                    break;
                case DatosPersonalesType.List:
                    (holder as ViewHolderField).bindList(item, position, focus);
                    break;
                case DatosPersonalesType.Textarea:
                    (holder as ViewHolderField).bindTextarea(item, position, focus);
                    break;
                // Radio rows show their stored Valor through getRadioInterpretation instead of the
                // raw string; bindRadio writes that text over what bindCommon put in the same
                // view.
                case DatosPersonalesType.Radio:
                    String interpreted = getRadioInterpretation(item.Field.Tag, item.Field.Valor);
                    (holder as ViewHolderField).bindRadio(item, position, interpreted);
                    break;
                case DatosPersonalesType.Treatment:
                    (holder as ViewHolderTreatment).bind(item.Treatment);
                    break;
                // Every Add row uses the shared ViewHolderAddItem, but it passes its own adapter
                // handler, so a click on the row creates a different kind of form.
                case DatosPersonalesType.AddTreatment:
                    (holder as ViewHolderAddItem).bind(item.Title, OnNewTreatmentClick);
                    break;
                case DatosPersonalesType.NewTreatmentForm:
                    (holder as ViewHolderNewTreatmentForm).bind(item.Treatment);
                    break;
                case DatosPersonalesType.Contact:
                    (holder as ViewHolderContact).bind(item.Contact);
                    break;
                case DatosPersonalesType.Illness:
                    (holder as ViewHolderIllness).bind(item.Illness.Enfermedad);
                    break;
                case DatosPersonalesType.Allergy:
                    (holder as ViewHolderAllergy).bind(item.Allergy);
                    break;
                case DatosPersonalesType.Vaccine:
                    (holder as ViewHolderVaccine).bind(item.Vaccine);
                    break;
                case DatosPersonalesType.AddIllness:
                    (holder as ViewHolderAddItem).bind(item.Title, OnNewIllnessClick);
                    break;
                case DatosPersonalesType.NewIllnessForm:
                    (holder as ViewHolderNewIllnessForm).bind(item.SpinnerOptions, item.Illness);
                    break;
                case DatosPersonalesType.AddContact:
                    (holder as ViewHolderAddItem).bind(item.Title, OnNewContactClick);
                    break;
                case DatosPersonalesType.NewContactForm:
                    (holder as ViewHolderNewContactForm).bind(item.Contact);
                    break;
                case DatosPersonalesType.AddVaccine:
                    (holder as ViewHolderAddItem).bind(item.Title, OnNewVaccineClick);
                    break;
                case DatosPersonalesType.NewVaccineForm:
                    (holder as ViewHolderNewVaccineForm).bind(item.SpinnerOptions, item.Vaccine);
                    break;
                case DatosPersonalesType.AddAllergy:
                    (holder as ViewHolderAddItem).bind(item.Title, OnNewAllergyClick);
                    break;
                case DatosPersonalesType.NewAllergyForm:
                    (holder as ViewHolderNewAllergyForm).bind(item.SpinnerOptions, item.Allergy);
                    break;
                // Any type not matched above is bound as a title row that shows item.Title; the
                // default branch of OnCreateViewHolder creates the ViewHolderTitle this cast
                // expects.
                default:
                    (holder as ViewHolderTitle).bind(item.Title);
                    break;
            }
        }

        /// <summary>
        /// Six field types share one inflated layout and one holder class, and binding shows only
        /// the section that fits the type. The handlers are adapter methods passed in as delegates,
        /// so the holders never touch Items directly.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            LayoutInflater inflater = LayoutInflater.From(parent.Context);

            switch ((DatosPersonalesType)viewType) {
                case DatosPersonalesType.List:
                case DatosPersonalesType.Text:
                case DatosPersonalesType.Textarea:
                case DatosPersonalesType.Radio:
                case DatosPersonalesType.Number:
                case DatosPersonalesType.Date:
                    // ViewHolderField receives all eight field handlers at creation. It attaches
                    // and detaches them on every bind, because which of them are live depends on
                    // the row type.
                    View fieldView = inflater.Inflate(Resource.Layout.datos_personales_campo, parent, false);
                    return new ViewHolderField(context, fieldView, AfterFieldTextChanged, OnReplicarClick, OnCheckYes, OnCheckNo,
                        ItemSpinnerSelected, AfterOtherTextChanged, OnEnableEditionClick, OnDateClick);
                case DatosPersonalesType.Treatment:
                    return new ViewHolderTreatment(inflater.Inflate(Resource.Layout.datos_personales_added_treatment, parent, false));
                case DatosPersonalesType.AddTreatment:
                case DatosPersonalesType.AddIllness:
                case DatosPersonalesType.AddContact:
                case DatosPersonalesType.AddVaccine:
                case DatosPersonalesType.AddAllergy:
                    return new ViewHolderAddItem(inflater.Inflate(Resource.Layout.datos_personales_item_nuevo, parent, false));
                // Form holders receive their handlers once, at creation, and subscribe to them in
                // their constructors instead of rewiring them on each bind.
                case DatosPersonalesType.NewTreatmentForm:
                    return new ViewHolderNewTreatmentForm(inflater.Inflate(Resource.Layout.datos_personales_add_treatment, parent, false),
                        OnTreatmentDateClick, OnDeleteItemClick, AfterNewTreatmentTextChanged);
                case DatosPersonalesType.Contact:
                    return new ViewHolderContact(inflater.Inflate(Resource.Layout.datos_personales_urgencia, parent, false));
                case DatosPersonalesType.Allergy:
                    return new ViewHolderAllergy(inflater.Inflate(Resource.Layout.datos_personales_alergia, parent, false));
                case DatosPersonalesType.Illness:
                    return new ViewHolderIllness(inflater.Inflate(Resource.Layout.datos_personales_enfermedad, parent, false));
                case DatosPersonalesType.Vaccine:
                    return new ViewHolderVaccine(inflater.Inflate(Resource.Layout.datos_personales_vacuna, parent, false));
                case DatosPersonalesType.NewIllnessForm:
                    return new ViewHolderNewIllnessForm(inflater.Inflate(Resource.Layout.datos_personales_enfermedad_nueva, parent, false),
                        context, ItemIllnessSelected, OnDeleteItemClick);
                case DatosPersonalesType.NewContactForm:
                    return new ViewHolderNewContactForm(inflater.Inflate(Resource.Layout.datos_personales_nuevo_contacto, parent, false),
                        AfterContactNameChanged, AfterContactRelationChanged, AfterContactPhonesChanged, OnDeleteItemClick);
                // The vaccine and allergy forms inflate the same layout. The allergy holder
                // changes the text box's hint and sets its input type to text in its constructor.
                case DatosPersonalesType.NewVaccineForm:
                    return new ViewHolderNewVaccineForm(inflater.Inflate(Resource.Layout.datos_personales_formulario_nuevo, parent, false),
                        context, ItemVaccineSelected, OnDeleteItemClick, AfterMonthChanged);
                case DatosPersonalesType.NewAllergyForm:
                    return new ViewHolderNewAllergyForm(inflater.Inflate(Resource.Layout.datos_personales_formulario_nuevo, parent, false),
                        context, ItemAllergySelected, OnDeleteItemClick, AfterAlergenoChanged);
                default:
                    return new ViewHolderTitle(inflater.Inflate(Resource.Layout.datos_personales_titulo, parent, false));
            }
        }

        /// <summary>
        /// Inserts an empty allergy form under the clicked Add row and under any allergy forms
        /// already there. The Tag holds the Add row's position, which ViewHolderAddItem stamps at
        /// click time. Example: with the Add row at 4 and forms at 5 and 6, the new form goes to 7.
        /// </summary>
        private void OnNewAllergyClick(object sender, EventArgs e)
        {
            int position = (int)((View)sender).Tag;
            int newPosition = getNewItemPosition(position, DatosPersonalesType.NewAllergyForm);
            DatosPersonalesItem newAllergy = new DatosPersonalesItem(new AlergiasDP { IdAlumno = Items[position].PersonID });
            // Both strings start as empty strings, not unset: ItemAllergySelected calls Equals on
            // TipoAlergia, and ViewHolderNewAllergyForm.bind calls ToString on Alergeno, so both
            // calls need a non-null instance.
            newAllergy.Allergy.TipoAlergia = "";
            newAllergy.Allergy.Alergeno = "";
            newAllergy.Type = DatosPersonalesType.NewAllergyForm;
            // The form's spinner lists the same catalog options as the Add row carries, so each
            // kind of Add row has to be built with its catalog in SpinnerOptions.
            newAllergy.SpinnerOptions = Items[position].SpinnerOptions;
            Items.Insert(newPosition, newAllergy);
            NotifyItemInserted(newPosition);
        }
        /// <summary>
        /// Follows the allergy pattern for vaccines. Meses 0 and an empty Vacuna keep
        /// MarkVaccineAsEdited false until both are filled, and the empty Vacuna lets
        /// ItemVaccineSelected call Equals on it.
        /// </summary>
        private void OnNewVaccineClick(object sender, EventArgs e)
        {
            int position = (int)((View)sender).Tag;
            int newPosition = getNewItemPosition(position, DatosPersonalesType.NewVaccineForm);
            DatosPersonalesItem newVaccine = new DatosPersonalesItem(new VacunaDP { IdAlumno = Items[position].PersonID });
            newVaccine.Vaccine.Meses = 0;
            newVaccine.Vaccine.Vacuna = "";
            newVaccine.Type = DatosPersonalesType.NewVaccineForm;
            newVaccine.SpinnerOptions = Items[position].SpinnerOptions;
            Items.Insert(newPosition, newVaccine);
            NotifyItemInserted(newPosition);
        }
        /// <summary>
        /// Contact forms have no spinner, so no SpinnerOptions are copied. PersonID is copied onto
        /// the new row as well as into the contact's IdAlumno.
        /// </summary>
        private void OnNewContactClick(object sender, EventArgs e)
        {
            int position = (int)((View)sender).Tag;
            int newPosition = getNewItemPosition(position, DatosPersonalesType.NewContactForm);
            DatosPersonalesItem newContact = new DatosPersonalesItem(new ContactoEmergenciaDP { IdAlumno = Items[position].PersonID });
            newContact.Type = DatosPersonalesType.NewContactForm;
            newContact.PersonID = Items[position].PersonID;
            Items.Insert(newPosition, newContact);
            NotifyItemInserted(newPosition);
        }
        /// <summary>
        /// Illness forms leave Enfermedad unset. ItemIllnessSelected compares with
        /// selection.Equals(Enfermedad), which accepts a null argument, so no starting value is
        /// needed.
        /// </summary>
        private void OnNewIllnessClick(object sender, EventArgs e)
        {
            int position = (int)((View)sender).Tag;
            int newPosition = getNewItemPosition(position, DatosPersonalesType.NewIllnessForm);
            DatosPersonalesItem newIllnes = new DatosPersonalesItem(new EnfermedadesDP { IdAlumno = Items[position].PersonID });
            newIllnes.Type = DatosPersonalesType.NewIllnessForm;
            newIllnes.SpinnerOptions = Items[position].SpinnerOptions;
            Items.Insert(newPosition, newIllnes);
            NotifyItemInserted(newPosition);
        }
        /// <summary>
        /// A new treatment starts dated today, written by getTreatmentFormatedDate in the format
        /// that OnTreatmentDateClick later reads back with treatmentStrDateToDateTime.
        /// </summary>
        private void OnNewTreatmentClick(object sender, EventArgs e)
        {
            int position = (int)((View)sender).Tag;
            int newPosition = getNewItemPosition(position, DatosPersonalesType.NewTreatmentForm);
            DatosPersonalesItem newTreatment = new DatosPersonalesItem(new TratamientosDP { IdAlumno = Items[position].PersonID, Fecha=Util.getTreatmentFormatedDate(DateTime.Now) });
            newTreatment.Type = DatosPersonalesType.NewTreatmentForm;
            Items.Insert(newPosition, newTreatment);
            NotifyItemInserted(newPosition);
        }
        /// <summary>
        /// Walks forward from the row after position while rows have the given type, and returns
        /// the first index whose type differs, or Items.Count. Example: position 2 in a list of 10
        /// with rows 3 and 4 of the type returns 5. When every row to the end matches, it returns
        /// Items.Count, so Insert appends.
        /// </summary>
        private int getNewItemPosition(int position, DatosPersonalesType type)
        {
            int newposition = position + 1;
            bool stop = false;

            do
            {
                if (Items.Count > newposition)
                {
                    if (Items[newposition].Type == type)
                    {
                        newposition++;
                    }
                    else
                    {
                        stop = true;
                    }
                }
                else
                {
                    stop = true;
                }
            } while (!stop);
            System.Console.WriteLine("getNewItemPosition::invocado... position: " + position + " newPosition: " + newposition);
            return newposition;
        }
        /// <summary>
        /// The enable checkbox only records the choice on the row. NotifyItemChanged then rebinds,
        /// and bindText enables the text box from item.Editable and focuses it through
        /// lastFocusPosition.
        /// </summary>
        private void OnEnableEditionClick(object sender, EventArgs e)
        {
            var view = (CheckBox)sender;
            int position = (int)((View)view).Tag;
            System.Console.WriteLine("OnEnableEditionClick::invocado... enabled: " + view.Checked + " position: " + position);
            Items[position].Editable = view.Checked;
            lastFocusPosition = position;
            NotifyItemChanged(position);
        }
        /// <summary>
        /// Stores the checkbox state and copies the row's current newValue to every matching field
        /// at once. This happens on both check and uncheck; the replicar flag passed along only
        /// decides the editable state of the targets.
        /// </summary>
        private void OnReplicarClick(object sender, EventArgs e)
        {
            var view = (CheckBox)sender;
            int position = (int)((View)view).Tag;
            System.Console.WriteLine("OnReplicarClick::invocado... Checked: " + view.Checked + " position: " + position);
            Items[position].Replicar = view.Checked;
            replicar(Items[position].Field.Tag, Items[position].Field.newValue,Items[position].Replicar);
        }
        /// <summary>
        /// For every person not flagged isRelFam, each row whose field Tag matches receives
        /// newValue, has Edited recomputed against its own Valor, and gets setEditable with the
        /// negation of the flag. This person is among them when not flagged, since its list is part
        /// of itemsTemp. Example: copying "B" to a row whose Valor is "B" leaves that row not
        /// Edited.
        /// </summary>
        private void replicar(string tag, string newValue, bool replicar)
        {
            foreach (DatosPersonalesFragment.ItemsPerson ip in itemsTemp)
            {
                if (!ip.Person.isRelFam)
                {
                    foreach (DatosPersonalesItem it in ip.Items)
                    {
                        if (it.Field.Tag == tag)
                        {
                            it.Field.newValue = newValue;
                            it.Edited = it.Field.newValue != it.Field.Valor;
                            it.Field.setEditable(!replicar);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Yes button. The "inhabilidaddeportiva" tag stores "2" and "1" instead of "True" and
        /// "False". bindRadio and getRadioInterpretation read the same encodings, so all three must
        /// agree. Example: Valor "False", then Yes gives "True" and Edited true, and pressing No
        /// again sets Edited back to false.
        /// </summary>
        private void OnCheckYes(object sender, EventArgs e)
        {
            var view = (RadioButton)sender;
            int position = (int)((View)view).Tag;
            if (Items[position].Field.Tag == "inhabilidaddeportiva")
            {
                Items[position].Field.newValue = "2";
            } else
            {
                Items[position].Field.newValue = "True";
            }
            Items[position].Edited = Items[position].Field.Valor != Items[position].Field.newValue;
            System.Console.WriteLine("OnCheckYes::invocado... Checked: " + view.Checked + " position: " + position + " Valor: " + Items[position].Field.Valor + " newValue: " + Items[position].Field.newValue);
        }
        /// <summary>
        /// No button: the counterpart of OnCheckYes, storing "1" for "inhabilidaddeportiva" and
        /// "False" for every other tag, then recomputing Edited against Valor the same way.
        /// </summary>
        private void OnCheckNo(object sender, EventArgs e)
        {
            var view = (RadioButton)sender;
            int position = (int)((View)view).Tag;
            if (Items[position].Field.Tag == "inhabilidaddeportiva")
            {
                Items[position].Field.newValue = "1";
            } else
            {
                Items[position].Field.newValue = "False";
            }
            Items[position].Edited = Items[position].Field.Valor != Items[position].Field.newValue;
            System.Console.WriteLine("OnCheckNo::invocado... Checked: " + view.Checked + " position: " + position + " Valor: " + Items[position].Field.Valor + " newValue: " + Items[position].Field.newValue);
        }
        /// <summary>
        /// Turns a radio value into display text. For "inhabilidaddeportiva", "2" gives
        /// dp_Apto_Deporte, "1" gives dp_No_Apto_Deporte and anything else, including "", gives
        /// dp_Edpecial. For other tags only the exact string "True" gives dp_yes; everything else,
        /// such as "true" or "", gives dp_no.
        /// </summary>
        public String getRadioInterpretation(String Tag, String value)
        {
            if (Tag == "inhabilidaddeportiva") {
                if (value == "2")
                {
                    return context.GetString(Resource.String.dp_Apto_Deporte);
                }
                else if (value == "1")
                {
                    return context.GetString(Resource.String.dp_No_Apto_Deporte);
                }
                else
                {
                    return context.GetString(Resource.String.dp_Edpecial);
                }
            }
            else
            {

                if (value == "True")
                {
                    return context.GetString(Resource.String.dp_yes);
                }
                return context.GetString(Resource.String.dp_no);
            }
        }
        /// <summary>
        /// A list row counts as edited in one of two ways. With the other option chosen, only a
        /// non-empty free text counts; otherwise the selection must differ from Valor. Example:
        /// Valor "A", newValue TEXT_OTHER and otherNewValue "" is not edited, and typing "x" makes
        /// it edited.
        /// </summary>
        void MarkFieldListAsEdited(int position)
        {
            CampoDP item = Items[position].Field;
            if (item.newValue.Equals(CatalogosDP.TEXT_OTHER))
            {
                Items[position].Edited = !String.IsNullOrEmpty(item.otherNewValue);
            } else
            {
                Items[position].Edited = item.Valor != item.newValue;
            }
        }

        /// <summary>
        /// Handler for a field row's spinner. The rebind at the end gives the spinner a new adapter
        /// and selection, and the spinner can then report a selection again. The equality check
        /// against newValue returns before another NotifyItemChanged, so a rebind does not trigger
        /// itself.
        /// </summary>
        private void ItemSpinnerSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            System.Console.WriteLine("ItemSpinnerSelected::invocado... spinner position: " + e.Position);

            var view = (Spinner)sender;
            int position = (int)((View)view).Tag;
            var selection = view.SelectedItem.ToString();
            System.Console.WriteLine("ItemSpinnerSelected::invocado... position: " + position + " view.Text: " + selection);
            if (Items[position].Field.newValue.Equals(selection))
            {
                System.Console.WriteLine("ItemSpinnerSelected::retorna sin notify");
                return;
            }
            System.Console.WriteLine("ItemSpinnerSelected::ejecuta notify");
            Items[position].Field.newValue = selection;
            // Choosing the other option makes the next bind focus the free-text box that bindList
            // shows. Any other choice clears free text left over from an earlier choice of other.
            if (Items[position].Field.newValue.Equals(CatalogosDP.TEXT_OTHER))
            {
                lastFocusPosition = position;
            } else
            {
                Items[position].Field.otherNewValue = "";
            }

            // Replication follows the row's stored checkbox state, so later selections keep
            // flowing to other persons while the box stays checked.
            if (Items[position].Replicar)
            {
                replicar(Items[position].Field.Tag,Items[position].Field.newValue, Items[position].Replicar);
            }
            
            MarkFieldListAsEdited(position);

            NotifyItemChanged(position);
        }

        /// <summary>
        /// Updates only the model and does not rebind the row, so the box being typed in keeps its
        /// text and cursor. Edited is recomputed with the list-row rule, which reads this free text
        /// only while other is selected.
        /// </summary>
        private void AfterOtherTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            var view = (EditText)sender;
            int position = (int)((View)view).Tag;
            System.Console.WriteLine("AfterOtherTextChanged::invocado... position: " + position + " view.Text: " + view.Text);
            Items[position].Field.otherNewValue = view.Text;
            MarkFieldListAsEdited(position);
            lastFocusPosition = position;
        }
        /// <summary>
        /// Builds a spinner adapter with the app's item and dropdown layouts. It is static and is
        /// called from ViewHolderField and from the three form holders with catalog spinners.
        /// </summary>
        private static ArrayAdapter<string> getNewSpinnerAdapter(Context context, List<string> spinnerArray)
        {
            var adapter = new ArrayAdapter<string>(context,
                    Resource.Layout.spinner_item, spinnerArray);
            adapter.SetDropDownViewResource(Resource.Layout.spinner_dropdown_item);
            return adapter;
        }
        /// <summary>
        /// Any change from the stored value marks the illness row as edited. Because of the order
        /// of the Equals call, Enfermedad may start as null.
        /// </summary>
        private void ItemIllnessSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var view = (Spinner)sender;
            int position = (int)((View)view).Tag;
            var selection = view.SelectedItem.ToString();
            System.Console.WriteLine("ItemIllnessSelected::invocado... position: " + position + " view.Text: " + selection);
            if (selection.Equals(Items[position].Illness.Enfermedad))
            {
                System.Console.WriteLine("ItemIllnessSelected::retorna sin modificaciones");
                return;
            }
            Items[position].Illness.Enfermedad = selection;
            Items[position].Edited = true;
        }
        /// <summary>
        /// Each of the three contact handlers writes one property and then reruns
        /// MarkContactAsEdited, so the row counts as edited only once name, relation and phones are
        /// all non-empty.
        /// </summary>
        private void AfterContactPhonesChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            var view = (EditText)sender;
            int position = (int)((View)view).Tag;
            System.Console.WriteLine("AfterContactPhonesChanged::invocado... position: " + position + " view.Text: " + view.Text);
            Items[position].Contact.Telefonos = view.Text;
            MarkContactAsEdited(position);
            lastFocusPosition = position;
        }
        private void AfterContactRelationChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            var view = (EditText)sender;
            int position = (int)((View)view).Tag;
            System.Console.WriteLine("AfterContactRelationChanged::invocado... position: " + position + " view.Text: " + view.Text);
            Items[position].Contact.Relacion = view.Text;
            MarkContactAsEdited(position);
            lastFocusPosition = position;
        }
        private void AfterContactNameChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            var view = (EditText)sender;
            int position = (int)((View)view).Tag;
            System.Console.WriteLine("AfterContactNameChanged::invocado... position: " + position + " view.Text: " + view.Text);
            Items[position].Contact.Nombre = view.Text;
            MarkContactAsEdited(position);
            lastFocusPosition = position;
        }
        /// <summary>
        /// Shared by the single-line box and the textarea. Edited needs a non-empty value that
        /// differs from Valor, so clearing a field is not an edit: Valor "Ana" with text "" is
        /// false, and text "Ann" is true. With Replicar on, every keystroke is copied to the
        /// matching fields of other persons.
        /// </summary>
        private void AfterFieldTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            var view = (EditText)sender;
            int position = (int)((View)view).Tag;
            System.Console.WriteLine("AfterTextReplicableChanged::invocado... position: " + position + " view.Text: " + view.Text);
            Items[position].Field.newValue = view.Text;
            Items[position].Edited = !String.IsNullOrEmpty(Items[position].Field.newValue) && Items[position].Field.Valor != Items[position].Field.newValue;
            lastFocusPosition = position;

            if (Items[position].Replicar)
            {
                replicar(Items[position].Field.Tag, Items[position].Field.newValue, Items[position].Replicar);
            }
        }
        /// <summary>
        /// All three parts must be non-empty; for example, a name and phones without a relation is
        /// not edited.
        /// </summary>
        void MarkContactAsEdited(int position)
        {
            ContactoEmergenciaDP item = Items[position].Contact;
            Items[position].Edited = !String.IsNullOrEmpty(item.Nombre) && !String.IsNullOrEmpty(item.Relacion) && !String.IsNullOrEmpty(item.Telefonos);
        }
        /// <summary>
        /// Removes the row from the shared list, so the entry also disappears from itemsTemp. The
        /// position comes from the delete button's Tag, which the form holder stamps with its
        /// BindingAdapterPosition at click time.
        /// </summary>
        private void OnDeleteItemClick(object sender, EventArgs e)
        {
            int position = (int)((View)sender).Tag;
            System.Console.WriteLine("OnDeleteItemClick::invocado... position: " + position);
            Items.RemoveAt(position);
            NotifyItemRemoved(position);
        }
        /// <summary>
        /// The row needs both the allergen text and the allergy type to be non-empty.
        /// </summary>
        void MarkAllergyAsEdited(int position)
        {
            AlergiasDP item = Items[position].Allergy;
            Items[position].Edited = !String.IsNullOrEmpty(item.Alergeno) && !String.IsNullOrEmpty(item.TipoAlergia);
        }
        /// <summary>
        /// A report of the type already stored returns without a change; otherwise the new type is
        /// stored and both allergy parts are checked again.
        /// </summary>
        private void ItemAllergySelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var view = (Spinner)sender;
            int position = (int)((View)view).Tag;
            var selection = view.SelectedItem.ToString();
            System.Console.WriteLine("ItemAllergySelected::invocado... position: " + position + " view.Text: " + selection);
            if (Items[position].Allergy.TipoAlergia.Equals(selection))
            {
                System.Console.WriteLine("ItemAllergySelected::retorna sin modificaciones");
                return;
            }
            Items[position].Allergy.TipoAlergia = selection;
            MarkAllergyAsEdited(position);
        }
        private void AfterAlergenoChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            var view = (EditText)sender;
            int position = (int)((View)view).Tag;
            System.Console.WriteLine("AfterAlergenoChanged::invocado... position: " + position + " view.Text: " + view.Text);
            Items[position].Allergy.Alergeno = view.Text;
            MarkAllergyAsEdited(position);
            lastFocusPosition = position;
        }
        /// <summary>
        /// Edited depends only on the treatment text being non-empty, because the date is always
        /// present: OnNewTreatmentClick fills it with today.
        /// </summary>
        private void AfterNewTreatmentTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            var view = (EditText)sender;
            int position = (int)((View)view).Tag;
            var type = Items[position].Type;
            System.Console.WriteLine("AfterNewTreatmentTextChanged::invocado... position: " + position + " view.Text: " + view.Text + " type: " + type.ToString());
            Items[position].Treatment.Tratamiento = view.Text;
            Items[position].Edited = !String.IsNullOrEmpty(Items[position].Treatment.Tratamiento);
        }
        /// <summary>
        /// A vaccine row counts as edited once a name is chosen and months is non-zero. Months 0
        /// also stands for empty or unreadable month text, so entering "0" leaves the row not
        /// edited.
        /// </summary>
        void MarkVaccineAsEdited(int position)
        {
            VacunaDP item = Items[position].Vaccine;
            Items[position].Edited = !String.IsNullOrEmpty(item.Vacuna) && item.Meses !=0;
        }
        private void ItemVaccineSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var view = (Spinner)sender;
            int position = (int)((View)view).Tag;
            var selection = view.SelectedItem.ToString();
            System.Console.WriteLine("ItemVaccineSelected::invocado... position: " + position + " view.Text: " + selection);
            if (Items[position].Vaccine.Vacuna.Equals(selection))
            {
                System.Console.WriteLine("ItemVaccineSelected::retorna sin modificaciones");
                return;
            }
            Items[position].Vaccine.Vacuna = selection;
            MarkVaccineAsEdited(position);
        }
        /// <summary>
        /// Empty text maps to 0, and ViewHolderNewVaccineForm.bind shows 0 as empty, so the round
        /// trip keeps the box blank. Text that int.Parse rejects, such as "3a", or that is too
        /// large for int, such as "99999999999", also ends at 0 through the catch.
        /// </summary>
        private void AfterMonthChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            var view = (EditText)sender;
            int position = (int)((View)view).Tag;
            System.Console.WriteLine("AfterMonthChanged::invocado... position: " + position + " view.Text: " + view.Text);
            if (view.Text == "")
            {
                Items[position].Vaccine.Meses = 0;
            } else
            {
                try
                {
                    Items[position].Vaccine.Meses = int.Parse(view.Text);
                }
                catch
                {
                    Items[position].Vaccine.Meses = 0;
                }
            }
            MarkVaccineAsEdited(position);
            lastFocusPosition = position;
        }

        /// <summary>
        /// Reads the stored newValue with one of two parsers. While unchanged it still holds
        /// Valor's format, read by valueToDateTime; after a pick it holds getFormatedDate output,
        /// read by newValueToDateTime. bindDate makes the same choice for the button text.
        /// </summary>
        private void OnDateClick(object sender, EventArgs e)
        {
            int position = (int)((View)sender).Tag;
            string previous_value = Items[position].Field.newValue;
            System.Console.WriteLine("OnDateClick::invocado... position: " + position + " previousValue: " + previous_value);
            DateTime currentlyDate;
            if (previous_value == Items[position].Field.Valor)
            {
                currentlyDate = Util.valueToDateTime(previous_value);
            } else
            {
                currentlyDate = Util.newValueToDateTime(previous_value);
            }
            // DatePickerDialog months are zero-based, so March (3) opens as 2, and OnDateSet adds
            // the 1 back.
            DatePickerDialog dialog = new DatePickerDialog(context, this, currentlyDate.Year, currentlyDate.Month - 1, currentlyDate.Day);
            dialog.Show();
            lastFocusPosition = position;
            // Only the last opened dialog's row is remembered; OnDateSet reads it when the user
            // confirms.
            datePickerPosition = position;
        }

        /// <summary>
        /// The same flow for treatment forms. It reads Fecha in the format that OnNewTreatmentClick
        /// and OnDateSet both write.
        /// </summary>
        private void OnTreatmentDateClick(object sender, EventArgs e)
        {
            int position = (int)((View)sender).Tag;
            string previous_value = Items[position].Treatment.Fecha;
            System.Console.WriteLine("OnTreatmentDateClick::invocado... position: " + position + " previousValue: " + previous_value);
            DateTime currentlyDate = Util.treatmentStrDateToDateTime(Items[position].Treatment.Fecha);
            DatePickerDialog dialog = new DatePickerDialog(context, this, currentlyDate.Year, currentlyDate.Month - 1, currentlyDate.Day);
            dialog.Show();
            lastFocusPosition = position;
            datePickerPosition = position;
        }
        /// <summary>
        /// Runs when a date is confirmed. The type of the row at datePickerPosition decides the
        /// format. Treatment forms store getTreatmentFormatedDate output in Fecha and always count
        /// as edited. Date fields store getFormatedDate output in newValue and count as edited when
        /// it is non-empty and differs from Valor. Example: month 0 and day 15 build a DateTime in
        /// January.
        /// </summary>
        public void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth)
        {
            DateTime newDate = new DateTime(year, month + 1, dayOfMonth);
            lastFocusPosition = datePickerPosition;
            String newValue = "";
            if (Items[lastFocusPosition].Type == DatosPersonalesType.NewTreatmentForm)
            {
                newValue = Util.getTreatmentFormatedDate(newDate);
                Items[lastFocusPosition].Treatment.Fecha = newValue;
                Items[lastFocusPosition].Edited = true;
            }
            else
            {
                newValue = Util.getFormatedDate(newDate);
                Items[lastFocusPosition].Field.newValue = newValue;
                Items[lastFocusPosition].Edited = !String.IsNullOrEmpty(Items[lastFocusPosition].Field.newValue) && Items[lastFocusPosition].Field.Valor != Items[lastFocusPosition].Field.newValue;
            }
            System.Console.WriteLine("OnDateSet::invocado... newValue: " + newValue + " position to notify: " + lastFocusPosition);
            // The rebind shows the new date: bindDate picks the newValue parser because the value
            // now differs from Valor, and the treatment form shows Fecha as it is.
            NotifyItemChanged(lastFocusPosition);
        }

        /// <summary>
        /// Holder for all six plain field types. bindCommon resets the shared parts and hides every
        /// type section. The type-specific bind then shows one section, stamps the position into
        /// the Tags of its controls and attaches only the handlers that section needs.
        /// </summary>
        public class ViewHolderField
            : RecyclerView.ViewHolder
        {
            TextView tv_campo;
            TextView tv_dp_actual;

            Google.Android.Material.Button.MaterialButton btn_dp_date;

            LinearLayout ll_field_actual;
            LinearLayout ll_field_text;
            LinearLayout ll_field_textarea;
            LinearLayout ll_field_list;
            LinearLayout ll_field_radio;
            LinearLayout ll_editable;
            LinearLayout ll_replicable;
            LinearLayout ll_field_date;

            Spinner spinner_dp_actual_item;
            EditText et_dp_text;
            EditText et_dp_textarea;
            EditText et_dp_text_other;

            CheckBox cb_dp_enable_edition;
            CheckBox cb_dp_replicable;

            RadioButton rb_dp_yes;
            RadioButton rb_dp_no;

            /// <summary>
            /// Adapter handlers supplied once at creation; the bind methods attach and detach them
            /// rather than the constructor.
            /// </summary>
            EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged, AfterOtherTextChanged;
            EventHandler<AdapterView.ItemSelectedEventArgs> ItemSpinnerSelected;
            EventHandler OnReplicarClick, OnCheckYes, OnCheckNo, OnEnableClick, OnDateClick;
            Context context;

            public ViewHolderField(Context context, View itemView,
                            EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTextChanged,
                            EventHandler OnReplicarClick,
                            EventHandler OnCheckYes,
                            EventHandler OnCheckNo,
                            EventHandler<AdapterView.ItemSelectedEventArgs> ItemSpinnerSelected,
                            EventHandler<Android.Text.AfterTextChangedEventArgs> AfterOtherTextChanged,
                            EventHandler OnEnableClick,
                            EventHandler OnDateClick)
                            : base(itemView)
            {
                this.context = context;

                tv_campo = itemView.FindViewById<TextView>(Resource.Id.tv_dp_campo);


                btn_dp_date = itemView.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.btn_dp_date);

                tv_dp_actual = itemView.FindViewById<TextView>(Resource.Id.tv_dp_actual);

                ll_field_actual = itemView.FindViewById<LinearLayout>(Resource.Id.ll_field_actual);
                ll_field_text = itemView.FindViewById<LinearLayout>(Resource.Id.ll_field_text);
                ll_field_textarea = itemView.FindViewById<LinearLayout>(Resource.Id.ll_field_textarea);
                ll_field_list = itemView.FindViewById<LinearLayout>(Resource.Id.ll_field_list);
                ll_field_radio = itemView.FindViewById<LinearLayout>(Resource.Id.ll_field_radio);
                ll_editable = itemView.FindViewById<LinearLayout>(Resource.Id.ll_editable);
                ll_replicable = itemView.FindViewById<LinearLayout>(Resource.Id.ll_replicable);
                ll_field_date = itemView.FindViewById<LinearLayout>(Resource.Id.ll_field_date);

                cb_dp_enable_edition = itemView.FindViewById<CheckBox>(Resource.Id.cb_dp_enable_edition);
                cb_dp_replicable = itemView.FindViewById<CheckBox>(Resource.Id.cb_dp_replicable);


                et_dp_text = itemView.FindViewById<EditText>(Resource.Id.et_dp_text);
                et_dp_textarea = itemView.FindViewById<EditText>(Resource.Id.et_dp_textarea);
                et_dp_text_other = itemView.FindViewById<EditText>(Resource.Id.et_dp_text_other);

                rb_dp_yes = itemView.FindViewById<RadioButton>(Resource.Id.rb_dp_yes);
                rb_dp_no = itemView.FindViewById<RadioButton>(Resource.Id.rb_dp_no);

                spinner_dp_actual_item = itemView.FindViewById<Spinner>(Resource.Id.spinner_dp_actual_item);
                this.AfterTextChanged = AfterTextChanged;
                this.AfterOtherTextChanged = AfterOtherTextChanged;
                this.OnReplicarClick = OnReplicarClick;
                this.OnCheckYes = OnCheckYes;
                this.OnCheckNo = OnCheckNo;
                this.ItemSpinnerSelected = ItemSpinnerSelected;
                this.OnEnableClick = OnEnableClick;
                this.OnDateClick = OnDateClick;
            }
            /// <summary>
            /// Runs first in every bind method. Every handler is detached before any Text, Checked
            /// or adapter is assigned, so those assignments do not run the adapter's handlers and
            /// change the model. This also keeps a recycled holder from collecting duplicate
            /// subscriptions, so one tap runs one handler.
            /// </summary>
            private void bindCommon(DatosPersonalesItem item, int position)
            {
                CampoDP field = item.Field;
                tv_campo.Text = field.Alias;

                // Date rows show Valor formatted for the device culture. Other types show the raw
                // Valor, which bindRadio later overwrites for radio rows.
                if (item.Type == DatosPersonalesType.Date)
                {
                    tv_dp_actual.Text = Utils.obtenerFechaCompletaPorCultura2Digitos(context, Util.valueToDateTime(field.Valor));
                } else {
                    tv_dp_actual.Text = (field.Valor);                    
                }

                cb_dp_enable_edition.Tag = position;
                cb_dp_replicable.Tag = position;

                // Replicar lives on the row, not on the holder, so a recycled holder shows the
                // checkbox state of the row it is now bound to.
                cb_dp_replicable.Checked = item.Replicar;

                cb_dp_enable_edition.Click -= OnEnableClick;
                cb_dp_replicable.Click -= OnReplicarClick;
                btn_dp_date.Click -= OnDateClick;
                et_dp_text.AfterTextChanged -= AfterTextChanged;
                et_dp_text_other.AfterTextChanged -= AfterOtherTextChanged;
                et_dp_textarea.AfterTextChanged -= AfterTextChanged;
                spinner_dp_actual_item.ItemSelected -= ItemSpinnerSelected;
                rb_dp_yes.Click -= OnCheckYes;
                rb_dp_no.Click -= OnCheckNo;

                // A replicable field shows only the replicate checkbox. Otherwise the enable
                // checkbox appears only when the field both asks for it and is editable.
                if (field.Replicable)
                {
                    ll_replicable.Visibility = ViewStates.Visible;
                    ll_editable.Visibility = ViewStates.Gone;
                    cb_dp_replicable.Click += OnReplicarClick;
                } else {
                    ll_replicable.Visibility = ViewStates.Gone;
                    if (field.mustShowEditable() && field.isEditable())
                    {
                        ll_editable.Visibility = ViewStates.Visible;
                        cb_dp_enable_edition.Click += OnEnableClick;
                    } else
                    {
                        ll_editable.Visibility = ViewStates.Gone;
                    }                   
                }

                // All type sections start hidden, so a recycled holder never keeps the section of
                // the row it showed before.
                ll_field_actual.Visibility = ViewStates.Visible;
                ll_field_textarea.Visibility = ViewStates.Gone;
                ll_field_text.Visibility = ViewStates.Gone;
                ll_field_list.Visibility = ViewStates.Gone;
                ll_field_radio.Visibility = ViewStates.Gone;
                ll_field_date.Visibility = ViewStates.Gone;
            }

            /// <summary>
            /// Used for Text and Number rows. When the field shows the enable checkbox, the box
            /// follows the row's Editable toggle; otherwise it follows the field's own isEditable.
            /// </summary>
            public void bindText(DatosPersonalesItem item, int position, bool focus)
            {
                CampoDP field = item.Field;
                bindCommon(item, position);
                ll_field_text.Visibility = ViewStates.Visible;

                if (field.mustShowEditable())
                {
                    et_dp_text.Enabled = item.Editable;
                } else
                {
                    et_dp_text.Enabled = field.isEditable();
                }
                et_dp_text.Tag = position;
                et_dp_text.Text = field.newValue;
                // Puts the cursor after the existing text.
                et_dp_text.SetSelection(et_dp_text.Text.Length);
                if (focus)
                {
                    et_dp_text.RequestFocus();
                }
                if (item.Type == DatosPersonalesType.Number)
                {
                    et_dp_text.InputType = Android.Text.InputTypes.ClassNumber;
                }
                else
                {
                    et_dp_text.InputType = Android.Text.InputTypes.ClassText;
                }

                cb_dp_enable_edition.Checked = item.Editable;
                // Attached last, after Text is set, so the assignment above is not taken as user
                // input.
                et_dp_text.AfterTextChanged += AfterTextChanged;
            }

            /// <summary>
            /// The button shows newValue once it differs from Valor, read with the parser that
            /// matches each format; OnDateClick makes the same choice.
            /// </summary>
            public void bindDate(DatosPersonalesItem item, int position)
            {
                CampoDP field = item.Field;
                bindCommon(item, position);
                ll_field_date.Visibility = ViewStates.Visible;

                btn_dp_date.Tag = position;
                if (field.Valor.Equals(field.newValue))
                {
                    btn_dp_date.Text = Utils.obtenerFechaCompletaPorCultura2Digitos(context, Util.valueToDateTime(field.Valor));
                } else
                {
                    btn_dp_date.Text = Utils.obtenerFechaCompletaPorCultura2Digitos(context, Util.newValueToDateTime(field.newValue));
                }

                btn_dp_date.Click += OnDateClick;
            }
            /// <summary>
            /// Builds the spinner choices: a leading blank when Valor is empty, then each catalog
            /// option, then a trailing TEXT_OTHER if any option has EsEnriquecible 1. i also counts
            /// the blank, so selected is an index into the final list. Example: Valor "", options A
            /// and B, one enriquecible gives "", A, B, other; newValue B selects 2, and other
            /// selects 3.
            /// </summary>
            public void bindList(DatosPersonalesItem item, int position, bool focus)
            {
                CampoDP field = item.Field;
                bindCommon(item, position);
                ll_field_list.Visibility = ViewStates.Visible;
                spinner_dp_actual_item.Enabled = field.isEditable();

                List<String> options = new List<string>();
                List<CatalogosDP> opts = field.opts;
                int i = 0;
                int selected = 0;
                bool enriquecible = false;
                if (field.Valor == "")
                {
                    options.Add("");
                    i++;
                }
                foreach (CatalogosDP opt in opts)
                {
                    if (opt.EsEnriquecible == 1)
                    {
                        enriquecible = true;
                    }
                    options.Add(opt.Opcion);
                    if (opt.Opcion.Equals(field.newValue))
                    {
                        selected = i;
                    }
                    i++;
                }
                if (enriquecible)
                {
                    options.Add(CatalogosDP.TEXT_OTHER);
                }

                // Only here are the free-text box shown and its handler attached. With any other
                // choice the box stays hidden, and bindCommon has already detached its handler.
                if (field.newValue.Equals(CatalogosDP.TEXT_OTHER))
                {
                    // After the loop, i equals the index at which TEXT_OTHER was just added.
                    selected = i;
                    et_dp_text_other.Visibility = ViewStates.Visible;
                    et_dp_text_other.Tag = position;
                    et_dp_text_other.Text = field.otherNewValue;
                    et_dp_text_other.SetSelection(et_dp_text_other.Text.Length);
                    if (focus)
                    {
                        et_dp_text_other.RequestFocus();
                    }
                    et_dp_text_other.AfterTextChanged += AfterOtherTextChanged;
                } else
                {
                    et_dp_text_other.Visibility = ViewStates.Gone;
                }

                spinner_dp_actual_item.Adapter = getNewSpinnerAdapter(context, options);
                // Index 0 is left to the spinner's default first item. A newValue that matches no
                // option also ends at 0.
                if (selected != 0)
                {
                    spinner_dp_actual_item.SetSelection(selected);
                }
                
                // The Tag is set before the handler is attached, because the handler reads it.
                spinner_dp_actual_item.Tag = position;

                spinner_dp_actual_item.ItemSelected += ItemSpinnerSelected;
            }

            /// <summary>
            /// A read-only textarea gets no text handler. An editable one allows nested scrolling
            /// inside the list and reports changes through the same handler as single-line text.
            /// </summary>
            public void bindTextarea(DatosPersonalesItem item, int position, bool focus)
            {
                CampoDP field = item.Field;
                bindCommon(item, position);
                ll_field_textarea.Visibility = ViewStates.Visible;

                et_dp_textarea.Tag = position;
                et_dp_textarea.Text = field.newValue;
                if (field.isEditable())
                {
                    et_dp_textarea.Enabled = true;
                    et_dp_textarea.NestedScrollingEnabled = true;
                    et_dp_textarea.SetSelection(et_dp_textarea.Text.Length);
                    if (focus)
                    {
                        et_dp_textarea.RequestFocus();
                    }
                    et_dp_textarea.AfterTextChanged += AfterTextChanged;
                } else {
                    et_dp_textarea.Enabled = false;
                }                
            }
            /// <summary>
            /// The radio buttons reflect newValue in the encoding of the field's tag. For
            /// "inhabilidaddeportiva", "" leaves both unchecked, "2" checks yes, and any other
            /// value checks no. For other tags only "True" checks yes, so "" checks no.
            /// </summary>
            public void bindRadio(DatosPersonalesItem item, int position, String interpreted)
            {
                CampoDP field = item.Field;
                bindCommon(item, position);
                ll_field_radio.Visibility = ViewStates.Visible;
                if (field.Tag == "inhabilidaddeportiva")
                {
                    if (field.newValue == "")
                    {
                        rb_dp_yes.Checked = false;
                        rb_dp_no.Checked = false;
                    } else if (field.newValue == "2")
                    {
                        rb_dp_yes.Checked = true;
                        rb_dp_no.Checked = false;
                    } else
                    {
                        rb_dp_yes.Checked = false;
                        rb_dp_no.Checked = true;
                    }
                } else
                {
                    if (field.newValue == "True")
                    {
                        rb_dp_yes.Checked = true;
                        rb_dp_no.Checked = false;
                    }
                    else
                    {
                        rb_dp_yes.Checked = false;
                        rb_dp_no.Checked = true;
                    }
                }
                rb_dp_yes.Tag = position;
                rb_dp_no.Tag = position;
                // Replaces the raw Valor that bindCommon wrote with the text from
                // getRadioInterpretation.
                tv_dp_actual.Text = interpreted;
                rb_dp_yes.Click += OnCheckYes;
                rb_dp_no.Click += OnCheckNo;
            }
        }

        /// <summary>
        /// Read-only display of a contact's name, relation and phones; it attaches no handlers.
        /// </summary>
        public class ViewHolderContact
            : RecyclerView.ViewHolder
        {
            TextView tv_dp_ur_nombre;
            TextView tv_dp_ur_relacion;
            TextView tv_dp_ur_telefonos;

            public ViewHolderContact(View itemView) : base(itemView)
            {
                tv_dp_ur_nombre = itemView.FindViewById<TextView>(Resource.Id.tv_dp_ur_nombre);
                tv_dp_ur_relacion = itemView.FindViewById<TextView>(Resource.Id.tv_dp_ur_relacion);
                tv_dp_ur_telefonos = itemView.FindViewById<TextView>(Resource.Id.tv_dp_ur_telefonos);

            }
            public void bind(ContactoEmergenciaDP contacto)
            {
                tv_dp_ur_nombre.Text = contacto.Nombre;
                tv_dp_ur_relacion.Text = contacto.Relacion;
                tv_dp_ur_telefonos.Text = contacto.Telefonos;
            }
        }
        /// <summary>
        /// Read-only display of an allergy's type and allergen.
        /// </summary>
        public class ViewHolderAllergy
            : RecyclerView.ViewHolder
        {
            TextView tv_dp_alergia_tipo;
            TextView tv_dp_alergia_alergeno;

            public ViewHolderAllergy(View itemView) : base(itemView)
            {
                tv_dp_alergia_tipo = itemView.FindViewById<TextView>(Resource.Id.tv_dp_alergia_tipo);
                tv_dp_alergia_alergeno = itemView.FindViewById<TextView>(Resource.Id.tv_dp_alergia_alergeno);
            }
            public void bind(AlergiasDP alergia)
            {
                tv_dp_alergia_tipo.Text = alergia.TipoAlergia;
                tv_dp_alergia_alergeno.Text = alergia.Alergeno;
            }
        }
        /// <summary>
        /// Shows a single string, which OnBindViewHolder takes from the row's Enfermedad.
        /// </summary>
        public class ViewHolderIllness
            : RecyclerView.ViewHolder
        {
            TextView tv_dp_enfermedad;

            public ViewHolderIllness(View itemView) : base(itemView)
            {
                tv_dp_enfermedad = itemView.FindViewById<TextView>(Resource.Id.tv_dp_enfermedad);
            }
            public void bind(String title)
            {
                tv_dp_enfermedad.Text = title;
            }
        }

        /// <summary>
        /// Months are shown with ToString, so 0 appears as "0" here, unlike the new-vaccine form,
        /// which shows 0 as blank.
        /// </summary>
        public class ViewHolderVaccine
            : RecyclerView.ViewHolder
        {
            TextView tv_dp_vacuna;
            TextView tv_dp_meses;

            public ViewHolderVaccine(View itemView) : base(itemView)
            {
                tv_dp_vacuna = itemView.FindViewById<TextView>(Resource.Id.tv_dp_vacuna);
                tv_dp_meses = itemView.FindViewById<TextView>(Resource.Id.tv_dp_meses);
            }
            public void bind(VacunaDP vacuna)
            {
                tv_dp_vacuna.Text = vacuna.Vacuna;
                tv_dp_meses.Text = vacuna.Meses.ToString();
            }
        }

        /// <summary>
        /// Shared by all Add row types. Clicks go through _OnAddItemClick, which stamps the
        /// holder's current BindingAdapterPosition into the sender's Tag just before calling the
        /// adapter handler. The handler thus sees the row's position even after rows were inserted
        /// above it.
        /// </summary>
        public class ViewHolderAddItem
            : RecyclerView.ViewHolder
        {
            TextView tv_dp_item_new;
            FrameLayout fl_dp_item_new;
            EventHandler OnAddItemClick;

            public ViewHolderAddItem(View itemView) : base(itemView)
            {
                tv_dp_item_new = itemView.FindViewById<TextView>(Resource.Id.tv_dp_item_new);
                fl_dp_item_new = itemView.FindViewById<FrameLayout>(Resource.Id.fl_dp_item_new);
            }
            public void bind(String title, EventHandler OnAddItemClick)
            {
                tv_dp_item_new.Text = title;
                // The handler is replaced on every bind, and the -= before += keeps exactly one
                // subscription of the relay.
                this.OnAddItemClick = OnAddItemClick;
                fl_dp_item_new.Click -= _OnAddItemClick;
                fl_dp_item_new.Click += _OnAddItemClick;
            }
            private void _OnAddItemClick(object sender, EventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                OnAddItemClick(view, e);
            }
        }
        /// <summary>
        /// Like the other form holders, it subscribes once in the constructor and keeps its
        /// subscriptions for the holder's life. Each relay stamps BindingAdapterPosition into the
        /// sender's Tag before calling the adapter, so no position is stored at bind time.
        /// </summary>
        public class ViewHolderNewIllnessForm
            : RecyclerView.ViewHolder
        {
            Spinner spinner_dp_nueva_enfermedad;
            Context context;
            Button btn_dp_delete_nueva_enfermedad;
            EventHandler<AdapterView.ItemSelectedEventArgs> ItemIllnessSelected;
            EventHandler OnDeleteIllnessClick;

            public ViewHolderNewIllnessForm(View itemView, Context context, EventHandler<AdapterView.ItemSelectedEventArgs> ItemIllnessSelected, EventHandler OnDeleteIllnessClick) : base(itemView)
            {
                spinner_dp_nueva_enfermedad = itemView.FindViewById<Spinner>(Resource.Id.spinner_dp_nueva_enfermedad);
                btn_dp_delete_nueva_enfermedad = itemView.FindViewById<Button>(Resource.Id.btn_dp_delete_nueva_enfermedad);
                this.context = context;
                this.ItemIllnessSelected = ItemIllnessSelected;
                this.OnDeleteIllnessClick = OnDeleteIllnessClick;
                spinner_dp_nueva_enfermedad.ItemSelected += _ItemIllnessSelected;
                btn_dp_delete_nueva_enfermedad.Click += _OnDeleteIllnessClick;
                
            }
            /// <summary>
            /// The spinner lists the catalog options in order, with no blank entry. selected is the
            /// index of the option equal to Enfermedad and stays 0 when none matches.
            /// </summary>
            public void bind(List<CatalogosDP> opts, EnfermedadesDP illness)
            {
                List<String> options = new List<string>();
                int i = 0;
                int selected = 0;
                foreach (CatalogosDP opt in opts)
                {                    
                    options.Add(opt.Opcion);
                    if (opt.Opcion.Equals(illness.Enfermedad))
                    {
                        selected = i;
                    }
                    i++;
                }

                spinner_dp_nueva_enfermedad.Adapter = getNewSpinnerAdapter(context, options);
                if (selected != 0)
                {
                    spinner_dp_nueva_enfermedad.SetSelection(selected);
                }
                
            }
            /// <summary>
            /// The Tag is overwritten on every event, so the adapter reads the position this holder
            /// has now.
            /// </summary>
            private void _ItemIllnessSelected(object sender, AdapterView.ItemSelectedEventArgs e)
            {
                Spinner view = (Spinner)sender;
                view.Tag = BindingAdapterPosition;
                ItemIllnessSelected(view, e);
            }
            private void _OnDeleteIllnessClick(object sender, System.EventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                OnDeleteIllnessClick(view, e);
            }
        }
        /// <summary>
        /// Shows an existing treatment's text and date. It attaches no handlers, so this holder
        /// writes nothing back to the model.
        /// </summary>
        public class ViewHolderTreatment
            : RecyclerView.ViewHolder
        {
            EditText et_treatment;
            TextView tv_treatment_date;

            public ViewHolderTreatment(View itemView) : base(itemView)
            {
                et_treatment = itemView.FindViewById<EditText>(Resource.Id.et_treatment);
                tv_treatment_date = itemView.FindViewById<TextView>(Resource.Id.tv_treatment_date);
            }
            public void bind(TratamientosDP treatment)
            {
                et_treatment.Text = treatment.Tratamiento;
                tv_treatment_date.Text = treatment.Fecha;
            }
        }
        /// <summary>
        /// Relays text, date and delete events through wrappers that stamp BindingAdapterPosition.
        /// The date relay ends in OnTreatmentDateClick, and OnDateSet then rebinds this row with
        /// the new Fecha.
        /// </summary>
        public class ViewHolderNewTreatmentForm
            : RecyclerView.ViewHolder
        {
            EditText et_dp_new_treatment;
            Google.Android.Material.Button.MaterialButton btn_dp_new_treatment_date;
            Button btn_dp_delete_new_treatment;
            EventHandler OnDateClick;
            EventHandler OnDeleteClick;
            EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTreatmentChanged;

            public ViewHolderNewTreatmentForm(View itemView,EventHandler OnDateClick,
                EventHandler OnDeleteClick,
                EventHandler<Android.Text.AfterTextChangedEventArgs> AfterTreatmentChanged) : base(itemView)
            {
                et_dp_new_treatment = itemView.FindViewById<EditText>(Resource.Id.et_dp_new_treatment);
                btn_dp_new_treatment_date = itemView.FindViewById<Google.Android.Material.Button.MaterialButton>(Resource.Id.btn_dp_new_treatment_date);
                btn_dp_delete_new_treatment = itemView.FindViewById<Button>(Resource.Id.btn_dp_delete_new_treatment);
                this.OnDateClick = OnDateClick;
                this.OnDeleteClick = OnDeleteClick;
                this.AfterTreatmentChanged = AfterTreatmentChanged;
                et_dp_new_treatment.AfterTextChanged += _AfterTreatmentChanged;
                btn_dp_new_treatment_date.Click += _OnDateClick;
                btn_dp_delete_new_treatment.Click += _OnDeleteClick;
            }
            /// <summary>
            /// The handlers stay attached, so assigning Text here runs
            /// AfterNewTreatmentTextChanged, which writes the same text back and recomputes Edited.
            /// The cursor then moves to the end of the text.
            /// </summary>
            public void bind(TratamientosDP treatment)
            {
                et_dp_new_treatment.Text = treatment.Tratamiento;
                btn_dp_new_treatment_date.Text = treatment.Fecha;
                et_dp_new_treatment.SetSelection(et_dp_new_treatment.Text.Length);
            }
            private void _AfterTreatmentChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                AfterTreatmentChanged(view, e);
            }
            private void _OnDeleteClick(object sender, EventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                OnDeleteClick(view, e);
            }
            private void _OnDateClick(object sender, EventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                OnDateClick(view, e);
            }


        }

        /// <summary>
        /// Each of the three text boxes relays to its own adapter handler with the stamped
        /// position, and the delete button removes the row.
        /// </summary>
        public class ViewHolderNewContactForm
            : RecyclerView.ViewHolder
        {
            EditText et_dp_new_contact_name;
            EditText et_dp_new_contact_relation;
            EditText et_dp_new_contact_phones;
            Button btn_dp_delete_new_contact;
            EventHandler<Android.Text.AfterTextChangedEventArgs> AfterContactNameChanged;
            EventHandler<Android.Text.AfterTextChangedEventArgs> AfterContactRelationChanged;
            EventHandler<Android.Text.AfterTextChangedEventArgs> AfterContactPhonesChanged;
            EventHandler OnDeleteItemClick;

            public ViewHolderNewContactForm(View itemView, EventHandler<Android.Text.AfterTextChangedEventArgs> AfterContactNameChanged,
                EventHandler<Android.Text.AfterTextChangedEventArgs> AfterContactRelationChanged,
                EventHandler<Android.Text.AfterTextChangedEventArgs> AfterContactPhonesChanged,
                EventHandler OnDeleteItemClick) : base(itemView)
            {
                et_dp_new_contact_name = itemView.FindViewById<EditText>(Resource.Id.et_dp_new_contact_name);
                et_dp_new_contact_relation = itemView.FindViewById<EditText>(Resource.Id.et_dp_new_contact_relation);
                et_dp_new_contact_phones = itemView.FindViewById<EditText>(Resource.Id.et_dp_new_contact_phones);
                btn_dp_delete_new_contact = itemView.FindViewById<Button>(Resource.Id.btn_dp_delete_new_contact);
                this.AfterContactNameChanged = AfterContactNameChanged;
                this.AfterContactRelationChanged = AfterContactRelationChanged;
                this.AfterContactPhonesChanged = AfterContactPhonesChanged;
                this.OnDeleteItemClick = OnDeleteItemClick;
                et_dp_new_contact_name.AfterTextChanged += _AfterContactNameChanged;
                et_dp_new_contact_relation.AfterTextChanged += _AfterContactRelationChanged;
                et_dp_new_contact_phones.AfterTextChanged += _AfterContactPhonesChanged;
                btn_dp_delete_new_contact.Click += _OnDeleteItemClick;
            }
            /// <summary>
            /// Setting each box fires its still-attached handler, which stores the same text again
            /// and reruns MarkContactAsEdited.
            /// </summary>
            public void bind(ContactoEmergenciaDP contact)
            {
                et_dp_new_contact_name.Text = contact.Nombre;
                et_dp_new_contact_relation.Text = contact.Relacion;
                et_dp_new_contact_phones.Text = contact.Telefonos;
            }
            private void _AfterContactPhonesChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                AfterContactPhonesChanged(view, e);
            }

            private void _AfterContactRelationChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                AfterContactRelationChanged(view, e);
            }

            private void _AfterContactNameChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                AfterContactNameChanged(view, e);
            }
            private void _OnDeleteItemClick(object sender, System.EventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                OnDeleteItemClick(view, e);
            }
        }
        /// <summary>
        /// Vaccine form with a spinner for the name, a text box for months and a delete button,
        /// each relayed with the stamped position.
        /// </summary>
        public class ViewHolderNewVaccineForm
            : RecyclerView.ViewHolder
        {
            Spinner spinner_dp_nueva_vacuna;
            Context context;
            Button btn_dp_delete_nueva_vacuna;
            EditText et_dp_nueva_vacuna;
            EventHandler<AdapterView.ItemSelectedEventArgs> ItemVaccineSelected;
            EventHandler<Android.Text.AfterTextChangedEventArgs> AfterMonthChanged;
            EventHandler OnDeleteItemClick;

            public ViewHolderNewVaccineForm(View itemView, Context context, EventHandler<AdapterView.ItemSelectedEventArgs> ItemVaccineSelected,
                EventHandler OnDeleteItemClick,
                EventHandler<Android.Text.AfterTextChangedEventArgs> AfterMonthChanged) : base(itemView)
            {
                spinner_dp_nueva_vacuna = itemView.FindViewById<Spinner>(Resource.Id.spinner_dp_nueva_vacuna);
                btn_dp_delete_nueva_vacuna = itemView.FindViewById<Button>(Resource.Id.btn_dp_delete_nueva_vacuna);
                et_dp_nueva_vacuna = itemView.FindViewById<EditText>(Resource.Id.et_dp_nueva_vacuna);

                this.context = context;
                this.ItemVaccineSelected = ItemVaccineSelected;
                this.AfterMonthChanged = AfterMonthChanged;
                this.OnDeleteItemClick = OnDeleteItemClick;
                spinner_dp_nueva_vacuna.ItemSelected += _ItemVaccineSelected;
                btn_dp_delete_nueva_vacuna.Click += _OnDeleteItemClick;
                et_dp_nueva_vacuna.AfterTextChanged += _AfterMonthChanged;
            }
            /// <summary>
            /// Uses the same index rule as the illness form: the matching option's index is
            /// selected, and 0 is used when nothing matches.
            /// </summary>
            public void bind(List<CatalogosDP> opts, VacunaDP vaccine)
            {
                List<String> options = new List<string>();
                int i = 0;
                int selected = 0;
                foreach (CatalogosDP opt in opts)
                {
                    options.Add(opt.Opcion);
                    if (opt.Opcion.Equals(vaccine.Vacuna))
                    {
                        selected = i;
                    }
                    i++;
                }

                spinner_dp_nueva_vacuna.Adapter = getNewSpinnerAdapter(context, options);
                if (selected != 0)
                {
                    spinner_dp_nueva_vacuna.SetSelection(selected);
                }
                // Months 0 is shown as empty text, matching AfterMonthChanged, which turns empty
                // text back into 0.
                if (vaccine.Meses == 0)
                {
                    et_dp_nueva_vacuna.Text = "";
                } else
                {
                    et_dp_nueva_vacuna.Text = vaccine.Meses.ToString();
                }
            }
            private void _ItemVaccineSelected(object sender, AdapterView.ItemSelectedEventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                ItemVaccineSelected(view, e);
            }
            private void _AfterMonthChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                AfterMonthChanged(view, e);
            }
            private void _OnDeleteItemClick(object sender, System.EventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                OnDeleteItemClick(view, e);
            }
        }
        /// <summary>
        /// Reuses the vaccine form layout, so its fields carry the layout's vacuna ids. The
        /// constructor sets the allergen hint and plain text input on the shared box.
        /// </summary>
        public class ViewHolderNewAllergyForm
            : RecyclerView.ViewHolder
        {
            Spinner spinner_dp_nueva_vacuna;
            Context context;
            Button btn_dp_delete_nueva_vacuna;
            EditText et_dp_nueva_vacuna;
            Google.Android.Material.TextField.TextInputLayout et_dp_nueva_vacuna_layout;
            EventHandler<AdapterView.ItemSelectedEventArgs> ItemAllergySelected;
            EventHandler<Android.Text.AfterTextChangedEventArgs> AfterAlergenoChanged;
            EventHandler OnDeleteItemClick;

            public ViewHolderNewAllergyForm(View itemView, Context context, EventHandler<AdapterView.ItemSelectedEventArgs> ItemAllergySelected,
                EventHandler OnDeleteItemClick,
                EventHandler<Android.Text.AfterTextChangedEventArgs> AfterAlergenoChanged) : base(itemView)
            {
                spinner_dp_nueva_vacuna = itemView.FindViewById<Spinner>(Resource.Id.spinner_dp_nueva_vacuna);
                btn_dp_delete_nueva_vacuna = itemView.FindViewById<Button>(Resource.Id.btn_dp_delete_nueva_vacuna);
                et_dp_nueva_vacuna = itemView.FindViewById<EditText>(Resource.Id.et_dp_nueva_vacuna);
                et_dp_nueva_vacuna_layout = itemView.FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.et_dp_nueva_vacuna_layout);
                this.context = context;
                et_dp_nueva_vacuna_layout.Hint = context.GetString(Resource.String.dp_nuevo_alergeno);
                et_dp_nueva_vacuna.InputType = Android.Text.InputTypes.ClassText;
                this.ItemAllergySelected = ItemAllergySelected;
                this.AfterAlergenoChanged = AfterAlergenoChanged;
                this.OnDeleteItemClick = OnDeleteItemClick;
                spinner_dp_nueva_vacuna.ItemSelected += _ItemAllergySelected;
                btn_dp_delete_nueva_vacuna.Click += _OnDeleteItemClick;
                et_dp_nueva_vacuna.AfterTextChanged += _AfterAlergenoChanged;
            }
            /// <summary>
            /// Spinner index rule as in the other forms; the option equal to TipoAlergia is
            /// selected, and 0 is used when none matches.
            /// </summary>
            public void bind(List<CatalogosDP> opts, AlergiasDP allergy)
            {
                List<String> options = new List<string>();
                int i = 0;
                int selected = 0;
                foreach (CatalogosDP opt in opts)
                {
                    options.Add(opt.Opcion);
                    if (opt.Opcion.Equals(allergy.TipoAlergia))
                    {
                        selected = i;
                    }
                    i++;
                }

                spinner_dp_nueva_vacuna.Adapter = getNewSpinnerAdapter(context, options);
                if (selected != 0)
                {
                    spinner_dp_nueva_vacuna.SetSelection(selected);
                }
                // Alergeno must be non-null here, which OnNewAllergyClick ensures by starting it
                // as "". Setting Text also fires the attached allergen handler, which stores the
                // same text.
                et_dp_nueva_vacuna.Text = allergy.Alergeno.ToString();
            }
            private void _ItemAllergySelected(object sender, AdapterView.ItemSelectedEventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                ItemAllergySelected(view, e);
            }
            private void _AfterAlergenoChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                AfterAlergenoChanged(view, e);
            }
            private void _OnDeleteItemClick(object sender, System.EventArgs e)
            {
                View view = (View)sender;
                view.Tag = BindingAdapterPosition;
                OnDeleteItemClick(view, e);
            }
        }
    }
}
