using System;
using System.IO;
using System.Linq;
using Host;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using QFramework;
using UnityEngine;
using Visualization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts scenes on the engine stand-in and plays in what the wearer does.</summary>
    public static class TestScene
    {
        /// <summary>A fresh empty scene with its own device storage folder.</summary>
        public static void Reset()
        {
            Engine.ResetScene();
            VisualizationManager.Instance.ClearAll();
            Singleton<VisualizationExtensionManager>.Instance.Clear();
            // A new folder for each reset keeps data saved by one test away from the next.
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "holodrill-tests", Guid.NewGuid().ToString("N"));
        }

        /// <summary>The host's drill scene, started (framework root and scene components run).</summary>
        public static void Drill(string cloudUrl = "http://127.0.0.1:9/")
        {
            Reset();
            // The default cloud address is port 9 on loopback, so cloud requests reach no real
            // service.
            DrillScene.Build(cloudUrl);
            // 0.1 s lets the root and scene components start before the test acts.
            Engine.Run(0.1f);
        }

        public static GameObject Obj(string path) => SceneKit.Find(path);

        public static T Get<T>(string path) => Obj(path).GetComponent<T>();

        /// <summary>
        /// This checks activeSelf, so an object counts as shown even when a parent is inactive.
        /// </summary>
        public static bool Shown(string path) => Obj(path).activeSelf;

        /// <summary>Gaze at a button, air-tap it and let its release delay pass.</summary>
        public static void Tap(string path)
        {
            Interactable interactable = Get<Interactable>(path);
            Wearer.Gaze(interactable, true);
            Wearer.AirTapPress(interactable);
            Wearer.AirTapRelease(interactable);
            Wearer.Gaze(interactable, false);
            // 0.5 s covers the release delay, so the click has fired by the time Tap returns.
            Engine.Run(0.5f);
        }

        /// <summary>Press a pressable button with the finger and let go after the given time.</summary>
        public static void Touch(string path, float holdSeconds = 0f)
        {
            PressableButtonHoloLens2 button = Get<PressableButtonHoloLens2>(path);
            Wearer.Touch(button, true);
            Engine.Run(holdSeconds);
            Wearer.Touch(button, false);
            Engine.Run(0.5f);
        }

        /// <summary>
        /// Exceptions count as errors too, so an empty result also means nothing threw.
        /// </summary>
        public static string[] Errors() => Engine.Logs.Where(log => log.type == LogType.Error || log.type == LogType.Exception).Select(log => log.message).ToArray();
    }
}
