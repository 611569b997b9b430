/*
 * Lists clinic clients as one row per animal. Enabling clears the filter fields and loads all
 * clients; Filter builds a query from the non-empty fields and reloads with it.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

public class ClientsManager : SerializedMonoBehaviour
{
    public RowContact rowContactPrefab;

    public Dictionary<string, TMP_InputField> fields = new Dictionary<string, TMP_InputField>();

    public Transform listTransform;

    private void OnEnable()
    {
        ClinicManager.Instance.GetClients(FeedClients, "");

        foreach (var pair in fields)
        {
            pair.Value.text = "";
        }
    }

    public void Filter()
    {
        string request = "?";

        foreach (var pair in fields)
        {
            if (!string.IsNullOrEmpty(pair.Value.text))
            {
                // The field's key becomes the parameter name and its text is URL-escaped; "Le
                // Gall" becomes "Le%20Gall", and the trailing "&" is cut below.
                request += $"{pair.Key}={System.Uri.EscapeDataString(pair.Value.text)}&";
            }
        }

        if (request != "?")
        {
            request = request.Substring(0, request.Length - 1);
        }
        else
        {
            // With every field empty, the query is empty, as in OnEnable.
            request = "";
        }

        ClinicManager.Instance.GetClients(FeedClients, request);
    }

    void FeedClients(List<Client> clients)
    {
        for (int i = listTransform.childCount - 1; i >= 0; --i)
            Destroy(listTransform.GetChild(i).gameObject);

        foreach (Client c in clients)
        {
            // Clients without animals produce no row.
            foreach (Animal a in c.animals)
            {
                Debug.Log(c.GetFormattedName(true));
                Instantiate(rowContactPrefab, listTransform).FeedContact(c.GetFormattedName(true), c.phone, a.name, a.species == "DOG");
            }
        }
    }
}
