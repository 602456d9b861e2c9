/*
 * Defines the Realm row for one named setting, holding its name, its text value and a project tag.
 * While the object is unmanaged, each property keeps its value in a private field and raises
 * PropertyChanged on set. Once the object belongs to a Realm, each property reads and writes the
 * stored column of the same name instead.
 */
using Realms;

namespace ZalvoTra.ModelsRealm
{
    /// <summary>
    /// Preserve keeps these members from being removed by the linker.
    /// </summary>
    [Realms.Preserve(AllMembers = true)]
    public class VariablesGlobales : RealmObject
    {
        private string _Nombre_Variable;
        private string _Valor_Variable;
        private string _Proyecto;
        
        [Realms.Preserve]
        public VariablesGlobales() //empty default constructor required
        {
        }

        [Realms.Preserve]
        public string Nombre_Variable
        {
            // The string passed to GetStringValue must match the property name exactly, as the
            // setter's nameof does; a mismatch would read a different column.
            get { return IsManaged? GetStringValue("Nombre_Variable") : _Nombre_Variable; }
            set
            {
                if (!IsManaged)
                {
                    _Nombre_Variable = value;
                    RaisePropertyChanged(nameof(Nombre_Variable));
                }
                else
                    SetStringValue(nameof(Nombre_Variable), value);
            }
        }

        [Realms.Preserve]
        public string Valor_Variable
        {
            get { return IsManaged ? GetStringValue("Valor_Variable") : _Valor_Variable; }
            set
            {
                if (!IsManaged)
                {
                    _Valor_Variable = value;
                    RaisePropertyChanged(nameof(Valor_Variable));
                }
                else
                    SetStringValue(nameof(Valor_Variable), value);
            }
        }

        [Realms.Preserve]
        public string Proyecto
        {
            get { return IsManaged ? GetStringValue("Proyecto") : _Proyecto; }
            set
            {
                if (!IsManaged)
                {
                    _Proyecto = value;
                    RaisePropertyChanged(nameof(Proyecto));
                }
                else
                    SetStringValue(nameof(Proyecto), value);
            }
        }
    }
}
