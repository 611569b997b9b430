using UnityEngine;
using UnityEngine.UI;

using TMPro;
public class ErrorPanel : MonoBehaviour
{
    public TMP_Text errorCode;
    public TMP_Text errorMessage;
    /// <summary>
    /// Shows the request error. The message comes from "errors.message" in the response body when
    /// one is present, and is blank otherwise.
    /// </summary>
    public void Display(Proyecto26.RequestException err)
    {
        gameObject.SetActive(true);
        errorCode.text = err.Message;
        errorMessage.text = "";
        Debug.Log(err.Message);
        if (!string.IsNullOrEmpty(err.Response))
        {
            JSONObject failureObject = new JSONObject(err.Response);
            JSONObject responseData = failureObject["errors"];
            // ToString keeps JSON quoting, so a string message is shown with its quotes.
            if (responseData?["message"] != null)
                errorMessage.text = responseData["message"].ToString();
            Debug.Log(errorMessage.text);
        }
    }
}
