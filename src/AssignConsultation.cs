/*
 * Drives the panel that schedules a consultation: FeedConsult stores it, fills the card and
 * contact lines and opens the panel; AssignConsult combines the calendar day with the chosen hour,
 * minute and vet and passes them to the scene's ClinicConsultationLister. DeleteConsult cancels
 * only after confirmation. The vet dropdown is built once, in Awake.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

public class AssignConsultation : MonoBehaviour
{
    public RDVCard card;

    public TMP_Dropdown hours;
    public TMP_Dropdown minutes;
    public TMP_Dropdown vets;
    public Paroxe.SuperCalendar.Calendar calendar;

    public TMP_Text contactNameTextObject;
    public TMP_Text contactPhoneTextObject;

    /// <summary>
    /// Keyed by "firstname lastname"; two vets with the same full name collide and the later id
    /// wins.
    /// </summary>
    Dictionary<string, int> veterinariesDico;

    Consultation curConsult;

    /// <summary>
    /// Original scene texts, so each FeedConsult fills "{0}" in the template rather than the
    /// previous owner's values.
    /// </summary>
    string contactNameTemplate, contactPhoneTemplate;

    void Awake()
    {
        veterinariesDico = new Dictionary<string, int>();
        contactNameTemplate = contactNameTextObject.text;
        contactPhoneTemplate = contactPhoneTextObject.text;

        List<Veterinary> vets = ClinicManager.Instance.GetVets();
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();

        foreach (Veterinary vet in vets)
        {
            string fullName = vet.firstname + " " + vet.lastname;
            veterinariesDico[fullName] = vet.id;
            options.Add(new TMP_Dropdown.OptionData(fullName));
        }

        this.vets.options = options;
    }

    public void FeedConsult(Consultation consultation)
    {
        curConsult = consultation;

        card.FeedConsultation(consultation);

        gameObject.SetActive(true);


        contactNameTextObject.text = contactNameTemplate.Replace("{0}", consultation.owner.GetFormattedName(false));
        contactPhoneTextObject.text = contactPhoneTemplate.Replace("{0}", consultation.owner.phone);
    }

    public void AssignConsult()
    {
        DateTime calendarTime = calendar.DateTime;

        int hour, min;
        // Option texts are parsed as integers, so the dropdowns must list plain numbers.
        hour = int.Parse(hours.options[hours.value].text);
        min = int.Parse(minutes.options[minutes.value].text);

        // Only year, month and day come from the calendar; selecting "14" and "30" gives 14:30:00
        // on the picked day.
        DateTime time = new DateTime(calendarTime.Year, calendarTime.Month, calendarTime.Day, hour, min, 00);

        Debug.Log(time.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.CreateSpecificCulture("fr-FR")));

        int vetId = veterinariesDico[this.vets.options[this.vets.value].text];

        // The "zzz" pattern appends the device's local UTC offset, such as +01:00.
        FindObjectOfType<ClinicConsultationLister>().AssignConsultation(curConsult.id, time.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.CreateSpecificCulture("fr-FR")), vetId);
            
        gameObject.SetActive(false);
    }

    public void DeleteConsult()
    {
        InterfaceManager.Instance.RequestModal("Confirmer l'annulation de la consultation ?", () =>
        {
            gameObject.SetActive(false);
            ClinicManager.Instance.consultationsManager.CancelAppointment(curConsult.id);
        }, null, "Fermer", "Valider");
    }
}
