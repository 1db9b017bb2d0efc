// Stand-in for UnityEngine.Random, Bounds, Ray, LayerMask, AnimationCurve and Keyframe (Unity 4 API shape), written from their callers in this project.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {

    // Seeded anew at each launch, as Unity's.
    public sealed class Random {
        /// <summary>
        /// Nothing here exposes a seed, unlike Unity's Random.seed, so a sequence of values cannot
        /// be replayed by seeding.
        /// </summary>
        static System.Random s_Rng = new System.Random(Environment.TickCount);

        // In [0, 1], both ends included, as Unity's.
        public static float value { get { return s_Rng.Next(0, 0x1000001) / (float)0x1000000; } }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max excluded (min when they are equal).
        public static int Range(int min, int max) {
            if (min < max) return min + s_Rng.Next(max - min);
            if (min > max) return min - s_Rng.Next(min - max);
            return min;
        }
    }

    public struct Bounds {
        Vector3 m_Center, m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
        public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
        public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max) {
            m_Extents = (max - min) * 0.5f;
            m_Center = min + m_Extents;
        }

        public void Encapsulate(Vector3 point) {
            Vector3 lo = min, hi = max;
            SetMinMax(new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z)),
                new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z)));
        }

        public override string ToString() {
            return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }

    public struct Ray {
        Vector3 m_Origin, m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", m_Origin, m_Direction); }
    }

    public struct LayerMask {
        // The project's layer table: Unity's built-in layers, then the names the game asks for.
        static readonly string[] s_Names = {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Vehicles", "Checkpoint", "Indicators", "AirPlay", "SideWalk", "SmoothCollision", "Customizer",
        };

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        // -1 for a name that is not a layer, as Unity.
        public static int NameToLayer(string layerName) {
            // Looks only in the fixed table above, while Unity reads the layer names from the
            // project's Tags and Layers settings, so a layer added there must also be added to the
            // table.
            for (int i = 0; i < s_Names.Length; i++) if (s_Names[i] != null && s_Names[i] == layerName) return i;
            return -1;
        }
    }

    public struct Keyframe {
        float m_Time, m_Value, m_InTangent, m_OutTangent;

        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    public class AnimationCurve {
        Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public AnimationCurve() { m_Keys = new Keyframe[0]; }

        // A copy of the keys, in time order.
        public Keyframe[] keys {
            get { return (Keyframe[])m_Keys.Clone(); }
            set {
                List<Keyframe> list = new List<Keyframe>(value ?? new Keyframe[0]);
                list.Sort((p, q) => p.time.CompareTo(q.time));
                m_Keys = list.ToArray();
            }
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        // Clamped outside the keys; cubic Hermite between two keys from their tangents.
        public float Evaluate(float time) {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 0;
            while (i < n - 2 && time >= m_Keys[i + 1].time) i++;
            Keyframe k0 = m_Keys[i], k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
        }
    }
}
