using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a UI Text in, holds it, then fades it out. Times are in scaled seconds.
/// </summary>
public class showTextForSeconds : MonoBehaviour
{
    Text text;
    bool isBusy;
    // Start is called before the first frame update
    void Start()
    {
        text = this.GetComponent<Text>();
    }

    public void ShowIt(string textToShow, float fadeInDuration, float timeToShow, float fadeOutDuration)
    {
        text.text = textToShow;
        // Alpha starts at zero so the fade-in begins from invisible.
        text.color = new Color(text.color.r, text.color.g, text.color.b, 0);
        // A new text replaces one still fading, so the older fade-out cannot hide it.
        StopAllCoroutines();
        StartCoroutine(DoEffect(fadeInDuration, timeToShow, fadeOutDuration));
    }

    IEnumerator DoEffect(float fadeInDuration, float timeToShow, float fadeOutDuration)
    {
        isBusy = true;
        float timer = 0;
        while (timer < fadeInDuration)
        {
            timer += Time.deltaTime;
            // Clamp01 keeps alpha at 1 even when the last frame overshoots the duration.
            float progress = Mathf.Clamp01(timer / fadeInDuration);
            float newAlpha = Mathf.Lerp(0, 1, progress);
            text.color = new Color(text.color.r, text.color.g, text.color.b, newAlpha);
            yield return null;
        }

        // A zero duration skips the loop, so the text is shown at once.
        text.color = new Color(text.color.r, text.color.g, text.color.b, 1);

        //await x seconds to perform fade out
        yield return new WaitForSeconds(timeToShow);

        timer = 0;//reset timer
        while (timer < fadeOutDuration)
        {
            timer += Time.deltaTime;
            float progress = Mathf.Clamp01(timer / fadeOutDuration);
            float newAlpha = Mathf.Lerp(1, 0, progress);
            text.color = new Color(text.color.r, text.color.g, text.color.b, newAlpha);
            yield return null;
        }

        isBusy = false;
    }
}
