/*
 * Kinds of entries: input types such as Text, Number, Date and Radio, record rows such as
 * Treatment or Vaccine, and Add and NewForm values for each of the five record kinds.
 */
using System.Collections.Generic;

namespace ZalvoTra
{
    public enum DatosPersonalesType
    {
        Title,
        List,
        Text,
        Textarea,
        Radio,
        Number,
        Date,
        Treatment,
        AddTreatment,
        NewTreatmentForm,
        Contact,
        Vaccine,
        Illness,
        Allergy,
        AddIllness,
        NewIllnessForm,
        AddContact,
        NewContactForm,
        AddVaccine,
        NewVaccineForm,
        AddAllergy,
        NewAllergyForm
    }
}
