// Stand-ins for the outside packages and device services: Firebase Analytics (logs each event),
// CrossPlatformInput (virtual axes), EZCameraShake (offsets the camera for the shake's length),
// NativeShare (logs what the share sheet would show), and the device's notification centre, app
// store and rewarded-video service.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name, value;
        public Parameter(string name, string value) { this.name = name; this.value = value; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>
        /// Only writes the event to the log here; Firebase Analytics sends it to the project's
        /// analytics.
        /// </summary>
        public static void LogEvent(string name, Parameter parameter) => Debug.Log("Analytics: " + name + " " + parameter.name + "=" + parameter.value);
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
        public static void SetAxis(string name, float value) => axes[name] = value;
    }
}

namespace EZCameraShake
{
    public class CameraShakeInstance
    {
        public float Magnitude, Roughness, FadeInTime, FadeOutTime;
        internal float elapsed;
        public CameraShakeInstance(float magnitude, float roughness, float fadeInTime, float fadeOutTime)
        {
            Magnitude = magnitude; Roughness = roughness; FadeInTime = fadeInTime; FadeOutTime = fadeOutTime;
        }
    }

    public static class CameraShakePresets
    {
        public static CameraShakeInstance Bump => new CameraShakeInstance(2.5f, 4, 0.1f, 0.75f);
    }

    /// <summary>Sits on the camera and offsets its local position while a shake lasts.</summary>
    public class CameraShaker : UnityEngine.MonoBehaviour
    {
        public static CameraShaker Instance;
        public Vector3 RestPositionOffset;
        public float PositionInfluence = 0.15f;
        readonly List<CameraShakeInstance> shakes = new List<CameraShakeInstance>();

        void Awake() => Instance = this;

        public bool IsShaking => shakes.Count > 0;

        public CameraShakeInstance Shake(CameraShakeInstance shake)
        {
            shakes.Add(shake);
            return shake;
        }

        /// <summary>
        /// Roughness is ignored, and each frame's offset is fresh random noise that moves only the
        /// position; EZCameraShake uses smooth noise and rotates the camera as well.
        /// </summary>
        void Update()
        {
            Vector3 offset = Vector3.zero;
            foreach (CameraShakeInstance s in shakes.ToArray())
            {
                s.elapsed += Time.deltaTime;
                float length = s.FadeInTime + s.FadeOutTime;
                if (s.elapsed >= length) { shakes.Remove(s); continue; }
                float fade = s.elapsed < s.FadeInTime ? s.elapsed / s.FadeInTime : 1 - (s.elapsed - s.FadeInTime) / s.FadeOutTime;
                offset += new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0) * s.Magnitude * fade * PositionInfluence;
            }
            transform.localPosition = RestPositionOffset + offset;
        }
    }
}

namespace PartaGames.Social
{
    public static class NativeShare
    {
        /// <summary>
        /// Only logs here, and fileProvider is unused; the package opens the device's share sheet.
        /// </summary>
        public static void Share(string title, string text, string fileProvider) =>
            Debug.Log("Share sheet: " + title + " | " + text);

        public static void Share(string title, string text, string path, string mimeType, string fileProvider) =>
            Debug.Log("Share sheet: " + title + " | " + text + " | " + path + " (" + mimeType + ")");
    }
}

namespace Services
{
    /// <summary>The device's notification centre: keeps what is scheduled and cancels by id.</summary>
    public static class NotificationCentre
    {
        public class Notification
        {
            public int Id;
            public string Title, Body, Group;
            public DateTime FireTime;
        }

        public static readonly List<Notification> Scheduled = new List<Notification>();

        public static void Schedule(int id, string title, string body, string group, TimeSpan delay)
        {
            Cancel(id);
            Scheduled.Add(new Notification { Id = id, Title = title, Body = body, Group = group, FireTime = DateTime.Now + delay });
            Debug.Log("Notification " + id + " scheduled: " + title);
        }

        public static void Cancel(int id) => Scheduled.RemoveAll(n => n.Id == id);
    }

    /// <summary>The app store. Every purchase is answered unpaid unless a test sets AnswerPaid.</summary>
    public static class Store
    {
        public static bool AnswerPaid;

        public static void Purchase(string productId, Action<bool> onAnswer)
        {
            Debug.Log("Store: " + productId + (AnswerPaid ? " paid" : " not paid"));
            onAnswer(AnswerPaid);
        }
    }

    /// <summary>The rewarded-video service: the video is reported as watched.</summary>
    public static class RewardedVideo
    {
        public static void Show(Action onWatched)
        {
            Debug.Log("Rewarded video watched");
            onWatched();
        }
    }
}
