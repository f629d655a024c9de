using UnityEngine;

public class SoundController : MonoBehaviour {
    /// <summary>
    /// The order of clips in the Inspector.
    /// </summary>
    public enum Sounds {BALL_HIT, THROW, STARTUP, CLOCK};

    public AudioClip[] clips;

    public void Play (Sounds sound, float volume) {
        PlayPitch(sound, 1.0f, volume);
    }

    /// <summary>
    /// Nothing plays while the sound setting is off.
    /// </summary>
    public void PlayPitch (Sounds sound, float pitch, float volume) {
        if (Storage.sound == 0) {
            return;
        }
        AudioSource source = GetComponent<AudioSource>();
        source.pitch = pitch;
        source.PlayOneShot(clips[(int) sound], volume);
    }
}
