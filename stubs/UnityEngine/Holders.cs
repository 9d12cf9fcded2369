// Stand-in for the Unity components that only hold values here, since nothing is rendered, heard
// or emitted: SpriteRenderer, Sprite, AudioSource (Play and Stop set isPlaying), AudioClip,
// ParticleSystem (its emission module holds rateOverDistanceMultiplier), Canvas and the UI Image,
// Toggle and InputField. Camera gives an orthographic view: Camera.main is the active camera tagged
// MainCamera, and the view is orthographicSize high, pixelWidth / pixelHeight wide.
namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public string sortingLayerName = "Default";
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true here until Stop is called, while in Unity it turns false once a
        /// clip that does not loop finishes.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class ParticleSystem : Component
    {
        float m_RateOverDistanceMultiplier = 1f;

        public EmissionModule emission { get { return new EmissionModule { m_System = this }; } }

        public struct EmissionModule
        {
            internal ParticleSystem m_System;

            public float rateOverDistanceMultiplier
            {
                get { return m_System.m_RateOverDistanceMultiplier; }
                set { m_System.m_RateOverDistanceMultiplier = value; }
            }
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class Camera : Behaviour
    {
        static Camera s_Main;

        public float orthographicSize = 5f;
        /// <summary>
        /// These are settable fields fixed at 1600 by 900 here, while Unity's pixelWidth and
        /// pixelHeight are read-only and follow the screen or target texture.
        /// </summary>
        public int pixelWidth = 1600, pixelHeight = 900;

        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        public static Camera main
        {
            get
            {
                if (s_Main == null || !s_Main.isActiveAndEnabled || !s_Main.CompareTag("MainCamera"))
                {
                    s_Main = null;
                    foreach (Camera c in Engine.Live<Camera>())
                    {
                        if (c.CompareTag("MainCamera")) return s_Main = c;
                    }
                }
                return s_Main;
            }
        }

        /// <summary>
        /// Ignores transform.rotation, which Unity's conversions apply, so a rotated camera maps
        /// points here as if it were unrotated.
        /// </summary>
        Vector3 Origin { get { return transform.position - new Vector3(orthographicSize * aspect, orthographicSize, 0f); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = position - Origin;
            return new Vector3(p.x / (2f * orthographicSize * aspect), p.y / (2f * orthographicSize), p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return Origin + new Vector3(position.x * 2f * orthographicSize * aspect, position.y * 2f * orthographicSize, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Toggle : Behaviour { }

    public class InputField : Behaviour
    {
        public string text = "";
    }
}
