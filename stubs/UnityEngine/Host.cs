// A stand-in for Unity, not the engine. Host is not Unity API: it is the host's entry, through
// which a program does the engine's part (runs frames, feeds the mouse, registers resources).
// Time and Input are the Unity members that the game reads, set by Host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Host
    {
        internal class Invocation
        {
            internal MonoBehaviour target;
            internal string methodName;
            internal float due;

            internal Invocation(MonoBehaviour target, string methodName, float due)
            {
                this.target = target;
                this.methodName = methodName;
                this.due = due;
            }
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static float time = 0.0f;
        static bool mouseButton = false;
        static Vector2 mousePoint;

        // Runs one frame: Time and the mouse edges of Input, Start for behaviours that have not
        // started, Update for those whose object is active in the hierarchy, then due Invokes.
        public static void RunFrame(float deltaTime)
        {
            time += deltaTime;
            Time.deltaTime = deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Input.NextFrame(mouseButton, mousePoint);

            List<MonoBehaviour> running = new List<MonoBehaviour>();
            foreach (GameObject obj in objects.ToArray())
            {
                if (obj.activeInHierarchy)
                {
                    foreach (Component component in obj.components)
                    {
                        if (component is MonoBehaviour)
                        {
                            running.Add(component as MonoBehaviour);
                        }
                    }
                }
            }
            foreach (MonoBehaviour behaviour in running)
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (MonoBehaviour behaviour in running)
            {
                if (behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.Send("Update");
                }
            }

            while (true)
            {
                Invocation next = null;
                foreach (Invocation invocation in invokes)
                {
                    if (invocation.due <= time && (next == null || invocation.due < next.due))
                    {
                        next = invocation;
                    }
                }
                if (next == null)
                {
                    break;
                }
                invokes.Remove(next);
                next.target.Send(next.methodName);
            }
        }

        // The mouse as it is from the next frame on; positions are screen points, y up.
        public static void SetMouse(bool pressed, Vector2 position)
        {
            mouseButton = pressed;
            mousePoint = position;
        }

        public static void AddResource(string path, Object asset)
        {
            Resources.assets[path] = asset;
        }

        // Forgets every object, resource and Invoke, lets the mouse go, and has PlayerPrefs read
        // their file again, as a new start of the program would.
        public static void Reset()
        {
            objects.Clear();
            invokes.Clear();
            Resources.assets.Clear();
            PlayerPrefs.prefs = null;
            time = 0.0f;
            mouseButton = false;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }
    }

    // The mouse, button 0 only; Unity turns the first touch on a phone into these events.
    public static class Input
    {
        static bool button = false;
        static bool buttonDown = false;
        static bool buttonUp = false;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButtonDown(int index)
        {
            return index == 0 && buttonDown;
        }

        public static bool GetMouseButton(int index)
        {
            return index == 0 && button;
        }

        public static bool GetMouseButtonUp(int index)
        {
            return index == 0 && buttonUp;
        }

        internal static void NextFrame(bool pressed, Vector2 position)
        {
            buttonDown = pressed && !button;
            buttonUp = !pressed && button;
            button = pressed;
            mousePosition = position;
        }
    }
}
