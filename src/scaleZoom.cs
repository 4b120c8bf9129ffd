/*
 * Pulses an object's scale up by targetScale percent and back, one step every refreshRate
 * milliseconds, then waits a random pause and repeats; with oneShot it pulses once per StartShot
 * call.
 */
using UnityEngine;

public class scaleZoom : MonoBehaviour
{
    public float targetScale = 10;
    public float duration = 3000;
    public float refreshRate = 50;
    public int sleepBetweenMin;
    public int sleepBetweenMax;
    public bool oneShot;

    Vector3 unit;
    Vector3 originalSize;
    Vector3 targetSize;

    // Start is called before the first frame update
    void Start()
    {
        originalSize = transform.localScale;
        targetSize = originalSize + (originalSize * targetScale / 100f);
        // Spreads the growth over duration / refreshRate ticks; scale 1, targetScale 10, 3000 and
        // 50 give 60 steps of about 0.0017 toward 1.1.
        unit = (targetSize - originalSize) / (duration / refreshRate);

        if (!oneShot)
        {
            InvokeRepeating("ZoomIn", 0, refreshRate / 1000f);
        }
    }

    private void ZoomIn()
    {
        if (transform.localScale.x < targetSize.x)
        {
            transform.localScale = transform.localScale + unit;
        }
        else
        {
            CancelInvoke("ZoomIn");
            InvokeRepeating("ZoomOut", 0, refreshRate / 1000f);
        }
    }
    private void ZoomOut()
    {
        if (transform.localScale.x > originalSize.x)
        {
            transform.localScale = transform.localScale - unit;
        }
        else
        {
            CancelInvoke("ZoomOut");
            // The pause is in milliseconds and is turned into seconds; the integer Range excludes
            // sleepBetweenMax.
            float secondsToStartZoom = Random.Range(sleepBetweenMin, sleepBetweenMax) / 1000f;
            if (!oneShot)
            {
                InvokeRepeating("ZoomIn", secondsToStartZoom, refreshRate / 1000f);
            }
        }
    }

    public void StartShot()
    {
        CancelInvoke("ZoomIn");
        CancelInvoke("ZoomOut");
        InvokeRepeating("ZoomIn", 0, refreshRate / 1000f);
    }
}
