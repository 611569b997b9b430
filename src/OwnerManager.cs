/*
 * Holds the logged-in owner's server data and the clinic's prices, and answers questions about
 * them for the UI. LoadOwnerData fetches the owner, saves the id under ownerId in PlayerPrefs,
 * adds a ConsultationsManager and starts a separate price request using the owner's clinic id. The
 * getters read the stored ownerObject and pricesObject, so they need a successful load first.
 * Getters that use indexers expect the fields to be present, while those using GetField log the
 * gap and fall back. The manager survives scene loads and is rebuilt on demand after Logout
 * destroys it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Proyecto26;
using UnityEngine;

public class OwnerManager : MonoBehaviour
{
    static OwnerManager instance;

    public ConsultationsManager consultationsManager;

    JSONObject ownerObject;
    JSONObject pricesObject;

    /// <summary>
    /// Created lazily on a new GameObject when none exists, including after Logout has destroyed
    /// the previous one, since a destroyed component tests false.
    /// </summary>
    public static OwnerManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = new GameObject("OwnerManager").AddComponent<OwnerManager>();
            }

            return instance;
        }
    }

    public int GetOwnerID()
    {
        // Stays -1 when data, user or id is missing.
        int ownerID = -1;

        ownerObject.GetField("data", data =>
        {
            data.GetField("user", user =>
            {
                user.GetField("id", id => { ownerID = Int32.Parse(id.ToString()); }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);

        return ownerID;
    }

    public void Logout(Action success)
    {
        OwnerRequests.Logout(() =>
        {
            PlayerPrefs.DeleteKey("ownerId");
            // Destroying the object discards all loaded data; the next Instance access builds a
            // fresh manager.
            Destroy(gameObject);
            success?.Invoke();
        }, InterfaceManager.Instance.ShowError); 
    }

    private void InstantiateConsultationManager()
    {
        // Added only once, so reloads keep the existing component.
        if (consultationsManager == null)
        {
            consultationsManager = gameObject.AddComponent<ConsultationsManager>();
        }
    }

    public Dictionary<string, string> GetInformationsDictionary()
    {
        // A missing field logs an error and its key is left out rather than stored as null. Email
        // is read from data.user; the other fields come from data.
        Dictionary<string, string> dic = new Dictionary<string, string>();

        ownerObject.GetField("data", data =>
        {
            data.GetField("lastname", lastname => { dic["lastname"] = JSONUtilities.GetCleanString(lastname); },
                JSONUtilities.FailedGetField);
            data.GetField("firstname", firstname => { dic["firstname"] = JSONUtilities.GetCleanString(firstname); },
                JSONUtilities.FailedGetField);
            data.GetField("phone", phone => { dic["phone"] = JSONUtilities.GetCleanString(phone); },
                JSONUtilities.FailedGetField);
            data.GetField("clinicCode", clinicCode => { dic["clinicCode"] = JSONUtilities.GetCleanString(clinicCode); },
                JSONUtilities.FailedGetField);
            data.GetField("civility", civility => { dic["civility"] = JSONUtilities.GetCleanString(civility); },
                JSONUtilities.FailedGetField);
            data.GetField("user", user =>
            {
                user.GetField("email", email => { dic["email"] = JSONUtilities.GetCleanString(email); },
                    JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);

        return dic;
    }

    /// <summary>
    /// Unlike the GetField readers, this indexes straight into data.user.email with no fallback for
    /// a missing field.
    /// </summary>
    public string GetOwnerEmail()
    {
        return JSONUtilities.GetCleanString(ownerObject["data"]["user"]["email"]);
    }

    public string GetOwnerName()
    {
        string firstname = JSONUtilities.GetCleanString(ownerObject["data"]["firstname"]);
        string lastname = JSONUtilities.GetCleanString(ownerObject["data"]["lastname"]);
        // Civility 1 gives Monsieur and any other value gives Madame, followed by last name and
        // then first name.
        string civility = Int32.Parse(ownerObject["data"]["civility"].ToString()) == 1 ? "Monsieur" : "Madame";

        return civility + " " + lastname + " " + firstname;
    }

    public bool HasClinic()
    {
        int count = 0;

        ownerObject.GetField("data", data =>
        {
            // Returns true only when data.clinic exists and its Count is not zero; a missing
            // clinic only logs a warning.
            data.GetField("clinic", clinic => { count = clinic.Count; }, JSONUtilities.FailedOptionalField);
        }, JSONUtilities.FailedOptionalField);

        return count != 0;
    }
    


    public string GetOwnerPhone()
    {
        return JSONUtilities.GetCleanString(ownerObject["data"]["phone"]);
    }

    public string GetClinicName()
    {
        // Stays null when the owner has no clinic or the clinic has no name.
        string name = null;

        ownerObject.GetField("data", data =>
        {
            data.GetField("clinic", clinic =>
            {
                Debug.Log(clinic.Count);
                clinic.GetField("name", n => { name = JSONUtilities.GetCleanString(n); }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedOptionalField);
        }, JSONUtilities.FailedGetField);

        return name;
    }

    public string GetClinicPhone()
    {
        string phone = null;

        ownerObject.GetField("data", data =>
        {
            data.GetField("clinic", clinic =>
            {
                Debug.Log(clinic.Count);
                clinic.GetField("phone", cp => { phone = JSONUtilities.GetCleanString(cp); },
                    JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedOptionalField);
        }, JSONUtilities.FailedGetField);

        return phone;
    }

    public List<Animal> GetAnimals()
    {
        List<Animal> animals = new List<Animal>();

        // Each Animal without an inline photo starts its own picture request as it is parsed.
        foreach (var animalObject in ownerObject["data"]["animals"].list)
        {
            animals.Add(Animal.FromJSONObject(animalObject));
        }

        return animals;
    }

    /// <summary>
    /// The raw text is parsed without removing quotes and with the current culture, so the price
    /// must be a bare JSON number; unknown codes give 0.
    /// </summary>
    public float GetPriceAsFloat(string value)
    {
        string priceString = "0.00";
        // CONSLT, POSTOP, PREVNT and URGNCY map to the priceConsultation, pricePostoperative,
        // pricePrevention and priceUrgency fields.
        switch (value)
        {
            case "CONSLT":
                priceString = pricesObject["data"]["priceConsultation"].ToString();
                break;
            case "POSTOP":
                priceString = pricesObject["data"]["pricePostoperative"].ToString();
                break;
            case "PREVNT":
                priceString = pricesObject["data"]["pricePrevention"].ToString();
                break;
            case "URGNCY":
                priceString = pricesObject["data"]["priceUrgency"].ToString();
                break;
            default:
                priceString = "0.00";
                break;
        }

        return float.Parse(priceString);
    }

    #region GameObject

    void Awake()
    {
        // Keeps the loaded owner across scene changes.
        DontDestroyOnLoad(gameObject);
    }

    #endregion
    
    public void ReloadOwner(Action successCallback)
    {
        // Reloads using the id under data.user and passes no failure callback, so a failed reload
        // only logs.
        ownerObject.GetField("data", data =>
        {
            data.GetField("user", user =>
            {
                user.GetField("id",
                    id => { LoadOwnerData(Int32.Parse(JSONUtilities.GetCleanString(id)), successCallback); },
                    JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);
    }

    void LoadPricesData(Action successCallback = null)
    {
        ownerObject.GetField("data", data =>
        {
            // Without a clinic, no price request is made and pricesObject keeps its previous
            // value.
            data.GetField("clinic", clinic =>
            {
                clinic.GetField("id", id =>
                {
                    // No failure callback is given, and a successful result replaces pricesObject.
                    OwnerRequests.GetPrices(Int32.Parse(JSONUtilities.GetCleanString(id)), x =>
                    {
                        pricesObject = x;
                        successCallback?.Invoke();
                    }, null);
                }, JSONUtilities.FailedOptionalField);
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);
    }

    public void LoadOwnerData(int id, Action successCallback, Action<RequestException> failureCallback = null)
    {
        Debug.Log("New LoadOwnerData");

        OwnerRequests.GetOwner(id, data =>
        {
            Debug.Log("OK");
            // Saved only on success; InterfaceManager reads this key at start to reopen the
            // account.
            PlayerPrefs.SetInt("ownerId", id);

            ownerObject = data;
            InstantiateConsultationManager();
            // Started without a callback, so successCallback below does not wait for prices. The
            // price getters may therefore find no prices yet, or the previous owner's.
            LoadPricesData();
            successCallback?.Invoke();
        }, error =>
        {
            Debug.Log("Not OK");

            failureCallback?.Invoke(error);
        });
    }

    /// <summary>
    /// Strips quotes and parses with the invariant culture, so quoted and bare numbers both work;
    /// for example, "25.50" gives 25.5. Unknown codes give 0.
    /// </summary>
    public float GetPrice(string value)
    {
        float priceValue = 0f;
        switch (value)
        {
            case "CONSLT":
                priceValue = float.Parse(JSONUtilities.GetCleanString(pricesObject["data"]["priceConsultation"]), CultureInfo.InvariantCulture);
                break;
            case "POSTOP":
                priceValue = float.Parse(JSONUtilities.GetCleanString(pricesObject["data"]["pricePostoperative"]), CultureInfo.InvariantCulture);
                break;
            case "PREVNT":
                priceValue = float.Parse(JSONUtilities.GetCleanString(pricesObject["data"]["pricePrevention"]), CultureInfo.InvariantCulture);
                break;
            case "URGNCY":
                priceValue = float.Parse(JSONUtilities.GetCleanString(pricesObject["data"]["priceUrgency"]), CultureInfo.InvariantCulture);
                break;
            default:
                priceValue = 0f;
                break;
        }

        return priceValue;
    }

    public string GetPriceAsString(string value)
    {
        string priceString = "0.00";
        switch (value)
        {
            case "CONSLT":
                priceString = pricesObject["data"]["priceConsultation"].ToString();
                break;
            case "POSTOP":
                priceString = pricesObject["data"]["pricePostoperative"].ToString();
                break;
            case "PREVNT":
                priceString = pricesObject["data"]["pricePrevention"].ToString();
                break;
            case "URGNCY":
                priceString = pricesObject["data"]["priceUrgency"].ToString();
                break;
            default:
                priceString = "0.00";
                break;
        }

        // The euro sign is added before quotes are removed, so a quoted 25.50 becomes 25.50€;
        // unknown codes give 0.00€.
        priceString += "€";

        return priceString.Replace("\"", "");
    }
}
