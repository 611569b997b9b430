using UnityEngine;

/// <summary>
/// The privacy policy panel. Its content is all in the prefab, so it has no behaviour.
/// </summary>
public class PrivacyPolicy : MonoBehaviour
{
}
