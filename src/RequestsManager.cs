/*
 * Sends each call made through these helpers one at a time. The Get, Post, Patch and Delete
 * builders aim a RequestHelper at the base URL, and Request either runs it at once or queues it
 * while another call is in flight. ExecuteRequest adds the JSON:API headers and the stored token,
 * then sends with RestClient. On success or failure it hides the loading screen if asked, runs the
 * caller's callback, and then ProceedQueue starts the next entry. The token is shared state: it is
 * loaded lazily from PlayerPrefs and replaced by an Authorization response header or a web view's
 * complete message.
 */
using Priority_Queue;
using Proyecto26;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
public static class RequestsManager
{
    /// <summary>
    /// One waiting call: the built request plus the options Request got, so ExecuteRequest can run
    /// it later just as if it had been called directly.
    /// </summary>
    private class RequestPayload {

        public RequestHelper requestHelper = null;
        public bool requireAuth = false;
        public Action<ResponseHelper> successCallback = null;
        public Action<RequestException> errorCallback = null;
        public bool showLoading = false;
    }
    /// <summary>
    /// Every Enqueue uses priority 0, so no waiting call outranks another.
    /// </summary>
    private static SimplePriorityQueue<RequestPayload> requestsQueue = new SimplePriorityQueue<RequestPayload>();

    /// <summary>
    /// Non-null while a call is in flight; it alone decides whether Request sends now or queues,
    /// and only ProceedQueue clears it.
    /// </summary>
    private static RequestPayload currentRequest = null;

    static string _authToken = null;
    static string AuthToken
    {
        get
        {
            if (_authToken == null && PlayerPrefs.HasKey("AuthToken"))
            {
                _authToken = PlayerPrefs.GetString("AuthToken");
            }
            return _authToken;
        }
        set
        {
            _authToken = value;
            // Every assignment is also written to PlayerPrefs, so the getter can restore the token
            // in a later run.
            PlayerPrefs.SetString("AuthToken", _authToken);
        }
    }

    /// <summary>
    /// The setting GALRAVO_API_URL, when set, replaces the API base of the code's fixed URLs.
    /// </summary>
    public static string ApiBase(string codeBase)
    {
        return Environment.GetEnvironmentVariable("GALRAVO_API_URL") ?? codeBase;
    }

    /// <summary>
    /// Read once at class initialisation. The path is appended with no separator, so callers pass a
    /// path like "users/3" and rely on the base ending in a slash, as the fixed one does.
    /// </summary>
    static string baseUrl = ApiBase("https://api.vetconsult.example/api/");

    static void Request(RequestHelper requestHelper, bool requireAuth = true, Action<ResponseHelper> successCallback = null, Action<RequestException> errorCallback = null, bool showLoading = false)
    {
        var requestPayload = new RequestPayload();
        requestPayload.requestHelper = requestHelper;
        requestPayload.requireAuth = requireAuth;
        requestPayload.successCallback = successCallback;
        requestPayload.errorCallback = errorCallback;
        requestPayload.showLoading = showLoading;

        if (currentRequest == null)
        {
            ExecuteRequest(requestPayload);
        }
        else
        {
            requestsQueue.Enqueue(requestPayload, 0);
        }
    }

    static void ExecuteRequest(RequestPayload payload)
    {
        // Set before anything else, so a Request made from inside the callbacks is queued rather
        // than run alongside this one.
        currentRequest = payload;

        var requestHelper = payload.requestHelper;
        var requireAuth = payload.requireAuth;
        var successCallback = payload.successCallback;
        var errorCallback = payload.errorCallback;
        var showLoading = payload.showLoading;

        if (showLoading)
        {
            InterfaceManager.Instance.ShowLoadingScreen(true);
        }

        // A new dictionary replaces any headers the caller put on the RequestHelper, so each call
        // carries exactly these two plus Authorization when required.
        requestHelper.Headers = new Dictionary<string, string>()
        {
            {"content-type", "application/vnd.api+json"},
            {"accept", "application/vnd.api+json"}
        };

        if (requireAuth)
        {
            requestHelper.Headers["Authorization"] = AuthToken;
        }

        RestClient.Request(requestHelper).Then(response =>
        {
            // The server can rotate the token on any response; the new value is stored before the
            // callback runs, so calls the callback makes will send it.
            if (response.Headers.ContainsKey("Authorization"))
            {
                AuthToken = response.Headers["Authorization"];
            }
            Debug.Log(response.Text);
            if (showLoading)
            {
                InterfaceManager.Instance.ShowLoadingScreen(false);
            }
            if (successCallback != null)
                successCallback(response);

            Debug.Log("SuccessCallback Get Request");
            // Runs after the callback, so a request the callback issued is already queued and is
            // started here.
            ProceedQueue();
        }).Catch(err =>
        {
            // A failure that is not a RequestException (a success callback that threw) is only
            // logged, and the queue goes on either way.
            RequestException requestError = err as RequestException;
            Debug.Log(requestError?.StatusCode);
            Debug.Log("ErrorCallback Get Request");
            if (showLoading)
            {
                InterfaceManager.Instance.ShowLoadingScreen(false);
            }
            if (errorCallback != null && requestError != null)
                errorCallback(requestError);
            Debug.Log(err.Message);
            Debug.Log(requestError?.Response);
            // Also called on failure, so one failed call never stalls the ones behind it.
            ProceedQueue();
        });
    }

