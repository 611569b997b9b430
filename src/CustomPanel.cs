/*
 * Fades out every Graphic under a panel together with DOTween and then runs a callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CustomPanel : MonoBehaviour {
    public bool hasHeader;

    public GameObject returnPanel;

    Graphic[] _graphics;

    // Start is called before the first frame update
    void Start() {
        // Inactive children are included, so graphics hidden at Start are faded too. FadeToZero
        // relies on this list, so it must not run before Start.
        _graphics = GetComponentsInChildren<Graphic>(true);
    }

    public void FadeToZero(float duration, System.Action callback) {
        // Joining the tweens makes all the fades run at the same time; OnComplete fires once, when
        // the longest one ends.
        Sequence sequence = DOTween.Sequence();
        foreach(Graphic g in _graphics) {
            sequence.Join(g.DOFade(0f, duration));
        }
        sequence.OnComplete(()=> {
            callback.Invoke();
        });
    }
}
