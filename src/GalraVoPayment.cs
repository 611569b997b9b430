/*
 * Shows a consultation's payment page in a full-screen UniWebView and keeps the loading modal up
 * until the page request reports back.
 */
using UnityEngine;
using UnityEngine.Networking;

public class GalraVoPayment : MonoBehaviour
{
    UniWebView webView;

    /// <summary>
    /// Only the first lambda hides the loading modal and shows the view, with a 0.4 s transition.
    /// Success and failure are forwarded to the caller, and the last lambda drops the webView
    /// reference.
    /// </summary>
    public void ServePaymentWebpage(int consultationID, System.Action successCallback, System.Action<string, string> failureCallback)
    {
        InterfaceManager.Instance.ShowLoadingScreen(true);
        
        GameObject go = new GameObject("UniWebView");
        webView = go.AddComponent<UniWebView>();
        webView.Frame = new Rect(0, 0, Screen.width, Screen.height);
        
        RequestsManager.WebpageRequest(RequestsManager.ApiBase("https://www.api.vetconsult.example/api/") + $"consultations/{consultationID}/payment", webView,
            () =>
            {
                InterfaceManager.Instance.ShowLoadingScreen(false);
                webView.Show(transitionEdge: UniWebViewTransitionEdge.None, transitionDuration: 0.4f);
            },
            () => { successCallback?.Invoke(); },
            (x, y) => { failureCallback?.Invoke(x, y); },
            () => webView = null);
    }
}
