/*
 * A UI element that, when clicked, asks InterfaceManager to show a panel prefab, with or without
 * the 0.5-second transition.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomButton : MonoBehaviour, IPointerClickHandler {

    public CustomPanel panelPrefab;
    public bool isReturn;

    public bool noTransition;
    public bool bypass;

    /// <summary>
    /// Passed with the prefab to ShowScreen; this class never sets it, so subclasses can fill it
    /// before LoadScreen.
    /// </summary>
    protected object payload;

    public virtual void LoadScreen() {
        Debug.Log(panelPrefab.name);
        if (noTransition) {
            InterfaceManager.Instance.ShowScreen(panelPrefab, payload, isReturn, 0f);
        }
        else {
            InterfaceManager.Instance.ShowScreen(panelPrefab, payload, isReturn, 0.5f);
        }
    }

    public void OnPointerClick(PointerEventData eventData) {
        // A click does nothing when bypass is set or no prefab is assigned.
        if (!bypass && panelPrefab != null) {
            LoadScreen();
        }
    }

    private void Update() {
    }
}
