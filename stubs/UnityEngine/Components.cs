// Stand-in for Unity's GameObject, Component, MonoBehaviour, Transform and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal readonly Machine Machine;

        public GameObject(string name = "New Game Object") : this(name, Machine.Current)
        {
        }

        internal GameObject(string name, Machine machine)
        {
            this.name = name;
            // Without a current Machine this throws, while Unity puts a new GameObject into the
            // active scene.
            Machine = machine ?? throw new InvalidOperationException("No machine is running.");
            Machine.Live.Add(this);
            transform = (Transform) Attach(new Transform());
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy =>
            activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
            return component;
        }

        internal void SetActiveQuietly(bool value)
        {
            activeSelf = value;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            foreach (var component in GetComponentsInChildren<Component>(true))
                component.Refresh();
        }

        public Component AddComponent(Type type)
        {
            var component = Attach((Component) Activator.CreateInstance(type, true));
            if (Machine.Pending != null)
                Machine.Pending.Add(component);
            else
                component.Refresh();
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T) AddComponent(typeof(T));
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(Components.OfType<T>());
            foreach (var child in transform.Children)
                child.gameObject.Collect(found, includeInactive);
        }

        /// <summary>
        /// A method that no component has is skipped silently here. Unity's default RequireReceiver
        /// option logs an error instead.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in Components.ToList())
                if (value == null)
                    Machine.Call(component, methodName);
                else
                    Machine.Call(component, methodName, value);
        }

        internal void DestroyNow()
        {
            if (Destroyed)
                return;
            foreach (var child in transform.Children.ToList())
                child.gameObject.DestroyNow();
            foreach (var component in Components.ToList())
                component.DestroyNow();
            Destroyed = true;
            transform.SetParent(null, false);
            Machine.Live.Remove(this);
        }
    }

    public class Component : Object
    {
        internal static bool Holding;
        internal bool Awoken;
        internal bool Started;
        private bool _onEnabled;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        internal virtual bool IsRunning => gameObject.activeInHierarchy;
        internal bool IsLive => !Destroyed && IsRunning;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        internal void Refresh()
        {
            if (Holding || Destroyed || gameObject.Machine.Pending != null)
                return;
            if (gameObject.activeInHierarchy && !Awoken)
            {
                Awoken = true;
                Machine.Call(this, "Awake");
            }

            if (IsRunning && !_onEnabled && !Destroyed)
            {
                _onEnabled = true;
                Machine.Call(this, "OnEnable");
            }
            else if (!IsRunning && _onEnabled)
            {
                _onEnabled = false;
                Machine.Call(this, "OnDisable");
            }
        }

        internal void DestroyNow()
        {
            if (_onEnabled)
                Machine.Call(this, "OnDisable");
            if (Awoken)
                Machine.Call(this, "OnDestroy");
            _onEnabled = false;
            Destroyed = true;
            gameObject.Components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                Refresh();
            }
        }

        public bool isActiveAndEnabled => IsRunning;
        internal override bool IsRunning => _enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// The routine starts even when the GameObject is inactive, while Unity refuses such a
        /// coroutine and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var running = new Routine { Owner = this };
            running.Stack.Push(routine);
            gameObject.Machine.Routines.Add(running);
            running.Advance();
            return new Coroutine { Routine = running };
        }

        public void StopAllCoroutines()
        {
            foreach (var routine in gameObject.Machine.Routines.Where(r => r.Owner == this))
                routine.Done = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal Routine Routine;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    internal sealed class Routine
    {
        public MonoBehaviour Owner;
        public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        public object Wait;
        public int Frame;
        public bool Done;

        public void Advance()
        {
            var stepped = false;
            Machine.Guard(() =>
            {
                Step();
                stepped = true;
            });
            Done |= !stepped;
        }

        private void Step()
        {
            while (!Done)
            {
                if (!Stack.Peek().MoveNext())
                {
                    Stack.Pop();
                    Done = Stack.Count == 0;
                    continue;
                }

                if (Stack.Peek().Current is IEnumerator inner)
                {
                    Stack.Push(inner);
                    continue;
                }

                Wait = Stack.Peek().Current is WaitForSeconds w ? Machine.Time + w.Seconds : Stack.Peek().Current;
                Frame = Machine.FrameCount;
                return;
            }
        }
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        /// <summary>
        /// With worldPositionStays, only position and rotation are restored and localScale is left
        /// as it was. Unity also adjusts the local scale to keep the world scale.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var worldPosition = position;
            var worldRotation = rotation;
            _parent?.Children.Remove(this);
            _parent = newParent;
            _parent?.Children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }

            foreach (var component in GetComponentsInChildren<Component>(true))
                component.Refresh();
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        /// <summary>
        /// The product of all ancestors' scales is applied per axis before the combined rotation.
        /// Where a non-uniformly scaled parent has a rotated child, this gives a different point
        /// from Unity's full matrix.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }
    }
}
