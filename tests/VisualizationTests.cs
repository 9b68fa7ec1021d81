using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Host;
using QFramework;
using SmartDesktopVisualizationExtension;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;
using Visualization;
using Visualization.Example;
using Xunit;
using static Host.SceneKit;
using static Tests.TestScene;
using static Visualization.ControlStatus;
using static Visualization.RelationalOperatorType;
using ES = Visualization.ExecuteStatus;
using Ease = DG.Tweening.Ease;
using VG = Visualization.VisualizationGraph;
using XN = XNode.Node;

namespace Tests;

/// <summary>The node-graph library: jobs V1–V8 and their rules.</summary>
public class VisualizationTests
{
    private static VisualizationManager VM => VisualizationManager.Instance;

    private static VG G() => ScriptableObject.CreateInstance<VisualizationGraph>();

    private static GameObject O(string name, params Type[] components) => Add(name, null, components);

    private static T Name<T>(T state, string fsm, string name)
    {
        Set(state, "fsmName", fsm);
        Set(state, "stateName", name);
        return state;
    }

    private static StartStateMachineNode S0(VG g, string fsm = "F") => Name(g.AddNode<StartStateMachineNode>(), fsm, "S0");

    private static StateMachineNode S1(VG g, XN last, Action<StateMachineNode> setup = null)
    {
        var s = Name(Node(g, setup ?? (_ => { })), "F", "S1");
        Next(last, s);
        return s;
    }

    private static (VG, StartStateMachineNode) New()
    {
        var g = G();
        return (g, S0(g));
    }

    private static T To<T>(VG g, XN from, string list, Action<T> setup = null) where T : XN
    {
        var n = Node(g, setup ?? (_ => { }));
        Link(from, list, n);
        return n;
    }

    private static T Enter<T>(VG g, XN state, Action<T> setup = null) where T : XN => To(g, state, "enterActions", setup);

    private static void Say(VG g, XN from, string msg, string list = "enterActions") => To<LogInfoActionNode>(g, from, list, n => n.Message = msg);

    private static T Hit<T>(VG g, Action<T> setup = null) where T : XN
    {
        var e = Node(g, setup ?? (_ => { }));
        Say(g, e, "hit", "actions");
        return e;
    }

    private static void Go(VG g, bool fsm = true)
    {
        g.Load();
        Assert.True(VM.RegisterFromVisualizationGraph(g));
        if (fsm) Assert.True(VM.RegisterAndStartAllFsm());
    }

    private static void Act<T>(Action<T> setup) where T : XN
    {
        var (g, s) = New();
        Enter(g, s, setup);
        Go(g);
    }

    // whether S1, gated by a condition, entered after a frame and `act`
    private static bool Gate<T>(Action<T> setup, Action act = null) where T : BaseConditionNode
    {
        var (g, s) = New();
        To(g, S1(g, s), "Conditions", setup);
        Go(g);
        Step();
        act?.Invoke();
        return St().Status != ES.NotStart;
    }

