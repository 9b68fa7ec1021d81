/*
 * Plays the HoloLens drill end to end on the scene DrillScene builds. Each test acts as the wearer
 * through taps, gaze, air taps, touches, palm-up and QR sightings, advances the engine clock, and
 * asserts on which objects are shown, on component values and on saved files. The private helpers
 * chain into the usual starting points: StartOffline picks offline mode, IntroDone waits for the
 * typed intro's buttons, and StartOperation presses Sure and raises the icon menu so that the
 * first step runs. Step progress is read from the StepController's stepIndex and scoreList and
 * matched against DrillScene.Steps, and the Env pose is read back from a JSON file kept for each
 * mode.
 */
using System.IO;
using Host;
using LitJson;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using QRTracking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;
using Xunit;
using static Tests.TestScene;

namespace Tests
{
    /// <summary>The HoloLens drill through the app's own windows and components on the host's drill scene.</summary>
    public class DrillTests
    {
        /// <summary>
        /// Env's world position. Offline mode leaves Env without a parent, so this is also its pose
        /// in the room.
        /// </summary>
        private static Vector3 EnvPosition => Obj("Env").transform.position;

        /// <summary>
        /// One file per mode. For example, "Offline" gives OfflineEnvMoveData.json under
        /// persistentDataPath, which is why offline and InKind poses do not overwrite each other.
        /// </summary>
        private static string PoseFile(string mode) => Path.Combine(Application.persistentDataPath, mode + "EnvMoveData.json");

        private static void StartOffline()
        {
            Drill();
            Tap("UI/ModelSelect/Offline");
        }

        /// <summary>Offline mode with the intro typed out, so NormalRun's buttons show.</summary>
        private static void IntroDone()
        {
            StartOffline();
            Assert.True(Engine.RunUntil(() => Shown("UI/NormalRun/Background/Btn")));
        }

        /// <summary>Offline mode, intro typed out, Sure pressed: the drill's first step is running.</summary>
        private static void StartOperation()
        {
            IntroDone();
            Tap("UI/NormalRun/Background/Btn/Sure");
            // Palm-up on IconMenu brings up the icon menu. The icon-menu test shows this happens
            // only once Env is shown, so it must follow the Sure tap.
            Wearer.Palm(Get<HandConstraintPalmUp>("IconMenu"), true);
        }

        /// <summary>Waits for the step to start and its action to finish (its icon blinks; the valve step has none).</summary>
        private static void WaitStep(int stepIndex)
        {
            // A step counts as started when stepIndex reaches the given index. An icon of 0 marks
            // a step without an icon, which passes at once; otherwise the wait is for child 1 of
            // the object named after the icon number to become active.
            Assert.True(Engine.RunUntil(() => Get<StepControllerSceneComponent>("SceneComponents/StepController").stepIndex == stepIndex));
            int icon = DrillScene.Steps[stepIndex].icon;
            Assert.True(icon == 0 || Engine.RunUntil(() => Obj(icon.ToString()).transform.GetChild(1).gameObject.activeSelf));
        }

        /// <summary>
        /// Icon n is pressed through the object named n followed by "Gam", so 4 taps "4Gam".
        /// </summary>
        private static void PressIcon(int icon) => Tap(icon + "Gam");

        /// <summary>
        /// The valves are touched in this fixed order because each one becomes enabled only after
        /// the one before it. Each touch is followed by 1.6 s of engine time before the next valve
        /// is waited for.
        /// </summary>
        private static void CloseValves()
        {
            foreach (string valve in new[] { "fam_peij_177-2", "fam_peij_177", "fam_peij_177-1" })
            {
                Assert.True(Engine.RunUntil(() => Get<Interactable>(valve).enabled));
                Wearer.TouchStart(Get<Interactable>(valve));
                Engine.Run(1.6f);
            }
        }

        [Fact]
        public void StartUpShowsModelSelectAndHidesEnv()
        {
            Drill();
            Assert.True(Shown("UI/ModelSelect"));
            Assert.False(Shown("Env"));
            Assert.False(Shown("EnvMove"));
            Assert.False(Shown("IconManager"));
            // At start-up the equipment model erq_sb24 already hangs under modelParent, so moving
            // or hiding modelParent takes the model along.
            Assert.Same(Obj("modelParent").transform, Obj("erq_sb24").transform.parent);
            Assert.Empty(Errors());
        }

