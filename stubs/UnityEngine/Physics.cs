// Stand-in for the Unity engine's physics: axis-aligned boxes at each BoxCollider's world position,
// trigger and collision messages after each fixed step, and CheckBox. Rigidbodies are not simulated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal Rigidbody body
        {
            get
            {
                for (var _t = transform; _t != null; _t = _t.parent)
                    if (_t.GetComponent<Rigidbody>() is Rigidbody _rb) return _rb;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool Overlaps(Vector3 _center, Vector3 _half)
        {
            // The box is axis-aligned at the world position and ignores rotation and scale, unlike
            // Unity's BoxCollider, which turns and scales with its transform.
            var _c = transform.position + center;
            return System.Math.Abs(_c.x - _center.x) < size.x / 2 + _half.x
                && System.Math.Abs(_c.y - _center.y) < size.y / 2 + _half.y
                && System.Math.Abs(_c.z - _center.z) < size.z / 2 + _half.z;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public Vector3 velocity;
        public RigidbodyInterpolation interpolation;
        /// <summary>
        /// These methods do nothing here, and velocity never moves the body, unlike Unity's
        /// simulated Rigidbody.
        /// </summary>
        public void AddTorque(float _x, float _y, float _z) { }
        public void AddForceAtPosition(Vector3 _force, Vector3 _position, ForceMode _mode = ForceMode.Force) { }
        public void ResetInertiaTensor() { }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        internal static readonly Dictionary<(int, int), (BoxCollider a, BoxCollider b)> contacts = new Dictionary<(int, int), (BoxCollider, BoxCollider)>();

        static BoxCollider[] Live() => Object.FindObjectsOfType<BoxCollider>().Where(_c => _c.enabled).ToArray();

        public static bool CheckBox(Vector3 _center, Vector3 _halfExtents) => Live().Any(_c => _c.Overlaps(_center, _halfExtents));

        /// <summary>Enter, Stay and Exit for each pair where one side has a Rigidbody on itself or a parent.</summary>
        internal static void Step()
        {
            var _cols = Live();
            var _now = new Dictionary<(int, int), (BoxCollider, BoxCollider)>();
            for (int i = 0; i < _cols.Length; i++)
                for (int j = i + 1; j < _cols.Length; j++)
                {
                    BoxCollider _a = _cols[i], _b = _cols[j];
                    Rigidbody _ra = _a.body, _rb = _b.body;
                    if (_ra == null && _rb == null || _ra == _rb) continue;
                    if (_a.Overlaps(_b.transform.position + _b.center, _b.size / 2))
                        _now[(System.Math.Min(_a.id, _b.id), System.Math.Max(_a.id, _b.id))] = (_a, _b);
                }
            foreach (var _pair in _now)
                Send(_pair.Value.Item1, _pair.Value.Item2, contacts.ContainsKey(_pair.Key) ? "Stay" : "Enter");
            foreach (var _pair in contacts)
                if (!_now.ContainsKey(_pair.Key) && _cols.Contains(_pair.Value.a) && _cols.Contains(_pair.Value.b))
                    Send(_pair.Value.a, _pair.Value.b, "Exit");
            contacts.Clear();
            foreach (var _pair in _now) contacts[_pair.Key] = _pair.Value;
        }

        static void Send(Collider _a, Collider _b, string _phase)
        {
            if (_a.isTrigger || _b.isTrigger)
            {
                Engine.Message(_a.gameObject, "OnTrigger" + _phase, _b);
                Engine.Message(_b.gameObject, "OnTrigger" + _phase, _a);
            }
            else
            {
                Engine.Message(_a.gameObject, "OnCollision" + _phase, new Collision { collider = _b });
                Engine.Message(_b.gameObject, "OnCollision" + _phase, new Collision { collider = _a });
            }
        }
    }
}
