// Stand-in for UnityEngine's ParticleSystem, SpriteRenderer, Material, Shader, AnimationCurve and
// Gradient as plain state; nothing renders. A particle system emits from Play for main.duration
// (for ever when looping) in scaled loop time, and its particles live main.startLifetime after
// they are emitted.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    /// <summary>
    /// Only emission and lifetime times are kept and no particles are simulated, so Unity members
    /// such as particleCount, Pause and the emission module have no counterpart here.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float duration = 5f;
        [SerializeField] private float startLifetime = 5f;
        [SerializeField] private bool looping = true;

        /// <summary>Game time emission started and stops (Infinity while looping); -1 when never played.</summary>
        [SerializeField] private float emitStart = -1f;
        [SerializeField] private float emitEnd = -1f;

        /// <summary>Game time the last emitted particle dies.</summary>
        [SerializeField] private float aliveEnd = -1f;

        /// <summary>
        /// Unlike Unity's main module, this one has no setters: duration and startLifetime can only
        /// be read, and a system's timing comes from its serialized fields.
        /// </summary>
        public MainModule main => new MainModule(this);

        /// <summary>True from Play until Stop, or until a finished system's last particle dies.</summary>
        public bool isPlaying => this.emitStart >= 0f && Time.time < this.aliveEnd;

        public void Play(bool withChildren = true) => this.Each(withChildren, p =>
        {
            if (!p.isPlaying)
            {
                p.emitStart = Time.time;
                p.emitEnd = p.looping ? float.PositiveInfinity : Time.time + p.duration;
                p.aliveEnd = p.emitEnd + p.startLifetime;
            }
        });

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) => this.Each(withChildren, p =>
        {
            p.emitEnd = Mathf.Min(p.emitEnd, Time.time);
            p.aliveEnd = stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear ? Time.time : Mathf.Min(p.aliveEnd, Time.time + p.startLifetime);
            p.emitStart = -1f;
        });

        /// <summary>Removes the live particles; emission goes on.</summary>
        public void Clear(bool withChildren = true) => this.Each(withChildren, p =>
            p.aliveEnd = Time.time < p.emitEnd ? p.emitEnd + p.startLifetime : Mathf.Min(p.aliveEnd, Time.time));

        /// <summary>True while emitting or while emitted particles live.</summary>
        public bool IsAlive(bool withChildren = true)
        {
            var alive = false;
            this.Each(withChildren, p => alive |= Time.time < p.aliveEnd);
            return alive;
        }

        private void Each(bool withChildren, Action<ParticleSystem> action)
        {
            foreach (var system in withChildren ? this.GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                action(system);
            }
        }

        public readonly struct MainModule
        {
            private readonly ParticleSystem system;

            public MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration => this.system.duration;
            public MinMaxCurve startLifetime => new MinMaxCurve(this.system.startLifetime);
        }

        /// <summary>
        /// Holds only constantMax; Unity's MinMaxCurve also has a mode, constantMin and curves, so
        /// random or curve-driven lifetimes cannot be expressed here.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                this.constantMax = constant;
            }
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>The same id for the same property name, for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out var id))
                {
                    // Ids count up from 1 in the order names are first asked for, so a given
                    // name's id depends on call order; Unity assigns its own ids, which are not
                    // numbered this way.
                    id = ids.Count + 1;
                    ids[name] = id;
                }
                return id;
            }
        }
    }

    /// <summary>Shader properties by id; floats are kept as the x of a vector.</summary>
    public class Material : Object
    {
        private Dictionary<int, Vector4> values = new Dictionary<int, Vector4>();

        public void SetFloat(int nameID, float value) => this.values[nameID] = new Vector4(value, 0f, 0f, 0f);

        public float GetFloat(int nameID) => this.values.TryGetValue(nameID, out var v) ? v.x : 0f;

        public void SetVector(int nameID, Vector4 value) => this.values[nameID] = value;

        internal override Object CloneForInstantiate()
        {
            var copy = (Material)base.CloneForInstantiate();
            copy.values = new Dictionary<int, Vector4>(this.values);
            return copy;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>Keys joined by cubic Hermite segments; before the first and after the last key the curve holds.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

        public float Evaluate(float time)
        {
            if (this.keys == null || this.keys.Length == 0)
            {
                return 0f;
            }
            var last = this.keys.Length - 1;
            if (time <= this.keys[0].time || last == 0)
            {
                return this.keys[0].value;
            }
            if (time >= this.keys[last].time)
            {
                return this.keys[last].value;
            }
            var i = 1;
            while (this.keys[i].time < time)
            {
                i++;
            }
            Keyframe a = this.keys[i - 1], b = this.keys[i];
            var dt = b.time - a.time;
            var s = (time - a.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>Colour and alpha keys blended linearly; a new gradient is plain white.</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            var color = Blend(this.colorKeys, k => k.time, (a, b, t) => Color.Lerp(a.color, b.color, t), time);
            color.a = Blend(this.alphaKeys, k => k.time, (a, b, t) => Mathf.Lerp(a.alpha, b.alpha, t), time);
            return color;
        }

        private static TValue Blend<TKey, TValue>(TKey[] keys, Func<TKey, float> timeOf, Func<TKey, TKey, float, TValue> lerp, float time)
        {
            var i = 0;
            while (i < keys.Length - 1 && timeOf(keys[i + 1]) < time)
            {
                i++;
            }
            var next = Math.Min(i + 1, keys.Length - 1);
            var span = timeOf(keys[next]) - timeOf(keys[i]);
            return lerp(keys[i], keys[next], span > 0f ? (time - timeOf(keys[i])) / span : 0f);
        }
    }
}
