using System.Globalization;
using TMPro;
using UnityEngine;

/// <summary>
/// Price field of one consultation type. It shows the price with tax; EditTarifs takes the tax
/// off what is typed.
/// </summary>
public class TarifModule : MonoBehaviour
{
    public ConsultationType.TYPE consultType;
    public TMP_InputField inputfield;

    /// <summary>
    /// price is without tax: 50 shows "60", 20.83 shows "25".
    /// </summary>
    public void SetTarif(float price)
    {
        inputfield.text = Consultation.GetTTCPrice(price).ToString("0.##", CultureInfo.InvariantCulture);
    }
}