        [Fact]
        public void FocusSwapsImagesAndOfflinePlacesEnvFromDefaultPose()
        {
            Drill();
            // Gaze in and out swaps the OfflineSelect and OfflineUnSelect images, so focus alone
            // changes the button's look without selecting it.
            Wearer.Gaze(Get<Interactable>("UI/ModelSelect/Offline"), true);
            Assert.True(Shown("UI/ModelSelect/OfflineSelect"));
            Assert.False(Shown("UI/ModelSelect/OfflineUnSelect"));
            Wearer.Gaze(Get<Interactable>("UI/ModelSelect/Offline"), false);
            Assert.False(Shown("UI/ModelSelect/OfflineSelect"));

            Tap("UI/ModelSelect/Offline");
            Assert.True(Shown("UI/NormalRun"));
            Assert.False(Shown("UI/ModelSelect"));
            Assert.True(Shown("Env") && Shown("dexcj"));
            Assert.Null(Obj("Env").transform.parent);
            // Offline places Env from its default pose: no parent, position (0.47, -0.87, 1.63)
            // and a yaw of 180 degrees.
            Assert.Equal(new Vector3(0.47f, -0.87f, 1.63f), EnvPosition);
            Assert.Equal(180f, Obj("Env").transform.eulerAngles.y, 3);
        }

        [Fact]
        public void InKindPutsEnvUnderQRCodeAndAsksForAScanFirst()
        {
            Drill();
            Tap("UI/ModelSelect/InKind");
            // InKind instead hangs Env under QRCode at a local offset of (3.46, 1.54, 2.11), and
            // keeps dexcj hidden while the scan tips ask for a QR code.
            Assert.Same(Obj("QRCode").transform, Obj("Env").transform.parent);
            Assert.True(Shown("UI/ScanQRCodeTips"));
            Assert.False(Shown("dexcj"));
            Assert.Equal(new Vector3(3.46f, 1.54f, 2.11f), Obj("Env").transform.localPosition);

            // Once D106 has been seen, a later InKind tap goes straight to NormalRun without the
            // scan tips.
            Wearer.SeeQRCode("D106", Vector3.zero, Quaternion.identity);
            Engine.Run(1f);
            Tap("UI/NormalRun/Background/Btn/Return");
            Tap("UI/ModelSelect/InKind");
            Assert.True(Shown("UI/NormalRun"));
            Assert.False(Shown("UI/ScanQRCodeTips"));
        }

        [Fact]
        public void ExitAsksThenSureSavesThePoseAndQuits()
        {
            IntroDone();
            Tap("UI/NormalRun/Background/Btn/Return");
            // The pose file is deleted first, so its presence after Sure proves that this exit
            // wrote it.
            File.Delete(PoseFile("Offline"));
            Tap("UI/ModelSelect/Exit");
            Assert.True(Shown("UI/ExitSure"));
            Tap("UI/ExitSure/Cancel");
            Assert.False(Shown("UI/ExitSure"));
            Assert.False(Engine.QuitRequested);

            Tap("UI/ModelSelect/Exit");
            Tap("UI/ExitSure/Sure");
            Assert.True(Engine.QuitRequested);
            // The file holds x as a whole number: 0.47 from the default pose gives 4700 here, and
            // one 0.01 step to 0.48 gives 4800 in the per-mode test.
            Assert.Equal(4700, JsonMapper.ToObject<EnvMoveData>(File.ReadAllText(PoseFile("Offline"))).posx);
        }

        [Fact]
        public void IntroIsTypedWithItsAudioThenButtonsAppear()
        {
            StartOffline();
            Text showText = Get<Text>("UI/NormalRun/Background/ShowText");
            Engine.Run(1f);
            // After 1 s only part of the intro is typed: between 3 and 12 characters, while the
            // background and typing audio both play.
            Assert.InRange(showText.text.Length, 3, 12);
            Assert.False(Shown("UI/NormalRun/Background/Btn"));
            Assert.True(Get<AudioSource>("UI/NormalRun/Background").isPlaying);
            Assert.True(Get<AudioSource>("UI/NormalRun/Background/ShowText").isPlaying);

            Assert.True(Engine.RunUntil(() => Shown("UI/NormalRun/Background/Btn")));
            // Once the buttons appear, the whole intro is typed out, ending with the prompt, and
            // the background audio has stopped.
            Assert.EndsWith("(点击确认按钮开始安全演练)", showText.text);
            Assert.False(Get<AudioSource>("UI/NormalRun/Background").isPlaying);
            Tap("UI/NormalRun/Background/Btn/Sure");
            Assert.True(Shown("UI/Intercom"));
            Assert.False(Shown("UI/NormalRun"));
            // Sure swaps NormalRun for Intercom and puts the first step's tip into HintText.
            Assert.Equal(DrillScene.Steps[0].tip, Get<Text>("HintText").text);
        }

