// Stand-in for the engine's animation and audio (audio device and animation player, not rebuilt):
// Animator and AudioSource keep the state the game sets; nothing is heard or drawn. A source is
// playing for its clip's length after Play.
namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
    }

    public class Animator : Behaviour
    {
        public string playingState { get; private set; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            playingState = stateName;
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        private float playedAt = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool isPlaying => clip != null && Time.time - playedAt < clip.length;

        public void Play()
        {
            playedAt = Time.time;
        }
    }
}
