/*
 * Wraps one entry of the personal data list, which is either a title or a single payload: a field,
 * treatment, contact, vaccine, illness or allergy. Type records which constructor ran. Each
 * non-title constructor fills only its own payload and leaves the others as fresh empty objects,
 * so Type decides which member is meaningful.
 */
namespace ZalvoTra
{
	using System;
	using System.Collections.Generic;
	using SQLite;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

    public class DatosPersonalesItem
	{
		public DatosPersonalesType Type;
		public string Title = "";
		public CampoDP Field = new CampoDP();
		public TratamientosDP Treatment = new TratamientosDP();
		public ContactoEmergenciaDP Contact = new ContactoEmergenciaDP();
		public VacunaDP Vaccine = new VacunaDP();
		public EnfermedadesDP Illness = new EnfermedadesDP();
		public AlergiasDP Allergy = new AlergiasDP();
		public List<CatalogosDP> SpinnerOptions = new List<CatalogosDP>();
		public int PersonID;
		public bool Editable;
		public bool Edited;
		public bool Replicar;

		public DatosPersonalesItem(string Title)
		{
			Type = DatosPersonalesType.Title;
			this.Title = Title;
		}

		/// <summary>
		/// Keeps the caller's CampoDP object itself, so copying Valor into newValue also changes
		/// that object. If it is later stored through CampoDPDAO with a non-null Valor, it falls in
		/// the non-null newValue set. A null or unrecognised Tipo maps to Text.
		/// </summary>
		public DatosPersonalesItem(CampoDP Field) {
			this.Field = Field;
			this.Field.newValue = Field.Valor;

			switch (Field.Tipo) {
			case "text":
				Type = DatosPersonalesType.Text;
				break;
			case "list":
				Type = DatosPersonalesType.List;
				break;
			case "textarea":
				Type = DatosPersonalesType.Textarea;
				break;
			case "radio":
				Type = DatosPersonalesType.Radio;
				break;
			case "number":
				Type = DatosPersonalesType.Number;
				break;
			case "date":
				Type = DatosPersonalesType.Date;
				break;
			default:
				Type = DatosPersonalesType.Text;
				break;
			}

			Editable = !Field.mustShowEditable();
		}

		public DatosPersonalesItem(TratamientosDP treatment)
		{
			Type = DatosPersonalesType.Treatment;
			Treatment = treatment;
		}

		public DatosPersonalesItem(ContactoEmergenciaDP Contact)
		{
			Type = DatosPersonalesType.Contact;
			this.Contact = Contact;
		}

		public DatosPersonalesItem(VacunaDP Vaccine)
		{
			Type = DatosPersonalesType.Vaccine;
			this.Vaccine = Vaccine;
		}

		public DatosPersonalesItem(EnfermedadesDP Illness)
		{
			Type = DatosPersonalesType.Illness;
			this.Illness = Illness;
		}

		public DatosPersonalesItem(AlergiasDP Allergy)
		{
			Type = DatosPersonalesType.Allergy;
			this.Allergy = Allergy;
		}
    }
}
