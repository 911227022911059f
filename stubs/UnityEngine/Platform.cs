// Stand-in for the Unity engine (UnityEngine): Application, Screen, Input, Camera, Physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41 }

    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        // Settable here (stand-in): the host or a test picks the language the game sees.
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        // Unity ends the player; here OnApplicationFocus(false) is sent, then the prefs are written
        // (when PlayerPrefs.filePath is set).
        public static void Quit()
        {
            EngineLoop.Broadcast("OnApplicationFocus", false);
            if (PlayerPrefs.filePath != null) PlayerPrefs.Save();
        }
    }

    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
    }

    public enum TouchPhase { Began, Moved, Ended = 3, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static bool pressed;
        static Touch[] current = new Touch[0];
        public static Vector3 mousePosition { get; private set; }

        // Stand-in only: the host/tests set the mouse.
        public static void SetMouse(Vector3 pos, bool isPressed) { mousePosition = pos; pressed = isPressed; }
        // Stand-in only: the touches the following frames see (until set again).
        public static void SetTouches(params Touch[] touches) { current = touches ?? new Touch[0]; }

        internal static void Reset() { pressed = false; current = new Touch[0]; mousePosition = Vector3.zero; }

        public static bool GetMouseButton(int button) => button == 0 && pressed;
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        public static Touch[] touches => (Touch[])current.Clone();
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        // A perspective camera with Unity's default 60 degree vertical field of view.
        const float fieldOfView = 60f;
        float aspect => (float)Screen.width / Screen.height;

        internal override void OnAttached() => cameras.Add(this);

        // The enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                Camera first = null;
                foreach (var c in cameras)
                {
                    if (!c.isActiveAndEnabled) continue;
                    if (c.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        // Half extents of the view at distance d in front of the camera.
        Vector2 HalfExtents(float d)
        {
            float h = d * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector2(h * aspect, h);
        }
        Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector2 e = HalfExtents(p.z);
            float x = (p.x / Screen.width * 2 - 1) * e.x, y = (p.y / Screen.height * 2 - 1) * e.y;
            var t = transform;
            return t.position + t.right * x + t.up * y + t.forward * p.z;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (p - t.position);
            Vector2 e = HalfExtents(local.z);
            return new Vector3((local.x / e.x + 1) / 2 * Screen.width, (local.y / e.y + 1) / 2 * Screen.height, local.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(transform.position, ScreenToWorldPoint(new Vector3(p.x, p.y, 1)) - transform.position);
    }

    public static class Physics
    {
        // No colliders exist in the stand-in world.
        public static bool CheckSphere(Vector3 position, float radius, int layerMask) => false;
    }
}