    private static StateMachine St(string s = "S1", string fsm = "F") => (StateMachine)VM.GetState(fsm, s);
    private static int Said(string m) => Engine.Logs.Count(l => l.message == m);
    private static int[] Says(params string[] ms) => ms.Select(Said).ToArray();
    private static void Near(Vector3 e, Vector3 a) => Assert.True((e - a).magnitude < 0.01f, $"{e} != {a}");
    private static void Step() => Engine.Step();
    private static void Run(float s) => Engine.Run(s);
    private static void Center() => Engine.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f));
    private static AudioSource Src(string clip) => GameObject.FindObjectsOfType<AudioSource>().Single(s => s.clip?.name == clip);

    private static void Mouse(int b, bool held)
    {
        Engine.SetMouseButton(b, held);
        Step();
    }

    private static GameObject Cube()
    {
        O("Main Camera", typeof(Camera)).tag = "MainCamera";
        var cube = O("Cube", typeof(BoxCollider));
        cube.transform.position = new Vector3(0, 0, 5);
        return cube;
    }

    private static void Root()
    {
        O("GameRoot", typeof(GameRoot));
        Step();
    }

    [Fact]
    public void V1_GraphSceneRuns()
    {
        Reset();
        GameObject cube = Cube();
        Assert.True(VM.RegisterFromVisualizationGraph(GraphScene.Graph()));
        Assert.True(VM.RegisterAndStartFsm("Demo", cube));
        Center();
        Mouse(0, true);
        Run(1.1f);
        Near(new Vector3(0, 1, 5), cube.transform.position);
        Assert.Equal(((LogType.Log, "立方体被点击"), ES.Finished, ES.NotStart), (Engine.Logs.Single(), St("Rise", "Demo").Status, St("Spin", "Demo").Status));
        Engine.SetKey(KeyCode.Space, true);
        Run(1.1f);
        Assert.Equal((ES.Finished, 90f), (St("Spin", "Demo").Status, Mathf.Round(cube.transform.eulerAngles.y)));
    }

    [Fact]
    public void V2_ExamplesAndFsmManagement()
    {
        Reset();
        VG simple = G(), common = G(), only = G();
        Say(simple, S0(simple, "S"), "simple");
        Say(common, S0(common), "common");
        Say(only, S0(only, "O"), "state");
        Hit<GlobalEventNode>(only);
        foreach (var x in new[] { simple, common, only }) x.Load();
        Engine.RegisterResource("SimpleRegisterConfig", simple);
        O("Simple", typeof(SimpleRegisterExample));
        O("Common").AddComponent<CommonRegisterExample>().visualizationConfig = common;
        O("Only").AddComponent<OnlyRegisterEventExample>().visualizationConfig = only;
        Step();
        Assert.Equal(new[] { 1, 1, 0, 1 }, Says("simple", "common", "state", "hit"));
        VM.AddFsm("F", VM.GetOrAddFsm("F"));
        VM.ClearAll();
        Assert.Null(VM.GetFsm("F"));
        Assert.Equal(new[] { "FsmF已存在", "找不到FsmF" }, Errors());
    }

    [Fact]
    public void V3_EventsRunTheirActions()
    {
        Reset();
        Cube();
        GameObject button = O("Button", typeof(RectTransform));
        var g = G();
        Hit<ObjEventNode>(g, n => n.gameObjectPath = "Cube");
        Hit<UIEventNode>(g, n => n.gameObjectPath = "Button");
        To<MouseClickConditionNode>(g, Hit<GlobalEventNode>(g), "conditions");
        Go(g, false);
        Center();
        Engine.Pointer(button, PointerEventKind.Click);
        Assert.Equal(1, Said("hit"));
        Mouse(0, true);
        Assert.Equal(3, Said("hit"));
    }

    [Theory]
    [InlineData(ConditionType.All, false, false)]
    [InlineData(ConditionType.Or, false, true)]
    [InlineData(ConditionType.All, true, false)]
    [InlineData(ConditionType.Or, true, true)]
    public void V4_AllOrAnyConditions(ConditionType type, bool complex, bool enters)
    {
        Reset();
        O("Off").SetActive(false);
        O("On");
        var (g, s) = New();
        XN to = S1(g, s, n => n.conditionType = type);
        if (complex) to = To<ComplexConditionNode>(g, to, "Conditions", n => n.ConditionType = type);
        foreach (string p in new[] { "Off", "On" }) To<ObjActivateConditionNode>(g, to, "Conditions", n => n.gameObjectPath = p);
        Go(g);
        Step();
        Assert.Equal(enters, St().Status == ES.Finished);
    }

    [Fact]
    public void V5_ObjectActions()
    {
        Reset();
        GameObject box = Entity("Box", null, typeof(MeshRenderer)), lamp = Entity("Lamp", null), tip = Entity("HintText", null, typeof(Text)), tmp = O("Tmp", typeof(TextMeshPro));
        tip.SetActive(false);
        Root();
        var (g, s) = New();
        Enter<ActiveActionNode>(g, s, n => n.activeObjects.Add(new ActiveObject { entityName = "Lamp", activeType = ActiveType.Hide }));
        Enter<ChangeMaterialColorActionNode>(g, s, n => { n.gameObjectPath = "Box"; n.color = Color.red; });
        Enter<UpdateTextActionNode>(g, s, n => { n.gameObjectPath = "Tmp"; n.textContent = "hi"; });
        Enter<ScaleActionNode>(g, s, n => { n.gameObjectPath = "Box"; n.targetPoint = Vector3.one * 2; });
        Enter<ShowTipActionNode>(g, s, n => { n.isShow = true; n.content = "tip"; });
        Enter<MoveActionNode>(g, s, n => { n.entityName = "Box"; n.targetPoint = Vector3.one; });
        Go(g);
        Run(0.1f);
        Assert.Equal((false, Color.red, "hi"), (lamp.activeSelf, box.GetComponent<Renderer>().material.color, tmp.GetComponent<TextMeshPro>().text));
        Assert.Equal((true, "tip"), (tip.activeSelf, tip.GetComponent<Text>().text));
        Assert.Equal((Vector3.one, Vector3.one * 2), (box.transform.position, box.transform.localScale));
    }

    [Fact]
    public void V6_FlowActions()
    {
        Reset();
        GameObject gate = O("Gate");
        gate.SetActive(false);
        Root();
        var (g, s) = New();
        Enter<TaskActionNode>(g, s, n => { n.taskName = "t"; n.isStart = true; n.repeatCount = 0; });
        var seq = Enter<ComplexActionNode>(g, s);
        To<ObjActivateConditionNode>(g, To<ConditionActionNode>(g, seq, "Actions"), "Conditions", n => n.gameObjectPath = "Gate");
        To<LogInfoActionNode>(g, seq, "Actions", n => { n.Message = "done"; n.WarningType = WarningType.Warning; });
        Enter<TaskActionNode>(g, s, n => n.taskName = "t");
        Go(g);
        var tasks = (IDictionary)typeof(UniTaskFrameComponent).GetField("tasks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UniTaskFrameComponent.Instance);
        Run(0.2f);
        Assert.Equal((true, 0), (tasks.Contains("t"), Said("done")));
        gate.SetActive(true);
        Step();
        Assert.Equal(((LogType.Warning, "done"), ES.Finished, false), (Engine.Logs.Single(), St("S0").Status, tasks.Contains("t")));
    }

    [Theory]
    [InlineData(false, Pause)]
    [InlineData(true, Pause, Resume)]
    [InlineData(false, Stop, Resume)]
    public void V7_AudioActions(bool music, params ControlStatus[] then)
    {
        Reset();
        foreach (string c in new[] { "bgm", "snd", "voc" }) Engine.RegisterResource(c, Clip(c, 1f));
        var (g, s) = New();
        Enter<SoundActionNode>(g, s, n => n.musicName = "snd");
        Enter<VoiceActionNode>(g, s, n => n.musicName = "voc");
        foreach (ControlStatus c in then.Prepend(Play)) Enter<BackgroundMusicActionNode>(g, s, n => { n.controlStatus = c; n.musicName = "bgm"; });
        Go(g);
        Run(0.1f);
        Assert.Equal((music, true, true), (Src("bgm").isPlaying, Src("voc").isPlaying, Src(null).isPlaying));
    }

    [Fact]
    public void V8_StepActionsById()
    {
        Reset();
        var g = G();
        To<LogInfoActionNode>(g, Node<CustomComplexActionNode>(g, n => n.id = "1"), "Actions", n => { n.Message = "step"; n.WarningType = WarningType.Error; });
        g.Load();
        var ext = VisualizationExtensionManager.Instance;
        ext.RegisterAction(g);
        Assert.Same(ext.GetAction("1"), ext.GetAndStart("1"));
        Assert.Null(ext.GetAndStart("2"));
        Assert.Equal(new[] { "step", "找不到动作2" }, Errors());
        ext.Clear();
        Assert.Null(ext.GetAction("1"));
    }

    [Theory]
    [InlineData(Equal, 2f, false, true)]
    [InlineData(NotEqual, 2f, false, false)]
    [InlineData(GreaterThan, 2f, false, false)]
    [InlineData(GreaterThanOrEqual, 2f, false, true)]
    [InlineData(LessThan, 3f, false, true)]
    [InlineData(LessThanOrEqual, 1f, false, false)]
    [InlineData(LessThanOrEqual, 1f, true, true)]
    public void DistanceOperatorsAndTakeNot(RelationalOperatorType op, float value, bool takeNot, bool holds)
    {
        Reset();
        O("A");
        O("B").transform.position = Vector3.up * 2;
        Assert.Equal(holds, Gate<DistanceConditionNode>(n => { n.gameObjectPath = "A"; n.targetPath = "B"; n.relationalOperatorType = op; n.distanceValue = value; n.takeNot = takeNot; }));
    }

    [Theory]
    [InlineData(ExecuteType.MySequence, false, true)]
    [InlineData(ExecuteType.MySequence, true, true)]
    [InlineData(ExecuteType.Parallel, false, false)]
    [InlineData(ExecuteType.Parallel, false, true)]
    public void SequenceParallelAndWaitForLastState(ExecuteType type, bool ignore, bool checkWait)
    {
        Reset();
        GameObject a = O("A"), b = O("B");
        var (g, s) = New();
        s.enterExecuteType = type;
        foreach (string p in new[] { "A", "B" }) Enter<MoveIncrementActionNode>(g, s, n => { n.gameObjectPath = p; n.increment = Vector3.up; n.time = 0.5f; });
        S1(g, s, n => n.ignoreLastStateMachine = ignore);
        Go(g);
        Run(0.2f);
        ES early = St().Status;
        Run(0.4f);
        Assert.Equal((true, type == ExecuteType.Parallel), (a.transform.position.y > 0.999f, b.transform.position.y > 0.999f));
        if (checkWait) Assert.Equal(ignore ? ES.Finished : ES.NotStart, early);
    }

    [Theory]
    [InlineData(RepeatTime.OnlyRepeatCount, 3)]
    [InlineData(RepeatTime.Forever, 8)]
    public void RepeatCountOrForever(RepeatTime time, int min)
    {
        Reset();
        var (g, s) = New();
        var r = Enter<RepeatActionNode>(g, s, n => { n.repeatTime = time; n.repeatCount = 3; });
        Say(g, r, "r", "Actions");
        To<DelayActionNode>(g, r, "Actions", n => n.DelayTime = 0.1f);
        Go(g);
        Run(1f);
        Assert.InRange(Said("r"), min, min * 5 / 4);
        Assert.Equal(time == RepeatTime.Forever ? ES.Started : ES.Finished, St("S0").Status);
    }

    [Fact]
    public void SwitchTakesTheFirstTrueBranch()
    {
        Reset();
        O("Off").SetActive(false);
        O("On");
        var (g, s) = New();
        var sw = Enter<SwitchActionNode>(g, s);
        foreach (var (path, msg) in new (string, string)[] { ("Off", "1"), ("On", "2"), (null, "3") })
        {
            var b = To<SwitchNode>(g, sw, "switchPorts");
            if (path != null) b.GetOutputPort("ConditionPort").Connect(Node<ObjActivateConditionNode>(g, n => n.gameObjectPath = path).GetInputPort("ConditionPort"));
            b.GetOutputPort("ActionPort").Connect(Node<LogInfoActionNode>(g, n => n.Message = msg).GetInputPort("ActionPort"));
        }
        Go(g);
        Step();
        Assert.Equal(new[] { 0, 1, 0 }, Says("1", "2", "3"));
    }

    [Fact]
    public void UnknownOrEmptyFsmsAreLogged()
    {
        Reset();
        Assert.False(VM.RegisterAndStartAllFsm());
        Assert.False(VM.RegisterAndStartFsm("X"));
        VM.GetOrAddFsm("E");
        Assert.False(VM.RegisterAndStartFsm("E", O("Dep")));
        Assert.Equal(new[] { "没有状态机", "找不到FsmX", "FsmE没有状态" }, Errors());
    }

    [Fact]
    public void StateJudge()
    {
        Reset();
        var (g, s) = New();
        Enter<DelayActionNode>(g, s, n => n.DelayTime = 0.5f);
        To<StateJudgeConditionNode>(g, Hit<GlobalEventNode>(g), "conditions", n => { n.fsmName = "F"; n.stateName = "S0"; n.executeStatus = ES.Started; });
        Go(g);
        Run(0.3f);
        Assert.InRange(Said("hit"), 15, 18);
        Run(0.7f);
        Assert.InRange(Said("hit"), 28, 31);
    }

    [Theory]
    [InlineData(5f, true)]
    [InlineData(-5f, false)]
    public void LookAtHoldsForATargetInFront(float z, bool holds)
    {
        Reset();
        O("Eye");
        O("T").transform.position = Vector3.forward * z;
        Assert.Equal(holds, Gate<LookAtConditionNode>(n => { n.gameObjectPath = "Eye"; n.targetPath = "T"; }));
    }

    [Theory]
    [InlineData(PressType.Click, 1, 1)]
    [InlineData(PressType.Pressing, 3, 3)]
    [InlineData(PressType.Up, 0, 1)]
    public void KeyCodeClickPressingUp(PressType type, int held, int released)
    {
        Reset();
        var g = G();
        To<KeyCodeConditionNode>(g, Hit<GlobalEventNode>(g), "conditions", n => { n.keyCode = KeyCode.K; n.pressType = type; });
        Go(g, false);
        foreach (bool h in new[] { true, false })
        {
            Engine.SetKey(KeyCode.K, h);
            Run(0.05f);
            Assert.Equal(h ? held : released, Said("hit"));
        }
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(2)]
    public void ClickConditions(int kind)
    {
        Reset();
        Cube().layer = 8;
        GameObject ui = O("UI", typeof(RectTransform));
        Action click = () =>
        {
            Assert.Equal(ES.NotStart, St().Status);
            Center();
            Engine.Pointer(ui, PointerEventKind.Click);
            Mouse(0, true);
            Mouse(0, false);
        };
        Assert.True(kind == 0 ? Gate<ObjClickConditionNode>(n => n.gameObjectPath = "Cube", click) : kind == 1 ? Gate<RayCastClickConditionNode>(n => n.gameObjectPath = "Cube", click) : Gate<UIClickConditionNode>(n => n.gameObjectPath = "UI", click));
    }

    [Theory]
    [InlineData(false, 2, 2)]
    [InlineData(true, 55, 60)]
    public void GlobalEventWaitsUnlessAllowed(bool allowed, int min, int max)
    {
        Reset();
        var g = G();
        To<DelayActionNode>(g, Hit<GlobalEventNode>(g, n => n.enableActionUnFinished = allowed), "actions", n => n.DelayTime = 0.5f);
        Go(g, false);
        Run(1f);
        Assert.InRange(Said("hit"), min, max);
    }

    [Fact]
    public void CustomEventsAndMissingObjects()
    {
        Reset();
        GameObject holder = O("Holder");
        var g = G();
        foreach (string p in new[] { "Holder", "Gone" }) Hit<GlobalEventNode>(g, n => { n.targetType = TargetType.Custom; n.gameObjectPath = p; });
        Hit<ObjEventNode>(g, n => n.gameObjectPath = "Holder");
        Hit<UIEventNode>(g, n => n.gameObjectPath = "Holder");
        Go(g, false);
        Run(0.05f);
        GameObject.Destroy(holder);
        Run(0.1f);
        Assert.InRange(Said("hit"), 3, 4);
        Assert.Collection(Errors(), e => Assert.EndsWith(":Gone", e), e => Assert.Contains("Collider", e), e => Assert.Contains("RectTransform", e));
    }

    [Theory]
    [InlineData(SpaceType.World, RotationType.EulerAngle)]
    [InlineData(SpaceType.World, RotationType.Quaternion)]
    [InlineData(SpaceType.Local, RotationType.EulerAngle)]
    [InlineData(SpaceType.Local, RotationType.Quaternion)]
    public void RotateIncrement(SpaceType space, RotationType type)
    {
        Reset();
        Transform box = Add("C", O("P").transform).transform;
        box.parent.rotation = Quaternion.Euler(0, 90, 0);
        Quaternion q = Quaternion.Euler(90, 0, 0), start = box.rotation;
        Act<RotateIncrementActionNode>(n => { n.gameObjectPath = "P/C"; n.spaceType = space; n.rotationType = type; n.incrementAngle = q.eulerAngles; n.incrementRotation = q; });
        Run(0.1f);
        Assert.True(Quaternion.Angle(space == SpaceType.World ? q * start : start * q, box.rotation) < 0.5f);
    }

    [Theory]
    [InlineData(OperatorType.Add, ConfigType.Default, Ease.Linear, 4f, 6f)]
    [InlineData(OperatorType.Subtract, ConfigType.Default, Ease.InQuad, 1f, -2f)]
    [InlineData(OperatorType.Multiply, ConfigType.Custom, Ease.InQuad, 8f, 8f)]
    [InlineData(OperatorType.Divide, ConfigType.Default, Ease.Linear, 1.25f, 0.5f)]
    public void ScaleIncrementAndEase(OperatorType op, ConfigType config, Ease ease, float halfway, float end)
    {
        Reset();
        Transform box = O("Box").transform;
        box.localScale = Vector3.one * 2;
        Act<ScaleIncrementActionNode>(n =>
        {
            n.gameObjectPath = "Box"; n.operatorType = op; n.incrementScale = Vector3.one * 4; n.time = 1; n.configType = config; n.easeType = ease;
            n.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 1));
        });
        Run(31 / 60f);
        Assert.Equal(halfway, box.localScale.x, 2);
        Run(0.6f);
        Near(Vector3.one * end, box.localScale);
    }

    [Theory]
    [InlineData(true, ColliderType.BoxCollider, false)]
    [InlineData(true, ColliderType.CapsuleCollider, true)]
    [InlineData(false, ColliderType.BoxCollider, true)]
    public void Collider(bool enable, ColliderType type, bool hadSphere)
    {
        Reset();
        GameObject box = hadSphere ? O("Box", typeof(SphereCollider)) : O("Box");
        Act<ColliderActionNode>(n => { n.gameObjectPath = "Box"; n.enableCollider = enable; n.colliderType = type; n.isTrigger = true; n.colliderSize = Vector3.right; n.colliderOffset = Vector3.up; n.colliderHeight = 5; });
        Step();
        Collider collider = box.GetComponents<Collider>().SingleOrDefault();
        Assert.Equal(enable ? type.ToString() : null, collider?.GetType().Name);
        if (collider is BoxCollider b) Assert.Equal((Vector3.right, Vector3.up, true), (b.size, b.center, b.isTrigger));
        if (collider is CapsuleCollider c) Assert.Equal((5f, Vector3.up, true), (c.height, c.center, c.isTrigger));
    }

    [Fact]
    public void AnimAndExtension()
    {
        Reset();
        Entity("Door", null).AddComponent<Animation>().AddClip(new AnimationClip { name = "open", length = 1f }, "open");
        Root();
        Act<AnimActionNode>(n => { n.entityName = "Door"; n.animName = "open"; });
        Run(0.5f);
        Assert.Equal(ES.Started, St("S0").Status);
        Run(0.6f);
        Assert.Equal(ES.Finished, St("S0").Status);
        bool done = false;
        ActionKit.Sequence().Anim("Door", "open", 2f).StartCurrentScene(() => done = true);
        Run(0.4f);
        Assert.False(done);
        Run(0.2f);
        Assert.True(done);
    }

    [Theory]
    [InlineData(true, 2)]
    [InlineData(false, 1)]
    public void ResetFsmOrState(bool fsm, int bRuns)
    {
        Reset();
        var (g, s) = New();
        Say(g, s, "a");
        Say(g, S1(g, s), "b");
        var r = S0(g, "R");
        if (fsm) Enter<ResetFsmActionNode>(g, r, n => n.fsmName = "F");
        else Enter<ResetStateActionNode>(g, r, n => { n.fsmName = "F"; n.stateName = "S0"; });
        Go(g);
        Run(0.5f);
        Assert.Equal(new[] { 2, bRuns }, Says("a", "b"));
    }
}
