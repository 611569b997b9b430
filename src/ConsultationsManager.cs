/*
 * Loads the consultation lists and shares the future ones with subscribers.
 * UpdateFutureConsultations fetches the future consultations, skips the work when the JSON text
 * matches the last response, then rebuilds the cached list and invokes every subscriber. A
 * coroutine started in Awake repeats this every 30 seconds until the component is disabled.
 * Cancelling or assigning an appointment triggers the same refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Proyecto26;

public class ConsultationsManager : MonoBehaviour {
    /// <summary>
    /// The last raw response is kept so an unchanged poll can be spotted by comparing strings.
    /// </summary>
    JSONObject futureConsultationsJSONObject = null;
    List<Consultation> futureConsultations = null;

    /// <summary>
    /// Multicast: every subscribed callback receives each rebuilt list.
    /// </summary>
    public System.Action<List<Consultation>> futureConsultationsCallback;

    public void SubscribeAndTriggerFutureConsultationsCallback(System.Action<List<Consultation>> callback) {
        Debug.Log("TRY SUBSCRIBE");
        // Removing before adding keeps a callback from being registered twice when it subscribes
        // again.
        futureConsultationsCallback -= callback;
        futureConsultationsCallback += callback;
        if (futureConsultations != null) {
            // With a cached list, the whole delegate is invoked, so existing subscribers are
            // called again too. Without one, a fetch is started and the callbacks run when it
            // returns.
            futureConsultationsCallback.Invoke(futureConsultations);
        }
        else {
            UpdateFutureConsultations();
        }
    }

    private void OnDestroy() {
        futureConsultationsCallback = null;
    }

    internal void CancelAppointment(int id) {
        OwnerRequests.CancelConsultation(id,
            (JSONObject future) => {
                UpdateFutureConsultations();
            }, 
            InterfaceManager.Instance.ShowError
        );
    }

    /// <summary>
    /// Controls the polling loop; clearing it ends the loop at its next wake-up. The coroutine is
    /// started only in Awake, so enabling the component again does not resume polling.
    /// </summary>
    bool shouldCheck;
    
    private void Awake() {
        shouldCheck = true;
        StartCoroutine(RegularCheck());
    }
    private void OnDisable() {
        shouldCheck = false;
    }
    IEnumerator RegularCheck() {
        while (shouldCheck) {
            UpdateFutureConsultations();
            yield return new WaitForSeconds(30f);
        }
    }


    public void GetAllConsultations(System.Action<List<Consultation>> allConsultations, string filter = null) {
        if (filter == null) {
            // By default the filter asks for consultations finished after DateTime.MinValue.
            filter = "finishedAtMin=" + System.DateTime.MinValue.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }
        // "+" and ":" are percent-encoded by hand so the offset and time separators survive in the
        // query string.
        filter = filter.Replace("+", "%2B");
        filter = filter.Replace(":", "%3A");
        List<Consultation> consults = new List<Consultation>();
        OwnerRequests.GetAllConsultations(filter,
            (JSONObject consultations) => {
                consultations.GetField("data", (JSONObject data) => {
                    if (data.list.Count != 0) {
                        Debug.Log("is array");
                        // Each key under "data" is a consultation id and must parse as an int, or
                        // int.Parse throws.
                        foreach (string consultID in data.keys) {
                            Debug.Log(consultID);
                            data.GetField(consultID, (JSONObject consult) => {
                consults.Add(Consultation.FromJSONObject(consult, int.Parse(consultID)));
                            }, JSONUtilities.FailedGetField);
                            Debug.Log(consultID + " done");
                        }
                    }
                    allConsultations?.Invoke(consults);
                }, JSONUtilities.FailedGetField);
            }, (RequestException y) => {
                Debug.Log(y.Message);
                InterfaceManager.Instance.ShowError(y);
            });

        return;
    }

    public void UpdateFutureConsultations() {
        Debug.Log("oui");
        OwnerRequests.GetFutureConsultations(
            (JSONObject future) => {
                // An identical response returns early, so subscribers are not called when nothing
                // changed.
                if (futureConsultationsJSONObject != null && futureConsultationsJSONObject.ToString().CompareTo(future.ToString()) == 0) {
          Debug.Log("Similar objects " + futureConsultationsJSONObject.ToString() + " - " + future.ToString());
                    return;
                }
                else if (futureConsultationsJSONObject != null) {
          Debug.Log("Different objects" + futureConsultationsJSONObject.ToString() + " - " + future.ToString());
                }
                else {
          Debug.Log("new object");
                }
                futureConsultationsJSONObject = future;
                futureConsultations = new List<Consultation>();
                if (futureConsultationsJSONObject.HasField("data")) {
          Debug.Log("Has field data");
                }
                futureConsultationsJSONObject.GetField("data", (JSONObject data) => {
                    if (data.list.Count != 0) {
            Debug.Log("is array");
                        foreach (string consultID in data.keys) {
              Debug.Log(consultID);
                            data.GetField(consultID, (JSONObject consult) => {
                  futureConsultations.Add(Consultation.FromJSONObject(consult, int.Parse(consultID)));
                            }, JSONUtilities.FailedGetField);
                        }
                    }
                }, JSONUtilities.FailedGetField);
          Debug.Log("done");
                futureConsultationsCallback?.Invoke(futureConsultations);
            }, (RequestException y) => {
                Debug.Log(y.Message);
            });

    }

    /// <summary>
    /// Posts the chosen date, which must already be in the server's date text format, and the vet
    /// id, then reloads the future list when the post succeeds.
    /// </summary>
    internal void AssignAppointment(int consultId, string date, int vetId) {
        JSONObject body = JSONObject.Create();
        body.AddField("scheduldedAt", date);
        body.AddField("vetId", vetId);
        GalraVoRequests.AssignConsultation(consultId, body,
            (JSONObject future) => {
                UpdateFutureConsultations();
            },
            InterfaceManager.Instance.ShowError
        );
    }
}
