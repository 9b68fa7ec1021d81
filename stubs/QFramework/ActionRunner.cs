// Replacement for QFramework's ActionKit runner (StartCurrentScene, Start(MonoBehaviour), Finish, OnUpdate), written from the project's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace QFramework
{
    public static class ActionExtensions
    {
        /// <summary>Runs the action every frame until it finishes; dropped when the current scene unloads.</summary>
        public static IAction StartCurrentScene(this IAction self, Action onFinish = null)
        {
            ActionRunner.Run(self, null, onFinish);
            return self;
        }

        /// <summary>Runs the action every frame until it finishes; dropped when <paramref name="owner"/> is destroyed.</summary>
        public static IAction Start(this IAction self, MonoBehaviour owner, Action onFinish = null)
        {
            ActionRunner.Run(self, owner, onFinish);
            return self;
        }

        public static void Finish(this IAction self)
        {
            self.Status = ActionStatus.Finished;
        }

        /// <summary>One step of an action; true once it is finished.</summary>
        internal static bool Execute(this IAction self, float dt)
        {
            if (self.Status == ActionStatus.Finished) return true;
            if (self.Paused) return false;
            if (self.Status == ActionStatus.NotStart)
            {
                self.Status = ActionStatus.Started;
                self.OnStart();
            }
            if (self.Status == ActionStatus.Started) self.OnExecute(dt);
            if (self.Status != ActionStatus.Finished) return false;
            self.OnFinish();
            return true;
        }
    }

    /// <summary>Runs started actions and raises ActionKit.OnUpdate on every Engine.Frame.</summary>
    internal static class ActionRunner
    {
        private class Entry
        {
            public IAction Action;
            public Action OnFinish;
            public MonoBehaviour Owner;
            public bool HasOwner;
            public int StartFrame;
            public bool Removed;
        }

        public static readonly EasyEvent OnUpdate = new EasyEvent();
        private static readonly List<Entry> Running = new List<Entry>();

        static ActionRunner()
        {
            Engine.Frame += Tick;
            SceneManager.sceneUnloaded += _ =>
            {
                foreach (var entry in Running.ToArray())
                {
                    if (!entry.HasOwner) Remove(entry);
                }
            };
        }

        public static void Run(IAction action, MonoBehaviour owner, Action onFinish)
        {
            if (action == null) return;
            var existing = Running.Find(e => e.Action == action && !e.Removed);
            if (existing != null)
            {
                existing.OnFinish += onFinish; // already running: no second runner, both callbacks fire
                return;
            }
            if (action.Status == ActionStatus.Finished) action.Reset();
            var entry = new Entry
            {
                Action = action,
                OnFinish = onFinish,
                Owner = owner,
                HasOwner = owner != null,
                StartFrame = Time.frameCount
            };
            Running.Add(entry);
            Step(entry, 0f);
        }

        private static void Tick()
        {
            var frame = Time.frameCount;
            foreach (var entry in Running.ToArray())
            {
                if (entry.Removed || entry.StartFrame == frame) continue;
                if (entry.HasOwner && entry.Owner == null)
                {
                    Remove(entry);
                    continue;
                }
                Step(entry, Time.deltaTime);
            }
            OnUpdate.Trigger();
        }

        private static void Step(Entry entry, float dt)
        {
            bool finished;
            try
            {
                finished = entry.Action.Execute(dt);
            }
            catch (Exception e)
            {
                Remove(entry);
                Debug.LogException(e);
                return;
            }
            if (!finished) return;
            Remove(entry);
            try
            {
                entry.OnFinish?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void Remove(Entry entry)
        {
            entry.Removed = true;
            Running.Remove(entry);
        }
    }
}
