// Stand-in for Unity's camera, rendering, animation curve, VFX Graph and render pipeline types (not Unity's
// code): nothing is drawn; they keep the state that the game scripts set and read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary> The first enabled camera tagged "MainCamera". </summary>
        public static Camera main => StandIn.ActiveComponents<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((2f * pos.x / Screen.width - 1f) * tan * Screen.width / Screen.height, (2f * pos.y / Screen.height - 1f) * tan, 1f);
            // The ray starts at the camera's position, where Unity starts it on the near clip
            // plane.
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetFloat(string name, float value) => m_Values[name] = value;
        public Color GetColor(string name) => m_Values.TryGetValue(name, out object value) ? (Color)value : default;
        public float GetFloat(string name) => m_Values.TryGetValue(name, out object value) ? (float)value : 0f;

        internal void CopyTo(MaterialPropertyBlock other)
        {
            foreach (KeyValuePair<string, object> pair in m_Values)
            {
                other.m_Values[pair.Key] = pair.Value;
            }
        }
    }

    public class Renderer : Component
    {
        [NonSerialized] private readonly MaterialPropertyBlock m_Properties = new MaterialPropertyBlock();

        public void SetPropertyBlock(MaterialPropertyBlock properties) => properties.CopyTo(m_Properties);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => m_Properties.CopyTo(dest);
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary> A blank placeholder picture. </summary>
    public class Sprite : Object
    {
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time;
        public float value;
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary> Linear between the keys, clamped to the end keys; 0 without keys. </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            // Straight lines between keys; Unity's curves follow each key's tangents, so values
            // between keys can differ.
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
                }
            }
            return keys[^1].value;
        }
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public void SetFloat(string name, float f) => m_Floats[name] = f;
        public float GetFloat(string name) => m_Floats.GetValueOrDefault(name);
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeComponent : ScriptableObject
    {
    }

    public sealed class ClampedFloatParameter
    {
        public float value;
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public T Add<T>() where T : VolumeComponent
        {
            var component = CreateInstance<T>();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class Vignette : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter();
    }
}
