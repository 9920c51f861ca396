// Stand-in for the Unity engine: objects, components, transforms, time and the frame loop, enough to
// run the game's scripts headless. Engine (not Unity API) is the host's handle on the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;
        internal bool destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }

        static bool Alive(Object _o) => !ReferenceEquals(_o, null) && !_o.destroyed;
        public static bool operator ==(Object _a, Object _b) => Alive(_a) || Alive(_b) ? ReferenceEquals(_a, _b) : true;
        public static bool operator !=(Object _a, Object _b) => !(_a == _b);
        public static implicit operator bool(Object _o) => Alive(_o);
        public override string ToString() => string.Format("{0} ({1})", name, GetType().FullName);

        /// <summary>Destroyed at the end of the frame, as Unity does.</summary>
        public static void Destroy(Object _obj)
        {
            if (Alive(_obj)) Engine.destroyQueue.Add(_obj);
        }

        /// <summary>Clones the whole hierarchy; references to parts of the original point at the clone's copies.</summary>
        public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object
        {
            var _src = _original as GameObject ?? (_original as Component).gameObject;
            var _map = new Dictionary<Object, Object>();
            var _clone = Engine.CloneTree(_src, null, _map);
            _clone.name = _src.name + "(Clone)";
            // Every field declared below Component is copied, private or not, where Unity copies
            // only serialized fields.
            foreach (var _pair in _map)
                if (_pair.Key is Component _c && !(_c is Transform))
                    Engine.CopyFields(_c, (Component)_pair.Value, _map);
            _clone.transform.position = _position;
            _clone.transform.rotation = _rotation;
            Engine.Wake(_clone);
            return (T)_map[_original];
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(_g => _g.activeInHierarchy).SelectMany(_g => _g.components).OfType<T>().Where(_c => _c).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator _routine)
        {
            var _co = new Coroutine { owner = this, routine = _routine };
            if (_co.Step()) Engine.coroutines.Add(_co);
            return _co;
        }

        /// <summary>Calls the method by name after _time seconds of scaled time.</summary>
        public void Invoke(string _method, float _time) => Engine.invokes.Add((this, _method, Time.time + _time));
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        public Transform transform { get; }
        public string tag = "Untagged";

        /// <summary>A RectTransform among the types makes it a UI object.</summary>
        public GameObject(string _name, params Type[] _components)
        {
            name = _name;
            transform = _components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.go = this;
            components.Add(transform);
            Engine.objects.Add(this);
            foreach (var _type in _components.Where(_t => !typeof(Transform).IsAssignableFrom(_t)))
                AddComponent(_type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only Awake runs on activation; no OnEnable or OnDisable is sent, unlike Unity.
        /// </summary>
        public void SetActive(bool _value)
        {
            if (active == _value) return;
            active = _value;
            Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type _type)
        {
            var _c = (Component)Activator.CreateInstance(_type, true);
            _c.go = this;
            components.Add(_c);
            Engine.InitSerialized(_c);
            Engine.Wake(this);
            return _c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(_c => _c is T && !_c.destroyed);
        public T[] GetComponents<T>() => components.Where(_c => _c is T && !_c.destroyed).Cast<T>().ToArray();

        public void SendMessage(string _method, object _value)
        {
            if (!Engine.Message(this, _method, _value))
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", _method));
        }
    }

    /// <summary>
    /// Transforms here have position and rotation only, with no scale.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;

        public Vector3 localPosition { get => localPos; set => localPos = value; }

        public Vector3 position
        {
            get => parentT == null ? localPos : parentT.position + parentT.rotation * localPos;
            set => localPos = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
        }

        public Quaternion rotation
        {
            get => parentT == null ? localRot : parentT.rotation * localRot;
            set => localRot = parentT == null ? Quaternion.Normalize(value) : Quaternion.Inverse(parentT.rotation) * Quaternion.Normalize(value);
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        /// <summary>Setting it keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => parentT;
            set
            {
                var _pos = position;
                var _rot = rotation;
                parentT?.children.Remove(this);
                parentT = value;
                value?.children.Add(this);
                position = _pos;
                rotation = _rot;
                Engine.Wake(gameObject);
            }
        }

        public Transform GetChild(int _index) => children[_index];
        public void Translate(Vector3 _move) => position += rotation * _move;

        public void SetAsLastSibling()
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        /// <summary>Bottom-left, top-left, top-right, bottom-right, around a centred pivot.</summary>
        public void GetWorldCorners(Vector3[] _corners)
        {
            Vector3 _p = position, _h = new Vector3(sizeDelta.x / 2, sizeDelta.y / 2);
            _corners[0] = new Vector3(_p.x - _h.x, _p.y - _h.y, _p.z);
            _corners[1] = new Vector3(_p.x - _h.x, _p.y + _h.y, _p.z);
            _corners[2] = new Vector3(_p.x + _h.x, _p.y + _h.y, _p.z);
            _corners[3] = new Vector3(_p.x + _h.x, _p.y - _h.y, _p.z);
        }
    }

    public static class Time
    {
        internal static double timeD;
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float time => (float)timeD;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object _message) => Console.WriteLine(_message);
        public static void LogError(object _message) => Console.Error.WriteLine(_message);
        public static void LogException(Exception _e) => Console.Error.WriteLine(_e);
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        readonly int doneFrame;
        internal AsyncOperation(int _frames) { doneFrame = Time.frameCount + _frames; }
        public bool isDone => Time.frameCount >= doneFrame;
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int steppedFrame;

        /// <summary>Runs to the next yield; false once finished.</summary>
        internal bool Step()
        {
            // Only an unfinished AsyncOperation holds the routine back; a yielded Coroutine
            // resumes it next frame, whereas Unity waits for that coroutine to finish.
            if (routine.Current is AsyncOperation _op && !_op.isDone) return true;
            steppedFrame = Time.frameCount;
            try { return routine.MoveNext(); }
            catch (Exception _e) { Debug.LogException(_e); return false; }
        }
    }

    public class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string _header) { } }
    public class HideInInspector : Attribute { }
    public class ExecuteInEditMode : Attribute { }

    /// <summary>The host's handle on the frame loop (not Unity API).</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour target, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static double fixedTime;

        /// <summary>Once a frame, after Update, Invokes and coroutines.</summary>
        public static event Action frameUpdate;
        public static event Action reset;

        /// <summary>Runs frames at 60 a second for that long.</summary>
        public static void Run(float _seconds)
        {
            for (int i = (int)Math.Round(_seconds * 60); i > 0; i--) Step(1f / 60f);
        }

        public static void Step(float _dt)
        {
            Time.frameCount++;
            Time.deltaTime = _dt * Time.timeScale;
            Time.timeD += Time.deltaTime;
            ForEachLive("Start");
            fixedTime += Time.deltaTime;
            var _frameDelta = Time.deltaTime;
            // Unlike Unity, which caps a frame's fixed steps through Time.maximumDeltaTime, this
            // loop runs as many steps as the frame's time covers.
            while (fixedTime >= Time.fixedDeltaTime - 1e-6)
            {
                fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                ForEachLive("FixedUpdate");
                Physics.Step();
            }
            Time.deltaTime = _frameDelta;
            // No LateUpdate is sent, unlike Unity.
            ForEachLive("Update");
            foreach (var _inv in invokes.ToArray())
            {
                if (_inv.due > Time.timeD) continue;
                invokes.Remove(_inv);
                if (_inv.target) Call(_inv.target, _inv.method, null, false);
            }
            foreach (var _co in coroutines.ToArray())
            {
                bool _endOfFrame = _co.routine.Current is WaitForEndOfFrame;
                if (!_co.owner || !_co.owner.gameObject.activeInHierarchy) coroutines.Remove(_co);
                else if ((_co.steppedFrame != Time.frameCount || _endOfFrame) && !_co.Step()) coroutines.Remove(_co);
            }
            frameUpdate?.Invoke();
            foreach (var _obj in destroyQueue.ToArray()) DestroyNow(_obj);
            destroyQueue.Clear();
        }

        /// <summary>Destroys every object and clears the loop, the clock and the stand-ins' state.</summary>
        public static void Reset()
        {
            foreach (var _g in objects.ToArray()) DestroyNow(_g);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Time.timeD = fixedTime = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Physics.contacts.Clear();
            reset?.Invoke();
        }

        /// <summary>Calls Start first where due, then the message, on every enabled behaviour active in the hierarchy.</summary>
        static void ForEachLive(string _message)
        {
            foreach (var _b in objects.ToArray().Where(_g => _g.activeInHierarchy).SelectMany(_g => _g.components.ToArray()).OfType<MonoBehaviour>())
            {
                if (_b.destroyed || !_b.enabled || !_b.gameObject.activeInHierarchy) continue;
                if (!_b.started)
                {
                    _b.started = true;
                    Call(_b, "Start", null, false);
                }
                if (_message != "Start") Call(_b, _message, null, false);
            }
        }

        /// <summary>Awake for every component not yet awake under an object active in the hierarchy.</summary>
        internal static void Wake(GameObject _g)
        {
            if (!_g.activeInHierarchy) return;
            foreach (var _c in _g.components.ToArray())
            {
                if (_c.awoken) continue;
                _c.awoken = true;
                if (_c is MonoBehaviour) Call(_c, "Awake", null, false);
            }
            foreach (var _child in _g.transform.children.ToArray()) Wake(_child.gameObject);
        }

        /// <summary>Sends a message to every behaviour on the object; false when none has it.</summary>
        internal static bool Message(GameObject _g, string _method, object _arg)
        {
            bool _found = false;
            foreach (var _b in _g.components.OfType<MonoBehaviour>().ToArray())
                _found |= Call(_b, _method, _arg, true);
            return _found;
        }

        /// <summary>Finds the method by name whatever its access, through base classes.</summary>
        static bool Call(Component _c, string _method, object _arg, bool _hasArg)
        {
            var _key = (_c.GetType(), _method);
            if (!methods.TryGetValue(_key, out var _m))
            {
                for (var _t = _c.GetType(); _m == null && _t != null && _t != typeof(Component); _t = _t.BaseType)
                    _m = _t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(_x => _x.Name == _method && _x.GetParameters().Length <= 1 && !_x.IsAbstract);
                methods[_key] = _m;
            }
            if (_m == null) return false;
            try { _m.Invoke(_c, _m.GetParameters().Length == 1 ? new[] { _hasArg ? _arg : null } : null); }
            catch (TargetInvocationException _e) { Debug.LogException(_e.InnerException); }
            return true;
        }

        /// <summary>As Unity's serializer: public fields left null get "", an empty array or list, or a new serializable object.</summary>
        internal static void InitSerialized(Component _c)
        {
            if (!(_c is MonoBehaviour)) return;
            // Only public fields are filled; Unity also fills private fields marked
            // SerializeField.
            foreach (var _f in _c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var _t = _f.FieldType;
                if (_f.GetValue(_c) != null || _t.IsValueType || typeof(Object).IsAssignableFrom(_t) || typeof(Delegate).IsAssignableFrom(_t)) continue;
                if (_t == typeof(string)) _f.SetValue(_c, "");
                else if (_t.IsArray) _f.SetValue(_c, Array.CreateInstance(_t.GetElementType(), 0));
                else if ((_t.IsDefined(typeof(SerializableAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(_t) || _t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>))
                    && !_t.IsAbstract && _t.GetConstructor(Type.EmptyTypes) != null)
                    _f.SetValue(_c, Activator.CreateInstance(_t));
            }
        }

        internal static GameObject CloneTree(GameObject _src, Transform _parent, Dictionary<Object, Object> _map)
        {
            var _g = new GameObject(_src.name, _src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = _src.tag, active = _src.active };
            _map[_src] = _g;
            _map[_src.transform] = _g.transform;
            _g.transform.parentT = _parent;
            _parent?.children.Add(_g.transform);
            _g.transform.localPos = _src.transform.localPos;
            _g.transform.localRot = _src.transform.localRot;
            if (_src.transform is RectTransform _rt) ((RectTransform)_g.transform).sizeDelta = _rt.sizeDelta;
            foreach (var _c in _src.components.Where(_x => !(_x is Transform)))
            {
                var _n = (Component)Activator.CreateInstance(_c.GetType(), true);
                _n.go = _g;
                _g.components.Add(_n);
                _map[_c] = _n;
            }
            foreach (var _child in _src.transform.children) CloneTree(_child.gameObject, _g.transform, _map);
            return _g;
        }

        /// <summary>Copies the fields declared below Component, remapping references into the cloned hierarchy.</summary>
        internal static void CopyFields(Component _from, Component _to, Dictionary<Object, Object> _map)
        {
            for (var _t = _from.GetType(); _t != typeof(Component); _t = _t.BaseType)
                foreach (var _f in _t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    _f.SetValue(_to, Remap(_f.GetValue(_from), _map));
        }

        static object Remap(object _v, Dictionary<Object, Object> _map)
        {
            if (_v is Object _o) return _map.TryGetValue(_o, out var _m) ? _m : _o;
            if (_v is Array _a)
            {
                var _copy = (Array)_a.Clone();
                for (int i = 0; i < _copy.Length; i++) _copy.SetValue(Remap(_copy.GetValue(i), _map), i);
                return _copy;
            }
            if (_v is IList _l && _v.GetType().IsGenericType)
            {
                var _copy = (IList)Activator.CreateInstance(_v.GetType());
                foreach (var _x in _l) _copy.Add(Remap(_x, _map));
                return _copy;
            }
            return _v;
        }

        static void DestroyNow(Object _obj)
        {
            // No OnDisable or OnDestroy is sent, unlike Unity.
            if (_obj.destroyed) return;
            if (_obj is GameObject _g)
            {
                foreach (var _child in _g.transform.children.ToArray()) DestroyNow(_child.gameObject);
                _g.transform.parentT?.children.Remove(_g.transform);
                objects.Remove(_g);
                foreach (var _c in _g.components) _c.destroyed = true;
            }
            else if (_obj is Component _c && !(_c is Transform))
                _c.go.components.Remove(_c);
            else if (_obj is Transform) return;
            _obj.destroyed = true;
        }
    }
}
