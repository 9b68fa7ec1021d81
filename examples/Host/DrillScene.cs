// Host (the engine's part): builds the drill scene that the Unity scene file held – the objects the scripts
// bind by name, the windows, the scene components and their serialized fields, and the drill's step graph.
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using QRTracking;
using SmartDesktopVisualizationExtension;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;
using Visualization;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Builds the drill scene in code. The Steps table feeds both the step controller's icon list
    /// and the step graph, so the entries there and the graph's step ids stay index-aligned.
    /// </summary>
    public static class DrillScene
    {
        /// <summary>The drill's steps: the icon to press (0 = the valves at fmIndex) and what the step says.</summary>
        public static readonly (int icon, string tip)[] Steps =
        {
            (1, "发现D106顶部法兰泄漏起火，立即报警"),
            (2, "佩戴空气呼吸器"),
            (0, "依次关闭三个阀门切断炔烃"),
            (3, "使用消防水炮灭火")
        };

        /// <summary>
        /// An index into Steps. Steps[2] is the entry whose icon is 0, the valve step, so
        /// reordering Steps means changing this value too.
        /// </summary>
        public const int FmIndex = 2;

        /// <summary>Builds the scene; cloudUrl is the cloud platform server's base address (a setting pointing at this machine).</summary>
        public static void Build(string cloudUrl = "http://127.0.0.1:5080/")
        {
            // Unity's Camera.main looks for an enabled camera tagged "MainCamera", so the tag is
            // required here and not just a label.
            Add("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            Add("EventSystem", null, typeof(UnityEngine.EventSystems.EventSystem));
            // The inner Add is given a null parent, so MixedRealitySceneContent becomes a scene
            // root, and QRCodesManager is placed beneath it.
            Add("QRCodesManager", Add("MixedRealitySceneContent", null).transform, typeof(QRCodesManager));
            // Each clip is registered under its own name. Clip makes a silent mono clip at 44,100
            // Hz, so "打字" at 20 s holds 20 × 44100 = 882,000 samples.
            foreach ((string name, float seconds) in new[] { ("打字", 20f), ("00旁白", 25f), ("电话接通嘟", 2f), ("班长呼叫", 1.5f) })
            {
                Engine.RegisterResource(name, Clip(name, seconds));
            }

            // The order matters in two places. The environment and menus exist before the windows,
            // and GameRoot is created last. In Unity, an active object's Awake runs when the
            // object is created, so everything built above already exists when GameRoot's Awake
            // runs.
            BuildEnv();
            BuildHandMenus();
            // Entity adds an EntityItem, so the framework can look up this text by name even
            // though it starts inactive.
            Entity("HintText", null, typeof(RectTransform), typeof(Text)).SetActive(false);
            BuildWindows();
            BuildSceneComponents(cloudUrl);
            Add("GameRoot", null, typeof(GameRoot));
        }

        private static void BuildEnv()
        {
            // Only modelParent and dexcj are placed under Env. The other models are scene roots.
            Transform env = Entity("Env", null).transform;
            Transform modelParent = Entity("modelParent", env).transform;
            Entity("dexcj", env, typeof(MeshOutline));
            Entity("erq_sb24", null, typeof(MeshOutline));
            Entity("famxl1", null);
            Entity("famxl2", null);
            Transform famxl = Entity("famxl", null).transform;
            // The three valves all sit under famxl at local height 0.44.
            foreach (string valve in new[] { "fam_peij_177", "fam_peij_177-1", "fam_peij_177-2" })
            {
                GameObject go = Entity(valve, famxl, typeof(MeshOutline), typeof(Interactable), typeof(BoundingBox), typeof(BoxCollider));
                go.transform.localPosition = new Vector3(0, 0.44f, 0);
                Interactable interactable = go.GetComponent<Interactable>();
                // The list is cleared first, so each valve ends up with exactly one event: the
                // touch receiver.
                interactable.InteractableEvents.Clear();
                interactable.InteractableEvents.Add(new InteractableEvent { ReceiverType = typeof(InteractableOnTouchReceiver) });
                // The valve starts non-interactive, unhighlighted and without a collider. The
                // object itself stays active.
                interactable.enabled = false;
                go.GetComponent<MeshOutline>().enabled = false;
                go.GetComponent<BoundingBox>().enabled = false;
                go.GetComponent<BoxCollider>().enabled = false;
            }
            Entity("rk_pipe", modelParent, typeof(MeshOutline));
        }

        private static void BuildHandMenus()
        {
            // HandConstraintPalmUp is on the HandMenu root, and every adjustment control goes
            // under its child EnvMove.
            Transform envMove = Entity("EnvMove", Entity("HandMenu", null, typeof(HandConstraintPalmUp)).transform).transform;
            // The loops cover 3 kinds × 3 axes. Each pair gets one value text plus an Add and a
            // Sub button, giving 9 texts and 18 buttons with names such as "RotYValueSub".
            foreach (string kind in new[] { "Move", "Rot", "Scale" })
            {
                foreach (string axis in new[] { "X", "Y", "Z" })
                {
                    Entity(kind + axis + "Value", envMove, typeof(RectTransform), typeof(TextMeshProUGUI));
                    foreach (string sign in new[] { "Add", "Sub" })
                    {
                        Entity(kind + axis + "Value" + sign, envMove, typeof(Interactable), typeof(PressableButtonHoloLens2), typeof(BoxCollider));
                    }
                }
            }
            // Hide and SetPos each get a button and a separate TextMeshPro label named "HideText"
            // or "SetPosText".
            foreach (string button in new[] { "Hide", "SetPos" })
            {
                Entity(button, envMove, typeof(Interactable), typeof(PressableButtonHoloLens2), typeof(BoxCollider));
                Entity(button + "Text", envMove, typeof(TextMeshPro));
            }

            Transform iconManager = Entity("IconManager", Entity("IconMenu", null, typeof(HandConstraintPalmUp)).transform).transform;
            // Six icons are named "1" to "6". Each holds four state images, of which only "Normal"
            // starts active, and a button named such as "4Gam".
            for (int i = 1; i <= 6; i++)
            {
                Transform icon = Entity(i.ToString(), iconManager, typeof(RectTransform)).transform;
                foreach (string image in new[] { "Normal", "HighLight", "HighLight1", "Focus" })
                {
                    // These images are made with Add rather than Entity, so they carry no
                    // EntityItem.
                    Add(image, icon, typeof(RectTransform), typeof(Image)).SetActive(image == "Normal");
                }
                Entity(i + "Gam", icon, typeof(Interactable), typeof(PressableButtonHoloLens2), typeof(BoxCollider));
            }
        }

        private static void BuildWindows()
        {
            // Window<T> names each window after its type, so a window can be reached as
            // UI/ModelSelect, UI/Login and so on.
            Transform ui = Add("UI", null, typeof(RectTransform)).transform;
            // After building its children, Window hides every image whose name contains "Select"
            // but not "NoSelect" or "UnSelect". Here OfflineSelect starts hidden and
            // OfflineUnSelect starts shown.
            Window<ModelSelect>(ui, "OfflineUnSelect|img", "OfflineSelect|img", "Offline|btn", "InKindUnSelect|img", "InKindSelect|img", "InKind|btn",
                "Exit|btn", "ExitNoSelect|img", "ExitSelect|img");
            // Spec order matters. "Background" must come before "Background/ShowText". If it did
            // not, the path walk would first create a bare Background holding only a
            // RectTransform, and the later "Background|img+audio" spec would then add a second
            // object with the same name.
            Window<NormalRun>(ui, "Background|img+audio", "Background/ShowText|text+audio", "Background/Btn|go", "Background/Btn/SureSelect|img",
                "Background/Btn/SureNoSelect|img", "Background/Btn/Sure|btn", "Background/Btn/ReturnSelect|img", "Background/Btn/ReturnNoSelect|img",
                "Background/Btn/Return|btn");
            Window<ScanQRCodeTips>(ui, "ReturnNoSelect|img", "ReturnSelect|img", "Return|btn");
            Window<ExitSure>(ui, "Sure|btn", "SureNoSelect|img", "SureSelect|img", "Cancel|btn", "CancelNoSelect|img", "CancelSelect|img");
            // The Intercom reference is kept because its two dialog templates are filled in below.
            Intercom intercom = Window<Intercom>(ui, "IntercomBG|img", "IntercomBG/Content|go", "IntercomBG/Bz_Dialog|img", "IntercomBG/Other_Dialog|img",
                "ShowImgTex|go", "ShowImgTex/ShowImg|img", "ShowImgTex/ShowTex|text", "Phone|img", "Phone/PhoneNum|text", "AudioSource|audio",
                "EndSelect|img", "EndNoSelect|img", "End|btn", "praScore|text");
            foreach (string dialog in new[] { "Bz_Dialog", "Other_Dialog" })
            {
                // a dialog template: [0] head image, [1] role name, [2] bubble holding [0] the content text
                Transform template = intercom.transform.Find("IntercomBG/" + dialog);
                Add("Head", template, typeof(RectTransform), typeof(Image));
                Add("Name", template, typeof(RectTransform), typeof(Text));
                Add("Content", Add("Bubble", template, typeof(RectTransform), typeof(Image)).transform, typeof(RectTransform), typeof(Text));
                // The template is deactivated only after its children are added, so it stays
                // hidden while holding the full head/name/bubble layout.
                template.gameObject.SetActive(false);
            }
            Window<BackToMain>(ui, "Background|img", "Background/SureSelect|img", "Background/SureNoSelect|img", "Background/Sure|btn",
                "Background/CancelSelect |img", "Background/CancelNoSelect |img", "Background/Cancel|btn");
            Window<Report>(ui, "Background|img", "Background/CompleteSelect |img", "Background/CompleteNoSelect|img", "Background/Complete|btn",
                "Background/endText|text");
            // A "trigger" is an Interactable with a BoxCollider but no pressable button. The input
            // fields themselves are TMP_InputField components.
            Window<Login>(ui, "Account|input", "Password|input", "LoginNoSelect|img", "LoginSelect|img", "Login|btn",
                "AccountSelection|btn", "AccountSelectionNoSelect|img", "AccountSelectionSelect|img", "ErrorContent|tmp",
                "ExitNoSelect|img", "ExitSelect|img", "Exit|btn", "AccountTrigger|trigger", "PasswordTrigger|trigger");
            AccountSelect accountSelect = Window<AccountSelect>(ui, "Content|go", "AccountItem|btn", "AccountItem/Name|tmp",
                "ReturnNoSelect|img", "ReturnSelect|img", "Return|btn");
            // AccountItem is left inactive, as a template row.
            accountSelect.transform.Find("AccountItem").gameObject.SetActive(false);
            // This replaces the component's account list with two fixed entries.
            accountSelect.accounts = new List<LoginData>
            {
                new LoginData { userName = "student01", password = "123456", name = "张三" },
                new LoginData { userName = "student02", password = "abc123", name = "李四" }
            };
        }

        private static void BuildSceneComponents(string cloudUrl)
        {
            // Each scene component gets its own child under SceneComponents.
            Transform components = Add("SceneComponents", null).transform;
            Add("EnvMove", components, typeof(EnvMoveSceneComponent));
            ButtonAudioSceneComponent buttonAudio = Add("ButtonAudio", components, typeof(ButtonAudioSceneComponent)).GetComponent<ButtonAudioSceneComponent>();
            // Both button sounds are silent 0.2 s clips of 8,820 samples each.
            buttonAudio.MRTK_ButtonPress = Clip("MRTK_ButtonPress", 0.2f);
            buttonAudio.MRTK_ButtonUnpress = Clip("MRTK_ButtonUnpress", 0.2f);

            // The QRCode object is passed to Engine.MakeAsset before it is handed to the scanner
            // as quCodePre.
            GameObject qrCode = Entity("QRCode", null, typeof(QRCode), typeof(QRCodeAddToEntity));
            Engine.MakeAsset(qrCode);
            Add("ScanQRCode", components, typeof(ScanQRCodeSceneComponent)).GetComponent<ScanQRCodeSceneComponent>().quCodePre = qrCode;
            Add("HandMenu", components, typeof(HandMenuSceneComponent));
            Add("IconMenu", components, typeof(IconMenuControllerComponent));
            Add("MeshOutline", components, typeof(MeshOutlineSceneComponent)).GetComponent<MeshOutlineSceneComponent>().outlineWidth = 0.005f;
            Add("NormalRun", components, typeof(NormalRunSceneComponent));
            CloudPlatformSceneComponent cloud = Add("CloudPlatform", components, typeof(CloudPlatformSceneComponent)).GetComponent<CloudPlatformSceneComponent>();
            cloud.loginUrl = cloudUrl + "login";
            cloud.experimentUrl = cloudUrl + "experiment";
            cloud.expStepUrl = cloudUrl + "step";
            cloud.itemID = "c4-leak-drill";

            StepControllerSceneComponent stepController = Add("StepController", components, typeof(StepControllerSceneComponent)).GetComponent<StepControllerSceneComponent>();
            // The graph and the icon list both come from Steps, so a step's node id equals its
            // index in iconDescriptionList.
            stepController.graph = StepGraph();
            stepController.fmIndex = FmIndex;
            // Entries are appended in Steps order, so the list's indices 0 to 3 match step ids "0"
            // to "3".
            foreach ((int icon, string tip) in Steps)
            {
                stepController.iconDescriptionList.Add(new StepControllerSceneComponent.IconDesctription { iconIndex = icon, description = tip });
            }
            // GameStartInit is the last scene component added.
            Add("GameStartInit", components, typeof(GameStartInitSceneComponent));
        }

        /// <summary>
        /// The step graph: one custom complex action per step id (shows its tip and waits a moment), the report after the
        /// last step, and "-1" that hides the tip when the drill ends.
        /// </summary>
        public static VisualizationGraph StepGraph()
        {
            // The graph is built in memory and is not loaded from an asset.
            VisualizationGraph graph = ScriptableObject.CreateInstance<VisualizationGraph>();
            // The loop uses <=, so four steps give five nodes with ids "0" to "4". The extra one,
            // i == Steps.Length, shows the report.
            for (int i = 0; i <= Steps.Length; i++)
            {
                // Node runs its setup lambda before it returns, so capturing the loop variable i
                // here reads the current value.
                CustomComplexActionNode step = Node<CustomComplexActionNode>(graph, node => node.id = Convert.ToString(i));
                if (i == Steps.Length)
                {
                    // The report node is added with its default field values.
                    Link(step, "Actions", graph.AddNode<ShowUIActionNode>());
                    continue;
                }
                string tip = Steps[i].tip;
                // Link counts the outputs already named "Actions …". The tip therefore becomes
                // "Actions 0" and the one-second delay "Actions 1", and that port order is the
                // order of the actions.
                Link(step, "Actions", Node<ShowTipActionNode>(graph, node => { node.isShow = true; node.content = tip; node.color = Color.white; }));
                Link(step, "Actions", Node<DelayActionNode>(graph, node => node.DelayTime = 1f));
            }
            // Node "-1" has a single action, which hides the tip.
            Link(Node<CustomComplexActionNode>(graph, node => node.id = "-1"), "Actions", Node<ShowTipActionNode>(graph, node => node.isShow = false));
            // Load is called only after every node and connection exists.
            graph.Load();
            return graph;
        }
    }
}
