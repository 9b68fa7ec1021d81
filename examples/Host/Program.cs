// Host (the engine's part): starts a scene, runs the frame loop and takes typed commands in place of the HoloLens wearer.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VallezaFramework;

namespace Host
{
    /// <summary>
    /// Drives the host from text. Main builds the starting scene through Execute, then Run hands
    /// every non-empty input line to Execute, so a script file and typed input take the same
    /// commands.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed once at startup, again by help, and after the message for an unknown command.
        /// </summary>
        private const string Help = @"Host [drill|graph] [script]: starts the scene (default drill), then takes commands from the script or standard input:
  scene drill|graph          start a fresh scene (drill: cloud server from HOLO_CLOUD_URL, default http://127.0.0.1:5080/)
  step [n] | wait <seconds>  run frames / engine time
  gaze <obj> on|off          gaze at an Interactable (obj: entity name or full path such as UI/ModelSelect/Offline)
  press <obj> | release <obj>  air-tap press / release
  tap <obj>                  gaze, press, release, then wait 0.5 s
  touch <obj>                touch a pressable button (down, up) and wait 0.5 s;  touchstart <obj>: touch an Interactable
  palm <obj> up|down         palm up/down at a hand menu (HandMenu, IconMenu)
  qr <content>               a QR code seen in front of the wearer
  key <KeyCode>              press a key for one frame
  click <x> <y> [right]      move the mouse to screen x,y and click
  show|hide <Window>         show or hide a window (ModelSelect, Login, ...);  windows: the windows shown
  type <obj> <text>          type into an input field (UI/Login/Account, UI/Login/Password)
  call <field>.<method> [args]  a published listener call, e.g. call intercom.ShowPhone 119
  tree [obj] | text <obj> | pose <obj>   print the hierarchy / a text / a position, rotation and scale
  quit";

        /// <summary>Host [drill|graph] [script]: starts the scene, then reads commands from the script or standard input.</summary>
        public static void Main(string[] args)
        {
            Console.WriteLine(Help);
            // With no arguments the drill scene is built. Any first argument other than graph also
            // gives the drill scene, because Execute checks only for graph.
            Execute(new[] { "scene", args.Length > 0 ? args[0] : "drill" });
            using TextReader input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
            // Echo is on only when a script file is given, so the transcript shows each command
            // before its output; typed input is not repeated.
            Run(input, args.Length > 1);
        }

        /// <summary>Executes one command per line until quit, the end of the input or Application.Quit.</summary>
        private static void Run(TextReader input, bool echo)
        {
            string line;
            // QuitRequested is checked before each read, so a command that quits the application
            // ends the loop without waiting for another line.
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                // Everything after the first # is dropped, then the rest is split on spaces with
                // empty tokens removed: "tap  UI/ModelSelect/Offline  # go" becomes [tap,
                // UI/ModelSelect/Offline].
                string[] args = line.Split('#')[0].Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Blank and comment-only lines run nothing and are not echoed.
                if (args.Length == 0) continue;
                if (echo) Console.WriteLine("> " + line);
                // quit is handled here because Execute has no case for it and would report it as
                // unknown.
                if (args[0] == "quit") break;
                try
                {
                    Execute(args);
                }
                catch (Exception exception)
                {
                    // A bad number, a missing argument or an object that cannot be found ends only
                    // this command; the loop goes on with the next line.
                    Console.WriteLine("error: " + exception.Message);
                }
            }
            // Tells a quit requested by the application apart from the end of input or a quit
            // command.
            if (Engine.QuitRequested) Console.WriteLine("Application.Quit");
        }

