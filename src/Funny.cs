/*
 * Animates a "call in progress" label on this object's TMP_Text by cycling its trailing dots.
 */
using System.Collections;
using UnityEngine;

public class Funny : MonoBehaviour
{
    private TMPro.TMP_Text text;
    
    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TMPro.TMP_Text>();
        StartCoroutine(MoveText());
    }

    private IEnumerator MoveText()
    {
        // Each loop lasts one second, four steps of 0.25 s each. The loop only ends when Unity
        // stops the coroutine, for example when the object is disabled or destroyed.
        while (true)
        {
            text.text = "Appel en cours...";
            yield return new WaitForSeconds(0.25f);
            text.text = "Appel en cours";
            yield return new WaitForSeconds(0.25f);
            text.text = "Appel en cours.";
            yield return new WaitForSeconds(0.25f);
            text.text = "Appel en cours..";
            yield return new WaitForSeconds(0.25f);
        }
    }
    // Update is called once per frame
    void Update()
    {
        
    }
}