        [Fact]
        public void ReturnGoesBackToModelSelectAndSavesThePose()
        {
            IntroDone();
            Tap("UI/NormalRun/Background/Btn/Return");
            Assert.True(Shown("UI/ModelSelect"));
            Assert.True(File.Exists(PoseFile("Offline")));
        }

        [Fact]
        public void DrillRunsEveryStepScoresItAndShowsTheReport()
        {
            StartOperation();
            Transform icon1 = Obj("1").transform;
            WaitStep(0);
            // After step 0 starts, its icon moves on: child 2 turns on and child 1 turns off.
            Assert.True(Engine.RunUntil(() => icon1.GetChild(2).gameObject.activeSelf && !icon1.GetChild(1).gameObject.activeSelf));

            // Icons 4 and 5 are out of turn, so stepIndex stays 0. These two wrong presses are
            // what leave step 0 at 23 of 25 below, one point each.
            PressIcon(4);
            PressIcon(5);
            Assert.Equal(0, Get<StepControllerSceneComponent>("SceneComponents/StepController").stepIndex);
            PressIcon(1);
            WaitStep(1);
            PressIcon(2);
            WaitStep(2);
            Assert.Equal(DrillScene.Steps[2].tip, Get<Text>("HintText").text);
            CloseValves();
            // Closing the valves lowers the last valve's local y to 0.36. The Complete tap later
            // puts it back at 0.44.
            Assert.Equal(0.36f, Obj("fam_peij_177-1").transform.localPosition.y, 3);
            WaitStep(3);
            PressIcon(3);

            Assert.True(Engine.RunUntil(() => Shown("UI/Report")));
            Assert.False(Shown("UI/Intercom"));
            StepControllerSceneComponent steps = Get<StepControllerSceneComponent>("SceneComponents/StepController");
            // The total of 98 is 23 + 25 + 25 + 25: every step gives 25 except step 0, which loses
            // two points.
            Assert.Equal(new[] { 23f, 25f, 25f, 25f }, steps.scoreList);
            Assert.Equal(98f, ListenerFrameComponent.Instance.stepControllerSceneComponent.GetTotalScore());
            Assert.Empty(Errors());

            ListenerFrameComponent.Instance.report.SetEndText("成绩：98");
            Assert.Equal("成绩：98", Get<Text>("UI/Report/Background/endText").text);
            // Complete resets the drill: ModelSelect returns, HintText hides, the valves return to
            // 0.44 and are disabled again, and the pose is saved.
            Tap("UI/Report/Background/Complete");
            Assert.True(Shown("UI/ModelSelect"));
            Assert.False(Shown("UI/Report"));
            Assert.False(Shown("HintText"));
            Assert.Equal(0.44f, Obj("fam_peij_177-1").transform.localPosition.y, 3);
            Assert.False(Get<Interactable>("fam_peij_177-2").enabled);
            Assert.True(File.Exists(PoseFile("Offline")));
        }

        [Fact]
        public void StepScoreNeverGoesBelowZero()
        {
            StartOperation();
            WaitStep(0);
            // Each call counts as one wrong click on step 0. At one point each, 30 calls would
            // take 25 down to -5, so the 0 expected below shows the score stops at zero.
            for (int i = 0; i < 30; i++)
            {
                ListenerFrameComponent.Instance.stepControllerSceneComponent.IsClickRight(6);
            }
            PressIcon(1);
            WaitStep(1);
            Assert.Equal(0f, Get<StepControllerSceneComponent>("SceneComponents/StepController").scoreList[0]);
        }

