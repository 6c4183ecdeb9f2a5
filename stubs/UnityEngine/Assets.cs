// Stand-in for Unity's UnityEngine: AudioSource (records what it plays, makes no sound), AudioClip,
// Texture, Texture2D and TextAsset. Missing art loads as a blank placeholder (see Resources).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioClip : Object { }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture { }

    public class TextAsset : Object
    {
        public string text;
        public byte[] bytes;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, minDistance = 1, maxDistance = 500;
        public bool loop, playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        public readonly List<AudioClip> Played = new List<AudioClip>();
        // From Play until Stop (clips have no length here).
        public bool isPlaying { get; private set; }

        void Awake() { if (playOnAwake) Play(); }
        public void Play() { if (clip) { Played.Add(clip); isPlaying = true; } }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) { if (clip) Played.Add(clip); }
        public void Stop() => isPlaying = false;
    }

    // A skinned body mesh; nothing is drawn.
    public class SkinnedMeshRenderer : Component { }
}
