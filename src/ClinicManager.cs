/*
 * Keeps the logged-in clinic's data in a singleton that is created on first access and kept across
 * scene loads. LoadClinicData fetches the clinic into clinicObject and saves its id in
 * PlayerPrefs. It then attaches a ConsultationsManager and fetches the vets into vetsObject, and
 * only after that invokes the success callback followed by reloadCallback. The getters read the
 * cached JSON through nested GetField callbacks, so they need a completed load first; a missing
 * field leaves their default value. LogOut clears the saved id and destroys the manager.
 */
using System.Collections.Generic;
using UnityEngine;
using Proyecto26;
using MHLab.Patch.Utilities.IO.Json;
using System;
using System.Globalization;
using System.Linq;
public class ClinicManager : MonoBehaviour
{
    static ClinicManager instance;
    public static ClinicManager Instance
    {
        get
        {
            // The check uses Unity's object test, so a destroyed manager also counts as missing.
            // In that case a new "VetManager" GameObject with a new ClinicManager is built, and
            // its Awake keeps it across scenes.
            if (!instance)
            {
                instance = new GameObject("VetManager", typeof(ClinicManager)).GetComponent<ClinicManager>();
            }
            return instance;
        }
    }
    public void LogOut(Action success)
    {
        // On a successful logout, the saved clinic id is removed and this GameObject is destroyed.
        // The next Instance access then builds a manager with no cached data. Errors go to
        // ShowError.
        GalraVoRequests.Logout(()=> {
            PlayerPrefs.DeleteKey("clinicId");
            Destroy(gameObject);
            success?.Invoke();
        }, InterfaceManager.Instance.ShowError);
    }
    public void GetClients(Action<List<Client>> successCallback, string filter = "")
    {
        List<Client> clientsList = new List<Client>();
        GalraVoRequests.GetClients(filter, (clients) =>
        {
            clients.GetField("data", (data) =>
            {
                // Each key under "data" is read as one client object. When "data" is empty, the
                // callback still gets an empty list.
                if (data.list.Count != 0)
                {
                    Debug.Log("is array");
                    foreach (string str in data.keys)
                    {
                        Debug.Log(str);
                        data.GetField(str, (JSONObject client) =>
                        {
                            clientsList.Add(Client.FromJSONObject(client));
                        }, JSONUtilities.FailedGetField);
                        Debug.Log(str + " done");
                    }
                }
                successCallback?.Invoke(clientsList);
            }, JSONUtilities.FailedGetField);
        }, InterfaceManager.Instance.ShowError);
    }
    /// <summary>
    /// Response of GetClinic, set by LoadClinicData. It is null until the first load succeeds, so
    /// every getter below needs that load to have finished.
    /// </summary>
    JSONObject clinicObject;
    /// <summary>
    /// Response of GetVets, set by LoadVetsData and read by GetVets.
    /// </summary>
    JSONObject vetsObject;


    public ConsultationsManager consultationsManager;
    /// <summary>
    /// Invoked after each successful LoadClinicData, right after that call's own success callback.
    /// </summary>
    public Action reloadCallback;