        [Fact]
        public void ValvesOpenOnlyInTheirOrderAndStopTaskHoldsTheStep()
        {
            StartOperation();
            PressIcon(1);
            WaitStep(1);
            PressIcon(2);
            WaitStep(DrillScene.FmIndex);
            // At the valve step, only fam_peij_177-2 is enabled. Touching fam_peij_177 early
            // leaves its local y at 0.44 after 2 s, so it did not turn.
            Assert.True(Engine.RunUntil(() => Get<Interactable>("fam_peij_177-2").enabled));
            Assert.False(Get<Interactable>("fam_peij_177").enabled);
            Wearer.TouchStart(Get<Interactable>("fam_peij_177"));
            Engine.Run(2f);
            Assert.Equal(0.44f, Obj("fam_peij_177").transform.localPosition.y, 3);

            // After StopTask, closing all three valves and waiting 2 s still leaves stepIndex at
            // FmIndex, so the step is held.
            ListenerFrameComponent.Instance.stepControllerSceneComponent.StopTask();
            CloseValves();
            Engine.Run(2f);
            Assert.Equal(DrillScene.FmIndex, Get<StepControllerSceneComponent>("SceneComponents/StepController").stepIndex);
        }

        [Fact]
        public void IconMenuFollowsThePalmWhileEnvIsShownAndIconsSwapOnFocus()
        {
            Drill();
            HandConstraintPalmUp palm = Get<HandConstraintPalmUp>("IconMenu");
            Wearer.Palm(palm, true);
            // Palm-up before a mode is chosen shows no icons. The same palm after the Offline tap
            // shows IconManager.
            Assert.False(Shown("IconManager"));
            Wearer.Palm(palm, false);
            Tap("UI/ModelSelect/Offline");
            Wearer.Palm(palm, true);
            Assert.True(Shown("IconManager"));

            Transform icon = Obj("2").transform;
            // Gazing at 2Gam hides child 0 of icon 2 and shows child 3. After an air-tap release
            // and 0.5 s, the two swap back.
            Wearer.Gaze(Get<Interactable>("2Gam"), true);
            Assert.False(icon.GetChild(0).gameObject.activeSelf);
            Assert.True(icon.GetChild(3).gameObject.activeSelf);
            Wearer.AirTapRelease(Get<Interactable>("2Gam"));
            Engine.Run(0.5f);
            Assert.True(icon.GetChild(0).gameObject.activeSelf);
            Assert.False(icon.GetChild(3).gameObject.activeSelf);
            Wearer.Palm(palm, false);
            Assert.False(Shown("IconManager"));
        }

        [Fact]
        public void IntercomShowsDialogsPhoneTextAndScore()
        {
            Drill();
            IntercomListener intercom = ListenerFrameComponent.Instance.intercom;
            Get<Intercom>("UI/Intercom").ShowThisView();
            Transform content = Obj("UI/Intercom/IntercomBG/Content").transform;
            // Three messages give three entries in Content. Each entry holds the role label at
            // child 1 and the message text under child 2. The first message's entry also holds a
            // Bubble child.
            intercom.SetIntercom(Role.班长, "报告班长，D106泄漏", "班长呼叫");
            intercom.SetIntercom(Role.士兵, "收到", null);
            intercom.SetIntercom(Role.战友, "已到位", null);
            Assert.True(Shown("UI/Intercom/IntercomBG"));
            Assert.Equal(3, content.childCount);
            Assert.Equal("班长", content.GetChild(0).GetChild(1).GetComponent<Text>().text);
            Assert.Equal("报告班长，D106泄漏", content.GetChild(0).GetChild(2).GetChild(0).GetComponent<Text>().text);
            Assert.NotNull(content.GetChild(0).Find("Bubble"));
            Assert.Equal("士兵", content.GetChild(1).GetChild(1).GetComponent<Text>().text);
            Assert.True(Get<AudioSource>("UI/Intercom/AudioSource").isPlaying);
            // Engine.Step is needed before counting, since Unity's Destroy removes objects only at
            // the end of the frame. Index 1 removes one entry, and -1 clears what is left.
            intercom.DeleteIntercom(1);
            Engine.Step();
            Assert.Equal(2, content.childCount);
            intercom.DeleteIntercom(-1);
            Engine.Step();
            Assert.Equal(0, content.childCount);

            // The number is typed out digit by digit: only "1" shows at once, and "119" shows
            // after 0.1 s.
            intercom.ShowPhone("119");
            Assert.True(Shown("UI/Intercom/Phone"));
            Assert.False(Shown("UI/Intercom/IntercomBG"));
            Assert.Equal("1", Get<Text>("UI/Intercom/Phone/PhoneNum").text);
            Engine.Run(0.1f);
            Assert.Equal("119", Get<Text>("UI/Intercom/Phone/PhoneNum").text);

            // ShowTexContent opens ShowImgTex, and its text is present after 1 s. ShowTimeOrScore
            // writes straight into praScore.
            intercom.ShowTexContent(ShowImgType.阀门, "关闭阀门", null);
            Assert.True(Shown("UI/Intercom/ShowImgTex"));
            Engine.Run(1f);
            Assert.Equal("关闭阀门", Get<Text>("UI/Intercom/ShowImgTex/ShowTex").text);
            intercom.ShowTimeOrScore("用时 05:00");
            Assert.Equal("用时 05:00", Get<Text>("UI/Intercom/praScore").text);
            Tap("UI/Intercom/End");
            Assert.True(Shown("UI/BackToMain"));
        }

