// Stand-in for UnityEngine's ParticleSystem (not Unity): play state, module settings and a plain particle count over game time.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Imitates a particle system component: all settings live in one Data object that the module
    /// structs read and write, and a per-frame tick from the media clock advances a plain list of
    /// particles by game time scaled by simulationSpeed. Play, Stop, Pause and Clear act on this
    /// system and, by default, on every particle system below it. Activation edges start
    /// playOnAwake systems, and once a stopped system has no particles left its stop action runs.
    /// </summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component, IMediaTickable
    {
        // ---- value types ----

        [Serializable]
        public struct MinMaxCurve
        {
            ParticleSystemCurveMode m_Mode;
            float m_CurveMultiplier;
            AnimationCurve m_CurveMin;
            AnimationCurve m_CurveMax;
            float m_ConstantMin;
            float m_ConstantMax;

            public MinMaxCurve(float constant)
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_CurveMultiplier = 0f;
                m_CurveMin = null;
                m_CurveMax = null;
                m_ConstantMin = 0f;
                m_ConstantMax = constant;
            }

            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
            public float curveMultiplier { get => m_CurveMultiplier; set => m_CurveMultiplier = value; }
            public AnimationCurve curveMax { get => m_CurveMax; set => m_CurveMax = value; }
            public AnimationCurve curveMin { get => m_CurveMin; set => m_CurveMin = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
            // The single constant and the single curve are the "max" ones.
            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }
            public AnimationCurve curve { get => m_CurveMax; set => m_CurveMax = value; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);

            // The value at t (0..1 of the system's duration); two values give their middle.
            internal float Value(float t)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Curve:
                        return m_CurveMax != null ? m_CurveMax.Evaluate(t) * m_CurveMultiplier : 0f;
                    case ParticleSystemCurveMode.TwoCurves:
                        float a = m_CurveMin != null ? m_CurveMin.Evaluate(t) : 0f;
                        float b = m_CurveMax != null ? m_CurveMax.Evaluate(t) : 0f;
                        return (a + b) * 0.5f * m_CurveMultiplier;
                    case ParticleSystemCurveMode.TwoConstants:
                        return (m_ConstantMin + m_ConstantMax) * 0.5f;
                    default:
                        return m_ConstantMax;
                }
            }

            // The "...Multiplier" shortcut: the constant for constant modes, the curve scale otherwise.
            internal float Multiplier
            {
                get => m_Mode == ParticleSystemCurveMode.Constant || m_Mode == ParticleSystemCurveMode.TwoConstants
                    ? m_ConstantMax : m_CurveMultiplier;
                set
                {
                    if (m_Mode == ParticleSystemCurveMode.Constant)
                        m_ConstantMax = value;
                    else if (m_Mode == ParticleSystemCurveMode.TwoConstants)
                    {
                        float scale = m_ConstantMax != 0f ? value / m_ConstantMax : 0f;
                        m_ConstantMin *= scale;
                        m_ConstantMax = value;
                    }
                    else
                        m_CurveMultiplier = value;
                }
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            ParticleSystemGradientMode m_Mode;
            Gradient m_GradientMin;
            Gradient m_GradientMax;
            Color m_ColorMin;
            Color m_ColorMax;

            public MinMaxGradient(Color color)
            {
                m_Mode = ParticleSystemGradientMode.Color;
                m_GradientMin = null;
                m_GradientMax = null;
                m_ColorMin = Color.black;
                m_ColorMax = color;
            }

            public ParticleSystemGradientMode mode { get => m_Mode; set => m_Mode = value; }
            public Gradient gradientMax { get => m_GradientMax; set => m_GradientMax = value; }
            public Gradient gradientMin { get => m_GradientMin; set => m_GradientMin = value; }
            public Color colorMax { get => m_ColorMax; set => m_ColorMax = value; }
            public Color colorMin { get => m_ColorMin; set => m_ColorMin = value; }
            // The single color and the single gradient are the "max" ones.
            public Color color { get => m_ColorMax; set => m_ColorMax = value; }
            public Gradient gradient { get => m_GradientMax; set => m_GradientMax = value; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }

            // No size-over-lifetime here: the size a particle was born with.
            public float GetCurrentSize(ParticleSystem system) => startSize;
        }

        // ---- module settings (one object per system; the module structs write through to it) ----

        internal sealed class Data
        {
            // main
            public float duration = 5f;
            public bool loop = true;
            public bool prewarm;
            public MinMaxCurve startDelay = 0f;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public bool startSize3D;
            public MinMaxCurve startSize = 1f;
            public MinMaxCurve startSizeX = 1f;
            public MinMaxCurve startSizeY = 1f;
            public MinMaxCurve startSizeZ = 1f;
            public bool startRotation3D;
            public MinMaxCurve startRotation = 0f;
            public MinMaxCurve startRotationX = 0f;
            public MinMaxCurve startRotationY = 0f;
            public MinMaxCurve startRotationZ = 0f;
            public float randomizeRotationDirection;
            public MinMaxGradient startColor = new MinMaxGradient(Color.white);
            public MinMaxCurve gravityModifier = 0f;
            public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
            public Transform customSimulationSpace;
            public float simulationSpeed = 1f;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public bool playOnAwake = true;
            public int maxParticles = 1000;
            public ParticleSystemStopAction stopAction = ParticleSystemStopAction.None;
            // emission
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
            // shape
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f;
            public float angle = 25f;
            public float arc = 360f;
            public Vector3 shapePosition;
            public Vector3 shapeRotation;
            public Vector3 shapeScale = Vector3.one;
            // sub-emitters
            public bool subEmittersEnabled;
            public List<ParticleSystem> subEmitterSystems = new List<ParticleSystem>();

            // A copy for a clone; references into the original hierarchy go through remap.
            internal Data Copy(Func<object, object> remap)
            {
                var c = (Data)MemberwiseClone();
                c.customSimulationSpace = customSimulationSpace != null ? remap(customSimulationSpace) as Transform : null;
                c.subEmitterSystems = new List<ParticleSystem>();
                foreach (var ps in subEmitterSystems)
                    c.subEmitterSystems.Add(ps != null ? remap(ps) as ParticleSystem : null);
                return c;
            }
        }

        public struct MainModule
        {
            Data d;
            internal MainModule(Data data) { d = data; }
            // A module made with `new` keeps its own settings.
            Data D => d ?? (d = new Data());

            public float duration { get => D.duration; set => D.duration = value; }
            public bool loop { get => D.loop; set => D.loop = value; }
            public bool prewarm { get => D.prewarm; set => D.prewarm = value; }
            public MinMaxCurve startDelay { get => D.startDelay; set => D.startDelay = value; }
            public float startDelayMultiplier { get => D.startDelay.Multiplier; set => D.startDelay.Multiplier = value; }
            public MinMaxCurve startLifetime { get => D.startLifetime; set => D.startLifetime = value; }
            public float startLifetimeMultiplier { get => D.startLifetime.Multiplier; set => D.startLifetime.Multiplier = value; }
            public MinMaxCurve startSpeed { get => D.startSpeed; set => D.startSpeed = value; }
            public float startSpeedMultiplier { get => D.startSpeed.Multiplier; set => D.startSpeed.Multiplier = value; }
            public bool startSize3D { get => D.startSize3D; set => D.startSize3D = value; }
            public MinMaxCurve startSize { get => D.startSize; set => D.startSize = value; }
            public float startSizeMultiplier { get => D.startSize.Multiplier; set => D.startSize.Multiplier = value; }
            public MinMaxCurve startSizeX { get => D.startSizeX; set => D.startSizeX = value; }
            public float startSizeXMultiplier { get => D.startSizeX.Multiplier; set => D.startSizeX.Multiplier = value; }
            public MinMaxCurve startSizeY { get => D.startSizeY; set => D.startSizeY = value; }
            public float startSizeYMultiplier { get => D.startSizeY.Multiplier; set => D.startSizeY.Multiplier = value; }
            public MinMaxCurve startSizeZ { get => D.startSizeZ; set => D.startSizeZ = value; }
            public float startSizeZMultiplier { get => D.startSizeZ.Multiplier; set => D.startSizeZ.Multiplier = value; }
            public bool startRotation3D { get => D.startRotation3D; set => D.startRotation3D = value; }
            public MinMaxCurve startRotation { get => D.startRotation; set => D.startRotation = value; }
            public float startRotationMultiplier { get => D.startRotation.Multiplier; set => D.startRotation.Multiplier = value; }
            public MinMaxCurve startRotationX { get => D.startRotationX; set => D.startRotationX = value; }
            public float startRotationXMultiplier { get => D.startRotationX.Multiplier; set => D.startRotationX.Multiplier = value; }
            public MinMaxCurve startRotationY { get => D.startRotationY; set => D.startRotationY = value; }
            public float startRotationYMultiplier { get => D.startRotationY.Multiplier; set => D.startRotationY.Multiplier = value; }
            public MinMaxCurve startRotationZ { get => D.startRotationZ; set => D.startRotationZ = value; }
            public float startRotationZMultiplier { get => D.startRotationZ.Multiplier; set => D.startRotationZ.Multiplier = value; }
            public float randomizeRotationDirection { get => D.randomizeRotationDirection; set => D.randomizeRotationDirection = value; }
            public MinMaxGradient startColor { get => D.startColor; set => D.startColor = value; }
            public MinMaxCurve gravityModifier { get => D.gravityModifier; set => D.gravityModifier = value; }
            public float gravityModifierMultiplier { get => D.gravityModifier.Multiplier; set => D.gravityModifier.Multiplier = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => D.simulationSpace; set => D.simulationSpace = value; }
            public Transform customSimulationSpace { get => D.customSimulationSpace; set => D.customSimulationSpace = value; }
            public float simulationSpeed { get => D.simulationSpeed; set => D.simulationSpeed = value; }
            public ParticleSystemScalingMode scalingMode { get => D.scalingMode; set => D.scalingMode = value; }
            public bool playOnAwake { get => D.playOnAwake; set => D.playOnAwake = value; }
            public int maxParticles { get => D.maxParticles; set => D.maxParticles = value; }
            public ParticleSystemStopAction stopAction { get => D.stopAction; set => D.stopAction = value; }
        }

        public struct EmissionModule
        {
            Data d;
            internal EmissionModule(Data data) { d = data; }
            Data D => d ?? (d = new Data());

            public bool enabled { get => D.emissionEnabled; set => D.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => D.rateOverTime; set => D.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => D.rateOverTime.Multiplier; set => D.rateOverTime.Multiplier = value; }
        }

        public struct ShapeModule
        {
            Data d;
            internal ShapeModule(Data data) { d = data; }
            Data D => d ?? (d = new Data());

            public bool enabled { get => D.shapeEnabled; set => D.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => D.shapeType; set => D.shapeType = value; }
            public float radius { get => D.radius; set => D.radius = value; }
            public float angle { get => D.angle; set => D.angle = value; }
            public float arc { get => D.arc; set => D.arc = value; }
            public Vector3 position { get => D.shapePosition; set => D.shapePosition = value; }
            public Vector3 rotation { get => D.shapeRotation; set => D.shapeRotation = value; }
            public Vector3 scale { get => D.shapeScale; set => D.shapeScale = value; }
        }

        public struct SubEmittersModule
        {
            Data d;
            internal SubEmittersModule(Data data) { d = data; }
            Data D => d ?? (d = new Data());

            public bool enabled { get => D.subEmittersEnabled; set => D.subEmittersEnabled = value; }
            public int subEmittersCount => D.subEmitterSystems.Count;

            public ParticleSystem GetSubEmitterSystem(int index)
            {
                var list = D.subEmitterSystems;
                return index >= 0 && index < list.Count ? list[index] : null;
            }

            // Replaces the system at index; index == subEmittersCount appends one.
            public void SetSubEmitterSystem(int index, ParticleSystem subEmitter)
            {
                var list = D.subEmitterSystems;
                if (index == list.Count)
                    list.Add(subEmitter);
                else if (index >= 0 && index < list.Count)
                    list[index] = subEmitter;
                else
                    throw new ArgumentOutOfRangeException(nameof(index));
            }
        }

        // ---- the system ----

        enum PlayState { Stopped, Playing, Paused }

        Data m_Data = new Data();
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;

        [NonSerialized] PlayState state = PlayState.Stopped;
        [NonSerialized] bool emitting;
        [NonSerialized] float playTime;         // seconds into the duration
        [NonSerialized] float delayLeft;        // start delay still to run
        [NonSerialized] float emitCarry;        // fraction of a particle owed by the rate
        [NonSerialized] bool stopPending;       // the stop action is owed once the particles are gone
        [NonSerialized] List<Particle> particles = new List<Particle>();
        [NonSerialized] float stamp;
        [NonSerialized] bool lastActive;

        Data data => m_Data ?? (m_Data = new Data());

        public MainModule main => new MainModule(data);
        public EmissionModule emission => new EmissionModule(data);
        public ShapeModule shape => new ShapeModule(data);
        public SubEmittersModule subEmitters => new SubEmittersModule(data);

        public bool isPlaying { get { CheckActive(); return state == PlayState.Playing; } }
        public bool isPaused { get { CheckActive(); return state == PlayState.Paused; } }
        public bool isStopped { get { CheckActive(); return state == PlayState.Stopped; } }
        public bool isEmitting { get { CheckActive(); return state == PlayState.Playing && emitting; } }
        public int particleCount => particles.Count;

        public float time
        {
            get => playTime;
            set => playTime = Math.Max(0f, value);
        }

        // Older shortcuts onto the modules.
        public float startSize
        {
            get => data.startSize.constant;
            set => data.startSize = value;
        }

        public Color startColor
        {
            get => data.startColor.color;
            set => data.startColor = value;
        }

        public bool enableEmission
        {
            get => data.emissionEnabled;
            set => data.emissionEnabled = value;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
                ps.PlayOne();
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Family(withChildren))
                ps.StopOne(stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear);
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.CheckActive();
                if (ps.state == PlayState.Playing)
                    ps.state = PlayState.Paused;
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.CheckActive();
                ps.particles.Clear();
                ps.emitCarry = 0f;
            }
        }

        // Adds count particles at once, playing or not.
        public void Emit(int count)
        {
            CheckActive();
            EmitNow(count);
        }

        public int GetParticles(Particle[] particles)
        {
            CheckActive();
            if (particles == null)
                return 0;
            int n = Math.Min(particles.Length, this.particles.Count);
            for (int i = 0; i < n; i++)
                particles[i] = this.particles[i];
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            this.particles.Clear();
            if (particles == null)
                return;
            int n = Math.Min(Math.Min(size, particles.Length), data.maxParticles);
            for (int i = 0; i < n; i++)
                if (particles[i].remainingLifetime > 0f)
                    this.particles.Add(particles[i]);
        }

        // This system and, when asked, every system below it.
        ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        void PlayOne()
        {
            CheckActive();
            if (!Live)
                return;
            if (state == PlayState.Paused)
            {
                state = PlayState.Playing;
                return;
            }
            if (state == PlayState.Playing)
                return;
            // prewarm is stored but never applied here, so a prewarmed looping system starts from
            // time zero, unlike Unity, where it starts as if one full loop had already run.
            state = PlayState.Playing;
            emitting = true;
            stopPending = false;
            playTime = 0f;
            emitCarry = 0f;
            delayLeft = Math.Max(0f, data.startDelay.Value(0f));
            stamp = Time.time;
        }

        void StopOne(bool clear)
        {
            CheckActive();
            if (clear)
            {
                particles.Clear();
                emitCarry = 0f;
            }
            if (state == PlayState.Stopped)
                return;
            state = PlayState.Stopped;
            emitting = false;
            playTime = 0f;
            stopPending = true;
        }

        void EmitNow(int count)
        {
            var d = data;
            float t = d.duration > 0f ? playTime / d.duration : 0f;
            // All particles from one call share a single spawn point and zero velocity, and take
            // the single start color even in gradient modes; startSpeed and the shape module are
            // ignored. Unity instead spreads particles over the shape, gives them the start speed
            // and picks values between the two ends of a range.
            var p = new Particle
            {
                position = SpawnPoint(),
                velocity = Vector3.zero,
                startSize = d.startSize.Value(t),
                startColor = d.startColor.color,
            };
            float life = d.startLifetime.Value(t);
            p.startLifetime = life;
            p.remainingLifetime = life;
            for (int i = 0; i < count && particles.Count < d.maxParticles; i++)
                particles.Add(p);
        }

        // Where a particle is born, in the system's simulation space.
        Vector3 SpawnPoint()
        {
            var d = data;
            switch (d.simulationSpace)
            {
                case ParticleSystemSimulationSpace.World:
                    return transform.position;
                case ParticleSystemSimulationSpace.Custom:
                    return d.customSimulationSpace != null
                        ? d.customSimulationSpace.InverseTransformPoint(transform.position) : transform.position;
                default:
                    return Vector3.zero;
            }
        }

        // Runs dt seconds of simulation: particles age and die, the rate emits, a one-shot system ends.
        void Step(float dt)
        {
            var d = data;
            // Particles move only by their own velocity here; gravityModifier is stored but not
            // applied, unlike Unity, where it pulls particles down over time.
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                var p = particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f)
                    particles.RemoveAt(i);
                else
                {
                    p.position += p.velocity * dt;
                    particles[i] = p;
                }
            }

            if (state == PlayState.Playing)
            {
                float run = dt;
                if (delayLeft > 0f)
                {
                    float used = Math.Min(delayLeft, run);
                    delayLeft -= used;
                    run -= used;
                }
                if (run > 0f && emitting)
                {
                    float window = d.loop ? run : Math.Max(0f, Math.Min(run, d.duration - playTime));
                    if (d.emissionEnabled && window > 0f)
                    {
                        float t = d.duration > 0f ? playTime / d.duration : 0f;
                        emitCarry += Math.Max(0f, d.rateOverTime.Value(t)) * window;
                        int n = (int)emitCarry;
                        emitCarry -= n;
                        EmitNow(n);
                    }
                    playTime += run;
                    if (d.loop)
                    {
                        if (d.duration > 0f)
                            playTime %= d.duration;
                    }
                    else if (playTime >= d.duration)
                    {
                        playTime = d.duration;
                        emitting = false;
                    }
                }
                // A one-shot system that has emitted all and whose particles are gone stops by itself.
                if (!emitting && particles.Count == 0)
                {
                    state = PlayState.Stopped;
                    stopPending = true;
                }
            }

            if (state == PlayState.Stopped && stopPending && particles.Count == 0)
            {
                stopPending = false;
                RunStopAction();
            }
        }

        void RunStopAction()
        {
            switch (data.stopAction)
            {
                case ParticleSystemStopAction.Callback:
                    Host.SendMessageTo(gameObject, "OnParticleSystemStopped", null);
                    break;
                case ParticleSystemStopAction.Disable:
                    gameObject.SetActive(false);
                    break;
                case ParticleSystemStopAction.Destroy:
                    Destroy(gameObject);
                    break;
            }
        }

        bool Live => gameObject.activeInHierarchy && !gameObject.standInAsset;

        // Enable edges: activation plays a playOnAwake system, deactivation stops and clears it.
        // A new system counts as just activated (so it plays on awake like a loaded one).
        void CheckActive()
        {
            bool active = Live;
            if (active == lastActive)
                return;
            lastActive = active;
            if (active)
            {
                stamp = Time.time;
                if (data.playOnAwake)
                    PlayOne();
            }
            else
            {
                particles.Clear();
                state = PlayState.Stopped;
                emitting = false;
                playTime = 0f;
                stopPending = false;
            }
        }

        internal override void StandInAttached()
        {
            lastActive = false;
            stamp = Time.time;
            MediaClock.Add(this);
        }

        internal override void StandInDetached()
        {
            MediaClock.Remove(this);
        }

        internal override void StandInCopyFrom(Component source, Func<object, object> remap)
        {
            base.StandInCopyFrom(source, remap);
            m_Data = ((ParticleSystem)source).data.Copy(remap);
            lastActive = false;
        }

        bool IMediaTickable.MediaTick()
        {
            if (this == null)
                return false;
            CheckActive();
            float now = Time.time;
            float dt = (now - stamp) * data.simulationSpeed;
            stamp = now;
            if (lastActive && state != PlayState.Paused && dt > 0f)
                Step(dt);
            return true;
        }

        internal override string StandInDescribe()
        {
            return isPlaying ? "particles playing" : null;
        }
    }
}
