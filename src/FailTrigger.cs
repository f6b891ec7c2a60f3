/*
 * Reports every collider entering this trigger to the level manager as a fall.
 */
using UnityEngine;

public class FailTrigger : MonoBehaviour
{
    public LevelManager levelManager;
    private void OnTriggerEnter(Collider other)
    {

        levelManager.HandleFailTrigger();

    }
}
