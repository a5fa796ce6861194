// Stand-in for the Unity engine: the frame loop and lifecycle messages, Time, Input, Debug, the
// scene manager, and Instantiate's copy of serialized fields. EngineHost is the host's side: the
// example and the tests run frames with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly Dictionary<int, string> layerNames = new Dictionary<int, string>();
        internal static int loading;
        internal static string sceneToLoad;
        static readonly List<GameObject> loaded = new List<GameObject>();
        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;

            public Invocation(MonoBehaviour target, string method, float due, float repeat)
            {
                this.target = target;
                this.method = method;
                this.due = due;
                this.repeat = repeat;
            }
        }

        static EngineHost()
        {
            Reset();
        }

        /// <summary>
        /// Destroys every object at once and starts time, input and the layer table afresh.
        /// </summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList())
                go.destroyed = true;
            objects.Clear();
            colliders.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            touching.Clear();
            loaded.Clear();
            loading = 0;
            sceneToLoad = null;
            Time.Reset();
            Input.Reset();
            layerNames.Clear();
            layerNames[0] = "Default";
            layerNames[1] = "TransparentFX";
            layerNames[2] = "Ignore Raycast";
            layerNames[4] = "Water";
            layerNames[5] = "UI";
        }

        public static void SetLayerName(int layer, string name) => layerNames[layer] = name;

        /// <summary>
        /// Objects made between BeginLoad and EndLoad get Awake and OnEnable only at EndLoad, after
        /// their fields are set, as when a scene is loaded.
        /// </summary>
        public static void BeginLoad()
        {
            if (loading++ == 0)
                loaded.Clear();
        }

        public static void EndLoad()
        {
            if (--loading > 0)
                return;
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.destroyed).ToList())
                Activate(go);
        }

        /// <summary>
        /// Runs one frame: Start, the fixed steps with physics, Update, Invoke and coroutines,
        /// navigation, LateUpdate, then the destroys and a scene load asked for in the frame.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            Input.BeginFrame();
            StartPass();
            // Nothing caps the fixed steps per frame: a 1-second frame at the default 0.02 step
            // runs all 50 steps, while Unity limits the catch-up to Time.maximumDeltaTime.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.unscaledTime + 1e-6f)
            {
                Time.BeginFixed();
                StartPass();
                CallAll("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                CheckTriggers();
                Time.EndFixed();
            }
            CallAll("Update");
            RunInvokes();
            foreach (var coroutine in coroutines.ToList())
            {
                if (coroutine.Due)
                    coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var agent in Object.FindObjectsOfType<AI.NavMeshAgent>())
                agent.Step(Time.deltaTime);
            CallAll("LateUpdate");
            FlushDestroys();
            if (sceneToLoad != null)
                SceneManagement.SceneManager.Load();
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>())
                .Where(b => b.enabled && b.awoken).ToList();
        }

        static void StartPass()
        {
            foreach (var behaviour in Running())
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (var behaviour in Running())
            {
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                    Call(behaviour, message);
            }
        }

        static void RunInvokes()
        {
            foreach (var invocation in invokes.ToList())
            {
                if (!invocation.target)
                {
                    invokes.Remove(invocation);
                }
                else if (Time.time >= invocation.due)
                {
                    if (invocation.repeat < 0)
                        invokes.Remove(invocation);
                    else
                        invocation.due += Math.Max(invocation.repeat, 0.0001f);
                    Call(invocation.target, invocation.method);
                }
            }
        }

        /// <summary>
        /// Calls a message by name, whatever its visibility; an exception is logged and the loop
        /// goes on.
        /// </summary>
        internal static void Call(Component target, string name, params object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && (m.GetParameters().Length == args.Length || m.GetParameters().Length == 0));
                }
                methods[(type, name)] = method;
            }
            if (method == null)
                return;
            try
            {
                object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
                if (result is IEnumerator routine && target is MonoBehaviour behaviour)
                    behaviour.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Activate(GameObject go)
        {
            if (loading > 0 || !go.activeInHierarchy)
                return;
            foreach (var component in go.components.ToList())
            {
                if (!component.awoken)
                {
                    component.awoken = true;
                    if (component is MonoBehaviour)
                        Call(component, "Awake");
                }
                if (component is Behaviour behaviour)
                    UpdateEnabled(behaviour);
            }
            foreach (Transform child in go.transform)
                Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var component in go.components.ToList())
            {
                if (component is Behaviour behaviour)
                    UpdateEnabled(behaviour);
                if (component is MonoBehaviour mono)
                    mono.StopAllCoroutines();
            }
            foreach (Transform child in go.transform)
                Deactivate(child.gameObject);
        }

        internal static void UpdateEnabled(Behaviour behaviour)
        {
            bool shouldBeEnabled = behaviour.enabled && behaviour.gameObject.activeInHierarchy && behaviour.awoken && !behaviour.destroyed;
            if (shouldBeEnabled == behaviour.enableCalled)
                return;
            behaviour.enableCalled = shouldBeEnabled;
            if (behaviour is MonoBehaviour)
                Call(behaviour, shouldBeEnabled ? "OnEnable" : "OnDisable");
        }

        static void FlushDestroys()
        {
            foreach (var obj in destroyQueue.ToList())
                DestroyNow(obj);
            destroyQueue.Clear();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            // A Transform passed on its own falls through both branches and is left in place with
            // no message, while Unity logs an error for destroying a Transform.
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                    DestroyNow(child.gameObject);
                foreach (var component in go.components.ToList())
                    DestroyComponent(component);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Component component && !(obj is Transform))
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
        }

        static void DestroyComponent(Component component)
        {
            if (component is Behaviour behaviour && behaviour.enableCalled)
            {
                behaviour.enableCalled = false;
                if (behaviour is MonoBehaviour)
                    Call(behaviour, "OnDisable");
            }
            if (component is MonoBehaviour mono)
            {
                mono.StopAllCoroutines();
                if (mono.awoken)
                    Call(mono, "OnDestroy");
            }
            if (component is Collider collider)
                colliders.Remove(collider);
            component.destroyed = true;
        }

        /// <summary>
        /// OnTriggerEnter, OnTriggerStay and OnTriggerExit from the colliders' world boxes, at least
        /// one of the two a trigger.
        /// </summary>
        static void CheckTriggers()
        {
            var live = colliders.Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var boxes = live.ToDictionary(c => c, c => c.bounds);
            var now = new HashSet<(Collider, Collider)>();
            // No Rigidbody is required: any overlap that involves a trigger counts here. Unity
            // sends trigger messages only when at least one of the two colliders has a Rigidbody.
            foreach (var trigger in live.Where(c => c.isTrigger))
            {
                foreach (var other in live)
                {
                    if (other.gameObject == trigger.gameObject || (other.isTrigger && other.GetHashCode() < trigger.GetHashCode()))
                        continue;
                    if (boxes[trigger].Intersects(boxes[other]))
                        now.Add((trigger, other));
                }
            }
            foreach (var pair in now)
                SendTrigger(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
            {
                if (pair.Item1.enabled && pair.Item2.enabled && pair.Item1.gameObject.activeInHierarchy && pair.Item2.gameObject.activeInHierarchy)
                    SendTrigger(pair, "OnTriggerExit");
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void SendTrigger((Collider, Collider) pair, string message)
        {
            foreach (var behaviour in pair.Item1.gameObject.components.OfType<MonoBehaviour>().ToList())
                Call(behaviour, message, pair.Item2);
            foreach (var behaviour in pair.Item2.gameObject.components.OfType<MonoBehaviour>().ToList())
                Call(behaviour, message, pair.Item1);
        }
    }

    /// <summary>
    /// Instantiate's copy: the hierarchy, each component's serialized fields, and references into
    /// the original pointed at the copy.
    /// </summary>
    internal static class Serialization
    {
        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            var map = new Dictionary<Object, Object>();
            EngineHost.loading++;
            GameObject copy;
            try
            {
                copy = Clone(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
                    CopyFields(pair.Key, pair.Value, map, IsEngineType(pair.Key.GetType()));
                if (parent != null)
                    copy.transform.SetParent(parent, false);
                if (position.HasValue)
                    copy.transform.position = position.Value;
                if (rotation.HasValue)
                    copy.transform.rotation = rotation.Value;
            }
            finally
            {
                EngineHost.loading--;
            }
            EngineHost.Activate(copy);
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            if (source.transform is RectTransform)
                copy.AddComponent<RectTransform>();
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(k => !(k is Transform)))
            {
                var made = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(made);
                map[component] = made;
            }
            foreach (Transform child in source.transform)
                Clone(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static bool IsEngineType(Type type) => type.Assembly == typeof(Serialization).Assembly;

        static readonly Type[] bases = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object) };

        /// <summary>
        /// The project's own classes keep public and [SerializeField] fields of serializable types,
        /// as Unity's inspector does; the engine's own components keep all their settings.
        /// </summary>
        static IEnumerable<FieldInfo> SerializedFields(Type type, bool engine)
        {
            for (Type t = type; t != null && !bases.Contains(t); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute)) || field.IsInitOnly || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        continue;
                    if (engine || ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && IsSerializable(field.FieldType)))
                        yield return field;
                }
            }
        }

        static bool IsSerializable(Type type)
        {
            if (type.IsArray)
                return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(type.GetGenericArguments()[0]);
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType && !type.IsAbstract);
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, bool engine)
        {
            if (source is Behaviour behaviour)
                ((Behaviour)target).enabled = behaviour.enabled;
            foreach (var field in SerializedFields(source.GetType(), engine))
                field.SetValue(target, CopyValue(field.GetValue(source), map, engine));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, bool engine)
        {
            if (value == null)
                return null;
            if (value is Object reference)
                return map.TryGetValue(reference, out Object mapped) ? mapped : reference;
            Type type = value.GetType();
            if (type.IsValueType || value is string)
                return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map, engine), i);
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                    copy.Add(CopyValue(item, map, engine));
                return copy;
            }
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                    copy[entry.Key] = CopyValue(entry.Value, map, engine);
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map, engine || IsEngineType(type));
                return copy;
            }
            return value;
        }

        /// <summary>
        /// A new component's serialized lists, arrays and serializable classes are never null, as
        /// in Unity.
        /// </summary>
        internal static void InitDefaults(object component)
        {
            if (IsEngineType(component.GetType()))
                return;
            foreach (var field in SerializedFields(component.GetType(), false))
            {
                if (field.GetValue(component) != null || field.FieldType == typeof(string) || typeof(Object).IsAssignableFrom(field.FieldType))
                    continue;
                if (field.FieldType.IsArray)
                    field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (!field.FieldType.IsValueType)
                    field.SetValue(component, Activator.CreateInstance(field.FieldType, true));
            }
        }
    }

    public static class Time
    {
        static float frameTime, fixedStepTime, frameDelta;
        static bool inFixedStep;

        public static float time => inFixedStep ? fixedStepTime : frameTime;
        public static float unscaledTime => frameTime;
        public static float fixedTime => fixedStepTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Reset()
        {
            frameTime = fixedStepTime = frameDelta = 0;
            frameCount = 0;
            fixedDeltaTime = 0.02f;
        }

        internal static void BeginFrame(float delta)
        {
            frameDelta = delta;
            frameTime += delta;
            frameCount++;
        }

        internal static void BeginFixed()
        {
            fixedStepTime += fixedDeltaTime;
            inFixedStep = true;
        }

        internal static void EndFixed() => inFixedStep = false;
    }

    public enum KeyCode
    {
        /// <summary>
        /// These values are numbered in order from zero, unlike Unity's KeyCode, whose values
        /// follow character codes, so a cast to or from int gives different keys.
        /// </summary>
        None, Space, A, D, E, F, K, Q, S, W, UpArrow, DownArrow, LeftArrow, RightArrow, Mouse0, Mouse1, Mouse2
    }

    /// <summary>
    /// Keys and axes are what the host sets; no joysticks are connected.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        /// <summary>
        /// An axis that was never set reads as 0 here, while Unity throws an ArgumentException for
        /// an axis name that is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static string[] GetJoystickNames() => new string[0];

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
                held.Add(key);
            else
                held.Remove(key);
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void BeginFrame()
        {
            pressed.Clear();
            pressed.UnionWith(held.Where(k => !heldLastFrame.Contains(k)));
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            pressed.Clear();
            axes.Clear();
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, LinuxPlayer, XboxOne }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the machine, while Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    }

    /// <summary>
    /// Writes to the console; drawing is the editor's and does nothing here.
    /// </summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 direction) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    public static class JsonUtility
    {
        static readonly Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        };

        /// <summary>
        /// Public and [SerializeField] fields only, never properties, as JsonUtility does.
        /// </summary>
        class FieldsOnly : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    .Cast<MemberInfo>().ToList();
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        public static string ToJson(object obj) => Newtonsoft.Json.JsonConvert.SerializeObject(obj, settings);
        /// <summary>
        /// Newtonsoft also reads and writes dictionaries and top-level arrays, which Unity's
        /// JsonUtility does not support.
        /// </summary>
        public static T FromJson<T>(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json, settings);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    /// <summary>
    /// LoadScene takes effect at the end of the frame: what is not kept by DontDestroyOnLoad is
    /// destroyed, then sceneLoaded is raised and the host builds the named scene.
    /// </summary>
    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// Any name is accepted and only stored here. Unity logs an error for a scene that is not
        /// in the build.
        /// </summary>
        public static void LoadScene(string sceneName) => EngineHost.sceneToLoad = sceneName;

        internal static void Load()
        {
            string sceneName = EngineHost.sceneToLoad;
            EngineHost.sceneToLoad = null;
            foreach (var go in EngineHost.objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList())
                EngineHost.DestroyNow(go);
            // Raised before any object of the new scene exists, while Unity raises sceneLoaded
            // after the loaded scene's objects have had Awake and OnEnable.
            sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
        }
    }
}
