// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity 4 API shape), written from their callers in this project.
// Inert: no sound; a source is playing from Play until Stop or Pause.
namespace UnityEngine {

    public class AudioClip : Object {
        public AudioClip() { }
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour {
        public AudioSource() { volume = 1f; pitch = 1f; playOnAwake = true; }

        public AudioClip clip { get; set; }
        public float volume { get; set; }
        public float pitch { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    public class AudioListener : Behaviour { }
}