        [Fact]
        public void BackToMainEndsTheDrillOrIsCancelled()
        {
            StartOperation();
            Tap("UI/Intercom/End");
            // Cancel only closes BackToMain and leaves Intercom up. Sure then ends the drill,
            // hides HintText and saves the pose, which is shown by deleting the file beforehand.
            Tap("UI/BackToMain/Background/Cancel");
            Assert.False(Shown("UI/BackToMain"));
            Assert.True(Shown("UI/Intercom"));

            Tap("UI/Intercom/End");
            File.Delete(PoseFile("Offline"));
            Tap("UI/BackToMain/Background/Sure");
            Assert.False(Shown("UI/BackToMain") || Shown("UI/Intercom"));
            Assert.True(Shown("UI/ModelSelect"));
            Assert.False(Shown("HintText"));
            Assert.True(File.Exists(PoseFile("Offline")));
        }

        [Fact]
        public void ReportEventStopsTheTimerAndHidesIntercom()
        {
            StartOperation();
            // Raising the report event mid-drill hides Intercom and freezes progress: pressing the
            // expected icon 1 and waiting 2 s leaves stepIndex at 0.
            ListenerFrameComponent.Instance.report.ShowThisViewEvent();
            Assert.True(Shown("UI/Report"));
            Assert.False(Shown("UI/Intercom"));
            PressIcon(1);
            Engine.Run(2f);
            Assert.Equal(0, Get<StepControllerSceneComponent>("SceneComponents/StepController").stepIndex);
        }

        [Fact]
        public void EnvMoveButtonsMoveByFactorAndLongPressRepeatsUntilRelease()
        {
            StartOffline();
            HandConstraintPalmUp palm = Get<HandConstraintPalmUp>("HandMenu");
            Wearer.Palm(palm, true);
            Assert.True(Shown("EnvMove"));

            // One touch moves x by 0.01 (0.47 to 0.48) and shows it rounded in MoveXValue.
            // Likewise, yaw goes down by 0.01 degrees (180 to 179.99) and z scale goes up by 0.01
            // (1 to 1.01).
            Touch("MoveXValueAdd");
            Assert.Equal(0.48f, EnvPosition.x, 4);
            Assert.Equal("0.48", Get<TextMeshProUGUI>("MoveXValue").text);
            Touch("RotYValueSub");
            Assert.Equal(179.99f, Obj("Env").transform.eulerAngles.y, 2);
            Touch("ScaleZValueAdd");
            Assert.Equal(1.01f, Obj("Env").transform.localScale.z, 4);

            Touch("MoveYValueSub", 1f);
            float held = EnvPosition.y;
            // Held for 1, MoveYValueSub repeats: y falls by 8 to 16 steps of 0.01 from -0.87, that
            // is, into -1.03 to -0.95. The further second of running shows the repeat stops once
            // the touch ends.
            Assert.InRange(held, -0.87f - 0.01f * 16, -0.87f - 0.01f * 8);
            Engine.Run(1f);
            Assert.Equal(held, EnvPosition.y);

            // After the first SetPos, one MoveZ touch moves 0.1 (1.63 to 1.73), ten times the
            // earlier step. After the second SetPos, factor reads 100.
            Touch("SetPos");
            Assert.Equal("设备微调", Get<TextMeshPro>("SetPosText").text);
            Touch("MoveZValueAdd");
            Assert.Equal(1.73f, EnvPosition.z, 4);
            Touch("SetPos");
            Assert.Equal(100, ListenerFrameComponent.Instance.envMoveSceneComponent.GetEnvMoveData().factor);

            // Hide hides both dexcj and modelParent and relabels its button. A second touch shows
            // them again.
            Touch("Hide");
            Assert.False(Shown("dexcj") || Shown("modelParent"));
            Assert.Equal("显示设备", Get<TextMeshPro>("HideText").text);
            Touch("Hide");
            Assert.True(Shown("dexcj") && Shown("modelParent"));
            Wearer.Palm(palm, false);
            Assert.False(Shown("EnvMove"));
        }

