/*
 * Checks the Login window of the drill scene against a cloud platform server that runs in the same
 * process. Each test's constructor starts a new Server on a free loopback port with accounts read
 * from accounts.json beside the test binaries, and Dispose stops it. A test shows Login through
 * ShowLogin, fills the TMP input fields, taps Login, then advances the engine until the reply
 * shows up as a record id, an error text or a window switch. The record id is read from the
 * CloudPlatformSceneComponent singleton and used to look up the steps the server stored under it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CloudPlatformServer;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using VallezaFramework;
using Xunit;
using static Tests.TestScene;

namespace Tests
{
    /// <summary>The Login window against the cloud platform server stand-in, started in-process.</summary>
    public class CloudPlatformTests : IDisposable
    {
        private readonly Server server = new Server();

        /// <summary>
        /// xUnit builds a new instance of this class for every test, so each test gets its own
        /// server on its own port, started here and stopped in Dispose.
        /// </summary>
        public CloudPlatformTests() => server.Start(FreePort(), Path.Combine(AppContext.BaseDirectory, "accounts.json"));

        public void Dispose() => server.Stop();

        /// <summary>
        /// Binding the loopback listener to port 0 lets the OS pick an unused port. The number is
        /// read from LocalEndpoint, and the listener is stopped so that Server.Start can bind that
        /// port.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// These are looked up by scene path on each use, so they belong to the scene the current
        /// test built.
        /// </summary>
        private static TMP_InputField Account => Get<TMP_InputField>("UI/Login/Account");
        private static TMP_InputField Password => Get<TMP_InputField>("UI/Login/Password");
        /// <summary>
        /// Stays null until a login succeeds: the wrong-password test expects null, and the other
        /// tests poll for a non-empty value before passing it to server.StepsOf.
        /// </summary>
        private static string RecordId => CloudPlatformSceneComponent.instance.recordId;

        /// <summary>The drill scene on this url with the Login window shown instead of ModelSelect.</summary>
        private static void ShowLogin(string url)
        {
            // Drill is given the url the Login window will post to. ModelSelect is then hidden and
            // Login shown by hand, and one Engine.Step runs a frame before the test fills the
            // fields.
            Drill(url);
            Get<ModelSelect>("UI/ModelSelect").HideThisView();
            Get<Login>("UI/Login").ShowThisView();
            Engine.Step();
        }

        /// <summary>
        /// Always uses this test's own server.BaseUrl, so the in-process Server decides whether the
        /// account is accepted.
        /// </summary>
        private void LogIn(string account, string password)
        {
            ShowLogin(server.BaseUrl);
            Account.text = account;
            Password.text = password;
            Tap("UI/Login/Login");
        }

        [Fact]
        public void RightPasswordShowsModelSelectAndStartsAnExperimentRecord()
        {
            LogIn("student02", "abc123");
            // The login answer comes back over HTTP, so the test advances frames with
            // Engine.RunUntil until the record id is set, rather than checking right after the
            // tap.
            Assert.True(Engine.RunUntil(() => !string.IsNullOrEmpty(RecordId)));
            Assert.True(Shown("UI/ModelSelect"));
            Assert.False(Shown("UI/Login"));
            Assert.False(Shown("UI/Login/ErrorContent"));
            // A non-null step list shows that the server opened a record under the same id the app
            // received.
            Assert.NotNull(server.StepsOf(RecordId));
            Assert.Empty(Errors());
        }

        [Fact]
        public void WrongPasswordShowsTheServersMessage()
        {
            LogIn("student01", "654321");
            // A failed login leaves the window in place and sets no record id, so the wait is for
            // the error content to appear.
            Assert.True(Engine.RunUntil(() => Shown("UI/Login/ErrorContent")));
            Assert.Equal("用户名或密码错误", Get<TextMeshProUGUI>("UI/Login/ErrorContent").text);
            Assert.True(Shown("UI/Login"));
            Assert.False(Shown("UI/ModelSelect"));
            Assert.Null(RecordId);
        }

        [Fact]
        public void EmptyFieldIsRefusedBeforeAnyRequest()
        {
            // A listener that is started but never accepts gives the app a url at which any
            // request would leave a pending connection.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                ShowLogin("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/");
                // First case: the account is empty and the password is filled. The reverse case
                // follows after the fields are swapped.
                Password.text = "123456";
                Tap("UI/Login/Login");
                Assert.True(Shown("UI/Login/ErrorContent"));
                Assert.Equal("账号和密码不能为空", Get<TextMeshProUGUI>("UI/Login/ErrorContent").text);
                Account.text = "student01";
                Password.text = "";
                // Clearing the error text first means the next assertion can pass only if the
                // empty-password tap set the message again.
                Get<TextMeshProUGUI>("UI/Login/ErrorContent").text = "";
                Tap("UI/Login/Login");
                Assert.Equal("账号和密码不能为空", Get<TextMeshProUGUI>("UI/Login/ErrorContent").text);
                // Poll with SelectRead on a listening socket is true when a connection is waiting.
                // 300_000 microseconds is 0.3 s, so false means neither tap reached the network.
                Assert.False(silent.Server.Poll(300_000, SelectMode.SelectRead));
                Assert.True(Shown("UI/Login"));
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public void ExpStepIsStoredUnderTheRecord()
        {
            LogIn("student01", "123456");
            Assert.True(Engine.RunUntil(() => !string.IsNullOrEmpty(RecordId)));
            // ExpStep takes the step number, step score, description and total score, in the order
            // the tuple check below reads them back from the stored StepReport.
            ListenerFrameComponent.Instance.cloudPlatformSceneComponent.ExpStep("2", "25", "佩戴空气呼吸器", "48");
            // Each report is awaited on its own, with a limit of 10 passed to RunUntil, so index 1
            // is read only after both reports have arrived.
            Assert.True(Engine.RunUntil(() => server.StepsOf(RecordId).Count == 1, 10f));
            StepReport step = server.StepsOf(RecordId)[0];
            Assert.Equal(("2", "25", "佩戴空气呼吸器", "48"), (step.stepnum, step.stepscore, step.stepdesc, step.totalScore));
            // The description mixes spaces, &, =, %, + and a trailing backslash, characters that
            // need escaping in URLs and JSON. The check below shows they reach the server
            // unchanged.
            ListenerFrameComponent.Instance.cloudPlatformSceneComponent.ExpStep("3", "25", "关闭阀门 A&B=50%+1 \\", "73");
            Assert.True(Engine.RunUntil(() => server.StepsOf(RecordId).Count == 2, 10f));
            step = server.StepsOf(RecordId)[1];
            Assert.Equal(("3", "关闭阀门 A&B=50%+1 \\", "73"), (step.stepnum, step.stepdesc, step.totalScore));
            Assert.Empty(Errors());
        }

        [Fact]
        public void AccountSelectionFillsTheFieldsExitAsksAndTriggersSelectTheFields()
        {
            ShowLogin(server.BaseUrl);
            // Going to AccountSelect and back with Return switches the two windows without filling
            // any field, hence the empty account text.
            Tap("UI/Login/AccountSelection");
            Assert.True(Shown("UI/AccountSelect"));
            Assert.False(Shown("UI/Login"));
            Tap("UI/AccountSelect/Return");
            Assert.True(Shown("UI/Login"));
            Assert.False(Shown("UI/AccountSelect"));
            Assert.Equal("", Account.text);

            Tap("UI/Login/AccountSelection");
            // Child 1 of the list content is the second entry. Its label is checked before it is
            // chosen, and the fields it fills are checked afterwards.
            Transform item = Obj("UI/AccountSelect/Content").transform.GetChild(1);
            Assert.Equal("李四", item.GetComponentInChildren<TextMeshProUGUI>().text);
            Interactable interactable = item.GetComponent<Interactable>();
            // The list item is driven by gaze, then air-tap press and release on its Interactable,
            // followed by 0.5 s of engine time before the windows are checked.
            Wearer.Gaze(interactable, true);
            Wearer.AirTapPress(interactable);
            Wearer.AirTapRelease(interactable);
            Engine.Run(0.5f);
            Assert.True(Shown("UI/Login"));
            Assert.False(Shown("UI/AccountSelect"));
            Assert.Equal(("student02", "abc123"), (Account.text, Password.text));

            // Releasing an air tap on a trigger focuses that trigger's field. Focusing Password
            // takes focus away from Account, so only one field holds it at a time.
            Wearer.AirTapRelease(Get<Interactable>("UI/Login/AccountTrigger"));
            Assert.True(Account.isFocused);
            Wearer.AirTapRelease(Get<Interactable>("UI/Login/PasswordTrigger"));
            Assert.True(Password.isFocused);
            Assert.False(Account.isFocused);

            // Exit does not quit at once; it brings up the ExitSure confirmation.
            Tap("UI/Login/Exit");
            Assert.True(Shown("UI/ExitSure"));
            Assert.Empty(Errors());
        }
    }
}
