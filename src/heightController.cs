/*
 * Vertical UI slider that sets the camera height. While the pointer is held on this element, each
 * frame maps the pointer's height within the rect to a power from 0 at the top to 1 at the bottom,
 * moves the cue graphic to that spot and writes the power to camController.percentHeight.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class heightController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform cueTransform;
    private Rect myRect;
    public int PowerAlpha = 100;
    private bool mouseDown = false;

    private float power = 0;
    private float cueMax, cueMin;
    private Vector3 cueOriginalPos;

    // Use this for initialization
    void Start()
    {
        cueMax = Mathf.Abs(cueTransform.rect.position.y);
        cueMin = cueTransform.rect.position.y;
        cueOriginalPos = cueTransform.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (mouseDown)
        {
            myRect = GetComponent<RectTransform>().rect;
            Vector2 point = Input.mousePosition - transform.position;

            var clickFromBottom = point.y + (myRect.height / 2);
            // Example: rect height 200, pointer 50 above centre: clickFromBottom 150, power 0.25.
            power = 1 - (clickFromBottom / myRect.height);
            power = Mathf.Min(1f, Mathf.Max(0f, power));

            if (point.y > myRect.yMin && point.y < myRect.yMax)
            {
                // Reduces to height * (0.5 - power) after the sign flip. Example: 200 * 0.25 = 50,
                // so the cue follows the pointer.
                var newYPos = ((myRect.height * (1 + power)) - (myRect.height * 1.5f));
                newYPos = newYPos > 0 ? newYPos * -1 : Mathf.Abs(newYPos);

                cueTransform.transform.localPosition = new Vector3(cueTransform.transform.localPosition.x, newYPos, cueTransform.localPosition.z);
            }
            Camera.main.GetComponent<camController>().percentHeight = power;
        }
    }


    public void OnPointerDown(PointerEventData ped)
    {
        mouseDown = true;
    }

    public void OnPointerUp(PointerEventData ped)
    {
        mouseDown = false;
    }
}
