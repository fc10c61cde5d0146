// Stand-in for the Lean Touch gesture library (namespace Lean.Touch): the fingers on the screen and
// the gestures read from them. The touch screen is a device, so the host puts fingers down, moves and
// lifts them between frames (Down, Move, Up) and ends each frame (EndFrame).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        public Vector2 StartScreenPosition;
        public Vector2 ScreenPosition;
        /// <summary>Where the finger was at the end of the frame before.</summary>
        public Vector2 LastScreenPosition;
        public int TapCount;
        public bool IsOverGui;
        public bool StartedOverGui;
        /// <summary>Seconds since it touched the screen.</summary>
        public float Age;
    }

    public static class LeanTouch
    {
        /// <summary>The longest touch, in seconds, that still counts as a tap, and the longest pause between the taps of a multi tap.</summary>
        public const float TapThreshold = 0.25f;
        /// <summary>How far in pixels a tap may move, and how far apart the taps of a multi tap may be.</summary>
        public const float TapDistance = 25f;

        static readonly List<LeanFinger> s_Fingers = new List<LeanFinger>();
        static Vector2 s_LastTapPosition;
        static float s_SinceLastTap = float.MaxValue;
        static int s_LastTapCount;

        public static event Action<LeanFinger> OnFingerTap;

        public static List<LeanFinger> Fingers { get { return s_Fingers; } }

        /// <summary>The fingers on the screen, less those the flags leave out; none when requiredFingerCount is set and not met.</summary>
        public static List<LeanFinger> GetFingers(bool ignoreIfStartedOverGui, bool ignoreIfOverGui, int requiredFingerCount = 0)
        {
            List<LeanFinger> fingers = s_Fingers.FindAll(f => !(ignoreIfStartedOverGui && f.StartedOverGui) && !(ignoreIfOverGui && f.IsOverGui));
            if (requiredFingerCount > 0 && fingers.Count != requiredFingerCount)
                fingers.Clear();
            return fingers;
        }

        public static LeanFinger Down(Vector2 screenPosition, bool overGui = false)
        {
            LeanFinger finger = new LeanFinger
            {
                StartScreenPosition = screenPosition,
                ScreenPosition = screenPosition,
                LastScreenPosition = screenPosition,
                IsOverGui = overGui,
                StartedOverGui = overGui
            };
            s_Fingers.Add(finger);
            return finger;
        }

        public static void Move(LeanFinger finger, Vector2 screenPosition) { finger.ScreenPosition = screenPosition; }

        /// <summary>Lifts the finger; a short touch that hardly moved is a tap, and one soon after and near the last tap counts on from it.</summary>
        public static void Up(LeanFinger finger)
        {
            s_Fingers.Remove(finger);
            if (finger.Age > TapThreshold || (finger.ScreenPosition - finger.StartScreenPosition).magnitude > TapDistance)
                return;
            bool follows = s_SinceLastTap <= TapThreshold && (finger.ScreenPosition - s_LastTapPosition).magnitude <= TapDistance;
            finger.TapCount = follows ? s_LastTapCount + 1 : 1;
            s_LastTapCount = finger.TapCount;
            s_LastTapPosition = finger.ScreenPosition;
            s_SinceLastTap = 0f;
            if (OnFingerTap != null)
                OnFingerTap(finger);
        }

        /// <summary>Called by the host after each frame: positions become the last ones, and time passes.</summary>
        public static void EndFrame()
        {
            s_SinceLastTap += Time.deltaTime;
            foreach (LeanFinger finger in s_Fingers)
            {
                finger.LastScreenPosition = finger.ScreenPosition;
                finger.Age += Time.deltaTime;
            }
        }
    }

    public class LeanSelectable : MonoBehaviour
    {
        /// <summary>With no selectable given, the fingers of LeanTouch.GetFingers; this stand-in has no selection, so a given one has none.</summary>
        public static List<LeanFinger> GetFingers(bool ignoreIfStartedOverGui, bool ignoreIfOverGui, int requiredFingerCount = 0, LeanSelectable requiredSelectable = null)
        {
            return requiredSelectable == null ? LeanTouch.GetFingers(ignoreIfStartedOverGui, ignoreIfOverGui, requiredFingerCount) : new List<LeanFinger>();
        }
    }

    public static class LeanGesture
    {
        public static Vector2 GetScreenCenter(List<LeanFinger> fingers) { return Center(fingers, false); }

        public static Vector2 GetLastScreenCenter(List<LeanFinger> fingers) { return Center(fingers, true); }

        static Vector2 Center(List<LeanFinger> fingers, bool last)
        {
            if (fingers.Count == 0)
                return Vector2.zero;
            Vector2 sum = Vector2.zero;
            foreach (LeanFinger f in fingers)
                sum += last ? f.LastScreenPosition : f.ScreenPosition;
            return sum / fingers.Count;
        }

        /// <summary>The mean angle the fingers turned about their centre since the last frame, counter-clockwise positive.</summary>
        public static float GetTwistDegrees(List<LeanFinger> fingers)
        {
            if (fingers.Count < 2)
                return 0f;
            Vector2 center = GetScreenCenter(fingers), lastCenter = GetLastScreenCenter(fingers);
            float sum = 0f;
            foreach (LeanFinger f in fingers)
            {
                Vector2 a = f.LastScreenPosition - lastCenter, b = f.ScreenPosition - center;
                double turn = Math.Atan2(b.y, b.x) - Math.Atan2(a.y, a.x);
                turn = Math.IEEERemainder(turn, 2 * Math.PI);
                sum += (float)(turn * 180.0 / Math.PI);
            }
            return sum / fingers.Count;
        }

        /// <summary>The fingers' spread now over their spread a frame ago: above 1 moving apart, below 1 together; 1 under two fingers.</summary>
        public static float GetPinchRatio(List<LeanFinger> fingers, float wheelSensitivity = 0f)
        {
            if (fingers.Count < 2)
                return 1f;
            Vector2 center = GetScreenCenter(fingers), lastCenter = GetLastScreenCenter(fingers);
            float now = 0f, before = 0f;
            foreach (LeanFinger f in fingers)
            {
                now += (f.ScreenPosition - center).magnitude;
                before += (f.LastScreenPosition - lastCenter).magnitude;
            }
            return before > 0f ? now / before : 1f;
        }
    }
}
