// A plain stand-in for the Unity engine, not Unity itself: only the members that src/ and the example
// call. Engine.Step runs one frame at a fixed step: Start, FixedUpdate, a box-only physics step with
// gravity, landing and trigger messages, Update, then the coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new(0, 0);
        public static Vector2 left => new(-1, 0);
        public static Vector2 right => new(1, 0);
        /// <summary>
        /// A zero vector gives NaN components here. In Unity, normalized returns the zero vector.
        /// </summary>
        public Vector2 normalized => this * (1 / MathF.Sqrt(x * x + y * y));
        public static Vector2 operator *(Vector2 v, float f) => new(v.x * f, v.y * f);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
    }

    public enum CapsuleDirection2D { Vertical, Horizontal }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// This is fixed at 0.02 and cannot be set, unlike Unity. deltaTime equals it as well, so
        /// every frame here is exactly one fixed step.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
        public static float deltaTime => fixedDeltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class Object
    {
        /// <summary>
        /// Only null gives false here. In Unity, a destroyed object also compares as false.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        public string tag = "Untagged";
        public int layer;
        public readonly Transform transform;

        public GameObject()
        {
            Engine.objects.Add(this);
            transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;
    }

    /// <summary>Position in the world, following the parent's when there is one.</summary>
    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;

        public Vector3 position
        {
            get => localPosition + (parent?.position ?? default);
            set => localPosition = value - (parent?.position ?? default);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) => coroutine.done = true;
    }

    public class Coroutine
    {
        private readonly IEnumerator routine;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(IEnumerator routine) { this.routine = routine; }

        // Runs to the next yield: null resumes the next frame, WaitForSeconds after its time.
        internal void Resume()
        {
            done = !routine.MoveNext();
            resumeAt = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public bool simulated = true;
    }

    public class SpriteRenderer : Component
    {
        public bool enabled = true;
        public bool flipX;
    }

    public class Animator : Component
    {
        /// <summary>The parameters given by the scripts, for the host to read.</summary>
        public readonly Dictionary<string, object> parameters = new();
        /// <summary>The length of the current state, set by the host.</summary>
        public float stateLength;

        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        /// <summary>
        /// The layer index is ignored and the host's stateLength is returned. In Unity, the length
        /// comes from the state that is actually playing.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new() { length = stateLength };
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    /// <summary>An axis-aligned box centred on its object's position.</summary>
    public class Collider2D : Component
    {
        public Vector2 size;
        public bool isTrigger;

        internal bool Overlaps(Vector2 center, Vector2 otherSize)
        {
            Vector2 position = transform.position;
            return Math.Abs(position.x - center.x) * 2 < size.x + otherSize.x
                && Math.Abs(position.y - center.y) * 2 < size.y + otherSize.y;
        }
    }

    public static class Physics2D
    {
        // The capsule is tested by its bounding box.
        public static Collider2D OverlapCapsule(Vector2 point, Vector2 size, CapsuleDirection2D direction, float angle, int layerMask) =>
            Engine.Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Overlaps(point, size));
    }

    /// <summary>The engine's loop, which the host runs a frame at a time.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Coroutine> coroutines = new();
        private static readonly HashSet<MonoBehaviour> started = new();
        private static readonly HashSet<(Collider2D, Collider2D)> touching = new();

        /// <summary>Empties the scene and sets the time back to 0.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            started.Clear();
            touching.Clear();
            Time.time = 0;
        }

        internal static IEnumerable<Collider2D> Colliders() => objects.SelectMany(o => o.components.OfType<Collider2D>());

        /// <summary>
        /// FixedUpdate runs exactly once per frame here. Unity may run it zero or several times per
        /// frame.
        /// </summary>
        public static void Step()
        {
            var behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in behaviours.Where(b => b.enabled && started.Add(b))) Send(b, "Start");
            foreach (var b in behaviours.Where(b => b.enabled)) Send(b, "FixedUpdate");
            foreach (var body in objects.SelectMany(o => o.components.OfType<Rigidbody2D>()).Where(b => b.simulated).ToList())
            {
                var box = body.GetComponent<Collider2D>();
                Move(body, box);
                foreach (var trigger in Colliders().Where(c => c.isTrigger && c != box).ToList())
                {
                    bool overlaps = trigger.Overlaps(box.transform.position, box.size);
                    if (overlaps == touching.Contains((box, trigger))) continue;
                    if (overlaps) touching.Add((box, trigger)); else touching.Remove((box, trigger));
                    string message = overlaps ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                    foreach (var b in body.gameObject.components.OfType<MonoBehaviour>()) Send(b, message, trigger);
                    foreach (var b in trigger.gameObject.components.OfType<MonoBehaviour>()) Send(b, message, box);
                }
            }
            foreach (var b in behaviours.Where(b => b.enabled)) Send(b, "Update");
            foreach (var c in coroutines.ToList().Where(c => !c.done && Time.time + 1e-4f >= c.resumeAt)) c.Resume();
            coroutines.RemoveAll(c => c.done);
            Time.time += Time.deltaTime;
        }

        // Gravity, then the position from the velocity; a body falling onto the top of a solid box stops there.
        private static void Move(Rigidbody2D body, Collider2D box)
        {
            Vector2 position = body.transform.position, velocity = body.linearVelocity;
            float bottom = position.y - box.size.y / 2, dt = Time.fixedDeltaTime;
            velocity.y -= 9.81f * dt;
            position = new Vector2(position.x + velocity.x * dt, position.y + velocity.y * dt);
            foreach (var ground in Colliders().Where(c => !c.isTrigger && c != box && c.Overlaps(position, box.size)))
            {
                float top = ground.transform.position.y + ground.size.y / 2;
                // A solid box only stops a body that comes down onto its top. Sideways or from
                // below, the body passes through, where Unity would block it.
                if (velocity.y <= 0 && bottom >= top - 1e-4f)
                {
                    position.y = top + box.size.y / 2;
                    velocity.y = 0;
                }
            }
            body.transform.position = position;
            body.linearVelocity = velocity;
        }

        private static void Send(MonoBehaviour behaviour, string name, params object[] args) =>
            behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float maxValue;
        public float value;
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        public struct CallbackContext
        {
            private readonly object value;
            public bool performed { get; }

            /// <summary>For the host: a context as the Input System hands it to a bound action.</summary>
            public CallbackContext(bool performed, object value = null)
            {
                this.performed = performed;
                this.value = value;
            }

            public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
        }
    }
}
