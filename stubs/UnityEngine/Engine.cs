// A stand-in for the Unity engine: the loop that the engine itself runs. The example program drives
// it one fixed frame at a time; it sends the scripts' messages, steps the physics, holds the input
// device's state and prints, in place of the screen and speakers, what would be shown or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        public static TextWriter output = Console.Out;

        internal static List<Component> components = new List<Component>();
        internal static List<(Object obj, float at)> destroys = new List<(Object, float)>();

        static int frame;
        static HashSet<string> held = new HashSet<string>();
        static HashSet<string> heldBefore = new HashSet<string>();
        static Vector2? finger;
        static Component pressed;
        static HashSet<(Collider2D, Collider2D)> overlaps = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static float time => frame * Time.fixedDeltaTime;

        /// <summary>
        /// Forgets the scene that ran before, as loading a new one does.
        /// </summary>
        public static void Reset()
        {
            frame = 0;
            components.Clear();
            destroys.Clear();
            held.Clear();
            heldBefore.Clear();
            finger = null;
            pressed = null;
            overlaps.Clear();
        }

        /// <summary>
        /// One frame: input (keys held, and a finger at a screen point or none), pending Starts,
        /// FixedUpdate, the physics step, Update, LateUpdate, then the destroys that are due.
        /// </summary>
        public static void Step(IEnumerable<string> keys, Vector2? touch)
        {
            heldBefore = held;
            held = new HashSet<string>(keys);
            Touch(touch);

            for (bool started = true; started;)
            {
                started = false;
                foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => b.awoken && !b.started && Runs(b)))
                {
                    behaviour.started = started = true;
                    Send(behaviour, "Start");
                }
            }
            SendAll("FixedUpdate");
            StepPhysics();
            SendAll("Update");
            SendAll("LateUpdate");

            for (int index; (index = destroys.FindIndex(d => d.at <= time + 0.001f)) >= 0;)
            {
                Object obj = destroys[index].obj;
                destroys.RemoveAt(index);
                DestroyNow(obj);
            }
            frame++;
        }

        internal static void Print(string line)
        {
            output.WriteLine($"{time:0.00} {line}");
        }

        internal static bool Held(string key) => held.Contains(key);

        internal static bool Released(string key) => heldBefore.Contains(key) && !held.Contains(key);

        /// <summary>
        /// Awake once and OnEnable for every behaviour in the hierarchy that has become active, and
        /// OnDisable for every one that has stopped being so.
        /// </summary>
        internal static void Refresh(GameObject gameObject)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                bool runs = Runs(behaviour);
                if (runs && !behaviour.enabledNotified)
                {
                    behaviour.enabledNotified = true;
                    if (!behaviour.awoken)
                    {
                        behaviour.awoken = true;
                        Send(behaviour, "Awake");
                    }
                    Send(behaviour, "OnEnable");
                }
                else if (!runs && behaviour.enabledNotified)
                {
                    behaviour.enabledNotified = false;
                    Send(behaviour, "OnDisable");
                }
            }
            foreach (Transform child in gameObject.transform)
            {
                Refresh(child.gameObject);
            }
        }

        static List<T> Live<T>() => components.OfType<T>().ToList();

        static bool Runs(MonoBehaviour behaviour) => !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        static void SendAll(string message)
        {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>().Where(b => b.started && Runs(b)))
            {
                Send(behaviour, message);
            }
        }

        static void Send(GameObject gameObject, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                Send(behaviour, message, argument);
            }
        }

        /// <summary>
        /// Calls the most derived method of that name, of any visibility; an exception is printed,
        /// and the frame goes on.
        /// </summary>
        static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            if (!methods.TryGetValue((behaviour.GetType(), message), out MethodInfo method))
            {
                for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message);
                }
                methods[(behaviour.GetType(), message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Print($"exception in {behaviour.GetType().Name}.{message}: {e.InnerException.GetType().Name}: {e.InnerException.Message}");
            }
        }

        /// <summary>
        /// A finger that lands presses the topmost active UI element under it; while it stays down
        /// and moves, that element is dragged; when it lifts, it is released.
        /// </summary>
        static void Touch(Vector2? touch)
        {
            var eventData = new PointerEventData { position = touch ?? finger ?? Vector2.zero };
            if (touch != null && finger == null)
            {
                pressed = components.Where(c => c is IPointerDownHandler && Holds(c, touch.Value)).LastOrDefault();
                (pressed as IPointerDownHandler)?.OnPointerDown(eventData);
            }
            else if (touch != null && touch != finger)
            {
                (pressed as IDragHandler)?.OnDrag(eventData);
            }
            else if (touch == null && finger != null)
            {
                (pressed as IPointerUpHandler)?.OnPointerUp(eventData);
                pressed = null;
            }
            finger = touch;
        }

        static bool Holds(Component element, Vector2 point)
        {
            if (!element.gameObject.activeInHierarchy || !(element.transform is RectTransform rect))
            {
                return false;
            }
            Vector2 offset = point - ((Vector2)rect.position - rect.pivot * rect.sizeDelta);
            return offset.x >= 0 && offset.y >= 0 && offset.x <= rect.sizeDelta.x && offset.y <= rect.sizeDelta.y;
        }

        /// <summary>
        /// Moves every body by its velocity, then sends the enter messages for each pair of colliders
        /// that began to overlap; there is no collision response.
        /// </summary>
        static void StepPhysics()
        {
            foreach (Rigidbody2D body in Live<Rigidbody2D>().Where(b => b.gameObject.activeInHierarchy))
            {
                body.transform.position = body.transform.position + (Vector3)(body.velocity * Time.fixedDeltaTime);
            }

            var colliders = Live<CircleCollider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy)
                .Select(c => (collider: c, body: (bool)c.GetComponent<Rigidbody2D>())).ToList();
            var overlapsNow = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i].collider;
                    CircleCollider2D b = colliders[j].collider;
                    if (a.gameObject == b.gameObject || !(colliders[i].body || colliders[j].body)
                        || ((Vector2)a.transform.position - (Vector2)b.transform.position).magnitude >= a.radius + b.radius)
                    {
                        continue;
                    }
                    overlapsNow.Add((a, b));
                    if (overlaps.Contains((a, b)))
                    {
                        continue;
                    }
                    if (a.isTrigger || b.isTrigger)
                    {
                        Send(a.gameObject, "OnTriggerEnter2D", b);
                        Send(b.gameObject, "OnTriggerEnter2D", a);
                    }
                    else
                    {
                        Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                        Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                    }
                }
            }
            overlaps = overlapsNow;
        }

        /// <summary>
        /// Children first, then the object's own components: OnDisable, then OnDestroy.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in gameObject.components.ToList())
                {
                    DestroyNow(component);
                }
                gameObject.transform.Attach(null);
                gameObject.transform.destroyed = true;
            }
            if (obj is MonoBehaviour behaviour)
            {
                if (behaviour.enabledNotified)
                {
                    behaviour.enabledNotified = false;
                    Send(behaviour, "OnDisable");
                }
                if (behaviour.awoken)
                {
                    Send(behaviour, "OnDestroy");
                }
            }
            if (obj is Component destroyedComponent)
            {
                destroyedComponent.gameObject.components.Remove(destroyedComponent);
                components.Remove(destroyedComponent);
            }
            obj.destroyed = true;
        }
    }
}
