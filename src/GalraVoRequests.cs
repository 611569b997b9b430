using System;
using Proyecto26;

/// <summary>
///  Classe qui contient toutes les différentes requetes web pour le Vétérinaire
/// </summary>
public class GalraVoRequests
{
    /// <summary>
    /// Retourne une liste des clients du vétérinaire (pour permettre de choisir au vétérinaire un client avant d'inscrire l'animal)
    /// </summary>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetClients(string filter = "", Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // The filter is appended to the path exactly as given, so callers must pass it already
        // shaped as a query (for example starting with "?"). The empty default lists every client.
        RequestsManager.GetRequest("clients" + filter, true, x => {
            // The raw response text is parsed into a JSONObject here, so success callbacks receive
            // parsed data rather than the ResponseHelper.
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y => {
            callbackFailure?.Invoke(y);
        }, true);
    }
    
    /// <summary>
    /// Tente de connecter l'utilisateur avec le mail et mot de passe donné
    /// </summary>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void Connexion(JSONObject data, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // The server expects every request body wrapped under a single "data" field, so the
        // caller's object is nested one level down rather than sent as is.
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);
        
        // Login is sent with the second flag false, like sign-up, password reset, version and
        // partners, whereas calls made on behalf of a logged-in vet pass true.
        RequestsManager.PostRequest("auth/login", JSONData.ToString(), false, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }


    /// <summary>
    /// Retourne l'ordonnance associée à la consultation  d'id passé en parametre
    /// </summary>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetOrdonnance(int id, Action<ResponseHelper> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // The ResponseHelper is passed through untouched, so the caller decides how to read the
        // body. The last argument false keeps the loading display off, unlike most calls in this
        // class.
        RequestsManager.GetRequest($"prescriptions/{id}", true, x => {
            callbackSuccess?.Invoke(x);
        }, y => {
            callbackFailure?.Invoke(y);
        }, false);
    }

    /// <summary>
    /// Retourne le compte rendu associé à la consultation d'id passé en parametre
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetReport(int id, Action<ResponseHelper> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // As with GetOrdonnance, the caller receives the raw ResponseHelper rather than a parsed
        // JSONObject.
        RequestsManager.GetRequest($"reports/{id}", true, x => {
            callbackSuccess?.Invoke(x);
        }, y => {
            callbackFailure?.Invoke(y);
        }, false);
    }

    /// <summary>
    /// <para>
    /// Met à jour les informations personnelles de la clinique avec les données
    /// mise à jour du vétérinaire (adresse, nom, tarifs...)
    /// </para>
    /// </summary>
    /// <param name="id">
    ///     L'ID de la clinique à modifier
    /// </param>
    /// <param name="data">
    ///     les données passées au serveur, nom, tarif...
    /// </param>
    /// <param name="callbackSuccess">
    ///      la fonction a appeler si la requête a réussi
    /// </param>
    /// <param name="callbackFailure">
    ///      la fonction a appeler si la requête a échoué
    /// </param>
    public static void EditClinic(int id, JSONObject data, Action callbackSuccess, Action<RequestException> callbackFailure)
    {
        // The clinic fields go under "data", matching the body layout used by every write in this
        // class.
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // A PATCH sends only the fields present in data. The response body is ignored and the
        // success callback takes no arguments.
        RequestsManager.PatchRequest($"clinics/{id}", JSONData.ToString(), true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Retourne les informations de la clinique pour le vétérinaire
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetClinic(int id, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // This reads the clinic's account sub-resource rather than the bare clinic path used by
        // EditClinic and EditTarif.
        RequestsManager.GetRequest($"clinics/{id}/account", true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Edite le mot de passe du vétérinaire avec celui passé en paramètre
    /// </summary>
    /// <param name="id"></param>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void EditPassword(int id, JSONObject data, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // The user id in the path selects the account whose password changes. The new password
        // data travels in the wrapped body.
        RequestsManager.PatchRequest($"users/{id}/password", JSONData.ToString(), true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Déconnecte l'utilisateur
    /// </summary>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void Logout(Action callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // Logout sends no body, so null is passed instead of a serialised JSONObject.
        RequestsManager.PostRequest("auth/logout", null, true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Envoi une requête pour réinitialiser le mot de passe
    /// </summary>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void ResetPassword(JSONObject data, Action callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // Reset takes only what the caller puts in data. Success carries no payload, so the caller
        // learns nothing beyond that the request was accepted.
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);
        RequestsManager.PostRequest("auth/resetPassword", JSONData.ToString(), false, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Demande à se registrer en tant que vétérinaire (envoi les informations sur la clinique et les informations du vétérinaire)
    /// </summary>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void Inscription(JSONObject data, Action callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // Vet sign-up posts to the clinics collection, so one request carries both the clinic and
        // the vet details.
        RequestsManager.PostRequest("clinics", JSONData.ToString(), false, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Retourne les informations centrales relatives à l'animal (nom, date de naissance...)
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetAnimal(int id, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // Loading display is off here (last argument false), so callers that need feedback must
        // show it themselves.
        RequestsManager.GetRequest($"animals/{id}", true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    /// <summary>
    /// Retourne la liste des vétérinaires rattachés à la clinique passé en paramètre
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetVets(int id, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        
        // The clinic id selects whose vets are listed. The parsed list is handed to the callback
        // unchanged.
        RequestsManager.GetRequest($"clinics/{id}/vets", true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }
    
    /// <summary>
    /// Demande d'ajouter un vétérinaire avec les données passées en paramètre
    /// </summary>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void AddVet(JSONObject data, Action<JSONObject> callbackSuccess, Action<RequestException> callbackFailure)
    {
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // The created vet returned by the server is parsed and passed back, letting the caller use
        // it without another fetch.
        RequestsManager.PostRequest("vets", JSONData.ToString(), true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Demande de supprimer le vétérinaire dont l'ID est passé en paramètre
    /// </summary>
    /// <param name="vetId"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void DeleteVet(int vetId, Action callbackSuccess, Action<RequestException> callbackFailure)
    {
        // The delete needs only the id in the path. Nothing from the response reaches the caller.
        RequestsManager.DeleteRequest($"vets/{vetId}", true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Demande de mettre a jour les informations du vétérinaire passé en paramètre (son nom, son adresse etc... - vét récupéré par id)
    /// </summary>
    /// <param name="vetId"></param>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void EditVet(int vetId, JSONObject data, Action<JSONObject> callbackSuccess, Action<RequestException> callbackFailure)
    {
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // Vet details are keyed by the vet id here, whereas fees are changed through the clinic
        // (see EditTarif).
        RequestsManager.PatchRequest($"vets/{vetId}", JSONData.ToString(), true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Demande de mettre a jour les informations du vétérinaire passé en paramètre (son tarif - vét récupéré par id de clinique)
    /// </summary>
    /// <param name="clinicId"></param>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void EditTarif(int clinicId, JSONObject data, Action<JSONObject> callbackSuccess, Action<RequestException> callbackFailure)
    {
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // This uses the same clinics/{id} PATCH as EditClinic, but parses and returns the response
        // body instead of discarding it.
        RequestsManager.PatchRequest($"clinics/{clinicId}", JSONData.ToString(), true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Demande à s'assigner à la consult associée à l'ID passée en parametre
    /// </summary>
    /// <param name="consultId"></param>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void AssignConsultation(int consultId, JSONObject data, Action<JSONObject> callbackSuccess, Action<RequestException> callbackFailure)
    {
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // Assigning a vet is a PATCH on the consultation itself. The data object holds the fields
        // the server should change.
        RequestsManager.PatchRequest($"consultations/{consultId}", JSONData.ToString(), true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }
    
    /// <summary>
    /// Demande la previsualisation du compte rendu
    /// </summary>
    /// <param name="consultId"></param>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    internal static void RequestPreviewCR(int consultId, JSONObject data, Action<ResponseHelper> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // Previews are POSTs because the draft report content travels in the body. Only the
        // response for this consultation id is returned.
        RequestsManager.PostRequest($"live/reportPreview/{consultId}", JSONData.ToString(), true, x =>
        {
            callbackSuccess?.Invoke(x);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }
    
    /// <summary>
    /// Demande la prévisualisation de l'ordonnance
    /// </summary>
    /// <param name="consultId"></param>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    internal static void RequestPreviewOrdo(int consultId, JSONObject data, Action<ResponseHelper> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // This mirrors RequestPreviewCR for the prescription, again returning the raw
        // ResponseHelper.
        RequestsManager.PostRequest($"live/prescriptionPreview/{consultId}", JSONData.ToString(), true, x =>
        {
            callbackSuccess?.Invoke(x);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }
    
    /// <summary>
    /// Demande l'envoi de la previsualisation à l'ordonnance et du compte rendu, passe la consult dans l'état terminé, enlève le vétérinaire de la consult
    /// </summary>
    /// <param name="consultId"></param>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    internal static void FinishCall(int consultId, JSONObject data, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // This one call sends the report and prescription, marks the consultation finished and
        // detaches the vet. Calling it twice for the same id repeats
        // that request.
        RequestsManager.PatchRequest($"live/finish/{consultId}", JSONData.ToString(), true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Demande de connecter le vétérinaire à la consult associée à l'ID passé en paramètre
    /// <para>Connecter le vétérinaire passe l'état de la consult à out and remove le sdp de l'api</para>
    /// </summary>
    /// <param name="consultId"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void LiveConnect(int consultId, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // An empty JSON object is serialised so the PATCH carries a valid body even with no
        // fields.
        JSONObject JSONData = JSONObject.Create();

        // Connecting changes the consultation state on the server, so this call changes state
        // rather than only reading it.
        RequestsManager.PatchRequest($"live/connect/{consultId}", JSONData.ToString(), true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Demande à appeler le propriétaire de la consultation d'ID passé en paramètre
    /// </summary>
    /// <param name="consultId"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void LiveCall(int consultId, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        JSONObject JSONData = JSONObject.Create();

        // Unlike connect and finish, call and hang-up run with loading display off (last argument
        // false).
        RequestsManager.PatchRequest($"live/call/{consultId}", JSONData.ToString(), true, x =>
        {

            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    /// <summary>
    /// Demande d'arrêter d'appeler le propriétaire de la consult
    /// </summary>
    /// <param name="consultId"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void LiveHangUp(int consultId, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        JSONObject JSONData = JSONObject.Create();

        // Hang-up reuses the empty-body PATCH pattern of LiveCall on its own path.
        RequestsManager.PatchRequest($"live/hangup/{consultId}", JSONData.ToString(), true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    /// <summary>
    /// Demande les informations sur les partenair de GalraVo
    /// </summary>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetPartners(Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // Partners are fetched with the second flag false, like the other calls here that run
        // before login.
        RequestsManager.GetRequest($"partners" , false, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }
}
