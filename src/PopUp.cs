using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Confirmation pop-up made by Confirmation. Either button destroys it; only Confirm runs the
/// event.
/// </summary>
public class PopUp : MonoBehaviour
{
    UnityEvent confirmation;

    public void Feedback(UnityEvent _confirmation)
    {
        confirmation = _confirmation;
    }

    public void Confirm()
    {
        confirmation?.Invoke();
        Destroy(gameObject);
    }

    public void Cancel()
    {
        Destroy(gameObject);
    }
}
