// A stand-in for the Unity engine: the built-in components, assets and devices that the game's
// scripts call. Bodies move and colliders meet in Engine's physics step; nothing is drawn, and a
// sound or a log is one printed line.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;

        public void AddForce(Vector2 force)
        {
            velocity += force / mass * Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Vector2 size;
        public Sprite sprite;
        public int sortingOrder;
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public class Sprite : Object
    {
        public Rect textureRect { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// This stub drops the texture and pivot, unlike Unity, where the sprite keeps both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { textureRect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public float panStereo;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Engine.Print($"sound {clip.name} {volumeScale:0.###}");
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 here, unlike Unity, where deltaTime is each rendered frame's real
        /// duration.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Print($"log {message}");
        }
    }

    /// <summary>
    /// Keys held: left, right, up, down for the axes, fire1, fire2 and sprint for the buttons.
    /// </summary>
    public static class Input
    {
        /// <summary>
        /// Gives -1, 0 or 1 at once, without Unity's keyboard-axis smoothing; any name but
        /// Horizontal reads up and down.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return axisName == "Horizontal"
                ? (Engine.Held("right") ? 1 : 0) - (Engine.Held("left") ? 1 : 0)
                : (Engine.Held("up") ? 1 : 0) - (Engine.Held("down") ? 1 : 0);
        }

        public static bool GetButton(string buttonName) => Engine.Held(buttonName.ToLower());

        public static bool GetButtonUp(string buttonName) => Engine.Released(buttonName.ToLower());
    }
}