        [Fact]
        public void PoseIsSavedAndLoadedPerModeWithEachModesDefaults()
        {
            IntroDone();
            Wearer.Palm(Get<HandConstraintPalmUp>("HandMenu"), true);
            Touch("MoveXValueAdd");
            Tap("UI/NormalRun/Background/Btn/Return");
            // The one 0.01 move is saved as 4800 when Return leaves offline mode.
            Assert.Equal(4800, JsonMapper.ToObject<EnvMoveData>(File.ReadAllText(PoseFile("Offline"))).posx);

            Tap("UI/ModelSelect/InKind");
            // InKind starts from its own default local pose, not from the offline file.
            Assert.Equal(new Vector3(3.46f, 1.54f, 2.11f), Obj("Env").transform.localPosition);
            Touch("HandMenu/EnvMove/Hide");
            Assert.False(Shown("erq_sb24"));
            Tap("UI/ScanQRCodeTips/Return");

            Tap("UI/ModelSelect/Offline");
            // Going back to Offline reloads the saved x of 0.48 instead of the 0.47 default.
            Assert.Equal(0.48f, EnvPosition.x, 4);
        }

        [Fact]
        public void FirstScanShowsQRCodeAndNormalRunLaterScansMoveIt()
        {
            Drill();
            Tap("UI/ModelSelect/InKind");
            Assert.False(Shown("QRCode"));
            // The first sighting of D106 shows QRCode with Env under it, swaps the scan tips for
            // NormalRun, and leaves GetIsFirstScan true.
            Wearer.SeeQRCode("D106", new Vector3(1, 0, 2), Quaternion.identity);
            Engine.Run(1f);
            Assert.True(Shown("QRCode"));
            Assert.True(Shown("Env"));
            Assert.Same(Obj("QRCode").transform, Obj("Env").transform.parent);
            Assert.False(Shown("UI/ScanQRCodeTips"));
            Assert.True(Shown("UI/NormalRun"));
            Assert.True(ListenerFrameComponent.Instance.scanQRCodeSceneComponent.GetIsFirstScan());

            Wearer.SeeQRCode("D106", new Vector3(2, 0, 2), Quaternion.identity);
            // A later sighting moves QRCode to the new world position, taking Env along as its
            // child.
            Engine.Run(0.5f);
            Assert.Equal(new Vector3(2, 0, 2), Obj("QRCode").transform.position);
        }

        [Fact]
        public void ScanTipsReturnGoesBackToModelSelect()
        {
            Drill();
            Tap("UI/ModelSelect/InKind");
            // After Return from the scan tips, a sighting 1 s long does not move on to NormalRun.
            Tap("UI/ScanQRCodeTips/Return");
            Assert.True(Shown("UI/ModelSelect"));
            Assert.False(Shown("UI/ScanQRCodeTips"));
            Wearer.SeeQRCode("D106", Vector3.zero, Quaternion.identity);
            Engine.Run(1f);
            Assert.True(Shown("UI/ModelSelect"));
            Assert.False(Shown("UI/NormalRun"));
        }

        [Fact]
        public void AManagerIsMadeWhenTheSceneHasNone()
        {
            // The scene is built from scratch and its QRCodesManager destroyed before any frame
            // runs. After 0.1 s there is exactly one scan component and a QRCodesManager instance
            // again.
            Reset();
            DrillScene.Build();
            Object.DestroyImmediate(Obj("MixedRealitySceneContent/QRCodesManager"));
            Engine.Run(0.1f);
            Assert.Single(Object.FindObjectsOfType<ScanQRCodeSceneComponent>());
            Assert.NotNull(QRCodesManager.Instance);
        }

