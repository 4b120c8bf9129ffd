using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The maze player's controls, beside mapGenerator: a one-finger swipe slides the player cell by cell
/// along the path to the next wall, painting the colour floors it crosses. When all are painted the
/// level is completed.
/// </summary>
public class controls : MonoBehaviour
{
    public bool canMove;
    public bool WaitingMap;

    private mapGenerator map;
    private Vector2 swipeStart;
    private bool moving;
    private Direction direction;
    private HashSet<GameObject> painted = new HashSet<GameObject>();

    void Awake()
    {
        map = GetComponent<mapGenerator>();
    }

    public void LoadPlayerSkin()
    {
        map.player.GetComponent<Renderer>().material.color = Core.GetSkinColor(PlayerPrefs.GetInt("SKIN"));
    }

    void Update()
    {
        if (moving)
        {
            Step();
            return;
        }

        if (!canMove || WaitingMap || Input.touchCount != 1)
            return;

        Touch touch = Input.GetTouch(0);
        if (touch.phase == TouchPhase.Began)
            swipeStart = touch.position;
        if (touch.phase != TouchPhase.Ended)
            return;

        // A touch that travels less than 5% of the screen width is no swipe.
        Vector2 swipe = touch.position - swipeStart;
        if (swipe.magnitude < Screen.width / 20f)
            return;

        // The camera looks straight down: the top of the screen is +z, the step SimulateNextPos gives Down.
        if (Mathf.Abs(swipe.x) > Mathf.Abs(swipe.y))
            direction = swipe.x > 0 ? Direction.Right : Direction.Left;
        else
            direction = swipe.y > 0 ? Direction.Down : Direction.Up;
        moving = true;
    }

    // One cell a frame, until the next cell is off the path.
    private void Step()
    {
        Vector3 at = map.player.transform.position;
        POS here = new POS();
        here.x = (int)at.x;
        here.z = (int)at.z;
        POS next = map.SimulateNextPos(here, direction);

        moving = map.PositionAlreadyDone(next);
        if (!moving)
            return;

        map.player.transform.position = new Vector3(next.x, 0, next.z);
        Paint(next);
    }

    private void Paint(POS cell)
    {
        Color color = map.player.GetComponent<Renderer>().material.color;
        bool paintedNow = false, allPainted = true;

        painted.RemoveWhere(f => f == null);
        foreach (GameObject floor in GameObject.FindGameObjectsWithTag("floorColor"))
        {
            if (floor.transform.position.x == cell.x && floor.transform.position.z == cell.z && painted.Add(floor))
            {
                floor.GetComponent<Renderer>().material.color = color;
                paintedNow = true;
            }
            allPainted &= painted.Contains(floor);
        }

        if (paintedNow && allPainted)
            map.PartidaCompletada();
    }
}
