// Stand-in for the UniWebView asset-store package: a web view with no renderer. Load GETs the page
// with the header fields set and follows http(s) redirects by hand; a page that loads raises
// OnPageFinished, then follows its meta refresh if it has one; a redirect or refresh to a
// registered scheme raises OnMessageReceived (events on the frame loop).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using UnityEngine;

public enum UniWebViewTransitionEdge { None, Top, Left, Bottom, Right }

public struct UniWebViewMessage
{
    public UniWebViewMessage(string path, Dictionary<string, string> args)
    {
        Path = path;
        Args = args;
    }

    /// <summary>
    /// The host part of the url: "complete" for "galravo://complete?message=...".
    /// </summary>
    public string Path { get; }
    /// <summary>
    /// The query's arguments, decoded.
    /// </summary>
    public Dictionary<string, string> Args { get; }
}

public class UniWebViewLogger
{
    public enum Level { Verbose, Debug, Info, Critical, Off }

    public static UniWebViewLogger Instance { get; } = new UniWebViewLogger();

    public Level LogLevel { get; set; } = Level.Critical;
}

public class UniWebView : MonoBehaviour
{
    public delegate void PageFinishedDelegate(UniWebView webView, int statusCode, string url);
    public delegate void MessageReceivedDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event PageFinishedDelegate OnPageFinished;
    public event MessageReceivedDelegate OnMessageReceived;
#pragma warning disable CS0067 // Raised by the user closing the view, which a view with no renderer never sees.
    public event ShouldCloseDelegate OnShouldClose;
#pragma warning restore CS0067

    static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
    static readonly Regex Refresh = new Regex("<meta\\s+http-equiv=\"refresh\"\\s+content=\"\\d+;\\s*url=([^\"]*)\"", RegexOptions.IgnoreCase);

    [NonSerialized]
    readonly Dictionary<string, string> headerFields = new Dictionary<string, string>();
    [NonSerialized]
    readonly List<string> urlSchemes = new List<string>();

    public Rect Frame { get; set; }

    [field: NonSerialized]
    public bool Shown { get; private set; }

    public void SetHeaderField(string key, string value)
    {
        headerFields[key] = value;
    }

    public void AddUrlScheme(string scheme)
    {
        urlSchemes.Add(scheme);
    }

    public async void Load(string url)
    {
        Host.BeginWork();
        try
        {
            while (true)
            {
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                foreach (var field in headerFields)
                {
                    if (field.Value != null)
                        request.Headers.TryAddWithoutValidation(field.Key, field.Value);
                }
                HttpResponseMessage response = await client.SendAsync(request);
                int statusCode = (int)response.StatusCode;
                Uri next;
                if (statusCode >= 300 && statusCode < 400 && response.Headers.Location != null)
                {
                    next = new Uri(new Uri(url), response.Headers.Location);
                }
                else
                {
                    string finishedUrl = url;
                    PostEvent(() => OnPageFinished?.Invoke(this, statusCode, finishedUrl));
                    // A page whose refresh points elsewhere goes there once it has loaded.
                    Match refresh = Refresh.Match(await response.Content.ReadAsStringAsync());
                    if (!refresh.Success)
                        return;
                    next = new Uri(new Uri(url), WebUtility.HtmlDecode(refresh.Groups[1].Value));
                }
                if (urlSchemes.Contains(next.Scheme))
                {
                    var message = new UniWebViewMessage(next.Host, Arguments(next.Query));
                    PostEvent(() => OnMessageReceived?.Invoke(this, message));
                    return;
                }
                url = next.AbsoluteUri;
            }
        }
        catch (Exception failure)
        {
            Host.Post(() => Debug.LogWarning("UniWebView: cannot load " + url + ": " + failure.Message));
        }
        finally
        {
            Host.EndWork();
        }
    }

    public bool Show(bool fade = false, UniWebViewTransitionEdge transitionEdge = UniWebViewTransitionEdge.None, float transitionDuration = 0.4f, Action completionHandler = null)
    {
        Shown = true;
        completionHandler?.Invoke();
        return true;
    }

    /// <summary>
    /// Runs the event on the frame loop, unless the view was destroyed by then.
    /// </summary>
    void PostEvent(Action raise)
    {
        Host.Post(() =>
        {
            if (this != null)
                raise();
        });
    }

    static Dictionary<string, string> Arguments(string query)
    {
        var args = new Dictionary<string, string>();
        foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = pair.Split('=', 2);
            args[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
        }
        return args;
    }
}
