// Stand-in for UnityEngine.AudioClip: a named clip with a length; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // Settable here so a host or test can make clips (Unity reads it from the sound file).
        public float length { get; set; }
        public int frequency { get; set; }
        public int channels { get; set; }
        public int samples { get { return (int)(length * frequency); } }

        public AudioClip() { frequency = 44100; channels = 1; }
    }
}
