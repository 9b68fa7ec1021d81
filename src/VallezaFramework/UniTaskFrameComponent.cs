/*
 * Runs named timed callbacks from Unity's Update: each task sums frame time, fires its action once
 * per elapsed interval and counts down its runs until it removes itself and fires its end
 * callback. Adding a name that already exists replaces that task without calling its end callback.
 * Update walks a copy of the tasks and skips any that were removed or replaced in the meantime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 定时任务：每隔 interval 秒执行一次，共 count 次（0 为直到移除）
    /// </summary>
    public class UniTaskFrameComponent : MonoBehaviour
    {
        public static UniTaskFrameComponent Instance;

        private class FrameTask
        {
            public float interval;
            public int count;
            public float elapsed;
            public Action endAction;
            public Action action;
        }

        private readonly Dictionary<string, FrameTask> tasks = new Dictionary<string, FrameTask>();

        private void Awake()
        {
            Instance = this;
        }

        public void AddTask(string taskName, float interval, int count, Action startAction, Action endAction, Action action)
        {
            FrameTask task = new FrameTask { interval = interval, count = count, endAction = endAction, action = action };
            tasks[taskName] = task;
            startAction?.Invoke();
            // With an interval of zero or below, the action fires once now and then on every
            // Update, since elapsed always reaches the interval.
            if (interval <= 0)
            {
                RunTask(taskName, task);
            }
        }

        public void RemoveTask(string taskName)
        {
            if (tasks.TryGetValue(taskName, out FrameTask task))
            {
                tasks.Remove(taskName);
                task.endAction?.Invoke();
            }
        }

        private void RunTask(string taskName, FrameTask task)
        {
            task.action?.Invoke();
            // A count of 0 never ends here. A count of 2 goes from 2 to 1, then from 1 to 0 and is
            // removed, unless the action has already re-added or removed that name.
            if (task.count > 0 && --task.count == 0 && tasks.TryGetValue(taskName, out FrameTask current) && current == task)
            {
                RemoveTask(taskName);
            }
        }

        private void Update()
        {
            foreach (KeyValuePair<string, FrameTask> pair in new List<KeyValuePair<string, FrameTask>>(tasks))
            {
                if (!tasks.TryGetValue(pair.Key, out FrameTask task) || task != pair.Value)
                {
                    continue;
                }
                task.elapsed += Time.deltaTime;
                if (task.elapsed >= task.interval)
                {
                    // There is at most one run per frame, and the remainder is kept. For example,
                    // with an interval of 1, an elapsed time of 1.3 leaves 0.3.
                    task.elapsed -= task.interval;
                    RunTask(pair.Key, task);
                }
            }
        }
    }
}
