/*
 * Drives a scored, step-by-step operation: each step plays a visualization action named by its
 * index, then waits for the correct icon click before scoring the step and moving on.
 * StartOperation resets state and starts step 0, and IsClickRight is called for each click; the
 * one step at fmIndex instead waits for three valve parts to be clicked in turn through
 * OnFMClick1–3. StopTask clears startTime, which stalls any waiting step, while EndOperation also
 * stops the coroutine and restores the valves. Scores land in scoreList, one per icon description,
 * and GetTotalScore sums them.
 */
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using QFramework;
using Visualization;
using System.Collections;
using System.Collections.Generic;
using VallezaFramework;
using DG.Tweening;
public class StepControllerSceneComponent : SceneComponent
{
    [SerializeField]
    public List<IconDesctription> iconDescriptionList = new();
    public List<float> scoreList = new();
    public VisualizationGraph graph;//可视化图
    public int stepIndex;//步骤图标下标
    int clickCount;//点击次数
    public int clickTime;//超时时间计数
    int time = 0;//操作总时间
    int testTime = 0;//考试总时间
    bool startTime = false;//开始计时
    bool isClickRight = false;

    Coroutine startNextStep;

    /// <summary> 场景组件启动方法 </summary>
    public override void StartComponent()
    {
        if(graph) Singleton<VisualizationExtensionManager>.Instance.RegisterAction(graph);
        // Four models are moved under modelParent and placed at fixed local positions when the
        // component starts.
        this.GetEntity<Transform>("erq_sb24").SetParent(this.GetEntity<Transform>("modelParent"));
        this.GetEntity<Transform>("erq_sb24").localPosition = new Vector3(3.435675f,0.4810669f,-1.921833f);
        this.GetEntity<Transform>("famxl1").SetParent(this.GetEntity<Transform>("modelParent"));
        this.GetEntity<Transform>("famxl1").localPosition = new Vector3(3.240715f,1.2527f,-2.269f);
        this.GetEntity<Transform>("famxl").SetParent(this.GetEntity<Transform>("modelParent"));
        this.GetEntity<Transform>("famxl").localPosition = new Vector3(3.882415f,1.2371f,-1.9217f);
        this.GetEntity<Transform>("famxl2").SetParent(this.GetEntity<Transform>("modelParent"));
        this.GetEntity<Transform>("famxl2").localPosition = new Vector3(3.435775f,1.880067f,-1.850133f);
    }
    bool isFMClick = false;
    public int fmIndex;
    /// <summary>
    /// 场景组件结束方法
    /// </summary>
    public override void EndComponent()
    {
        startTime = false;
        Singleton<VisualizationExtensionManager>.Instance.Clear();
    }
    
    [AddListenerEvent]
    void StartOperation()
    {
        //开始可视化图
        if(graph) Singleton<VisualizationExtensionManager>.Instance.RegisterAction(graph);
        startTime = true;
        time = 1800;
        // One zero score is added per icon description, so scoreList indices match step indices.
        scoreList.Clear();
        for(int i=0;i<iconDescriptionList.Count;i++)
        {
            scoreList.Add(0);
        }
        stepIndex = 0;
        StartNextStepEvent();
        // StartCoroutine runs only up to the first wait, so this reset still comes before the step
        // reaches its valve check.
        isFMClick = false;
    }

    [AddListenerEvent]
    void EndOperation()
    {
        StopTask();
        // action stays null until the first step has started, hence the check.
        if(action!=null)action.Paused = true;
        if(startNextStep != null) StopCoroutine(startNextStep);
        Singleton<VisualizationExtensionManager>.Instance.GetAndStart("-1");
        Singleton<VisualizationExtensionManager>.Instance.Clear();
        ComponentDisable("fam_peij_177-2",false,OnFMClick1);
        ComponentDisable("fam_peij_177",false,OnFMClick2);
        ComponentDisable("fam_peij_177-1",false,OnFMClick3);
        // Duration 0 moves the three valve parts back to local Y 0.44 at once, undoing the 0.36
        // they reach when clicked.
        this.GetEntity<Transform>("fam_peij_177-1").DOLocalMoveY(0.44f,0f);
        this.GetEntity<Transform>("fam_peij_177").DOLocalMoveY(0.44f,0f);
        this.GetEntity<Transform>("fam_peij_177-2").DOLocalMoveY(0.44f,0f);
    }

    //一轮结束后可以取消步骤
    [AddListenerEvent]
    void StopTask()
    {
        startTime = false;
    }

    private void Update()
    {
    }
    [AddListenerEvent]
    void StartNextStepEvent()
    {
        if(startNextStep!=null) StopCoroutine(startNextStep);
        // Steps run from 0 to the list count inclusive: with 4 descriptions, actions "0" to "4"
        // play, the last one without an icon to click. Nothing starts while startTime is false.
        if(stepIndex <= iconDescriptionList.Count && startTime)startNextStep = StartCoroutine(StartNextStep());
    }

