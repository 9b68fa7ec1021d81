/*
 * Checks framework behaviour that the drill scene relies on: window show and hide hooks, listener
 * calls into a hidden window, timed tasks in the UniTaskFrameComponent singleton, and showing
 * entities by name. Each test first calls Drill, which resets the scene, builds the drill and runs
 * it for 0.1 s, so no test sees another test's state. Engine.Step and Engine.Run then advance
 * frames and time, so frame-driven effects have happened before the assertions read them.
 */
using System.Collections.Generic;
using UnityEngine;
using VallezaFramework;
using Xunit;
using static Tests.TestScene;

namespace Tests
{
    /// <summary>The app framework's rules the drill rests on, seen through the drill scene's own windows and entities.</summary>
    public class FrameworkTests
    {
        /// <summary>
        /// Read on every access, so it always returns the instance created by the latest Drill
        /// rather than one kept from an earlier test.
        /// </summary>
        private static UniTaskFrameComponent Tasks => UniTaskFrameComponent.Instance;

        [Fact]
        public void WindowRunsInitOnEachShowAndOnViewHideOnEachHide()
        {
            Drill();
            AccountSelect window = Get<AccountSelect>("UI/AccountSelect");
            Transform content = Obj("UI/AccountSelect/Content").transform;
            // Two rounds show that the cycle repeats: after a hide empties the content, the next
            // show must fill it again.
            for (int round = 0; round < 2; round++)
            {
                // Show is called twice before a single frame, yet the test expects exactly two
                // children afterwards.
                window.ShowThisView();
                window.ShowThisView();
                // One frame lets the show-time work run before the child count is read.
                Engine.Step();
                Assert.Equal(2, content.childCount);
                window.HideThisView();
                Engine.Step();
                Assert.Equal(0, content.childCount);
                Assert.False(Shown("UI/AccountSelect"));
            }
            // No error or exception was logged in either round.
            Assert.Empty(Errors());
        }

        [Fact]
        public void ListenerCallReachesAPrivateMethodOfAHiddenWindow()
        {
            Drill();
            // Tap gazes at the button, air-taps it and waits 0.5 s, so its release delay has
            // passed before the checks.
            Tap("UI/ModelSelect/Offline");
            Assert.False(Shown("UI/ModelSelect"));
            // The mode is read through the listener component, which still holds the window after
            // it has hidden itself.
            Assert.Equal(OperationModel.Offline, ListenerFrameComponent.Instance.modelSelect.GetOperationModel());
        }

        [Fact]
        public void TaskRunsCountTimesOneIntervalApartThenEnds()
        {
            Drill();
            var runs = new List<float>();
            int started = 0, ended = 0;
            // Interval 0.5 s and count 3. The start callback runs during AddTask, while the run
            // callback waits for the first interval.
            Tasks.AddTask("blink", 0.5f, 3, () => started++, () => ended++, () => runs.Add(Time.time));
            Assert.Equal((1, 0), (started, runs.Count));
            float added = Time.time;
            Engine.Run(3f);
            Assert.Equal(3, runs.Count);
            for (int i = 0; i < 3; i++)
            {
                // Run i comes i+1 intervals after the task was added: 0.5, 1.0 and 1.5 s later,
                // within 0.05 s.
                Assert.Equal(added + 0.5f * (i + 1), runs[i], 0.05f);
            }
            Assert.Equal(1, ended);
        }

        [Fact]
        public void TaskWithCountZeroRunsUntilRemoved()
        {
            Drill();
            int runs = 0, ended = 0;
            // Count 0 sets no limit on runs, and a null start callback is accepted.
            Tasks.AddTask("hold", 0.1f, 0, null, () => ended++, () => runs++);
            Engine.Run(1.05f);
            // A 0.1 s interval over 1.05 s gives about 10 runs; the range allows one run either
            // way.
            Assert.InRange(runs, 9, 11);
            Tasks.RemoveTask("hold");
            int atRemoval = runs;
            Engine.Run(1f);
            // After removal no further run happens in the next second, and the end callback has
            // fired exactly once.
            Assert.Equal((atRemoval, 1), (runs, ended));
        }

        [Fact]
        public void TaskWithIntervalZeroRunsAtOnce()
        {
            Drill();
            int runs = 0;
            // With a zero interval the single run happens inside AddTask, and count 1 means it
            // never runs again.
            Tasks.AddTask("now", 0f, 1, null, null, () => runs++);
            Assert.Equal(1, runs);
            Engine.Run(0.5f);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void EntityIsShownAndHiddenByName()
        {
            Drill();
            EntityFrameComponent entities = EntityFrameComponent.Instance;
            entities.DisplayEntity(true, "Env", "HintText");
            Assert.True(entities.GetEntityState("Env") && Shown("Env") && Shown("HintText"));
            entities.DisplayEntity(false, "Env");
            Assert.False(entities.GetEntityState("Env") || Shown("Env"));
            Assert.True(entities.GetEntityState("HintText"));
            // An unknown name returns false and logs the error that is checked on the next line.
            Assert.False(entities.GetEntityState("NoSuchEntity"));
            Assert.Contains("找不到实体:NoSuchEntity", Errors());
        }
    }
}
