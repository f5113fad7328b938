// Stand-in for UnityEngine.ParticleSystem and its modules, Particle, EmitParams, MinMaxCurve and MinMaxGradient (Unity's engine is not available here): a state holder whose particles are emitted, age with Time.deltaTime each frame and die after their lifetime. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public sealed class ParticleSystem : Component
    {
        #region Values
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private ParticleSystemCurveMode m_Mode;
            [SerializeField] private float m_ConstantMin, m_ConstantMax, m_CurveMultiplier;
            [SerializeField] private AnimationCurve m_Curve;

            public MinMaxCurve(float constant) : this() { m_ConstantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { m_Mode = ParticleSystemCurveMode.Curve; m_CurveMultiplier = multiplier; m_Curve = curve; }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
            public AnimationCurve curve { get { return m_Curve; } set { m_Curve = value; } }

            public float Evaluate(float time) { return Evaluate(time, 1f); }
            /// <summary>time is the normalized time; lerpFactor picks between the two constants.</summary>
            public float Evaluate(float time, float lerpFactor)
            {
                if (m_Mode == ParticleSystemCurveMode.TwoConstants) return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                // Curve and TwoCurves both use the single curve times the multiplier here; for
                // example, a curve giving 0.5 with multiplier 4 yields 2 in either mode. Unity's
                // TwoCurves mode also holds a lower curve and blends the two by lerpFactor.
                if (m_Mode != ParticleSystemCurveMode.Constant) return m_Curve != null ? m_Curve.Evaluate(time) * m_CurveMultiplier : 0f;
                return m_ConstantMax;
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private ParticleSystemGradientMode m_Mode;
            [SerializeField] private Color m_ColorMin, m_ColorMax;
            [SerializeField] private Gradient m_Gradient;

            public MinMaxGradient(Color color) : this() { m_ColorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; m_ColorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { m_Mode = ParticleSystemGradientMode.Gradient; m_Gradient = gradient; }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
            public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Gradient gradient { get { return m_Gradient; } set { m_Gradient = value; } }

            public Color Evaluate(float time) { return Evaluate(time, 1f); }
            public Color Evaluate(float time, float lerpFactor)
            {
                if (m_Mode == ParticleSystemGradientMode.TwoColors) return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
                // Gradient, TwoGradients and RandomColor all evaluate the one gradient at time
                // here. Unity's TwoGradients mode also holds a lower gradient and blends the two
                // by lerpFactor.
                if (m_Mode != ParticleSystemGradientMode.Color) return m_Gradient != null ? m_Gradient.Evaluate(time) : Color.white;
                return m_ColorMax;
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public struct Particle
        {
            private Vector3 m_Rotation3D, m_StartSize3D;

            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Vector3 rotation3D { get { return m_Rotation3D; } set { m_Rotation3D = value; } }
            public float rotation { get { return m_Rotation3D.z; } set { m_Rotation3D = new Vector3(0f, 0f, value); } }
            public Vector3 startSize3D { get { return m_StartSize3D; } set { m_StartSize3D = value; } }
            public float startSize { get { return m_StartSize3D.x; } set { m_StartSize3D = new Vector3(value, value, value); } }
            public Color32 startColor { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
        }

        /// <summary>What Emit(EmitParams, int) sets on the new particles instead of the system's start values (only what was set).</summary>
        public struct EmitParams
        {
            internal Vector3? m_Position, m_Velocity, m_Rotation3D, m_StartSize3D;
            internal float? m_StartLifetime;
            internal Color32? m_StartColor;

            public Vector3 position { get { return m_Position ?? default; } set { m_Position = value; } }
            public Vector3 velocity { get { return m_Velocity ?? default; } set { m_Velocity = value; } }
            public Vector3 rotation3D { get { return m_Rotation3D ?? default; } set { m_Rotation3D = value; } }
            public Vector3 startSize3D { get { return m_StartSize3D ?? default; } set { m_StartSize3D = value; } }
            public float startLifetime { get { return m_StartLifetime ?? 0f; } set { m_StartLifetime = value; } }
            public Color32 startColor { get { return m_StartColor ?? default; } set { m_StartColor = value; } }
        }
        #endregion

        #region Modules (they write through to the system)
        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = value; } }
            public bool loop { get { return ps.m_Looping; } set { ps.m_Looping = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return ps.m_StartLifetime; } set { ps.m_StartLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.m_StartSpeed; } set { ps.m_StartSpeed = value; } }
            public MinMaxCurve startSize { get { return ps.m_StartSize; } set { ps.m_StartSize = value; } }
            public MinMaxCurve gravityModifier { get { return ps.m_GravityModifier; } set { ps.m_GravityModifier = value; } }
            public MinMaxGradient startColor { get { return ps.m_StartColor; } set { ps.m_StartColor = value; } }
            public int maxParticles { get { return ps.m_MaxParticles; } set { ps.m_MaxParticles = value; } }
            public float simulationSpeed { get { return ps.m_SimulationSpeed; } set { ps.m_SimulationSpeed = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.m_EmissionEnabled; } set { ps.m_EmissionEnabled = value; } }
            /// <summary>Particles a second while the system emits.</summary>
            public MinMaxCurve rateOverTime { get { return ps.m_RateOverTime; } set { ps.m_RateOverTime = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get { return ps.m_ColorOverLifetimeEnabled; } set { ps.m_ColorOverLifetimeEnabled = value; } }
            public MinMaxGradient color { get { return ps.m_ColorOverLifetime; } set { ps.m_ColorOverLifetime = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        #endregion

        [SerializeField] private float m_Duration = 5f;
        [SerializeField] private bool m_Looping = true, m_PlayOnAwake = true, m_EmissionEnabled = true, m_ColorOverLifetimeEnabled;
        [SerializeField] private MinMaxCurve m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f, m_GravityModifier = 0f, m_RateOverTime = 10f;
        [SerializeField] private MinMaxGradient m_StartColor = Color.white, m_ColorOverLifetime = Color.white;
        [SerializeField] private int m_MaxParticles = 1000;
        [SerializeField] private float m_SimulationSpeed = 1f;
        private readonly List<Particle> particles = new List<Particle>();
        private bool playing, emitting, paused;
        private float emissionDue;

        /// <summary>Seconds into the current cycle of duration.</summary>
        public float time { get; set; }
        /// <summary>From Play until stopped and every particle has died.</summary>
        public bool isPlaying { get { return playing && !paused; } }
        public bool isEmitting { get { return emitting && !paused; } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !playing && !paused; } }
        public int particleCount { get { return particles.Count; } }

        /// <summary>Play on awake plays each time the object is activated; deactivating it stops and clears the system.</summary>
        internal override bool EnabledWithObject { get { return true; } }
        private void OnEnable() { if (m_PlayOnAwake) Play(false); }
        private void OnDisable() { Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear); }

        private IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.emitting && !ps.paused) ps.time = 0f;
                ps.playing = ps.emitting = true;
                ps.paused = false;
            }
        }

        public void Stop() { Stop(true); }
        /// <summary>StopEmitting lets the particles live out their lifetime; StopEmittingAndClear removes them too.</summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.emitting = ps.paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.particles.Clear();
                if (ps.particles.Count == 0) ps.playing = false;
            }
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.paused = ps.playing; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.particles.Clear(); }

        public void Emit(int count) { Emit(new EmitParams(), count); }
        /// <summary>Adds count particles at once (up to maxParticles), from the system's start values unless the parameters set them.</summary>
        public void Emit(EmitParams emitParams, int count)
        {
            float t = m_Duration > 0f ? time / m_Duration : 0f;
            for (int i = 0; i < count && particles.Count < m_MaxParticles; i++)
            {
                float lifetime = emitParams.m_StartLifetime ?? m_StartLifetime.Evaluate(t, Random.value);
                // Unless the parameters set them, every particle starts at the origin and moves
                // along +z here. Unity places and aims new particles through the shape module,
                // which is a cone by default.
                particles.Add(new Particle
                {
                    position = emitParams.m_Position ?? Vector3.zero,
                    velocity = emitParams.m_Velocity ?? Vector3.forward * m_StartSpeed.Evaluate(t, Random.value),
                    rotation3D = emitParams.m_Rotation3D ?? Vector3.zero,
                    startSize3D = emitParams.m_StartSize3D ?? Vector3.one * m_StartSize.Evaluate(t, Random.value),
                    startColor = emitParams.m_StartColor ?? (Color32)m_StartColor.Evaluate(t, Random.value),
                    startLifetime = lifetime,
                    remainingLifetime = lifetime,
                });
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, this.particles.Count);
            this.particles.CopyTo(0, particles, 0, count);
            return count;
        }

        public void SetParticles(Particle[] particles) { SetParticles(particles, particles.Length); }
        /// <summary>The system's particles become the first size of the array.</summary>
        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            this.particles.AddRange(particles.Take(Math.Min(size, m_MaxParticles)));
        }

        /// <summary>One frame: particles age and move (gravity scaled by gravityModifier), die at the end of their lifetime; an emitting system emits
        /// rateOverTime a second and stops emitting after duration unless it loops.</summary>
        private void Step(float dt)
        {
            if (paused) return;
            dt *= m_SimulationSpeed;
            float t = m_Duration > 0f ? time / m_Duration : 0f;
            // Gravity here is a fixed -9.81 on y, so for example a gravityModifier of 0.5 gives
            // (0, -4.905, 0). Unity scales Physics.gravity instead, so a changed physics gravity
            // is not followed here.
            Vector3 gravity = new Vector3(0f, -9.81f, 0f) * m_GravityModifier.Evaluate(t);
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle p = particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { particles.RemoveAt(i); continue; }
                p.velocity += gravity * dt;
                p.position += p.velocity * dt;
                particles[i] = p;
            }
            if (emitting)
            {
                time += dt;
                if (m_EmissionEnabled)
                {
                    emissionDue += m_RateOverTime.Evaluate(t, Random.value) * dt;
                    int due = (int)emissionDue;
                    emissionDue -= due;
                    Emit(due);
                }
                if (time >= m_Duration)
                {
                    if (m_Looping) time -= m_Duration;
                    else emitting = false;
                }
            }
            if (!emitting && particles.Count == 0) playing = false;
        }

        /// <summary>Run by the frame loop between Update and LateUpdate: every particle system of an active object steps by Time.deltaTime.</summary>
        internal static void StepAll()
        {
            foreach (ParticleSystem ps in FindObjectsOfType<ParticleSystem>()) ps.Step(Time.deltaTime);
        }
    }
}
