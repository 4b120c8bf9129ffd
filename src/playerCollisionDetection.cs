/*
 * Component that keeps a Vector3 position field and a controls reference.
 */
using UnityEngine;

public class playerCollisionDetection : MonoBehaviour
{
    private Vector3 lastCorrectPos;
    private controls controles;
}