        public static void Execute(string[] args)
        {
            // The second token, or null when there is none; commands that need more tokens read
            // args[2] and beyond directly.
            string arg = args.Length > 1 ? args[1] : null;
            switch (args[0])
            {
                case "scene":
                    // ResetScene and ClearAll run before any Build, and 0.1 s of engine time runs
                    // after it, before the next command is read.
                    Engine.ResetScene();
                    Visualization.VisualizationManager.Instance.ClearAll();
                    if (arg == "graph") GraphScene.Build();
                    else DrillScene.Build(Environment.GetEnvironmentVariable("HOLO_CLOUD_URL") ?? "http://127.0.0.1:5080/");
                    Engine.Run(0.1f);
                    break;
                // The count is parsed anew on each pass of the loop. step alone runs one frame;
                // step 0 or a negative count runs none.
                case "step": for (int i = 0; i < (arg == null ? 1 : int.Parse(arg)); i++) Engine.Step(); break;
                case "wait": Engine.Run(Number(arg)); break;
                // Any word other than on ends the gaze.
                case "gaze": Wearer.Gaze(Get<Interactable>(arg), args[2] == "on"); break;
                case "press": Wearer.AirTapPress(Get<Interactable>(arg)); break;
                case "release": Wearer.AirTapRelease(Get<Interactable>(arg)); break;
                case "tap":
                    // Runs a full air tap on one object: gaze on, press and release, then 0.5 s of
                    // engine time. That wait is longer than the 245 ms delay that window release
                    // handlers wait before switching windows.
                    Interactable target = Get<Interactable>(arg);
                    Wearer.Gaze(target, true);
                    Wearer.AirTapPress(target);
                    Wearer.AirTapRelease(target);
                    Engine.Run(0.5f);
                    break;
                case "touch":
                    // Touch down and up on the same button, with no frame in between; the 0.5 s
                    // afterwards leaves room for delayed release handlers.
                    Wearer.Touch(Get<PressableButtonHoloLens2>(arg), true);
                    Wearer.Touch(Get<PressableButtonHoloLens2>(arg), false);
                    Engine.Run(0.5f);
                    break;
                case "touchstart": Wearer.TouchStart(Get<Interactable>(arg)); break;
                // up raises the palm and any other word lowers it; then one frame runs.
                case "palm": Wearer.Palm(Get<HandConstraintPalmUp>(arg), args[2] == "up"); Engine.Step(); break;
                // Only the first word after qr is passed, because the line is split on spaces. The
                // code is placed at (0, 0, 1) with no rotation, then 1 s runs.
                case "qr": Wearer.SeeQRCode(arg, new Vector3(0, 0, 1), Quaternion.identity); Engine.Run(1f); break;
                case "key":
                    // The key name must match a KeyCode member exactly, such as Space. The key is
                    // held for one frame and released in the next.
                    Engine.SetKey(Enum.Parse<KeyCode>(arg), true);
                    Engine.Step();
                    Engine.SetKey(Enum.Parse<KeyCode>(arg), false);
                    Engine.Step();
                    break;
                case "click":
                    // right as the fourth token selects button 1; anything else selects button 0.
                    // x and y are screen coordinates read with the invariant culture.
                    int button = args.Length > 3 && args[3] == "right" ? 1 : 0;
                    Engine.SetMousePosition(new Vector3(Number(arg), Number(args[2]), 0));
                    Engine.SetMouseButton(button, true);
                    Engine.Step();
                    Engine.SetMouseButton(button, false);
                    Engine.Step();
                    break;
                case "show":
                case "hide":
                    // The window is found by its class name among all windows in the scene,
                    // inactive ones too. First throws when none matches, and Run reports that as
                    // an error.
                    BaseWindow window = DataFrameComponent.Hierarchy_GetAllObjectsInScene<BaseWindow>().First(w => w.GetType().Name == arg);
                    if (args[0] == "show") window.ShowThisView(); else window.HideThisView();
                    Engine.Step();
                    break;
                case "windows":
                    Console.WriteLine("shown: " + string.Join(" ", DataFrameComponent.Hierarchy_GetAllObjectsInScene<BaseWindow>()
                        .Where(w => w.gameObject.activeInHierarchy).Select(w => w.GetType().Name)));
                    break;
                // All tokens after the object path are joined by single spaces, so runs of spaces
                // in the text collapse. With no text the field is emptied.
                case "type": Get<TMP_InputField>(arg).text = string.Join(" ", args.Skip(2)); break;
                case "call": Call(arg, args.Skip(2).ToArray()); Engine.Step(); break;
                // Without an object, every root of the active scene is printed.
                case "tree": Print(arg == null ? null : SceneKit.Find(arg).transform, 0); break;
                case "text": Console.WriteLine(Text(SceneKit.Find(arg))); break;
                case "pose":
                    Transform pose = SceneKit.Find(arg).transform;
                    Console.WriteLine($"position {pose.position} euler {pose.eulerAngles} scale {pose.localScale}");
                    break;
                case "help": Console.WriteLine(Help); break;
                default: Console.WriteLine("unknown command; " + Help); break;
            }
        }

        /// <summary>
        /// Invariant culture makes 0.5 parse the same way under every system locale.
        /// </summary>
        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// Finds the object by path through SceneKit.Find and takes its component of type T.
        /// </summary>
        private static T Get<T>(string path) => SceneKit.Find(path).GetComponent<T>();

        /// <summary>
        /// Turns "call intercom.ShowPhone 119" into a listener call. intercom names a public field
        /// of ListenerFrameComponent.Instance, and ShowPhone names a public method on that field's
        /// object. Each value is converted by position to its parameter type: enums by member name,
        /// everything else with the invariant culture, so 119 stays the string "119".
        /// </summary>
        private static void Call(string target, string[] values)
        {
            string[] names = target.Split('.');
            object listener = typeof(ListenerFrameComponent).GetField(names[0]).GetValue(ListenerFrameComponent.Instance);
            MethodInfo method = listener.GetType().GetMethod(names[1]);
            // Values beyond the parameter count are ignored. Fewer values than parameters throw,
            // and Run reports the error.
            object[] parameters = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum
                ? Enum.Parse(p.ParameterType, values[i])
                : Convert.ChangeType(values[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            object result = method.Invoke(listener, parameters);
            // Void methods return null, so only methods with a result print anything.
            if (result != null) Console.WriteLine(result);
        }

        private static string Text(GameObject go)
        {
            // Tries a legacy Text, then TMP_Text, then TMP_InputField, and returns null when the
            // object has none of them.
            return go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<TMP_InputField>()?.text;
        }

        private static void Print(Transform transform, int depth)
        {
            // A null transform stands for the whole scene: each root is printed from depth 0.
            if (transform == null)
            {
                foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects()) Print(root.transform, 0);
                return;
            }
            string text = Text(transform.gameObject);
            // Indents two spaces per level and marks an object + when it is active itself or -
            // when it is not. Its text follows in quotes when it has one.
            Console.WriteLine(new string(' ', depth * 2) + (transform.gameObject.activeSelf ? "+ " : "- ") + transform.name + (text == null ? "" : "  \"" + text + "\""));
            foreach (Transform child in transform) Print(child, depth + 1);
        }
    }
}