    IAction action;
    IEnumerator StartNextStep()
    {
        //执行一步操作动画
        action = Singleton<VisualizationExtensionManager>.Instance.GetAction(stepIndex.ToString());
        Singleton<VisualizationExtensionManager>.Instance.GetAndStart(stepIndex.ToString());
        yield return new WaitUntil(()=> action.Status == ActionStatus.Finished);
        if (stepIndex == iconDescriptionList.Count) yield break;//最后的报告动作之后没有图标
        //播放结束后开始流光异彩
        clickCount = 0;
        if (iconDescriptionList[stepIndex].iconIndex > 0)
        {
            ListenerFrameComponent.Instance.iconMenuControllerComponent.SetHighLightTask(this.GetEntity<Transform>(iconDescriptionList[stepIndex].iconIndex.ToString()).gameObject, true);
        }
        if (stepIndex == fmIndex && !isFMClick)
        {
            isFMClick = false;
            ComponentDisable("fam_peij_177-2",true,OnFMClick1);
        }
        // Ordinary steps wait for a correct click and the valve step for the third valve to
        // finish; both also need startTime, so StopTask freezes the step here.
        yield return new WaitUntil(()=> ((stepIndex != fmIndex && isClickRight && startTime) || (stepIndex == fmIndex && isFMClick &&startTime))); //是否点击正确
        //按钮点击正确，流光异彩消失
        ListenerFrameComponent.Instance.iconMenuControllerComponent.StopHighLightTask();
        //这里算分数，每多点击一次扣一分，最低为零
        scoreList[stepIndex] = 100f / iconDescriptionList.Count - (clickCount - 1)>=0? 100f / iconDescriptionList.Count - (clickCount - 1):0;
        isClickRight = false;
        stepIndex++;
        if(stepIndex <= iconDescriptionList.Count) StartNextStepEvent();
    }
    [AddListenerEvent]
    bool IsClickRight(int clickIndex)
    {
        //清理点击超时时间
        clickTime = 0;
        clickCount++;
        return isClickRight = clickIndex == iconDescriptionList[stepIndex].iconIndex;
    }
    [AddListenerEvent]
    float GetTotalScore()
    {
        float sum=0;
        foreach(float score in scoreList)
        {
            sum+=score;
        }
        // Sums of 99 or more become 100, which absorbs float loss such as 3 × 33.333 = 99.999.
        if(sum>=99) sum = 100;
        return sum;
    }
    string TimeTrans()
    {
        int minute=0;
        int second=0;
        // Formats time as MM:SS: the starting 1800 gives "30:00", and 125 gives "02:05".
        minute = time/60;
        second = time%60;
        return minute.ToString("D2")+":"+second.ToString("D2");
    }
    /// <summary>
    /// 模型穿透
    /// </summary>
    /// <param name="objName"></param>
    void ComponentDisable(string objName , bool enable,UnityEngine.Events.UnityAction action)
    {
        // Enabling makes the part outlined, clickable and hit-testable and adds the action to both
        // its click and touch-start events; disabling undoes this. The touch receiver must be the
        // first event entry or the cast fails.
        this.GetEntity<MeshOutline>(objName).enabled = enable;
        this.GetEntity<Interactable>(objName).enabled = enable;
        this.GetEntity<BoundingBox>(objName).enabled = enable;
        this.GetEntity<BoxCollider>(objName).enabled = enable;
        if(enable)
        {
            this.GetEntity<Interactable>(objName).OnClick.AddListener(action);
            ((InteractableOnTouchReceiver)this.GetEntity<Interactable>(objName).InteractableEvents[0].Receiver).OnTouchStart.AddListener(action);
        }
        else
        {
            this.GetEntity<Interactable>(objName).OnClick.RemoveListener(action);
            ((InteractableOnTouchReceiver)this.GetEntity<Interactable>(objName).InteractableEvents[0].Receiver).OnTouchStart.RemoveListener(action);
        }
    }
    void OnFMClick1()
    {
        // Each valve disables itself first so repeated clicks do nothing, then spins once and
        // moves to local Y 0.36 over 1.5 s; only when that finishes does the next valve become
        // enabled.
        ComponentDisable("fam_peij_177-2",false,OnFMClick1);
        this.GetEntity<Transform>("fam_peij_177-2").DOLocalRotate(new Vector3(0, 360, 0), 1.5f, RotateMode.FastBeyond360);
        this.GetEntity<Transform>("fam_peij_177-2").DOLocalMoveY(0.36f,1.5f).OnComplete(()=>
        {
            ComponentDisable("fam_peij_177",true,OnFMClick2);
        });
    }
    void OnFMClick2()
    {
        ComponentDisable("fam_peij_177",false,OnFMClick2);
        this.GetEntity<Transform>("fam_peij_177").DOLocalRotate(new Vector3(0, 360, 0), 1.5f, RotateMode.FastBeyond360);
        this.GetEntity<Transform>("fam_peij_177").DOLocalMoveY(0.36f,1.5f).OnComplete(()=>
        {
            ComponentDisable("fam_peij_177-1",true,OnFMClick3);
        });
    }

    void OnFMClick3()
    {
        ComponentDisable("fam_peij_177-1",false,OnFMClick3);
        this.GetEntity<Transform>("fam_peij_177-1").DOLocalRotate(new Vector3(0, 360, 0), 1.5f, RotateMode.FastBeyond360);
        this.GetEntity<Transform>("fam_peij_177-1").DOLocalMoveY(0.36f,1.5f).OnComplete(()=>
        {
            // Setting clickCount to 1 gives the valve step its full score, and isFMClick releases
            // the step's wait.
            clickCount = 1;
            isFMClick = true;
        });
    }

    /// <summary>
    /// 图标记录描述
    /// </summary>
    [System.Serializable]
    public class IconDesctription
    {
        /// <summary>
        /// iconIndex is compared with the clicked icon index and also names the icon entity to
        /// highlight.
        /// </summary>
        public int iconIndex;
        public string description;
    }

}
