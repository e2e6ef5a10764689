// Stand-in for the Unity player: each player's machine, its scene and frames, on simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Machine
    {
        public static Machine Current { get; private set; }
        public static readonly List<Machine> All = new List<Machine>();
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        public const float Step = 0.05f;
        public static float Time { get; private set; }
        public static int FrameCount { get; private set; }
        public static event Action Reset;

        public readonly Dictionary<string, object> Prefs = new Dictionary<string, object>();
        public readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        public readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        public System.Random Rng = new System.Random();
        public int TargetFrameRate = -1;
        public string Version = "1.0";
        public string DataPath;
        public object Photon;
        public bool Quit;

        internal readonly List<GameObject> Live = new List<GameObject>();
        internal readonly List<Object> ToDestroy = new List<Object>();
        internal readonly List<Routine> Routines = new List<Routine>();
        internal List<Component> Pending;
        private readonly List<KeyValuePair<int, Action>> _posted = new List<KeyValuePair<int, Action>>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        public Machine(string name)
        {
            Name = name;
            All.Add(this);
        }

        public string Name { get; }
        public int Scene { get; private set; } = -1;

        public IEnumerable<T> FindAll<T>(bool includeInactive = false)
        {
            return Live.ToList().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.Components.OfType<T>()).ToList();
        }

        public static void Clear()
        {
            All.Clear();
            Time = 0;
            FrameCount = 0;
            Current = null;
            Reset?.Invoke();
        }

        public static void Frame()
        {
            FrameCount++;
            Time += Step;
            foreach (var machine in All.ToList())
                if (!machine.Quit)
                    machine.Run(machine.RunFrame);
        }

        public void Run(Action action)
        {
            Run(() =>
            {
                action();
                return 0;
            });
        }

        public T Run<T>(Func<T> func)
        {
            var previous = Current;
            Current = this;
            try
            {
                return func();
            }
            finally
            {
                Current = previous;
            }
        }

        public void Post(Action action)
        {
            _posted.Add(new KeyValuePair<int, Action>(FrameCount, action));
        }

        /// <summary>
        /// The scene is swapped at once, during the call. Unity's SceneManager.LoadScene completes
        /// on the next frame.
        /// </summary>
        public void LoadScene(int index)
        {
            Run(() =>
            {
                foreach (var root in Live.Where(g => g.transform.parent == null).ToList())
                    root.DestroyNow();
                Routines.Clear();
                ToDestroy.Clear();
                Scene = index;
                Pending = new List<Component>();
                try
                {
                    Scenes[index]();
                }
                finally
                {
                    var pending = Pending;
                    Pending = null;
                    foreach (var component in pending)
                        component.Refresh();
                }
            });
        }

        /// <summary>
        /// Each frame runs exactly one FixedUpdate and one Update on the fixed Step. Unlike Unity,
        /// FixedUpdate is never repeated or skipped to match elapsed time, and this loop does not
        /// call LateUpdate.
        /// </summary>
        private void RunFrame()
        {
            var posted = _posted.Where(p => p.Key < FrameCount).ToList();
            _posted.RemoveAll(p => p.Key < FrameCount);
            foreach (var action in posted)
                Guard(action.Value);

            foreach (var component in Running())
                if (!component.Started && component.Awoken && component.IsLive)
                {
                    component.Started = true;
                    if (Call(component, "Start") is IEnumerator routine)
                        ((MonoBehaviour) component).StartCoroutine(routine);
                }

            foreach (var component in Running())
                if (component.IsLive)
                    Call(component, "FixedUpdate");
            Resume(true);
            foreach (var component in Running())
                if (component.Started && component.IsLive)
                    Call(component, "Update");
            Resume(false);

            foreach (var target in ToDestroy.ToList())
                if (target is GameObject gameObject)
                    gameObject.DestroyNow();
                else if (target is Component component && !component.Destroyed)
                    component.DestroyNow();
            ToDestroy.Clear();
            Down.Clear();
        }

        private IEnumerable<Component> Running()
        {
            return Live.ToList().SelectMany(g => g.Components.ToList())
                .Where(c => c.IsLive).ToList();
        }

        private void Resume(bool fixedStep)
        {
            foreach (var routine in Routines.ToList())
            {
                // Only a destroyed owner ends a coroutine here. Unity also stops a MonoBehaviour's
                // coroutines when its GameObject is deactivated.
                if (routine.Owner.Destroyed)
                    routine.Done = true;
                if (routine.Done || routine.Frame >= FrameCount)
                    continue;
                var ready = routine.Wait switch
                {
                    WaitForFixedUpdate => fixedStep,
                    float until => !fixedStep && Time >= until - 0.0001f,
                    Coroutine inner => !fixedStep && inner.Routine.Done,
                    _ => !fixedStep
                };
                if (ready)
                    routine.Advance();
            }

            Routines.RemoveAll(r => r.Done);
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError((e is TargetInvocationException ? e.InnerException : e).ToString());
            }
        }

        internal static object Call(object target, string name, params object[] args)
        {
            var key = (target.GetType(), name + args.Length);
            if (!Methods.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); type != null && method == null; type = type.BaseType)
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                             BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                Methods[key] = method;
            }

            object result = null;
            if (method != null)
                Guard(() => result = method.Invoke(target, args));
            return result;
        }
    }
}
