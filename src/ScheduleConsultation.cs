/*
 * Shows a summary of the owner's selected animal, consultation type, clinic and price, then hands
 * it to a follow-up screen. Start calls UpdateView, which fills the cached label fields and the
 * texts, and enables nextButton only when both an animal and a known type are selected.
 * CheckConsultationTypeAndPrepareRequest reuses those cached labels together with the JSON from
 * CreateData to build a SchedulePayload. It sends that payload to the urgency warning screen or
 * the confirmation screen. UpdateView must run after each selection change, or the payload carries
 * stale labels.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Classe qui gère la consultation prise par l'utilisateur
/// </summary>
public class ScheduleConsultation : MonoBehaviour
{
    public RDVTypeLister typeLister;
    public AnimalsLister animalsLister;
    public CustomPanel urgencyWarningScreen;
    public CustomPanel confirmScreen;


    public TMP_Text animalTextObject;
    public TMP_Text consultationTypeTextObject;
    public TMP_Text clinicTextObject;
    public TMP_Text priceTextObject;
    public Button nextButton;

    /// <summary>
    /// Set only by UpdateView and copied as-is into the payload.
    /// </summary>
    private string animalLabel;
    private string consultationTypeLabel;
    private string clinicLabel;
    private string priceLabel;

    // Start is called before the first frame update
    private void Start()
    {
        UpdateView();
    }

    /// <summary>
    /// Vérifie que la consultation n'est pas une urgence, suit le chemin désigné en fonction
    /// </summary>
    public void CheckConsultationTypeAndPrepareRequest()
    {
        var payload = new SchedulePayload {
            data = CreateData(),
            animalLabel = this.animalLabel,
            clinicLabel = this.clinicLabel,
            consultationTypeLabel = this.consultationTypeLabel,
            priceLabel = this.priceLabel,
            price = OwnerManager.Instance.GetPriceAsFloat(typeLister.Value),
        };

        // Only the "URGNCY" type goes through the warning screen. Every other type goes straight
        // to confirmation.
        if (typeLister.Value == "URGNCY")
        {
            InterfaceManager.Instance.ShowScreen(urgencyWarningScreen, payload, false, 0.5f);
        }
        else
        {
            InterfaceManager.Instance.ShowScreen(confirmScreen, payload, false, 0.5f);
        }
        nextButton.interactable = true;
    }

    /// <summary>
    /// Crée l'objet JSON à envoyer au serveur décrivant la consultation à prendre
    /// </summary>
    /// <returns>Un objet JSON à envoyer au serveur pour prendre une consultation</returns>
    private JSONObject CreateData()
    {
        JSONObject jsonData = JSONObject.Create();
        jsonData.AddField("type", typeLister.Value);
        // UpdateView disables nextButton when no animal is selected.
        jsonData.AddField("animalId", animalsLister.GetCurrentAnimal().id);
        jsonData.AddField("price", OwnerManager.Instance.GetPriceAsFloat(typeLister.Value));

        return jsonData;
    }

    public void UpdateView()
    {
        // Cleared when no animal is selected or the type is not one of the four known codes. For
        // example, an empty type shows "Aucun" and leaves the button disabled.
        bool hasPrices = true;
        var currentAnimal = animalsLister.GetCurrentAnimal();

        if (currentAnimal != null)
        {
            animalLabel = currentAnimal.name;
        }
        else
        {
            animalLabel = "Aucun";
            hasPrices = false;
        }


        switch (typeLister.Value)
        {
            case "CONSLT":
                consultationTypeLabel = "Médecine générale";
                break;
            case "POSTOP":
                consultationTypeLabel = "Suivi";
                break;
            case "PREVNT":
                consultationTypeLabel = "Prévention";
                break;
            case "URGNCY":
                consultationTypeLabel = "Urgence";
                break;
            default:
                consultationTypeLabel = "Aucun";
                hasPrices = false;
                break;
        }

        clinicLabel = OwnerManager.Instance.GetClinicName();
        // The TTC price is formatted with two decimals, so a price of 30 gives "30.00€" under a
        // culture whose decimal separator is a point.
        priceLabel = string.Format("{0:0.00}", Consultation.GetTTCPrice(OwnerManager.Instance.GetPrice(typeLister.Value))) + "€";

        animalTextObject.text = "<b>Animal concerné :</b> " + animalLabel + ".";
        consultationTypeTextObject.text = "<b>Type de consultation :</b> " + consultationTypeLabel + ".";
        clinicTextObject.text = "<b>Votre clinique :</b> " + clinicLabel + ".";
        priceTextObject.text = "<b>Tarif :</b> " + priceLabel + ".";

        nextButton.interactable = hasPrices;
    }

    /// <summary>
    /// Carries the server JSON alongside the display labels, so the target screen can show the
    /// summary without recomputing it.
    /// </summary>
    public class SchedulePayload
    {
        public JSONObject data;
        public string animalLabel;
        public string consultationTypeLabel;
        public string clinicLabel;
        public string priceLabel;
        public float price;
    }
}
