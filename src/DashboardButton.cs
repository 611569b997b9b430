/*
 * A dashboard tab button. Its selected state shows a marker and disables the button, and a click
 * reports to the DashboardMenu among its parents.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DashboardButton : MonoBehaviour {

    public GameObject isSelectedObject;
    Button button;
    DashboardMenu menu;

    private bool _isSelected;

    void Awake() {
        button = GetComponent<Button>();
    }

    public bool IsSelected {
        set {
            _isSelected = value;
            // The selected tab is made non-interactable, so clicking it again cannot select it
            // twice.
            button.interactable = !_isSelected;
            isSelectedObject.SetActive(_isSelected);
        }
        get {
            return _isSelected;
        }
    }

    public void Callback() {
        if (menu == null) {
            // The parent menu is looked up on the first click and then reused.
            menu = GetComponentInParent<DashboardMenu>();
        }
        menu.Selected(this);
    }

    
}
