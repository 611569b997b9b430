/*
 * Builds the consultation report and prescription payloads from the on-screen inputs and sends
 * them to the server. Two payloads are involved: GetConsultationJSON gathers reasons, examination,
 * hypotheses, action entries with their video, and ticked photos, while GetOrdonnanceJSON takes
 * only the recommendations. The preview methods post a payload and open the returned PDF.
 * FinishCall closes the consultation and refreshes the future-consultations list. Every server
 * call needs the CallManager on the same GameObject to hold a consultation, and the videos map
 * from Start must exist before a report is built.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using UnityEngine;
using Proyecto26;
using RSG;
using TMPro;
using Newtonsoft.Json;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

public class CompteRenduManager : MonoBehaviour {

    public Transform roaster;
    public DisplayedList motifs;
    public TMP_InputField examen;
    public DisplayedList diasgnostics;
    public TMP_InputField recommandations;
    public DisplayedList CAT;
    public List<string> namesCAT;
    public List<string> videosCAT;
    /// <summary>
    /// Maps an action label to its video, filled in Start from the two parallel lists above.
    /// </summary>
    public Dictionary<string, string> videos;
    public TextAsset assetCR;
    public TextAsset assetOrdo;
    public System.DateTime startDate;
    public PictureEditor editor;
    public UnityEvent successCallback;

    // Start is called before the first frame update
    void Start() {
        // The report start time, later used by GetOrdo as the scheduled date.
        startDate = System.DateTime.Now;
        videos = new Dictionary<string, string>();
        // Pairs the lists by index, so videosCAT must be at least as long as namesCAT; a repeated
        // name keeps its last video.
        for (int i = 0; i < namesCAT.Count; i++) {
            videos[namesCAT[i]] = videosCAT[i];
        }
    }

    public void PreviewOrdonnance() {
        Consultation consultation = GetComponent<CallManager>().consultation;
        // Without a consultation there is nothing to preview, so the click does nothing.
        if (consultation != null) {
            JSONObject ordoJSON = GetOrdonnanceJSON();
            GalraVoRequests.RequestPreviewOrdo(consultation.id, ordoJSON,
                delegate (ResponseHelper response) {
                    // The PDF goes to a fixed file name, so each preview overwrites the previous
                    // one before the OS opens it with its default viewer.
                    FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/prescription.pdf");
                    File.WriteAllBytes(fileInfo.FullName, response.Data);
                    Process.Start(new ProcessStartInfo(fileInfo.FullName) { UseShellExecute = true });
                }, InterfaceManager.Instance.ShowError
            );
        }
    }
    /// <summary>
    /// Same flow as PreviewOrdonnance, but it posts the full report payload and writes report.pdf.
    /// </summary>
    public void PreviewCR() {
        Consultation consultation = GetComponent<CallManager>().consultation;
        if (consultation != null) {
            JSONObject crJSON = GetConsultationJSON();
            GalraVoRequests.RequestPreviewCR(consultation.id, crJSON,
                delegate (ResponseHelper response) {
                    FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/report.pdf");
                    File.WriteAllBytes(fileInfo.FullName, response.Data);
                    Process.Start(new ProcessStartInfo(fileInfo.FullName) { UseShellExecute = true });
                }, InterfaceManager.Instance.ShowError
            );
        }
    }

    /// <summary>
    /// Sent as the "discount" field of the finishing payload; it defaults to "FULL".
    /// </summary>
    public string discountValue = "FULL";
    public void FinishCall() {
        JSONObject crJSON = GetConsultationJSON();
        // Only the finishing request carries the discount; the preview payloads do not.
        crJSON.AddField("discount", discountValue);
        Consultation consultation = GetComponent<CallManager>().consultation;
        if (consultation != null) {
            GalraVoRequests.FinishCall(consultation.id, crJSON,
                (JSONObject future) => {
                    // After the server accepts the finish, the shared future-consultations list is
                    // reloaded, so other screens see the change before the success event fires.
                    ClinicManager.Instance.GetComponent<ConsultationsManager>().UpdateFutureConsultations();
                    successCallback?.Invoke();
                },
                InterfaceManager.Instance.ShowError
            );
        }
        else {
            // With no active consultation the success event still fires, so the caller's flow
            // continues without a request.
            successCallback?.Invoke();
        }
    }

    private JSONObject GetOrdonnanceJSON() {
        JSONObject json = JSONObject.Create();
        string reportRecommandations = recommandations.text;
        // Text is trimmed and its carriage returns are dropped, then each newline becomes the four
        // literal characters \r\n. For example, "a\r\nb " becomes a\r\nb with real backslashes.
        json.SetField("reportRecommandations", reportRecommandations.Trim().Replace("\r", "").Replace("\n", "\\r\\n"));
        return json;
    }
    /// <summary>
    /// Reads every report input and returns one JSON object: five normalised text fields plus an
    /// examShots array of base64 PNGs with their annotation and zone corners.
    /// </summary>
    private JSONObject GetConsultationJSON() {
        JSONObject json = JSONObject.Create();
        string reportReasons = "";
        foreach (SelectedEntry entry in motifs.entries) {
            reportReasons += entry.label + "\\n";
        }
        string reportRecommandations = recommandations.text;
        string reportExamination = examen.text;
        string reportHypotheses = "";
        foreach (SelectedEntry entry in diasgnostics.entries) {
            reportHypotheses += entry.label + "\n";
        }
        string reportTakeActions = "";
        // Each action line is "label|video". The trimmed label without carriage returns must be a
        // key of videos, or the dictionary indexer throws.
        foreach (SelectedEntry entry in CAT.entries) {
            Debug.Log(entry.label);
            reportTakeActions += entry.label.Trim().Replace("\r", "") + "|" + videos[entry.label.Trim().Replace("\r", "")];
            reportTakeActions += "\n";
        }

        TakenPicture[] pictures = roaster.GetComponentsInChildren<TakenPicture>();
        List<TakenPicture> selectedPictures = new List<TakenPicture>();
        // The scan runs from the last child to the first, so the shots end up in reverse hierarchy
        // order. Only pictures whose tick object is active are kept.
        for (int i = pictures.Length - 1; i >= 0; i--) {
            if (pictures[i].tick.activeSelf) {
                selectedPictures.Add(pictures[i]);
            }
        }
        ExamShot[] shots = new ExamShot[selectedPictures.Count];
        for (int i = 0; i < selectedPictures.Count; i++) {
            shots[i] = new ExamShot();
            // The texture must be a Texture2D for EncodeToPNG. The PNG bytes are sent as base64
            // text.
            shots[i].data = System.Convert.ToBase64String((selectedPictures[i].rawImage.texture as Texture2D).EncodeToPNG());
            shots[i].annotation = selectedPictures[i].annotation;
            // Each picture needs at least four zone values, read as X1, Y1, X2, Y2. The "G" format
            // with the invariant culture always writes a dot as the decimal separator, whatever
            // the user's locale.
            shots[i].zoneX1 = selectedPictures[i].zones[0].ToString("G", CultureInfo.InvariantCulture);
            shots[i].zoneY1 = selectedPictures[i].zones[1].ToString("G", CultureInfo.InvariantCulture);
            shots[i].zoneX2 = selectedPictures[i].zones[2].ToString("G", CultureInfo.InvariantCulture);
            shots[i].zoneY2 = selectedPictures[i].zones[3].ToString("G", CultureInfo.InvariantCulture);
            Debug.Log(shots[i].zoneX1);
            Debug.Log(shots[i].zoneY1);
            Debug.Log(shots[i].zoneX2);
            Debug.Log(shots[i].zoneY2);
        }
        json.SetField("reportReasons", reportReasons.Trim().Replace("\r", "").Replace("\n", "\\r\\n"));
        json.SetField("reportRecommandations", reportRecommandations.Trim().Replace("\r", "").Replace("\n", "\\r\\n"));
        json.SetField("reportExamination", reportExamination.Trim().Replace("\r", "").Replace("\n", "\\r\\n"));
        json.SetField("reportHypotheses", reportHypotheses.Trim().Replace("\r", "").Replace("\n", "\\r\\n"));
        json.SetField("reportTakeActions", reportTakeActions.Trim().Replace("\r", "").Replace("\n", "\\r\\n"));
        JSONObject examShots = new JSONObject(JSONObject.Type.ARRAY);
        foreach (ExamShot shot in shots) {
            JSONObject shotJson = new JSONObject();
            shotJson.AddField("data", shot.data);
            shotJson.AddField("annotation", shot.annotation);
            shotJson.AddField("zoneX1", shot.zoneX1);
            shotJson.AddField("zoneY1", shot.zoneY1);
            shotJson.AddField("zoneX2", shot.zoneX2);
            shotJson.AddField("zoneY2", shot.zoneY2);
            examShots.Add(shotJson);
        }
        json.SetField("examShots", examShots);
        Debug.Log(json.ToString(true).Replace("\"{", "{").Replace("}\"", "}"));

        return json;
    }
    [ContextMenu("GetOrdo")]
    public void GetOrdo() {
        // Fills the data.consultation object of the assetCR text template instead of building JSON
        // from scratch.
        JSONObject json = JSONObject.Create(assetCR.text, -2, false, false);
        string reportReasons = "";
        foreach (SelectedEntry entry in motifs.entries) {
            reportReasons += entry.label;
        }
        string reportRecommandations = recommandations.text;
        Debug.Log(startDate.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss"));
        // The start date is written without a time zone, for example 2T-style
        // "yyyy-MM-ddTHH:mm:ss" with no offset.
        json["data"]["consultation"].SetField("scheduldedAt", startDate.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss"));
        json["data"]["consultation"].SetField("reportRecommandations", reportRecommandations.Trim().Replace("\r", "").Replace("\n", "\\r\\n"));
        Debug.Log(json.ToString(true));
        // Posts to the demo prescription route under the base URL returned by
        // RequestsManager.ApiBase.
        RequestHelper requestHelper = new RequestHelper { Uri = RequestsManager.ApiBase("https://reports.example/galravo/api/") + "demo/prescription", BodyString = json.ToString(false) };

        IPromise<ResponseHelper> promise = RestClient.Post(requestHelper);

        promise.Then(response => {
            FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/prescription.pdf");
            File.WriteAllBytes(fileInfo.FullName, response.Data);
            Process.Start(new ProcessStartInfo(fileInfo.FullName) { UseShellExecute = true });
        })
            .Catch(err => {
                Debug.Log(err.Message);
            });
    }
}
