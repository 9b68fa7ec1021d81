/*
 * Lets windows and the Host call scene components' methods, private ones too, through typed
 * wrappers in the public fields of ListenerFrameComponent.Instance. Each wrapper passes its own
 * name (via nameof) and its arguments to ComponentListener.Call. On first use, Call takes the
 * first component of its type in the active scene, keeps it, and invokes the same-named method by
 * reflection. Each wrapper's return type must match the target's, because the boxed result is cast
 * directly.
 */
using System.Linq;
using System.Reflection;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace VallezaFramework
{
    /// <summary>
    /// 监听发布：每个带 [AddListenerEvent] 方法的组件一个字段，调用场景中该组件的对应方法（如框架生成器所生成）
    /// </summary>
    public class ListenerFrameComponent : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake when GameRoot adds the component; the wrappers already exist from field
        /// initialization.
        /// </summary>
        public static ListenerFrameComponent Instance;

        /// <summary>
        /// The fields are public because the Host's call command finds them with GetField, which
        /// sees only public fields. The field name is the first part of such a call, as in
        /// intercom.ShowPhone.
        /// </summary>
        public ScanQRCodeSceneComponentListener scanQRCodeSceneComponent = new ScanQRCodeSceneComponentListener();
        public ModelSelectListener modelSelect = new ModelSelectListener();
        public EnvMoveSceneComponentListener envMoveSceneComponent = new EnvMoveSceneComponentListener();
        public ButtonAudioSceneComponentListener buttonAudioSceneComponent = new ButtonAudioSceneComponentListener();
        public ReportListener report = new ReportListener();
        public StepControllerSceneComponentListener stepControllerSceneComponent = new StepControllerSceneComponentListener();
        public HandMenuSceneComponentListener handMenuSceneComponent = new HandMenuSceneComponentListener();
        public IntercomListener intercom = new IntercomListener();
        public LoginListener login = new LoginListener();
        public IconMenuControllerComponentListener iconMenuControllerComponent = new IconMenuControllerComponentListener();
        public CloudPlatformSceneComponentListener cloudPlatformSceneComponent = new CloudPlatformSceneComponentListener();

        private void Awake()
        {
            Instance = this;
        }
    }

    /// <summary>
    /// 调用场景中 T 组件的（私有）监听方法
    /// </summary>
    public abstract class ComponentListener<T> where T : MonoBehaviour
    {
        /// <summary>
        /// The Unity equality check treats a destroyed component as null, so the target is looked
        /// up again after its object is destroyed.
        /// </summary>
        private T target;

        protected object Call(string methodName, params object[] args)
        {
            if (target == null)
            {
                // Inactive objects are searched too; when several components of T exist, the first
                // in root order wins.
                target = DataFrameComponent.Hierarchy_GetAllObjectsInScene<T>().FirstOrDefault();
            }
            // Non-public flags let wrappers reach private methods; the name must match a method on
            // T exactly.
            MethodInfo method = typeof(T).GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // DoNotWrapExceptions lets an exception from the target surface as itself rather than
            // wrapped, so callers and the Host see its own message.
            return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class ScanQRCodeSceneComponentListener : ComponentListener<ScanQRCodeSceneComponent>
    {
        public void StartQRTracking() => Call(nameof(StartQRTracking));
        public void StopQRTracking() => Call(nameof(StopQRTracking));
        /// <summary>
        /// The result is unboxed, so the target must return bool itself.
        /// </summary>
        public bool GetInit() => (bool)Call(nameof(GetInit));
        public void EndComponent() => Call(nameof(EndComponent));
        public bool GetIsFirstScan() => (bool)Call(nameof(GetIsFirstScan));
    }

    public class ModelSelectListener : ComponentListener<ModelSelect>
    {
        /// <summary>
        /// Unboxing needs the target to return OperationModel.
        /// </summary>
        public OperationModel GetOperationModel() => (OperationModel)Call(nameof(GetOperationModel));
    }

    public class EnvMoveSceneComponentListener : ComponentListener<EnvMoveSceneComponent>
    {
        public void InitView() => Call(nameof(InitView));
        public void SetEnvMoveData() => Call(nameof(SetEnvMoveData));
        public void SaveEnvMoveData() => Call(nameof(SaveEnvMoveData));
        public void AddListener() => Call(nameof(AddListener));
        public void RemoveListener() => Call(nameof(RemoveListener));
        public EnvMoveData GetEnvMoveData() => (EnvMoveData)Call(nameof(GetEnvMoveData));
    }

    public class ButtonAudioSceneComponentListener : ComponentListener<ButtonAudioSceneComponent>
    {
        public void PlayButtonPressAudio() => Call(nameof(PlayButtonPressAudio));
        public void PlayButtonUnpressAudio() => Call(nameof(PlayButtonUnpressAudio));
    }

    public class ReportListener : ComponentListener<Report>
    {
        public void SetEndText(string text) => Call(nameof(SetEndText), text);
        public void ShowThisViewEvent() => Call(nameof(ShowThisViewEvent));
    }

    public class StepControllerSceneComponentListener : ComponentListener<StepControllerSceneComponent>
    {
        public void StartOperation() => Call(nameof(StartOperation));
        public void EndOperation() => Call(nameof(EndOperation));
        public void StopTask() => Call(nameof(StopTask));
        public void StartNextStepEvent() => Call(nameof(StartNextStepEvent));
        public bool IsClickRight(int clickIndex) => (bool)Call(nameof(IsClickRight), clickIndex);
        /// <summary>
        /// Unboxing to float throws InvalidCastException if the target returns another numeric
        /// type, such as double.
        /// </summary>
        public float GetTotalScore() => (float)Call(nameof(GetTotalScore));
    }

    public class HandMenuSceneComponentListener : ComponentListener<HandMenuSceneComponent>
    {
        public void OnAddListener() => Call(nameof(OnAddListener));
        public void OnRemoveListener() => Call(nameof(OnRemoveListener));
    }

    public class IntercomListener : ComponentListener<Intercom>
    {
        /// <summary>
        /// From the Host, the role is given by its member name, which Call parses as an enum.
        /// </summary>
        public void SetIntercom(Role role, string content, string audioName) => Call(nameof(SetIntercom), role, content, audioName);
        public void DeleteIntercom(int count) => Call(nameof(DeleteIntercom), count);
        public void ShowPhone(string phoneNum) => Call(nameof(ShowPhone), phoneNum);
        public void ShowTexContent(ShowImgType imgName, string content, string audioName) => Call(nameof(ShowTexContent), imgName, content, audioName);
        public void ShowTimeOrScore(string content) => Call(nameof(ShowTimeOrScore), content);
    }

    public class LoginListener : ComponentListener<Login>
    {
        /// <summary>
        /// AccountSelect passes the chosen account's userName and password here.
        /// </summary>
        public void SetAccountData(string account, string password) => Call(nameof(SetAccountData), account, password);
    }

    public class IconMenuControllerComponentListener : ComponentListener<IconMenuControllerComponent>
    {
        public void OnAddListener() => Call(nameof(OnAddListener));
        public void OnRemoveListener() => Call(nameof(OnRemoveListener));
        /// <summary>
        /// The icon is a GameObject, which the Host's call command cannot build from text.
        /// </summary>
        public void SetHighLightTask(GameObject icon, bool isOn) => Call(nameof(SetHighLightTask), icon, isOn);
        public void StopHighLightTask() => Call(nameof(StopHighLightTask));
    }

    public class CloudPlatformSceneComponentListener : ComponentListener<CloudPlatformSceneComponent>
    {
        /// <summary>
        /// The target's task is returned unchanged, so the caller awaits the component's own login;
        /// the cast unboxes the UniTask struct.
        /// </summary>
        public UniTask<ResultData> OnLogin(string userName, string password) => (UniTask<ResultData>)Call(nameof(OnLogin), userName, password);
        /// <summary>
        /// All four values are passed as strings.
        /// </summary>
        public void ExpStep(string stepNum, string stepScore, string stepDesc, string totalScore) => Call(nameof(ExpStep), stepNum, stepScore, stepDesc, totalScore);
    }
}
