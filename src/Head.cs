/*
 * Holds the local position the head slides toward on the next step.
 */
using UnityEngine;

public class Head : MonoBehaviour
{
    public Vector3 nextPos;
}
