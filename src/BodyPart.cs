/*
 * Holds the local position a body segment slides toward on the next step.
 */
using UnityEngine;

public class BodyPart : MonoBehaviour
{
    public Vector3 nextPos;
}
