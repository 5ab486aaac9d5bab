// A stand-in for the game engine: camera, sound, particles, sprites, materials and the canvas. Nothing
// is drawn or heard; each keeps the state that the scripts read.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Color backgroundColor;

        public static Camera main => Engine.ActiveComponents<Camera>().FirstOrDefault(cam => cam.CompareTag("MainCamera"));

        // A ray from the camera through the screen point, by the vertical field of view and the
        // screen's aspect.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tanHalf = (float)Math.Tan(fieldOfView * Math.PI / 360);
            float aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((pos.x / Screen.width * 2 - 1) * tanHalf * aspect, (pos.y / Screen.height * 2 - 1) * tanHalf, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class AudioClip : Object
    {
        public float length;

        /// <summary>Host: a blank clip of the given length in seconds.</summary>
        public static AudioClip Create(string name, float length) => new AudioClip { name = name, length = length };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        [NonSerialized] bool playing;
        [NonSerialized] double startedAt;

        // Plays until the clip's length has passed.
        public bool isPlaying => playing && clip != null && Engine.time - startedAt < clip.length;

        public void Play()
        {
            playing = true;
            startedAt = Engine.time;
            Engine.soundsStarted.Add(clip != null ? clip.name : gameObject.name);
        }

        public void Stop() => playing = false;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Sprite : Object
    {
        public Bounds bounds;

        /// <summary>Host: a blank sprite of the given size.</summary>
        public static Sprite Create(string name, Vector3 size) => new Sprite { name = name, bounds = new Bounds(Vector3.zero, size) };
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public Sprite sprite;
    }

    public class Material : Object
    {
        public Color color;
    }

    public class Canvas : Behaviour { }
}
