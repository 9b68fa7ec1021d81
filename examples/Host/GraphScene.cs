// Host (the engine's part): builds the short node-graph example scene – a camera, a cube, and a graph that
// SimpleRegisterExample loads as SimpleRegisterConfig, registers and starts.
using UnityEngine;
using Visualization;
using Visualization.Example;
using static Host.SceneKit;

namespace Host
{
    public static class GraphScene
    {
        public static void Build()
        {
            Add("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            GameObject cube = Add("Cube", null, typeof(BoxCollider));
            cube.transform.position = new Vector3(0, 0, 5);
            Engine.RegisterResource("SimpleRegisterConfig", Graph());
            Add("Example", null, typeof(SimpleRegisterExample));
        }

        /// <summary>
        /// Start state "Rise" lifts the cube by 1 over 1 s; state "Spin" follows once it finished and Space is pressed,
        /// turning the cube 90° about y and doubling its size; a left click on the cube logs a line.
        /// </summary>
        public static VisualizationGraph Graph()
        {
            VisualizationGraph graph = ScriptableObject.CreateInstance<VisualizationGraph>();
            StartStateMachineNode rise = graph.AddNode<StartStateMachineNode>();
            Set(rise, "fsmName", "Demo");
            Set(rise, "stateName", "Rise");
            Link(rise, "enterActions", Node<MoveIncrementActionNode>(graph, node => { node.gameObjectPath = "Cube"; node.increment = Vector3.up; node.time = 1f; }));

            StateMachineNode spin = Node<StateMachineNode>(graph, node => node.fsmName = "Demo");
            Set(spin, "stateName", "Spin");
            Next(rise, spin);
            Link(spin, "Conditions", Node<KeyCodeConditionNode>(graph, node => { node.keyCode = KeyCode.Space; node.pressType = PressType.Click; }));
            Link(spin, "enterActions", Node<RotateIncrementActionNode>(graph, node => { node.gameObjectPath = "Cube"; node.incrementAngle = new Vector3(0, 90, 0); node.time = 1f; }));
            Link(spin, "enterActions", Node<ScaleIncrementActionNode>(graph, node => { node.gameObjectPath = "Cube"; node.operatorType = OperatorType.Multiply; node.incrementScale = new Vector3(2, 2, 2); node.time = 1f; }));

            ObjEventNode click = Node<ObjEventNode>(graph, node => { node.gameObjectPath = "Cube"; node.objEventType = ObjEventType.OnClickedLeft; });
            Link(click, "actions", Node<LogInfoActionNode>(graph, node => node.Message = "立方体被点击"));
            graph.Load();
            return graph;
        }
    }
}
