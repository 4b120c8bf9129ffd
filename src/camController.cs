using UnityEngine;

/// <summary>
/// The main camera during a game: it circles the tower at the orbit speed and stands at percentHeight of
/// the tower, 0 its top and 1 its base, looking at it. Outside a game gameController places it.
/// </summary>
public class camController : MonoBehaviour
{
    public float percentHeight;

    private float orbitSpeed;
    private float angle = 45;
    private gameController gc;

    void Start()
    {
        gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<gameController>();
    }

    // Degrees a second; 0 stops the orbit.
    public void SetOrbitSpeed(float speed)
    {
        orbitSpeed = speed;
    }

    void Update()
    {
        if (gc.gameStatus != GameStatus.Playing)
            return;

        angle += orbitSpeed * Time.deltaTime;

        // The tower's axis stands one block depth in on both x and z.
        Vector3 size = gc.blockObj.transform.localScale;
        Vector3 target = new Vector3(size.z, gc.floorsReached * size.y * (1 - Mathf.Clamp01(percentHeight)), size.z);
        Quaternion look = Quaternion.Euler(15, angle, 0);

        transform.rotation = look;
        transform.position = target - (look * Vector3.forward) * 20f;
    }
}
