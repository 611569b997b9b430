using System;
using Proyecto26;
using UnityEngine;

/// <summary>
///  Classe qui contient toutes les différentes requetes web pour le propriétaire
/// </summary>
public class OwnerRequests
{
    /// <summary>
    /// Déconnecte l'utilisateur
    /// </summary>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void Logout(Action callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // This is identical to the vet Logout: same path, null body and flags.
        RequestsManager.PostRequest("auth/logout", null, true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Inscris le propiétaire avec les données passées en paramètre
    /// </summary>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void Inscription(JSONObject data, Action callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        JSONObject JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // Owner sign-up posts to owners with the second flag false, as no session exists yet.
        RequestsManager.PostRequest("owners", JSONData.ToString(), false, x => {
            callbackSuccess?.Invoke();
        }, y => {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Supprime l'animal d'ID passé en paramètre de la liste des animaux du propriétaire
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    internal static void DeleteAnimal(int id, Action callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // The animal is removed by id alone. The callback receives no confirmation data.
        RequestsManager.DeleteRequest($"animals/{id}", true, x =>
        {
            callbackSuccess?.Invoke();
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Retourne la photo de profil de l'animal d'ID passé en paramètre
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    internal static void GetAnimalPicture(int id, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // The photo is read as JSON text, so whatever image data it holds arrives inside a JSON
        // field.
        RequestsManager.GetRequest($"animals/{id}/photo", true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, false);
    }

    /// <summary>
    /// Met à jour les informations de l'animal d'ID passé en paramètre
    /// </summary>
    /// <param name="id"></param>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    internal static void UpdateAnimal(int id, JSONObject data, Action callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        JSONObject JSONData = JSONObject.Create();
        JSONData.AddField("data", data);
        // Only the fields present in data are sent for the animal with this id.
        RequestsManager.PatchRequest($"animals/{id}", JSONData.ToString(), true, x => {
            callbackSuccess?.Invoke();
        }, y => {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Met à jour les informations du propriétaire avec les données passées en paramètre
    /// </summary>
    /// <param name="id"></param>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    internal static void UpdateOwner(int id, JSONObject data, Action callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        JSONObject JSONData = JSONObject.Create();
        JSONData.AddField("data", data);
        RequestsManager.PatchRequest($"owners/{id}", JSONData.ToString(), true, x => {
            callbackSuccess?.Invoke();
        }, y => {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Retourne les consultations récentes et à venir du propriétaire
    /// </summary>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetAllConsultations(string filter = "", Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // A "?" is always added, so the filter must be bare query pairs. An empty filter gives
        // "consultations?", a query with no parameters.
        Debug.Log("consultations?" + filter);
        // This call passes true for showLoading, whereas GetFutureConsultations relies on the
        // helper's false default.
        GetRequest("consultations?" + filter, callbackSuccess, callbackFailure, true);
    }

    /// <summary>
    /// Ajoute l'animal passé en paramètre à la base de donnée
    /// </summary>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void AddAnimal(JSONObject data, Action callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        JSONObject JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        RequestsManager.PostRequest($"animals", JSONData.ToString(), true, x => {
            callbackSuccess?.Invoke();
        }, y => {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// récupère la version de l'application
    /// </summary>
    public static void GetVersion(Action<string> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // The path climbs one level above the API base, so the version file is read from beside
        // the API rather than through it. The text is returned as is, unparsed.
        RequestsManager.GetRequest("../version.txt", false, x => {
            callbackSuccess?.Invoke(x.Text);
        }, y => {
            callbackFailure?.Invoke(y);
        }, false);
    }

    /// <summary>
    /// Demande d'annuler la consultation passée associée à l'ID passée en paramètre
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void CancelConsultation(int id, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // Cancelling is a DELETE on the consultation. The server's reply is parsed and handed
        // back.
        RequestsManager.DeleteRequest($"consultations/{id}", true, x => {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y => {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Connecte l'utilisateur avec le login passé en paramètre
    /// </summary>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void Connexion(JSONObject data, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        JSONObject JSONData = JSONObject.Create();
        JSONData.AddField("data", data);
        
        // This is the same login path and body shape as the vet Connexion, so both roles share one
        // endpoint.
        RequestsManager.PostRequest("auth/login", JSONData.ToString(), false, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y => {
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
    /// Demande de fixer une consultation en fonction des données qui sont passées en paramètre
    /// </summary>
    /// <param name="data"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void ScheduleConsultation(JSONObject data, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        var JSONData = JSONObject.Create();
        JSONData.AddField("data", data);

        // The new consultation returned by the server is parsed and passed to the caller.
        RequestsManager.PostRequest("consultations", JSONData.ToString(), true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, true);
    }

    /// <summary>
    /// Retourne les informations sur le propritétaire et sur ses animaux
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetOwner(int id, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        Debug.Log("New GetOwner");
        // The response holds both the owner and their animals, so one fetch fills both.
        RequestsManager.GetRequest($"owners/{id}", true, x =>
        {
            var json = new JSONObject(x.Text);
            Debug.Log("Calling success");
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            Debug.Log("Calling failure");
            Debug.Log(y.Response);
            Debug.Log(y.Message);

            callbackFailure?.Invoke(y);
        }, false);
    }
    /// <summary>
    /// Retourne les informations sur les différents types de consultations actuellement offertes par la clinique (et leurs tarifs)
    /// </summary>
    /// <param name="id"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetPrices(int id,  Action<JSONObject> callbackSuccess = null, Action callbackFailure = null)
    {
        // The failure callback here is a plain Action, so callers receive no RequestException
        // details.
        RequestsManager.GetRequest($"clinics/{id}/prices" , true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke();
        }, false);
    }

    /// <summary>
    /// Retourne les consultations à venir (en attente, non refusées, non annulées et pas encore prises en charges)
    /// </summary>
    /// <param name="callbackSuccess">La fonction à appeler si succès</param>
    /// <param name="callbackFailure">La fonction à appeler si échec</param>
    public static void GetFutureConsultations(Action <JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null)
    {
        // This asks only for consultations whose finished, refused and cancelled fields are all
        // unset. The filter is a fixed string, so it cannot be combined with other filters.
        GetRequest("consultations?finishedAt=%00&refusedAt=%00&canceledAt=%00", callbackSuccess, callbackFailure);
    }

    /// <summary>
    /// Fait une requête de type get
    /// </summary>
    /// <param name="url"></param>
    /// <param name="callbackSuccess"></param>
    /// <param name="callbackFailure"></param>
    public static void GetRequest(string url, Action<JSONObject> callbackSuccess = null, Action<RequestException> callbackFailure = null, bool showLoading = false) {
        // Every request routed through this helper runs with the second flag true and parses the
        // response as JSON. Use RequestsManager directly for raw or text replies.
        RequestsManager.GetRequest(url, true, x =>
        {
            var json = new JSONObject(x.Text);
            callbackSuccess?.Invoke(json);
        }, y =>
        {
            callbackFailure?.Invoke(y);
        }, showLoading);
    }
}
