// Part of the stand-in for the Unity engine: a sound source; it keeps what is set and plays nothing aloud.

namespace UnityEngine {

public class AudioSource : Behaviour {
    public AudioClip clip { get; set; }
    public bool loop { get; set; }

    public void Play() { }
    public void PlayOneShot(AudioClip clip) { }
}
}
