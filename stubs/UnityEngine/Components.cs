// Stand-in for the Unity engine: plain components that keep their state for the host's screen
// print, written from the game's calls. Not the engine itself; nothing is drawn or heard.
using System;
using System.Linq;

namespace UnityEngine {
    public class Camera : Behaviour {
        /// <summary>
        /// The layers it shows, one bit a layer.
        /// </summary>
        public int cullingMask = -1;

        public static Camera main =>
            Engine.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.isActiveAndEnabled);

        public bool Shows(GameObject o) => (cullingMask & (1 << o.layer)) != 0;

        /// <summary>
        /// One screen unit is one world unit, with the camera at the screen's origin.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => p + transform.position;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour {
        public float pitch = 1;
        public void PlayOneShot(AudioClip clip, float volume = 1) => Console.WriteLine("sound: " + clip?.name);
    }

    public class Light : Behaviour {
        public Color color = Color.white;
        public float intensity = 1;
    }

    public class SpriteRenderer : Behaviour {
        public Color color = Color.white;
        public int sortingOrder;
    }

    public class ParticleSystem : Component { }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
    }
}