    /// Recupere information
    public string GetUserField(string fieldName)
    {
        // Reads data.user.<fieldName>. The value is set by the nested callbacks before the return,
        // and it stays empty when any level is missing.
        string fieldValue = "";
        clinicObject.GetField("data", (JSONObject data) =>
        {
            data.GetField("user", (JSONObject user) =>
            {
                user.GetField(fieldName, (JSONObject field) =>
                {
                    fieldValue = JSONUtilities.GetCleanString(field);
                }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);

        return fieldValue;
    }
    public string GetClinicField(string fieldName)
    {
        // Unlike GetUserField, this reads the field directly under data, not under data.user.
        string fieldValue = "";
        clinicObject.GetField("data", (JSONObject data) =>
        {
            data.GetField(fieldName, (JSONObject field) =>
            {
                fieldValue = JSONUtilities.GetCleanString(field);
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);
        return fieldValue;
    }
    public string GetClinicCode()
    {
        string clinicCode = "";
        clinicObject.GetField("data", (JSONObject data) =>
        {
            data.GetField("clinicCode", (JSONObject code) =>
            {
                clinicCode = JSONUtilities.GetCleanString(code);

            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);
        return clinicCode;
    }
    public void ReloadClinic(Action successCallback)
    {
        // Reloads with the user id from the cached data. int.Parse throws if that id is not an
        // integer string.
        clinicObject.GetField("data", (data) =>
        {
            data.GetField("user", (user) =>
            {
                user.GetField("id", (id) =>
                {
                    LoadClinicData(int.Parse(JSONUtilities.GetCleanString(id)), () =>
                    {
                        successCallback?.Invoke();
                    });
                }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);
    }
    public void ChangePassword(string oldPw, string newPw, Action successCallback = null, Action failureCallback = null)
    {
        var patchData = new JSONObject();
        patchData.AddField("oldPassword", oldPw);
        patchData.AddField("newPassword", newPw);
        // Errors are shown through ShowError before failureCallback runs.
        GalraVoRequests.EditPassword(GetClinicId(), patchData, (x) =>
        {
            successCallback?.Invoke();
        }, (y) =>
        {
            InterfaceManager.Instance.ShowError(y);
            failureCallback?.Invoke();
        });
    }
    public Dictionary<string, string> GetInformationsDictionary()
    {
        // Clinic fields come from data, but email comes from data.user.
        Dictionary<string, string> informations = new Dictionary<string, string>();
        clinicObject.GetField("data", (data) =>
        {
            JSONUtilities.AddToDictionary(informations, data, "name");
            JSONUtilities.AddToDictionary(informations, data, "phone");

            JSONUtilities.AddToDictionary(informations, data, "bankName");
            JSONUtilities.AddToDictionary(informations, data, "bankAccountName");
            JSONUtilities.AddToDictionary(informations, data, "bankAccountIBAN");
            JSONUtilities.AddToDictionary(informations, data, "bankAccountBIC");

            JSONUtilities.AddToDictionary(informations, data, "address_1");
            JSONUtilities.AddToDictionary(informations, data, "address_2");
            JSONUtilities.AddToDictionary(informations, data, "zipCode");
            JSONUtilities.AddToDictionary(informations, data, "city");

            JSONUtilities.AddToDictionary(informations, data, "timezone");
            JSONUtilities.AddToDictionary(informations, data, "logo");
            JSONUtilities.AddToDictionary(informations, data, "registrationNumber");

            data.GetField("user", (user) =>
            {
                JSONUtilities.AddToDictionary(informations, user, "email");
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);

        return informations;
    }

    internal Dictionary<string, float> GetTarifs()
    {
        Dictionary<string, float> tarifs = new Dictionary<string, float>();
        Debug.Log(clinicObject.ToString());
        clinicObject.GetField("data", (data) =>
        {
            // Only these four price keys are read, and a key missing from data is left out of the
            // result.
            string[] typeTab = { "pricePostoperative", "priceConsultation", "pricePrevention", "priceUrgency" };
            for (int i = 0; i < typeTab.Length; i++)
            {
                string s = typeTab[i];
                data.GetField(s, (price) =>
                {
                    // A price whose clean string is null is stored as 0 instead of being parsed.
                    if (JSONUtilities.GetCleanString(price) == null)
                    {
                        tarifs[s] = 0f;
                        return;
                    }
                    // Parsing uses the invariant culture, so "25.5" gives 25.5f whatever the
                    // device locale is.
                    tarifs[s] = float.Parse(JSONUtilities.GetCleanString(price), CultureInfo.InvariantCulture);
                }, JSONUtilities.FailedGetField);
            }
        }, JSONUtilities.FailedGetField);
        return tarifs;
    }
    public int GetClinicId()
    {
        // Stays 0 when data.user.id is missing.
        int clinicId = 0;
        clinicObject.GetField("data", (data) =>
        {
            data.GetField("user", (user) =>
            {
                user.GetField("id", (id) =>
                {
                    clinicId = int.Parse(JSONUtilities.GetCleanString(id));
                }, JSONUtilities.FailedGetField);
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);
        return clinicId;
    }

    public string GetClinicName()
    {
        string clinicName = "";
        clinicObject.GetField("data", (data) =>
        {
            data.GetField("name", (name) =>
            {
                clinicName = JSONUtilities.GetCleanString(name);
            }, JSONUtilities.FailedGetField);
        }, JSONUtilities.FailedGetField);
        return clinicName;
    }
    public List<Veterinary> GetVets()
    {
        List<Veterinary> vets = new List<Veterinary>();
        vetsObject.GetField("data", (data) =>
        {
            // Each element of the data array becomes one Veterinary, in array order.
            if (data.list.Count != 0)
            {
                foreach(JSONObject j in data.list)
                {
                    vets.Add(Veterinary.FromJSONObject(j));
                }
            }
        }, JSONUtilities.FailedGetField);
        Debug.Log("ok vetNames");
        return vets;
    }

    // Loads Clinic Vet data
    public void LoadVetsData(Action successCallback)
    {
        // Indexes clinicObject directly instead of using GetField, so data.user.id must be
        // present. Its ToString output is parsed as the clinic id.
        GalraVoRequests.GetVets(int.Parse(clinicObject["data"]["user"]["id"].ToString()), (x) => 
        {
            vetsObject = x;
            successCallback?.Invoke();
        }, InterfaceManager.Instance.ShowError);
    }

    // Loads the clinic from the server and stores its id in player prefs
    public void LoadClinicData(int id, Action successCallback, Action<RequestException> failureCallback = null)
    {
        GalraVoRequests.GetClinic(id, (JSONObject x) =>
        {
            // The id is saved only after a successful fetch.
            PlayerPrefs.SetInt("clinicId", id);
            clinicObject = x;
            // The consultations manager exists before the vets request starts.
            InstantiateConsultationManager();
            // successCallback fires only after the vets have loaded. A failed vets request goes to
            // ShowError, and neither callback runs.
            LoadVetsData(() =>
            {
                successCallback?.Invoke();
                reloadCallback?.Invoke();
            });
        },
        (RequestException y) =>
        {
            // On failure, clinicObject keeps its previous value.
            Debug.Log("Can't find clinic " + id);
            failureCallback?.Invoke(y);
        });
    }
    void InstantiateConsultationManager()
    {
        // Attaches at most one ConsultationsManager per manager object, however often the clinic
        // is reloaded.
        if (consultationsManager == null)
        {
            consultationsManager = gameObject.AddComponent<ConsultationsManager>();
        }
    }
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
