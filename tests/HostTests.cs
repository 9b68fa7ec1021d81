/*
 * Runs the host program end to end for one scene, using that scene's script file from the test
 * output folder, and then checks the state the script leaves behind. RunHost resets the scene
 * first, so every run starts from an empty scene.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using VallezaFramework;
using Xunit;

namespace Tests
{
    /// <summary>The start: the host runs each scene with its example script from examples/Host, as the README does.</summary>
    public class HostTests
    {
        private static void RunHost(string scene)
        {
            TestScene.Reset();
            // Main receives the scene name and the script path as its two arguments.
            Program.Main(new[] { scene, Path.Combine(AppContext.BaseDirectory, scene + ".txt") });
        }

        [Fact]
        public void DrillScriptGoesThroughTheDrillAndExitSureEndsTheProgram()
        {
            RunHost("drill");
            // After the drill script, the total score is 98, the exit confirmation is shown and
            // the engine has been asked to quit.
            Assert.Equal(98f, ListenerFrameComponent.Instance.stepControllerSceneComponent.GetTotalScore());
            Assert.True(TestScene.Shown("UI/ExitSure"));
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void GraphScriptRisesTurnsAndScalesTheCubeAndLogsTheClick()
        {
            RunHost("graph");
            Transform cube = TestScene.Obj("Cube").transform;
            Assert.Equal(new Vector3(0, 1, 5), cube.position);
            Assert.Equal(90f, Mathf.Round(cube.eulerAngles.y));
            Assert.Equal(new Vector3(2, 2, 2), cube.localScale);
            Assert.Equal("立方体被点击", Engine.Logs.Last().message);
        }
    }
}
