// Stand-in of the Unity engine: objects, components, behaviours, coroutines and the frame loop.
// It runs the scripts for real, one frame at a time, as the host asks; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>
        /// A destroyed object compares equal to null, as in the engine.
        /// </summary>
        public static bool operator ==(Object a, Object b) =>
            a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Copies the object and its components under parent, fresh for Awake and Start.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            foreach (var component in original.components.Skip(1))
            {
                copy.components.Add(component.Copy(copy));
            }
            return copy;
        }

        /// <summary>
        /// The object and its children get no further call; they leave the world at the frame's end.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is null) return;
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                gameObject.components.ForEach(component => component.destroyed = true);
                gameObject.transform.children.ForEach(child => Destroy(child.gameObject));
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (target is GameObject gameObject) gameObject.kept = true;
        }

        /// <summary>
        /// The active ones, in the order they were made.
        /// </summary>
        public static T[] FindObjectsByType<T>() where T : Object =>
            Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy)
                .SelectMany(o => o.components).OfType<T>().ToArray();

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;

        internal Component Copy(GameObject owner)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            if (copy is MonoBehaviour behaviour) behaviour.awoken = behaviour.started = false;
            return copy;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// A child is active only while its parents are.
        /// </summary>
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    /// <summary>
    /// No rotation or scale: the position is the parent's plus localPosition; up and right are the world axes.
    /// </summary>
    public class Transform : Component, IEnumerable<Transform>
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 up => new Vector3(0, 1, 0);
        public Vector3 right => new Vector3(1, 0, 0);
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform is null ? value : value - parentTransform.position;
        }

        public IEnumerator<Transform> GetEnumerator() => children.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        /// <summary>
        /// Runs the routine at once up to its first yield.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step()) Engine.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;

        /// <summary>
        /// Calls a message such as Start by name, private or not, as the engine does.
        /// </summary>
        internal void Send(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    public abstract class YieldInstruction
    {
        internal abstract bool Done();
    }

    /// <summary>
    /// Counts scaled time, so a timeScale of 0 holds it.
    /// </summary>
    public class WaitForSeconds : YieldInstruction
    {
        private float left;
        public WaitForSeconds(float seconds) => left = seconds;
        internal override bool Done() => (left -= Time.deltaTime) <= 0;
    }

    public class WaitUntil : YieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        internal override bool Done() => predicate();
    }

    public class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly int born = Engine.frame;
        internal bool done;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready => waitingFor is not YieldInstruction instruction || instruction.Done();

        /// <summary>
        /// Runs to the next yield; a yielded IEnumerator runs to its end first. False once finished.
        /// </summary>
        internal bool Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext()) stack.Pop();
                else if (top.Current is IEnumerator inner) stack.Push(inner);
                else
                {
                    waitingFor = top.Current;
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The host's side of the stand-in: the world, the keys and the frames.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        internal static int frame;
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// The key is down in the next frame only.
        /// </summary>
        public static void Press(KeyCode key) => pressed.Add(key);

        public static void Frame(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            (down, pressed) = (pressed, new HashSet<KeyCode>());
            foreach (var behaviour in Behaviours().Where(b => !b.awoken))
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            foreach (var behaviour in Behaviours().Where(b => b.awoken && !b.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var behaviour in Behaviours().Where(b => b.started)) behaviour.Send("Update");
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.owner.destroyed) coroutine.done = true;
                else if (!coroutine.done && coroutine.born < frame && coroutine.Ready && !coroutine.Step()) coroutine.done = true;
            }
            coroutines.RemoveAll(c => c.done);
            Triggers();
            Sweep();
            SceneManager.LoadPending();
            down.Clear();
        }

        /// <summary>
        /// Empties the world for a new start.
        /// </summary>
        public static void Reset()
        {
            objects.ForEach(Object.Destroy);
            objects.Clear();
            coroutines.Clear();
            pressed.Clear();
            touching.Clear();
            SceneManager.pending = null;
            Time.timeScale = 1;
        }

        internal static void Sweep()
        {
            objects.Where(o => o.destroyed).ToList().ForEach(o => o.transform.parent = null);
            objects.RemoveAll(o => o.destroyed);
        }

        /// <summary>
        /// Checked when reached, so one destroyed earlier in the same pass gets no call.
        /// </summary>
        private static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>().ToList())
                .Where(b => !b.destroyed && b.gameObject.activeInHierarchy);

        /// <summary>
        /// A trigger's scripts hear of each collider whose box starts to overlap its own, when one of
        /// the two has a Rigidbody on its object or a parent.
        /// </summary>
        private static void Triggers()
        {
            Collider[] colliders = Object.FindObjectsByType<Collider>();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (var other in colliders)
                {
                    if (other != trigger && (trigger.HasBody || other.HasBody) && trigger.Overlaps(other)) now.Add((trigger, other));
                }
            }
            foreach (var (trigger, other) in now.Except(touching).ToList())
            {
                if (trigger.destroyed || other.destroyed) continue;
                foreach (var behaviour in trigger.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    behaviour.Send("OnTriggerEnter", other);
                }
            }
            touching = now;
        }
    }
}
