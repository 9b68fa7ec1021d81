/*
 * Keeps the endpoint URLs and session state for a cloud learning platform, and publishes itself
 * through a static instance when the component starts. The calls must run in order: OnLogin stores
 * the parsed login response, StartExperiment reads the user id from that response and stores the
 * returned record id, and ExpStep reports each step against that record id.
 */
using Cysharp.Threading.Tasks;
using VallezaFramework;
using HotFix;
using UnityEngine;

public class CloudPlatformSceneComponent : SceneComponent
{
    //登录
    public string loginUrl;
    //响应数据
    public ResultData resultData;

    //普通实验开始
    public string experimentUrl;
    //实验id
    public string recordId;
    //步骤的详情
    public string expStepUrl;

    public static CloudPlatformSceneComponent instance;
    public string itemID;//云平台上课学习记录实验编号唯一识别符

    public override void StartComponent()
    {
        instance = this;
    }


    [AddListenerEvent]
    public async UniTask<ResultData> OnLogin(string userName, string password)
    {
        string result = await CloudPlatform.SendRequest(loginUrl,JsonUtil.ToJson(new LoginData() {userName= userName,password= password }));
        resultData = JsonUtil.FromJson<ResultData>(result);
        return resultData;
    }

    /// <summary>
    /// 实验开始
    /// </summary>
    /// <returns></returns>
    public async UniTask StartExperiment()
    {
        Debug.Log(resultData.result.userInfo.id);
        // Before OnLogin has run, resultData holds no parsed response to read the user id from.
        recordId = await CloudPlatform.StartExperiment(experimentUrl, itemID, resultData.result.userInfo.id);
        Debug.Log(recordId);
    }

    [AddListenerEvent]
    public async void ExpStep(string stepNum, string stepScore, string stepDesc, string totalScore)
    {
        string result = await CloudPlatform.ExpStep(expStepUrl, recordId, stepNum, stepScore, stepDesc, totalScore);
        Debug.Log(result);
    }
    #region Frame
    public override void EndComponent()
    {

    }
    #endregion

}
