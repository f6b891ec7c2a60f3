/*
 * Keeps one music player alive across scene loads. A later copy destroys itself in Awake, and the
 * surviving instance starts its AudioSource in Start only if it is not already playing.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;
    private AudioSource audioSource;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        audioSource = GetComponent<AudioSource>();
    }
    private void Start()
    {
        if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }

    }
}
