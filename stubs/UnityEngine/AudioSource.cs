// Part of the stand-in for the Unity engine: a sound source; it keeps what is set and plays nothing aloud.

namespace UnityEngine {

public class AudioSource : Behaviour {
    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public bool isPlaying { get; private set; }

    public void Play() { isPlaying = true; }
    public void Stop() { isPlaying = false; }
    public void PlayOneShot(AudioClip clip) { }
}
}
