/*
 * Keeps exactly one DashboardButton selected and shows the content child at the same sibling index
 * as that button. The children of dashboardContent must therefore be in the same order as the
 * buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DashboardMenu : MonoBehaviour {
    DashboardButton current;
    public Transform dashboardContent;

    // Start is called before the first frame update
    void Start() {
        // The first DashboardButton in the hierarchy is selected at start. Only the button is
        // marked here; the content panels keep the active state set in the scene.
        current = GetComponentInChildren<DashboardButton>();
        current.IsSelected = true;
    }

    public void Selected(DashboardButton b) {
        current.IsSelected = false;
        // The old page is hidden before the new one is shown. With the button at sibling index 2,
        // content child 2 is hidden.
        dashboardContent.GetChild(current.transform.GetSiblingIndex()).gameObject.SetActive(false);
        current = b;
        current.IsSelected = true;
        dashboardContent.GetChild(current.transform.GetSiblingIndex()).gameObject.SetActive(true);
    }
}
