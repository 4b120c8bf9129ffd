using System.Collections;
using UnityEngine;

/// <summary>
/// One tower block: the player's pull (press, drag it out along its length, let go once it is free),
/// done as TurnCPU does it for the computer, then its fade-out.
/// </summary>
public class blockController : MonoBehaviour
{
    public int floorIndex;
    public int floorPos;
    public bool falling;
    public bool fallingWrong;
    public bool pickedUp;
    public Color draggingColor;
    public Color dropableColor;

    private static readonly string[] faces = { "F1_1", "F1_2", "F2_1", "F2_2", "F3_1", "F3_2" };
    private gameController gc;
    private Vector3 startPos;
    private Color[] ownColors = new Color[faces.Length];
    private float lastMouseX;
    private bool gravityBefore;
    private RigidbodyConstraints constraintsBefore;

    void Start()
    {
        gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<gameController>();
        // Where the block stands in the tower; it is free once it is its own length away.
        startPos = transform.position;
    }

    void OnMouseDown()
    {
        // Player 2 is the computer whenever playAlone is off, and only one block is held at a time.
        if (gc.gameStatus != GameStatus.Playing || !gc.allowDrag || (gc.player == 2 && !Core.Config.playAlone)
            || gc.selectedBlock != null || !gc.blockAllowed(gameObject))
            return;

        pickedUp = true;
        gc.selectedBlock = gameObject;
        for (int i = 0; i < faces.Length; i++)
            ownColors[i] = Face(i).color;
        SetColor(draggingColor);

        Rigidbody rb = GetComponent<Rigidbody>();
        gravityBefore = rb.useGravity;
        constraintsBefore = rb.constraints;
        rb.useGravity = false;
        rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

        lastMouseX = Input.mousePosition.x;
        gc.audioPickBlock();
    }

    void OnMouseDrag()
    {
        if (!pickedUp || falling)
            return;

        // The block slides along its right axis by the pointer's horizontal travel; a screen width is
        // ten units.
        transform.position = transform.position + transform.right * ((Input.mousePosition.x - lastMouseX) / Screen.width * 10f);
        lastMouseX = Input.mousePosition.x;

        if (CheckIfBlockLiberable())
            SetColor(dropableColor);
    }

    void OnMouseUp()
    {
        if (!pickedUp || falling)
            return;

        Rigidbody rb = GetComponent<Rigidbody>();
        gc.selectedBlock = null;

        if (CheckIfBlockLiberable())
        {
            rb.constraints = RigidbodyConstraints.None;
            SetColor(dropableColor);
            rb.useGravity = true;

            gc.TurnFinished();

            falling = true;
            GetComponent<BoxCollider>().enabled = false;
            StartCoroutine(initFadeOut());
        }
        else
        {
            // Not free yet: the block rests where it is and the turn goes on.
            pickedUp = false;
            for (int i = 0; i < faces.Length; i++)
                Face(i).color = ownColors[i];
            rb.useGravity = gravityBefore;
            rb.constraints = constraintsBefore;
        }
    }

    public bool CheckIfBlockLiberable()
    {
        return Vector3.Distance(transform.position, startPos) >= transform.localScale.x;
    }

    public IEnumerator initFadeOut()
    {
        // Fades out over one scaled second, then a new block goes on top and this one is removed.
        for (float alpha = 1; alpha > 0; alpha -= Time.deltaTime)
        {
            for (int i = 0; i < faces.Length; i++)
            {
                Color c = Face(i).color;
                Face(i).color = new Color(c.r, c.g, c.b, alpha);
            }
            yield return null;
        }

        gc.StartCoroutine(gc.NewSpawnAtTop());
        gc.DestroyMe(gameObject);
    }

    public bool isBalancing()
    {
        // Resting in the tower but still moving.
        return !pickedUp && !falling && GetComponent<Rigidbody>().velocity.magnitude > 0.1f;
    }

    private Material Face(int i)
    {
        return transform.Find(faces[i]).GetComponent<Renderer>().material;
    }

    private void SetColor(Color color)
    {
        for (int i = 0; i < faces.Length; i++)
            Face(i).color = color;
    }
}
