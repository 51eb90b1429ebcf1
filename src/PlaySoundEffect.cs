using UnityEngine;

/// <summary>
/// Plays one sound effect clip through the AudioSource beside it.
/// </summary>
public class PlaySoundEffect : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip audioClip;

    public void PlaySound()
    {
        PlaySound(1f);
    }

    public void PlaySound(float pitch)
    {
        audioSource.pitch = pitch;
        audioSource.clip = audioClip;
        audioSource.Play();
    }
}
