// Unity 替身 (stand-in): 数学, 渲染, 物理与声音. 不是渲染器, 物理或声音引擎: 只是脚本读写的普通值.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Color
    {
    }

    public static class Mathf
    {
        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }

    // 正交相机, 位于其 transform 的位置
    public class Camera : Behaviour
    {
        public float orthographicSize = 1;
        public float aspect = 1;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            // Ignores rotation and any perspective setting, unlike Unity, which applies the
            // camera's full view and projection.
            return new Vector3((position.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (position.y - c.y) / (2 * orthographicSize) + 0.5f, position.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (position.y - 0.5f) * 2 * orthographicSize, c.z + position.z);
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Always makes a new shader with the given name, unlike Unity, which returns null when
            // no such shader exists.
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Vector4> mVectors = new Dictionary<string, Vector4>();

        public Shader shader;

        public void SetVector(string propertyName, Vector4 vector)
        {
            mVectors[propertyName] = vector;
        }

        // 宿主
        public Vector4 GetVector(string propertyName)
        {
            return mVectors[propertyName];
        }
    }

    public class Texture2D : Object
    {
    }

    public class LightmapData
    {
        public Texture2D lightmapFar;
    }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps = new LightmapData[0];
    }

    public class Mesh : Object
    {
        public Color[] colors;
        public Vector3[] normals;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public static class StaticBatchingUtility
    {
        // 没有渲染器, 无可合并
        public static void Combine(GameObject staticBatchRoot)
        {
        }
    }

    public class Collider : Component
    {
    }

    public class Collision
    {
    }

    public static class Physics
    {
        private static HashSet<Tuple<Collider, Collider>> sIgnored = new HashSet<Tuple<Collider, Collider>>();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (ignore)
            {
                sIgnored.Add(Tuple.Create(collider1, collider2));
            }
            else
            {
                sIgnored.Remove(Tuple.Create(collider1, collider2));
                sIgnored.Remove(Tuple.Create(collider2, collider1));
            }
        }

        // 宿主
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return sIgnored.Contains(Tuple.Create(collider1, collider2)) || sIgnored.Contains(Tuple.Create(collider2, collider1));
        }
    }

    public class AudioClip : Object
    {
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public AudioRolloffMode rolloffMode;
        private bool mPlaying;

        public bool isPlaying
        {
            get { return mPlaying; }
        }

        public void Play()
        {
            // Only sets a flag that stays true until Stop, unlike Unity, where isPlaying turns
            // false once a non-looping clip ends.
            mPlaying = true;
        }

        public void Stop()
        {
            mPlaying = false;
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class ExecuteInEditMode : Attribute
    {
    }
}