        [Fact]
        public void ButtonPressAndReleasePlayTheirClips()
        {
            Drill();
            AudioSource effect = Obj("GameRoot").GetComponent<AudioSource>();
            Interactable exit = Get<Interactable>("UI/ModelSelect/Exit");
            // The press clip plays on the press alone. The release, made while gazing, switches to
            // the unpress clip, and both are short enough to have stopped after 0.5 s.
            Wearer.AirTapPress(exit);
            Assert.True(effect.isPlaying);
            Assert.Equal("MRTK_ButtonPress", effect.clip.name);
            Wearer.Gaze(exit, true);
            Wearer.AirTapRelease(exit);
            Assert.Equal("MRTK_ButtonUnpress", effect.clip.name);
            Engine.Run(0.5f);
            Assert.False(effect.isPlaying);
        }

        [Fact]
        public void ButtonAdaptationSizesTheButtonAndAssemblesTheTarget()
        {
            Drill();
            ButtonAdaptationSceneComponent adaptation = SceneKit.Add("Adaptation", null, typeof(ButtonAdaptationSceneComponent)).GetComponent<ButtonAdaptationSceneComponent>();
            GameObject button = SceneKit.Add("Button", null, typeof(Interactable));
            foreach (string part in new[] { "SeeItSayItLabel", "BackPlate", "IconAndText" })
            {
                SceneKit.Add(part, button.transform);
            }
            adaptation.interactable = button.GetComponent<Interactable>();
            adaptation.image = SceneKit.Add("Image", null, typeof(Image)).GetComponent<Image>();
            adaptation.image.rectTransform.sizeDelta = new Vector2(64, 32);
            adaptation.image.transform.localPosition = new Vector3(1, 2, 3);
            // A 64 by 32 image at (1, 2, 3) gives a button scaled (2000, 1000, 1000) at (1, 2,
            // -13), with its BackPlate turned off.
            adaptation.UIAdaptation();
            Assert.Equal(new Vector3(2000, 1000, 1000), button.transform.localScale);
            Assert.Equal(new Vector3(1, 2, -13), button.transform.localPosition);
            Assert.False(button.transform.Find("BackPlate").gameObject.activeSelf);

            adaptation.target = SceneKit.Add("Target", null, typeof(BoxCollider));
            adaptation.meshOutlineMaterial = new Material();
            // Assemble equips the target: an EntityItem, an outline using the given material, one
            // touch receiver, a BoundingBox bound to its BoxCollider with no scale or Y-rotation
            // handles, and a touchable volume. The 0.2 s run gives this time to finish before it
            // is checked.
            adaptation.Assemble();
            Engine.Run(0.2f);
            GameObject target = adaptation.target;
            Assert.NotNull(target.GetComponent<EntityItem>());
            Assert.Same(adaptation.meshOutlineMaterial, target.GetComponent<MeshOutline>().OutlineMaterial);
            Assert.IsType<InteractableOnTouchReceiver>(Assert.Single(target.GetComponent<Interactable>().InteractableEvents).Receiver);
            BoundingBox box = target.GetComponent<BoundingBox>();
            Assert.Same(target.GetComponent<BoxCollider>(), box.BoundsOverride);
            Assert.False(box.ShowScaleHandles || box.ShowRotationHandleForY);
            Assert.NotNull(target.GetComponent<NearInteractionTouchableVolume>());

            adaptation.Center(new System.Collections.Generic.List<Transform> { Obj("Main Camera").transform, button.transform }, target.transform);
            // With the camera and the button at (1, 2, -13), the target lands at exactly half the
            // button's position.
            Assert.Equal(new Vector3(0.5f, 1, -6.5f), target.transform.position);
        }

        [Fact]
        public void OutlinesGetTheirWidthAndTheQRPrefabBecomesAHiddenEntity()
        {
            Drill();
            // dexcj's outline is expected to be five times as wide as rk_pipe's. The QRCode prefab
            // is registered as an entity that can be fetched by name while still hidden.
            Assert.Equal(0.005f, Get<MeshOutline>("dexcj").OutlineWidth);
            Assert.Equal(0.001f, Get<MeshOutline>("rk_pipe").OutlineWidth);
            QRCode qrCode = EntityFrameComponent.Instance.GetEntity<QRCode>("QRCode");
            Assert.NotNull(qrCode);
            Assert.False(qrCode.gameObject.activeSelf);
        }
    }
}
