/*
 * Tests the node-graph library on graphs built in code: the helpers create nodes, set fields by
 * name, and link nodes into list fields or ports. RegisterAndStart then loads each graph and
 * registers it with the VisualizationManager singleton. Most tests build state machine "F", whose
 * start state "S0" may be followed by "S1". Frames are advanced with Engine.Step or Engine.Run,
 * and results are read from state statuses, transforms, components and the engine log. Reset at
 * the top of each test clears the scene, the manager and the extension manager; tests run one at a
 * time because they share these singletons.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using Host;
using QFramework;
using SmartDesktopVisualizationExtension;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;
using Visualization;
using Visualization.Example;
using XNode;
using Xunit;
using static Host.SceneKit;
using static Tests.TestScene;
using static Visualization.ControlStatus;
using static Visualization.ExecuteStatus;
using static Visualization.RelationalOperatorType;

namespace Tests
{
    /// <summary>The node-graph library: registering and running graphs, events, conditions and actions, and their rules.</summary>
    public class VisualizationTests
    {
        /// <summary>
        /// Read on every access, so it always returns the singleton that Reset has just cleared.
        /// </summary>
        private static VisualizationManager Manager => VisualizationManager.Instance;

        /// <summary>
        /// Graphs are ScriptableObjects, so they are made through CreateInstance rather than a
        /// constructor.
        /// </summary>
        private static VisualizationGraph NewGraph() => ScriptableObject.CreateInstance<VisualizationGraph>();

                /// <summary>
                /// Shorthand for Add with no parent, used for top-level objects that the tests then
                /// reach by their bare names.
                /// </summary>
                private static GameObject AddObject(string name, params Type[] components) => Add(name, null, components);

        /// <summary>Sets a state node's machine and state names, as the graph file would.</summary>
        private static T NameState<T>(T state, string fsmName, string stateName)
        {
            // Set writes the fields by name; StateOf later looks states up by these same two
            // names.
            Set(state, "fsmName", fsmName);
            Set(state, "stateName", stateName);
            return state;
        }

        /// <summary>The state machine's first state, named "S0".</summary>
        private static StartStateMachineNode StartState(VisualizationGraph graph, string fsmName = "F") => NameState(graph.AddNode<StartStateMachineNode>(), fsmName, "S0");

        /// <summary>State "S1" of state machine "F", following the previous state.</summary>
        private static StateMachineNode NextState(VisualizationGraph graph, Node previous, Action<StateMachineNode> setup = null)
        {
            // S1 always joins machine "F", whatever machine previous belongs to; a do-nothing
            // setup is used when none is given.
            StateMachineNode state = NameState(Node(graph, setup ?? (_ => { })), "F", "S1");
            // Next links previous to the new state, so S1 follows previous within the machine.
            Next(previous, state);
            return state;
        }

        /// <summary>A new graph holding state machine "F" with its start state.</summary>
        private static (VisualizationGraph graph, StartStateMachineNode start) NewStateMachineGraph()
        {
            // The start state is created inside the same graph, so both are returned ready for
            // further links.
            var graph = NewGraph();
            return (graph, StartState(graph));
        }

        /// <summary>A new node linked into the next slot of `from`'s list field.</summary>
        private static T LinkTo<T>(VisualizationGraph graph, Node from, string listField, Action<T> setup = null) where T : Node
        {
            // The node is created and set up first, then placed in the next slot of from's list
            // field, so the order of LinkTo calls is the order of the list.
            T node = Node(graph, setup ?? (_ => { }));
            Link(from, listField, node);
            return node;
        }

        /// <summary>
        /// States keep their on-entry actions in the "enterActions" list.
        /// </summary>
        private static T EnterAction<T>(VisualizationGraph graph, Node state, Action<T> setup = null) where T : Node => LinkTo(graph, state, "enterActions", setup);

        /// <summary>
        /// Event nodes keep their actions in "actions", so listField lets the same helper serve
        /// states and events.
        /// </summary>
        private static void LogAction(VisualizationGraph graph, Node from, string message, string listField = "enterActions") => LinkTo<LogInfoActionNode>(graph, from, listField, node => node.Message = message);

        /// <summary>An event node whose action logs "hit".</summary>
        private static T EventWithLog<T>(VisualizationGraph graph, Action<T> setup = null) where T : Node
        {
            T eventNode = Node(graph, setup ?? (_ => { }));
            LogAction(graph, eventNode, "hit", "actions");
            return eventNode;
        }

        private static void RegisterAndStart(VisualizationGraph graph, bool startFsms = true)
        {
            // The graph is loaded before it is handed to the manager, as the example components in
            // ExamplesAndFsmManagement also do.
            graph.Load();
            Assert.True(Manager.RegisterFromVisualizationGraph(graph));
            // Graphs that hold only events pass false, because RegisterAndStartAllFsm returns
            // false when no state machine exists, as UnknownOrEmptyFsmsAreLogged shows.
            if (startFsms)
            {
                Assert.True(Manager.RegisterAndStartAllFsm());
            }
        }

        /// <summary>Starts state machine "F" with this one enter action.</summary>
        private static void StartWithEnterAction<T>(Action<T> setup) where T : Node
        {
            var (graph, start) = NewStateMachineGraph();
            EnterAction(graph, start, setup);
            RegisterAndStart(graph);
        }

        /// <summary>Whether state S1, gated by the condition, has started after one frame and `act`.</summary>
        private static bool GatedStateStarts<T>(Action<T> setup, Action act = null) where T : BaseConditionNode
        {
            var (graph, start) = NewStateMachineGraph();
            // S1 has a single condition, built by setup, that gates its start.
            LinkTo(graph, NextState(graph, start), "Conditions", setup);
            RegisterAndStart(graph);
            // One frame passes before act, so the condition is evaluated at least once against the
            // scene as it was set up.
            Engine.Step();
            act?.Invoke();
            // Any status other than NotStart counts as started, so a state that has already
            // finished also counts.
            return StateOf().Status != NotStart;
        }

        private static StateMachine StateOf(string stateName = "S1", string fsmName = "F") => (StateMachine)Manager.GetState(fsmName, stateName);

        private static int LogCount(string message) => Engine.Logs.Count(log => log.message == message);

        /// <summary>
        /// The counts come back in the same order as the messages, so callers compare them against
        /// fixed arrays.
        /// </summary>
        private static int[] LogCounts(params string[] messages) => messages.Select(LogCount).ToArray();

        /// <summary>
        /// Compares vectors within 0.01 units, because tweened positions and scales stop near their
        /// target rather than exactly on it.
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.01f, $"{expected} != {actual}");

        /// <summary>
        /// The screen centre looks straight along the camera's forward axis, which is where
        /// CubeInFrontOfCamera puts the cube.
        /// </summary>
        private static void PointMouseAtScreenCenter() => Engine.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f));

        /// <summary>The one audio source with this clip (null: the one-shot sound's source).</summary>
        private static AudioSource AudioSourceWithClip(string clipName) => GameObject.FindObjectsOfType<AudioSource>().Single(source => source.clip?.name == clipName);

        /// <summary>Presses or releases the left mouse button and steps one frame.</summary>
        private static void SetLeftMouseButton(bool held)
        {
            Engine.SetMouseButton(0, held);
            // One frame lets conditions that poll the mouse see the change.
            Engine.Step();
        }

        /// <summary>A main camera and, 5 units in front of it, a cube with a collider.</summary>
        private static GameObject CubeInFrontOfCamera()
        {
            // The MainCamera tag makes this the camera that Camera.main returns for mouse rays.
            AddObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            GameObject cube = AddObject("Cube", typeof(BoxCollider));
            // Five units along +z, the forward axis of a camera with default rotation, so a ray
            // from the screen centre hits the cube's collider.
            cube.transform.position = new Vector3(0, 0, 5);
            return cube;
        }

        private static void StartFrameworkRoot()
        {
            AddObject("GameRoot", typeof(GameRoot));
            // One frame lets GameRoot start before the test builds and registers its graph.
            Engine.Step();
        }

        [Fact]
        public void GraphSceneRuns()
        {
            Reset();
            GameObject cube = CubeInFrontOfCamera();
            Assert.True(Manager.RegisterFromVisualizationGraph(GraphScene.Graph()));
            // The Demo machine is started with the cube as its object.
            Assert.True(Manager.RegisterAndStartFsm("Demo", cube));
            PointMouseAtScreenCenter();
            SetLeftMouseButton(true);
            // After 1.1 s with the button held on the cube, Rise has lifted it one unit and the
            // click has logged exactly one message.
            Engine.Run(1.1f);
            AssertNear(new Vector3(0, 1, 5), cube.transform.position);
            var log = Engine.Logs.Single();
            Assert.Equal(LogType.Log, log.type);
            Assert.Equal("立方体被点击", log.message);
            Assert.Equal(Finished, StateOf("Rise", "Demo").Status);
            // Spin has not started because it waits for the space key.
            Assert.Equal(NotStart, StateOf("Spin", "Demo").Status);

            Engine.SetKey(KeyCode.Space, true);
            // With Space held, Spin finishes within 2.1 s and leaves the cube turned 90 degrees
            // about y.
            Engine.Run(2.1f);
            Assert.Equal(Finished, StateOf("Spin", "Demo").Status);
            Assert.Equal(90f, Mathf.Round(cube.transform.eulerAngles.y));
        }

        [Fact]
        public void ExamplesAndFsmManagement()
        {
            Reset();
            var simpleGraph = NewGraph();
            var commonGraph = NewGraph();
            var eventOnlyGraph = NewGraph();
            // The three graphs use machines "S", "F" and "O"; the event-only graph also holds a
            // state that logs "state" and a global event that logs "hit".
            LogAction(simpleGraph, StartState(simpleGraph, "S"), "simple");
            LogAction(commonGraph, StartState(commonGraph), "common");
            LogAction(eventOnlyGraph, StartState(eventOnlyGraph, "O"), "state");
            EventWithLog<GlobalEventNode>(eventOnlyGraph);
            foreach (var graph in new[] { simpleGraph, commonGraph, eventOnlyGraph })
            {
                graph.Load();
            }
            // SimpleRegisterExample gets its graph as the resource named SimpleRegisterConfig,
            // while the other two examples receive theirs through a field.
            Engine.RegisterResource("SimpleRegisterConfig", simpleGraph);
            AddObject("Simple", typeof(SimpleRegisterExample));
            AddObject("Common").AddComponent<CommonRegisterExample>().visualizationConfig = commonGraph;
            AddObject("Only").AddComponent<OnlyRegisterEventExample>().visualizationConfig = eventOnlyGraph;
            Engine.Step();
            // Counts 1, 1, 0, 1: both register examples start their machines, while
            // OnlyRegisterEventExample registers only events, so "state" never logs and the global
            // event logs once in the single frame.
            Assert.Equal(new[] { 1, 1, 0, 1 }, LogCounts("simple", "common", "state", "hit"));

            // Adding "F" again after GetOrAddFsm has created it logs the already-exists error;
            // after ClearAll, GetFsm returns null and logs the not-found error, in that order.
            Manager.AddFsm("F", Manager.GetOrAddFsm("F"));
            Manager.ClearAll();
            Assert.Null(Manager.GetFsm("F"));
            Assert.Equal(new[] { "FsmF已存在", "找不到FsmF" }, Errors());
        }

        [Fact]
        public void EventsRunTheirActions()
        {
            Reset();
            CubeInFrontOfCamera();
            GameObject button = AddObject("Button", typeof(RectTransform));
            var graph = NewGraph();
            // Three events: one on the cube's collider, one on the button's RectTransform, and a
            // global event gated by a mouse click.
            EventWithLog<ObjEventNode>(graph, node => node.gameObjectPath = "Cube");
            EventWithLog<UIEventNode>(graph, node => node.gameObjectPath = "Button");
            LinkTo<MouseClickConditionNode>(graph, EventWithLog<GlobalEventNode>(graph), "conditions");
            // The graph holds only events, so no state machine is started.
            RegisterAndStart(graph, false);
            PointMouseAtScreenCenter();
            Engine.Pointer(button, PointerEventKind.Click);
            // A pointer click on the button fires only the UI event, giving one hit.
            Assert.Equal(1, LogCount("hit"));
            SetLeftMouseButton(true);
            // Holding the left button at screen centre clicks the cube and satisfies the
            // mouse-click condition, adding two hits for three in all.
            Assert.Equal(3, LogCount("hit"));
        }

        [Theory]
        [InlineData(ConditionType.All, false, false)]
        [InlineData(ConditionType.Or, false, true)]
        [InlineData(ConditionType.All, true, false)]
        [InlineData(ConditionType.Or, true, true)]
        public void AllOrAnyConditions(ConditionType type, bool complex, bool enters)
        {
            Reset();
            AddObject("Off").SetActive(false);
            AddObject("On");
            var (graph, start) = NewStateMachineGraph();
            // S1's own conditionType decides how its conditions combine.
            Node conditionHolder = NextState(graph, start, node => node.conditionType = type);
            if (complex)
            {
                // In the complex case both object conditions sit inside one ComplexConditionNode
                // of the same type, which becomes S1's only condition.
                conditionHolder = LinkTo<ComplexConditionNode>(graph, conditionHolder, "Conditions", node => node.ConditionType = type);
            }
            foreach (string path in new[] { "Off", "On" })
            {
                LinkTo<ObjActivateConditionNode>(graph, conditionHolder, "Conditions", node => node.gameObjectPath = path);
            }
            RegisterAndStart(graph);
            Engine.Step();
            // All fails because Off is inactive, and Or passes through On, whether or not the
            // conditions are nested.
            Assert.Equal(enters, StateOf().Status == Finished);
        }

        [Fact]
        public void ObjectActions()
        {
            Reset();
            // Entity registers Box, Lamp and HintText under names that the entity-based actions
            // and ShowTip look up.
            GameObject box = Entity("Box", null, typeof(MeshRenderer));
            GameObject lamp = Entity("Lamp", null);
            GameObject tip = Entity("HintText", null, typeof(Text));
            GameObject textMesh = AddObject("Tmp", typeof(TextMeshPro));
            GameObject canvasText = AddObject("TmpUi", typeof(TextMeshProUGUI));
            // The tip starts hidden, so showing it is visible to the assertions.
            tip.SetActive(false);
            StartFrameworkRoot();
            var (graph, start) = NewStateMachineGraph();
            // Seven enter actions on S0: hide Lamp, colour, two text updates, scale, show the tip
            // and move. Move finds Box by entity name, while the others use object paths.
            EnterAction<ActiveActionNode>(graph, start, node => node.activeObjects.Add(new ActiveObject { entityName = "Lamp", activeType = ActiveType.Hide }));
            EnterAction<ChangeMaterialColorActionNode>(graph, start, node => { node.gameObjectPath = "Box"; node.color = Color.red; });
            EnterAction<UpdateTextActionNode>(graph, start, node => { node.gameObjectPath = "Tmp"; node.textContent = "hi"; });
            EnterAction<UpdateTextActionNode>(graph, start, node => { node.gameObjectPath = "TmpUi"; node.textContent = "ui"; });
            EnterAction<ScaleActionNode>(graph, start, node => { node.gameObjectPath = "Box"; node.targetPoint = Vector3.one * 2; });
            EnterAction<ShowTipActionNode>(graph, start, node => { node.isShow = true; node.content = "tip"; });
            EnterAction<MoveActionNode>(graph, start, node => { node.entityName = "Box"; node.targetPoint = Vector3.one; });
            RegisterAndStart(graph);
            // 0.1 s is enough for the move and the scale to reach their targets, since the checks
            // below compare them exactly.
            Engine.Run(0.1f);
            Assert.False(lamp.activeSelf);
            Assert.Equal(Color.red, box.GetComponent<Renderer>().material.color);
            Assert.Equal("hi", textMesh.GetComponent<TextMeshPro>().text);
            Assert.Equal("ui", canvasText.GetComponent<TextMeshProUGUI>().text);
            Assert.True(tip.activeSelf);
            // ShowTip shows the HintText entity and writes its content into that entity's Text.
            Assert.Equal("tip", tip.GetComponent<Text>().text);
            Assert.Equal(Vector3.one, box.transform.position);
            Assert.Equal(Vector3.one * 2, box.transform.localScale);
        }

        [Fact]
        public void FlowActions()
        {
            Reset();
            GameObject gate = AddObject("Gate");
            gate.SetActive(false);
            StartFrameworkRoot();
            var (graph, start) = NewStateMachineGraph();
            // Starts task "t" with repeatCount 0, which FrameworkTests shows runs until it is
            // removed.
            EnterAction<TaskActionNode>(graph, start, node => { node.taskName = "t"; node.isStart = true; node.repeatCount = 0; });
            // A sequence that first waits on a ConditionActionNode until Gate is active, then logs
            // "done" as a warning.
            var sequence = EnterAction<ComplexActionNode>(graph, start);
            var waitForGate = LinkTo<ConditionActionNode>(graph, sequence, "Actions");
            LinkTo<ObjActivateConditionNode>(graph, waitForGate, "Conditions", node => node.gameObjectPath = "Gate");
            LinkTo<LogInfoActionNode>(graph, sequence, "Actions", node => { node.Message = "done"; node.WarningType = WarningType.Warning; });
            // A task node for "t" with isStart left at its default. The assertions show that "t"
            // still exists while the sequence waits and is gone once the sequence has finished.
            EnterAction<TaskActionNode>(graph, start, node => node.taskName = "t");
            RegisterAndStart(graph);
            // The task table is private, so it is read by reflection as a non-generic IDictionary
            // keyed by task name.
            var tasks = (IDictionary)typeof(UniTaskFrameComponent).GetField("tasks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UniTaskFrameComponent.Instance);
            Engine.Run(0.2f);
            Assert.True(tasks.Contains("t"));
            // Gate is still inactive after 0.2 s, so the task remains and the sequence has not
            // logged.
            Assert.Equal(0, LogCount("done"));

            gate.SetActive(true);
            Engine.Step();
            // Activating Gate lets the chain finish within one frame: the only log is the warning,
            // S0 finishes, and "t" has been removed.
            var log = Engine.Logs.Single();
            Assert.Equal(LogType.Warning, log.type);
            Assert.Equal("done", log.message);
            Assert.Equal(Finished, StateOf("S0").Status);
            Assert.False(tasks.Contains("t"));
        }

        [Theory]
        [InlineData(false, Pause)]
        [InlineData(true, Pause, Resume)]
        [InlineData(false, Stop, Resume)]
        public void AudioActions(bool musicPlaying, params ControlStatus[] then)
        {
            Reset();
            foreach (string clip in new[] { "bgm", "snd", "voc" })
            {
                Engine.RegisterResource(clip, Clip(clip, 1f));
            }
            var (graph, start) = NewStateMachineGraph();
            EnterAction<SoundActionNode>(graph, start, node => node.musicName = "snd");
            EnterAction<VoiceActionNode>(graph, start, node => node.musicName = "voc");
            // Play always comes first, followed by the case's statuses, each as its own
            // background-music node in entry order.
            foreach (ControlStatus status in then.Prepend(Play))
            {
                EnterAction<BackgroundMusicActionNode>(graph, start, node => { node.controlStatus = status; node.musicName = "bgm"; });
            }
            RegisterAndStart(graph);
            Engine.Run(0.1f);
            // Play then Pause leaves the music stopped, Pause then Resume plays it again, and Stop
            // then Resume leaves it stopped.
            Assert.Equal(musicPlaying, AudioSourceWithClip("bgm").isPlaying);
            Assert.True(AudioSourceWithClip("voc").isPlaying);
            // The voice plays on a source holding its clip, while the sound plays on a source with
            // no clip. Single requires exactly one source of each kind.
            Assert.True(AudioSourceWithClip(null).isPlaying);
        }

        [Fact]
        public void StepActionsById()
        {
            Reset();
            var graph = NewGraph();
            // Custom action "1" holds one action that logs "step" as an error.
            var step = Node<CustomComplexActionNode>(graph, node => node.id = "1");
            LinkTo<LogInfoActionNode>(graph, step, "Actions", node => { node.Message = "step"; node.WarningType = WarningType.Error; });
            graph.Load();
            var extensionManager = VisualizationExtensionManager.Instance;
            // RegisterAction indexes the graph's custom actions by their id.
            extensionManager.RegisterAction(graph);
            // GetAndStart returns the same object as GetAction and also starts it, which logs
            // "step".
            Assert.Same(extensionManager.GetAction("1"), extensionManager.GetAndStart("1"));
            // An unknown id returns null and logs the not-found error after "step".
            Assert.Null(extensionManager.GetAndStart("2"));
            Assert.Equal(new[] { "step", "找不到动作2" }, Errors());
            // Clear empties the registry, so id "1" is no longer found.
            extensionManager.Clear();
            Assert.Null(extensionManager.GetAction("1"));
        }

        [Theory]
        [InlineData(Equal, 2f, false, true)]
        [InlineData(NotEqual, 2f, false, false)]
        [InlineData(GreaterThan, 2f, false, false)]
        [InlineData(GreaterThanOrEqual, 2f, false, true)]
        [InlineData(LessThan, 3f, false, true)]
        [InlineData(LessThanOrEqual, 1f, false, false)]
        [InlineData(LessThanOrEqual, 1f, true, true)]
        [InlineData(Equal, 0f, false, true, 1f)]
        [InlineData(Equal, 0f, false, false, 11f)]
        public void DistanceOperatorsAndTakeNot(RelationalOperatorType op, float value, bool takeNot, bool holds, float? targetLocalX = null)
        {
            Reset();
            GameObject parent = AddObject("P");
            parent.transform.position = Vector3.right * 10;
            // A sits at world (11,0,0), one unit right of P at (10,0,0). B is at (11,2,0), so the
            // world distance is 2: Equal and GreaterThanOrEqual 2 hold, LessThan 3 holds,
            // LessThanOrEqual 1 fails unless takeNot inverts it.
            Add("A", parent.transform).transform.localPosition = Vector3.right;
            AddObject("B").transform.position = new Vector3(11, 2, 0);
            Assert.Equal(holds, GatedStateStarts<DistanceConditionNode>(node =>
            {
                node.gameObjectPath = "P/A";
                node.targetPath = "B";
                // In the LocalPosition cases, A's local position (1,0,0) is compared with
                // targetLocalPosition: x = 1 gives distance 0 and Equal 0 holds, while x = 11
                // gives 10 and it fails.
                if (targetLocalX is float x)
                {
                    node.distanceType = DistanceType.LocalPosition;
                    node.targetLocalPosition = Vector3.right * x;
                }
                node.relationalOperatorType = op;
                node.distanceValue = value;
                node.takeNot = takeNot;
            }));
        }

        [Theory]
        [InlineData(ExecuteType.MySequence, false, true)]
        [InlineData(ExecuteType.MySequence, true, true)]
        [InlineData(ExecuteType.Parallel, false, false)]
        [InlineData(ExecuteType.Parallel, false, true)]
        public void SequenceParallelAndWaitForLastState(ExecuteType type, bool ignore, bool checkWait)
        {
            Reset();
            GameObject first = AddObject("A");
            GameObject second = AddObject("B");
            var (graph, start) = NewStateMachineGraph();
            // enterExecuteType decides whether S0's two moves run one after the other or together.
            start.enterExecuteType = type;
            foreach (string path in new[] { "A", "B" })
            {
                // Each move raises its object by one unit over 0.5 s.
                EnterAction<MoveIncrementActionNode>(graph, start, node => { node.gameObjectPath = path; node.increment = Vector3.up; node.time = 0.5f; });
            }
            // When set, ignoreLastStateMachine lets S1 begin without waiting for S0's actions.
            NextState(graph, start, node => node.ignoreLastStateMachine = ignore);
            RegisterAndStart(graph);
            Engine.Run(0.2f);
            // S1's status is sampled at 0.2 s, before either move can have ended.
            ExecuteStatus earlyStatus = StateOf().Status;
            Engine.Run(0.4f);
            Assert.True(first.transform.position.y > 0.999f);
            // By 0.6 s the first move has ended either way. In sequence the second move is only
            // about 0.1 s into its 0.5 s, so B has also risen only in parallel.
            Assert.Equal(type == ExecuteType.Parallel, second.transform.position.y > 0.999f);
            if (checkWait)
            {
                // With ignore set, S1 has no actions and has already finished at 0.2 s; without
                // it, S1 is still waiting for S0.
                Assert.Equal(ignore ? Finished : NotStart, earlyStatus);
            }
        }

        [Theory]
        [InlineData(RepeatTime.OnlyRepeatCount, 3)]
        [InlineData(RepeatTime.Forever, 8)]
        public void RepeatCountOrForever(RepeatTime repeatTime, int min)
        {
            Reset();
            var (graph, start) = NewStateMachineGraph();
            var repeat = EnterAction<RepeatActionNode>(graph, start, node => { node.repeatTime = repeatTime; node.repeatCount = 3; });
            LogAction(graph, repeat, "r", "Actions");
            // Each body logs "r" and then waits 0.1 s.
            LinkTo<DelayActionNode>(graph, repeat, "Actions", node => node.DelayTime = 0.1f);
            RegisterAndStart(graph);
            Engine.Run(1f);
            // Forever repeats about once per 0.1 s, at least 8 times in 1 s, while count 3 stops
            // at 3. The upper bound min*5/4 uses integer division: 3 and 10.
            Assert.InRange(LogCount("r"), min, min * 5 / 4);
            // A forever repeat keeps S0 Started, while a counted one lets it finish.
            Assert.Equal(repeatTime == RepeatTime.Forever ? Started : Finished, StateOf("S0").Status);
        }

        [Fact]
        public void SwitchTakesTheFirstTrueBranch()
        {
            Reset();
            AddObject("Off").SetActive(false);
            AddObject("On");
            var (graph, start) = NewStateMachineGraph();
            var switchAction = EnterAction<SwitchActionNode>(graph, start);
            foreach (var (path, message) in new (string, string)[] { ("Off", "1"), ("On", "2"), (null, "3") })
            {
                // Each branch is a SwitchNode in switchPorts, checked in the order it was linked.
                var branch = LinkTo<SwitchNode>(graph, switchAction, "switchPorts");
                if (path != null)
                {
                    var condition = Node<ObjActivateConditionNode>(graph, node => node.gameObjectPath = path);
                    // A branch's condition and action are attached through ports rather than list
                    // fields; the third branch has no condition.
                    branch.GetOutputPort("ConditionPort").Connect(condition.GetInputPort("ConditionPort"));
                }
                var action = Node<LogInfoActionNode>(graph, node => node.Message = message);
                branch.GetOutputPort("ActionPort").Connect(action.GetInputPort("ActionPort"));
            }
            RegisterAndStart(graph);
            Engine.Step();
            // Off fails, On is the first true branch and runs, and the unconditioned third branch
            // is never reached: counts 0, 1, 0.
            Assert.Equal(new[] { 0, 1, 0 }, LogCounts("1", "2", "3"));
        }

        [Fact]
        public void UnknownOrEmptyFsmsAreLogged()
        {
            Reset();
            // Nothing has been registered, so there is no machine to start.
            Assert.False(Manager.RegisterAndStartAllFsm());
            Assert.False(Manager.RegisterAndStartFsm("X"));
            Manager.GetOrAddFsm("E");
            // Machine "E" exists but holds no states, so starting it fails even with an object
            // given.
            Assert.False(Manager.RegisterAndStartFsm("E", AddObject("Dep")));
            Assert.Equal(new[] { "没有状态机", "找不到FsmX", "FsmE没有状态" }, Errors());
        }

        [Fact]
        public void StateJudge()
        {
            Reset();
            var (graph, start) = NewStateMachineGraph();
            // The delay keeps S0 Started for 0.5 s.
            EnterAction<DelayActionNode>(graph, start, node => node.DelayTime = 0.5f);
            var globalEvent = EventWithLog<GlobalEventNode>(graph);
            // The global event fires only while S0 is Started.
            LinkTo<StateJudgeConditionNode>(graph, globalEvent, "conditions", node => { node.fsmName = "F"; node.stateName = "S0"; node.executeStatus = Started; });
            RegisterAndStart(graph);
            Engine.Run(0.3f);
            Assert.InRange(LogCount("hit"), 15, 18);
            Engine.Run(0.7f);
            // Hits grow only while S0 is Started, so after 1 s in total the count is about double
            // the count at 0.3 s, not more than three times it.
            Assert.InRange(LogCount("hit"), 28, 31);
        }

        [Theory]
        [InlineData(5f, true)]
        [InlineData(-5f, false)]
        public void LookAtHoldsForATargetInFront(float z, bool holds)
        {
            Reset();
            AddObject("Eye");
            // Eye faces +z by default, so a target at z = 5 is in front and one at z = -5 is
            // behind.
            AddObject("T").transform.position = Vector3.forward * z;
            Assert.Equal(holds, GatedStateStarts<LookAtConditionNode>(node => { node.gameObjectPath = "Eye"; node.targetPath = "T"; }));
        }

        [Theory]
        [InlineData(PressType.Click, 1, 1)]
        [InlineData(PressType.Pressing, 3, 3)]
        [InlineData(PressType.Up, 0, 1)]
        public void KeyCodeClickPressingUp(PressType type, int hitsWhileHeld, int hitsAfterRelease)
        {
            Reset();
            var graph = NewGraph();
            var keyEvent = EventWithLog<GlobalEventNode>(graph);
            LinkTo<KeyCodeConditionNode>(graph, keyEvent, "conditions", node => { node.keyCode = KeyCode.K; node.pressType = type; });
            RegisterAndStart(graph, false);
            foreach (bool isHeld in new[] { true, false })
            {
                // K is held for 0.05 s and then released for 0.05 s. Click fires once on press,
                // Pressing fires on each of the 3 frames held and stops on release, and Up fires
                // once only on release.
                Engine.SetKey(KeyCode.K, isHeld);
                Engine.Run(0.05f);
                Assert.Equal(isHeld ? hitsWhileHeld : hitsAfterRelease, LogCount("hit"));
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void ClickConditions(int kind)
        {
            Reset();
            CubeInFrontOfCamera().layer = 8;
            GameObject ui = AddObject("UI", typeof(RectTransform));
            // click checks that S1 has not started yet, then sends both a pointer click on the UI
            // object and a left press and release at screen centre, so the same act serves all
            // three condition kinds.
            Action click = () =>
            {
                Assert.Equal(NotStart, StateOf().Status);
                PointMouseAtScreenCenter();
                Engine.Pointer(ui, PointerEventKind.Click);
                SetLeftMouseButton(true);
                SetLeftMouseButton(false);
            };
            // kind selects an object click, a raycast click on the cube, or a UI click.
            bool entered = kind switch
            {
                0 => GatedStateStarts<ObjClickConditionNode>(node => node.gameObjectPath = "Cube", click),
                1 => GatedStateStarts<RayCastClickConditionNode>(node => node.gameObjectPath = "Cube", click),
                _ => GatedStateStarts<UIClickConditionNode>(node => node.gameObjectPath = "UI", click)
            };
            Assert.True(entered);
        }

        [Theory]
        [InlineData(false, 2, 2, TargetType.Global)]
        [InlineData(true, 55, 60, TargetType.Global)]
        [InlineData(false, 2, 2, TargetType.Custom)]
        public void GlobalEventWaitsUnlessAllowed(bool allowed, int min, int max, TargetType target)
        {
            Reset();
            AddObject("Holder");
            var graph = NewGraph();
            var globalEvent = EventWithLog<GlobalEventNode>(graph, node => { node.enableActionUnFinished = allowed; node.targetType = target; node.gameObjectPath = "Holder"; });
            // The event's only action besides the log is a 0.5 s delay.
            LinkTo<DelayActionNode>(graph, globalEvent, "actions", node => node.DelayTime = 0.5f);
            RegisterAndStart(graph, false);
            Engine.Run(1f);
            // Without enableActionUnFinished the event waits for its delay before it fires again,
            // so 1 s gives 2 hits. With it, the event fires about once per frame, 55 to 60 times.
            // A Custom target on Holder behaves like Global here.
            Assert.InRange(LogCount("hit"), min, max);
        }

        [Fact]
        public void CustomEventsAndMissingObjects()
        {
            Reset();
            GameObject holder = AddObject("Holder");
            var graph = NewGraph();
            // "Gone" names no object, so its custom event cannot find a target.
            foreach (string path in new[] { "Holder", "Gone" })
            {
                EventWithLog<GlobalEventNode>(graph, node => { node.targetType = TargetType.Custom; node.gameObjectPath = path; });
            }
            EventWithLog<ObjEventNode>(graph, node => node.gameObjectPath = "Holder");
            // Holder has neither a Collider nor a RectTransform, so the object event and the UI
            // event both fail to attach.
            EventWithLog<UIEventNode>(graph, node => node.gameObjectPath = "Holder");
            RegisterAndStart(graph, false);
            Engine.Run(0.05f);
            GameObject.Destroy(holder);
            Engine.Run(0.1f);
            // Only the custom event on Holder logs, for the few frames before Holder is destroyed:
            // 3 or 4 hits.
            Assert.InRange(LogCount("hit"), 3, 4);
            // Three errors in order: the missing Gone path, the object event's missing Collider,
            // and the UI event's missing RectTransform.
            Assert.Collection(Errors(),
                error => Assert.EndsWith(":Gone", error),
                error => Assert.Contains("Collider", error),
                error => Assert.Contains("RectTransform", error));
        }

        [Theory]
        [InlineData(SpaceType.World, RotationType.EulerAngle)]
        [InlineData(SpaceType.World, RotationType.Quaternion)]
        [InlineData(SpaceType.Local, RotationType.EulerAngle)]
        [InlineData(SpaceType.Local, RotationType.Quaternion)]
        public void RotateIncrement(SpaceType space, RotationType type)
        {
            Reset();
            Transform child = Add("C", AddObject("P").transform).transform;
            // The parent is turned 90 degrees about y, so world and local axes differ and the two
            // spaces give different results.
            child.parent.rotation = Quaternion.Euler(0, 90, 0);
            Quaternion increment = Quaternion.Euler(90, 0, 0);
            Quaternion startRotation = child.rotation;
            StartWithEnterAction<RotateIncrementActionNode>(node =>
            {
                node.gameObjectPath = "P/C";
                node.spaceType = space;
                node.rotationType = type;
                node.incrementAngle = increment.eulerAngles;
                node.incrementRotation = increment;
            });
            Engine.Run(0.1f);
            // World space applies the increment before the current rotation, on the left, and
            // local space applies it after, on the right. Euler and quaternion settings must
            // agree.
            Quaternion expected = space == SpaceType.World ? increment * startRotation : startRotation * increment;
            Assert.True(Quaternion.Angle(expected, child.rotation) < 0.5f);
        }

        [Theory]
        [InlineData(OperatorType.Add, ConfigType.Default, Ease.Linear, 4f, 6f)]
        [InlineData(OperatorType.Subtract, ConfigType.Default, Ease.InQuad, 1f, -2f)]
        [InlineData(OperatorType.Multiply, ConfigType.Custom, Ease.InQuad, 8f, 8f)]
        [InlineData(OperatorType.Divide, ConfigType.Default, Ease.Linear, 1.25f, 0.5f)]
        public void ScaleIncrementAndEase(OperatorType op, ConfigType config, Ease ease, float halfway, float end)
        {
            Reset();
            Transform box = AddObject("Box").transform;
            // The box starts at scale 2; the increment is 4 over a 1 s tween.
            box.localScale = Vector3.one * 2;
            StartWithEnterAction<ScaleIncrementActionNode>(node =>
            {
                node.gameObjectPath = "Box";
                node.operatorType = op;
                node.incrementScale = Vector3.one * 4;
                node.time = 1;
                node.configType = config;
                node.easeType = ease;
                node.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 1));
            });
            // 31/60 s is one frame past half of the 1 s tween, and is checked as the halfway
            // point. Add, linear: 2→6, halfway 4. Subtract, InQuad: 2→-2, halfway 2-4*0.25 = 1.
            // Multiply, custom curve: 2→8, and the curve reaches 1 at 0.5, so halfway is 8.
            // Divide, linear: 2→0.5, halfway 1.25.
            Engine.Run(31 / 60f);
            Assert.Equal(halfway, box.localScale.x, 2);
            Engine.Run(0.6f);
            AssertNear(Vector3.one * end, box.localScale);
        }

        [Theory]
        [InlineData(true, ColliderType.BoxCollider, false)]
        [InlineData(true, ColliderType.CapsuleCollider, true)]
        [InlineData(false, ColliderType.BoxCollider, true)]
        public void Collider(bool enable, ColliderType type, bool hadSphere)
        {
            Reset();
            // Two cases start with a SphereCollider, to show that an existing collider is replaced
            // or removed.
            GameObject box = hadSphere ? AddObject("Box", typeof(SphereCollider)) : AddObject("Box");
            StartWithEnterAction<ColliderActionNode>(node =>
            {
                node.gameObjectPath = "Box";
                node.enableCollider = enable;
                node.colliderType = type;
                node.isTrigger = true;
                node.colliderSize = Vector3.right;
                node.colliderOffset = Vector3.up;
                node.colliderHeight = 5;
            });
            Engine.Step();
            // SingleOrDefault needs at most one collider to remain: any sphere gives way to the
            // chosen type, and disabling leaves none.
            Collider collider = box.GetComponents<Collider>().SingleOrDefault();
            Assert.Equal(enable ? type.ToString() : null, collider?.GetType().Name);
            // A box takes colliderSize as its size and colliderOffset as its centre.
            if (collider is BoxCollider boxCollider)
            {
                Assert.Equal(Vector3.right, boxCollider.size);
                Assert.Equal(Vector3.up, boxCollider.center);
                Assert.True(boxCollider.isTrigger);
            }
            if (collider is CapsuleCollider capsuleCollider)
            {
                // A capsule takes colliderHeight and the same offset as its centre.
                Assert.Equal(5f, capsuleCollider.height);
                Assert.Equal(Vector3.up, capsuleCollider.center);
                Assert.True(capsuleCollider.isTrigger);
            }
        }

        [Fact]
        public void MeshColliderWithTriggerOffIsNoLongerATrigger()
        {
            Reset();
            MeshCollider meshCollider = AddObject("Box", typeof(MeshCollider)).GetComponent<MeshCollider>();
            // The mesh collider starts convex and as a trigger; the action leaves isTrigger at its
            // default and must clear both.
            meshCollider.convex = meshCollider.isTrigger = true;
            StartWithEnterAction<ColliderActionNode>(node => { node.gameObjectPath = "Box"; node.enableCollider = true; node.colliderType = ColliderType.MeshCollider; });
            Engine.Step();
            Assert.False(meshCollider.convex || meshCollider.isTrigger);
        }

        [Fact]
        public void AnimAndExtension()
        {
            Reset();
            // Door has a 1 s "open" clip; Lamp has no Animation component.
            Entity("Door", null).AddComponent<Animation>().AddClip(new AnimationClip { name = "open", length = 1f }, "open");
            Entity("Lamp", null);
            StartFrameworkRoot();
            StartWithEnterAction<AnimActionNode>(node => { node.entityName = "Door"; node.animName = "open"; });
            Engine.Run(0.5f);
            Assert.Equal(Started, StateOf("S0").Status);
            Engine.Run(0.6f);
            // S0 stays Started at 0.5 s and has finished after 1.1 s, so the anim action waits for
            // the clip's length.
            Assert.Equal(Finished, StateOf("S0").Status);

            bool done = false;
            // With a third argument of 2, the 1 s clip completes between 0.4 and 0.6 s.
            ActionKit.Sequence().Anim("Door", "open", 2f).StartCurrentScene(() => done = true);
            Engine.Run(0.4f);
            Assert.False(done);
            Engine.Run(0.2f);
            Assert.True(done);

            int finished = 0;
            // Three failing steps: an unknown clip on Door, Lamp with no Animation, and an unknown
            // entity. Each logs an error, and the sequence still completes once within a frame.
            ActionKit.Sequence().Anim("Door", "close").Anim("Lamp", "open").Anim("Gone", "open").StartCurrentScene(() => finished++);
            Engine.Step();
            Assert.Equal(1, finished);
            Assert.Equal(3, Errors().Length);
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 1)]
        public void ResetFsmOrState(bool resetWholeFsm, int bRuns)
        {
            Reset();
            var (graph, start) = NewStateMachineGraph();
            LogAction(graph, start, "a");
            LogAction(graph, NextState(graph, start), "b");
            // Machine "R" starts alongside "F", and its start state resets F.
            var resetterStart = StartState(graph, "R");
            if (resetWholeFsm)
            {
                EnterAction<ResetFsmActionNode>(graph, resetterStart, node => node.fsmName = "F");
            }
            else
            {
                EnterAction<ResetStateActionNode>(graph, resetterStart, node => { node.fsmName = "F"; node.stateName = "S0"; });
            }
            RegisterAndStart(graph);
            Engine.Run(0.5f);
            // Both resets rerun S0, so "a" logs twice. Resetting the whole machine also reruns S1,
            // so "b" logs twice; resetting only S0 leaves "b" at its single run.
            Assert.Equal(new[] { 2, bRuns }, LogCounts("a", "b"));
        }
    }
}
