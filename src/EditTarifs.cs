/*
 * Edits the clinic's four consultation prices. SetTarifs copies the loaded prices into modules
 * whose dictionary key matches the price field name. UpdateTarifs builds a request from each
 * non-empty module input, divides it by 1.20 and rounds to cents, adds email and timezone, and
 * asks for the password before sending EditTarif. A successful edit reloads the clinic, then
 * refreshes the modules and CheckTarifs.
 */
using Sirenix.OdinInspector;

using System.Collections.Generic;

using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
public class EditTarifs : SerializedMonoBehaviour
{
    public Dictionary<string, TarifModule> modulesDictionary;
    public ConfirmPassword passwordConfirm;
    void Start()
    {
        SetTarifs();
    }
    public void SetTarifs()
    {
        foreach (KeyValuePair<string, float> entry in ClinicManager.Instance.GetTarifs())
        {
            // Dictionary keys must be server field names such as "priceConsultation". Prices with
            // no matching key are skipped.
            if (modulesDictionary.ContainsKey(entry.Key))
            {
                modulesDictionary[entry.Key].SetTarif(entry.Value);
            }
        }
    }

    public void UpdateTarifs()
    {
        JSONObject request = JSONObject.Create();

        foreach (KeyValuePair<string, TarifModule> entry in modulesDictionary)
        {
            string fieldName = "";
            // The request field name comes from the module's consultType, not from its dictionary
            // key.
            switch (entry.Value.consultType)
            {
                case ConsultationType.TYPE.CONSLT:
                    fieldName = "priceConsultation";
                    break;
                case ConsultationType.TYPE.POSTOP:
                    fieldName = "pricePostoperative";
                    break;
                case ConsultationType.TYPE.PREVNT:
                    fieldName = "pricePrevention";
                    break;
                case ConsultationType.TYPE.URGNCY:
                    fieldName = "priceUrgency";
                    break;
            }
            // An empty input leaves that price out of the request.
            if (string.IsNullOrEmpty(entry.Value.inputfield.text)) continue;
            float f;
            // Replacing the comma makes "30,5" and "30.5" both parse. One invalid value stops the
            // whole update before anything is sent.
            if (!float.TryParse(entry.Value.inputfield.text.Replace(',', '.'), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out f))
            {
                InterfaceManager.Instance.RequestModal("Valeur non valide", null, null, "Annuler", "Valider");
                return;
            }
            // For example, 30 gives 30 / 1.20 = 25. An input of 25 gives 20.8333, then 2083.33,
            // rounded to 2083, so 20.83.
            f = Mathf.Round(f / 1.20f * 100f) / 100f;
            request.AddField(fieldName, f.ToString("G", CultureInfo.InvariantCulture));
        }
        // email and timezone are sent once, with or without prices.
        request.AddField("email", ClinicManager.Instance.GetUserField("email"));
        request.AddField("timezone", ClinicManager.Instance.GetClinicField("timezone"));
        passwordConfirm.RequestConfirmation((y) =>
        {
            request.AddField("password", y);
            GalraVoRequests.EditTarif(ClinicManager.Instance.GetClinicId(), request,
                (x) =>
                {
                    ClinicManager.Instance.LoadClinicData(ClinicManager.Instance.GetClinicId(), () => {
                        // FindObjectOfType looks up the first active instance in the scene, so a
                        // CheckTarifs must be present there.
                        GameObject.FindObjectOfType<EditTarifs>().SetTarifs();
                        GameObject.FindObjectOfType<CheckTarifs>().Check();
                            }, InterfaceManager.Instance.ShowError);
                }, InterfaceManager.Instance.ShowError);
        });
    }
}