    static void ProceedQueue()
    {
        // Cleared before dequeuing; with an empty queue the manager goes idle and the next Request
        // runs at once.
        currentRequest = null;
        if (requestsQueue.Count > 0)
        {
            ExecuteRequest(requestsQueue.Dequeue());
        }
    }

    /// <summary>
    /// Loads url in the given web view with the API headers and token, and turns the page's
    /// galravo-scheme messages into callbacks: complete stores Args["message"] as the token, error
    /// passes code and message on.
    /// </summary>
    public static void WebpageRequest(string url, UniWebView webView, Action loadedCallback, Action successCallback, Action<string, string> errorCallback, Action closedCallback)
    {
        UniWebViewLogger.Instance.LogLevel = UniWebViewLogger.Level.Verbose;
        webView.SetHeaderField("accept", "application/vnd.api+json");
        webView.SetHeaderField("content-type", "application/vnd.api+json");
        webView.SetHeaderField("authorization", AuthToken);
        // Registering the scheme makes navigations to it arrive in OnMessageReceived instead of
        // loading as pages.
        webView.AddUrlScheme("galravo");
        webView.OnPageFinished += (view, statusCode, url2) =>
        {
            if (loadedCallback != null)
                loadedCallback();
        };

        webView.OnMessageReceived += (view, message) =>
        {
            // The view is destroyed on any message, including paths other than complete and error,
            // which then call nothing.
            GameObject.Destroy(webView);
            webView = null;
            switch (message.Path)
            {
                case "complete":
                    AuthToken = message.Args["message"];
                    if (successCallback != null)
                        successCallback();
                    break;
                case "error":
                    if (errorCallback != null)
                        errorCallback(message.Args["code"], message.Args["message"]);
                    break;
            }
        };
        webView.OnShouldClose += (view) =>
        {
            if (closedCallback != null)
                closedCallback();
            return true;
        };
        webView.Load(url);

    }

    /// <summary>
    /// GET is the only builder that enables RestClient debug output and the only one whose
    /// showLoading defaults to false.
    /// </summary>
    public static void GetRequest(string url, bool requireAuth = true, Action<ResponseHelper> successCallback = null, Action<RequestException> errorCallback = null, bool showLoading = false)
    {
        RequestHelper requestHelper = new RequestHelper
        {
            Uri = baseUrl + url,
            Method = "GET",
            EnableDebug = true
        };
        Request(requestHelper, requireAuth, successCallback, errorCallback, showLoading);
    }

    /// <summary>
    /// Wraps already-serialised JSON without parsing or escaping it: an input of {"a":1} becomes
    /// {"data":{"a":1}}.
    /// </summary>
    public static string ValnotixFormat(string jsonData)
    {
        return "{\"data\":" + jsonData + "}";
    }

    public static void PostRequest(string url, string jsonData, bool requireAuth = true, Action<ResponseHelper> successCallback = null, Action<RequestException> errorCallback = null, bool showLoading = true)
    {
        RequestHelper requestHelper = new RequestHelper
        {
            Uri = baseUrl + url,
            Method = "POST",
            BodyString = jsonData
        };
        Request(requestHelper, requireAuth, successCallback, errorCallback, showLoading);
    }

    public static void PatchRequest(string url, string jsonData, bool requireAuth = true, Action<ResponseHelper> successCallback = null, Action<RequestException> errorCallback = null, bool showLoading = true)
    {
        RequestHelper requestHelper = new RequestHelper
        {
            Uri = baseUrl + url,
            Method = "PATCH",
            BodyString = jsonData
        };
        Request(requestHelper, requireAuth, successCallback, errorCallback, showLoading);
    }

    public static void DeleteRequest(string url, bool requireAuth = true, Action<ResponseHelper> successCallback = null, Action<RequestException> errorCallback = null, bool showLoading = true)
    {
        RequestHelper requestHelper = new RequestHelper
        {
            Uri = baseUrl + url,
            Method = "DELETE",
        };
        Request(requestHelper, requireAuth, successCallback, errorCallback, showLoading);
    }
}
