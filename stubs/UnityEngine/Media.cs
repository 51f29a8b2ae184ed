// Stand-in for the game engine: not the engine itself. Audio, particles, lines, renderers and animation
// make no output here; they keep the state that a player would see or hear.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }
    public class Sprite : Object { public Sprite(string name) { this.name = name; } }
    public class Material : Object { public Material(string name) { this.name = name; } }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool playOnAwake = true;
        public bool ignoreListenerVolume;
        public float spatialBlend;
        public AudioRolloffMode rolloffMode;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public bool isPlaying { get; private set; }
        /// <summary>The clip of the last PlayOneShot.</summary>
        public AudioClip lastOneShot { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called, since no clip ever finishes here, whereas
        /// Unity clears it when the clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip shot) => lastOneShot = shot;
        public void PlayOneShot(AudioClip shot, float volumeScale) => lastOneShot = shot;
    }

    public static class AudioListener { public static float volume = 1f; }

    public class ParticleSystem : Component
    {
        public int plays { get; private set; }
        public void Play() => plays++;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class LineRenderer : Renderer
    {
        public readonly Vector3[] positions = new Vector3[2];
        public Color startColor, endColor;
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class Animation : Behaviour
    {
        public string playing { get; private set; }
        public int plays { get; private set; }
        public void Play(string clip) { playing = clip; plays++; }
        public void Stop() => playing = null;
    }

    /// <summary>Maps the value of the animator's int parameter to the name of the state it plays.</summary>
    public class RuntimeAnimatorController : Object
    {
        public readonly Dictionary<int, string> states = new Dictionary<int, string>();
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private string state;

        public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;
        public void SetInteger(string name, int value)
        {
            ints[name] = value;
            // The state switches as soon as the parameter is set, whereas in Unity the change
            // shows only after the animator updates.
            if (enabled && runtimeAnimatorController != null && runtimeAnimatorController.states.TryGetValue(value, out var s)) state = s;
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { state = state };
    }
}
