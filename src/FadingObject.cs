using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades every Graphic on this object and its direct children together; deeper descendants are not
/// collected.
/// </summary>
public class FadingObject: MonoBehaviour
{
    
    public float duration;

    public List<Graphic> graphics;
    
    void Awake()
    {
        graphics = new List<Graphic>();
        graphics.AddRange(GetComponents<Graphic>());
        foreach (Transform child in transform)
        {
            graphics.AddRange(child.GetComponents<Graphic>());
        }

        Debug.Log(graphics.Count);
        
        // Starts hidden instantly: a zero-length fade to 0 then deactivates each graphic's object.
        Activate(false,0);
    }

    public void Activate(bool shouldActivate, float overrideDuration = -1)
    {
        foreach (Graphic g in graphics)
        {
            if (shouldActivate)
                g.gameObject.SetActive(shouldActivate);
            // Objects are enabled before fading in, but disabled only once the fade-out completes,
            // so they stay visible while fading. A fade still running is killed first, so its
            // completion does not undo this one.
            g.DOKill();
            g.DOFade(shouldActivate ? 1 : 0, overrideDuration != -1 ? overrideDuration : duration).onComplete += delegate
            {
                if(!shouldActivate)
                g.gameObject.SetActive(shouldActivate);
            };
        }
    }
}
