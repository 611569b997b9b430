/*
 * Holds advanced App Center settings and, on Awake, logs an error if no AppCenterBehavior sits on
 * the same GameObject.
 */
using UnityEngine;
using Microsoft.AppCenter;

[HelpURL("https://docs.microsoft.com/en-us/appcenter/sdk/crashes/unity")]
public class AppCenterBehaviorAdvanced : MonoBehaviour {

	public AppCenterSettingsAdvanced SettingsAdvanced;

	void Awake () {
		if (gameObject.GetComponent<AppCenterBehavior>() == null)
		{
			Debug.LogError("App Center Behavior Advanced should have the App Center Behavior instance attached to the same game object.");
		}
	}
}
