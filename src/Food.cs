/*
 * Turns anything that enters this trigger into a pickup: it flags the player as having eaten,
 * plays soundToPlay on the player's AudioSource if one exists, and removes the food object.
 */
using UnityEngine;

public class Food : MonoBehaviour
{
    public AudioClip soundToPlay;
    private Player player;
    private void Awake()
    {
        // The player is looked up once on creation and reused on every pickup.
        player = FindFirstObjectByType<Player>();
        if (player == null)
        {
            Debug.LogWarning("Null player ref in food");
        }
    }
    private void OnTriggerEnter(Collider other)

    {
        player.gotTheBurger = true;

        AudioSource playerAudio = player.GetComponent<AudioSource>();
        if (playerAudio != null)
        {
            playerAudio.PlayOneShot(soundToPlay);
        }
        else Debug.Log("No playerAudio Found");
        Destroy(gameObject);
    }
}
