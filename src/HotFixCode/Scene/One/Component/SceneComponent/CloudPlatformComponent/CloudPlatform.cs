/*
 * Static HTTP helpers for the cloud platform; every request is a POST, and each helper returns the
 * response body as text. One SendRequest overload puts JSON in the body, while the other sends no
 * body and encodes its parameters into the query string. StartExperiment and ExpStep build those
 * query parameters.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class CloudPlatform
{
    public static async UniTask<string> SendRequest(string url, string requestJsonData)
    {
        using UnityWebRequest webRequest = new UnityWebRequest();
        webRequest.SetRequestHeader("Content-Type", string.Format("{0};charset={1}", "application/json", "utf-8"));
        webRequest.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(requestJsonData));
        webRequest.method = "POST";
        webRequest.url = url;
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        await webRequest.SendWebRequest();
        // The body text is returned as is; the status code is not checked here.
        return webRequest.downloadHandler.text;
    }

    public static async UniTask<string> SendRequest(string url, Dictionary<string, string> requestData)
    {
        using UnityWebRequest webRequest = new UnityWebRequest();
        webRequest.SetRequestHeader("Content-Type", string.Format("{0};charset={1}", "application/json", "utf-8"));
        webRequest.method = "POST";
        // The parameters are appended as a query string, so this overload uploads no body despite
        // the JSON content type.
        webRequest.url = url + DictionaryToString(requestData);
        Debug.Log(url);
        webRequest.downloadHandler = new DownloadHandlerBuffer();
        await webRequest.SendWebRequest();
        return webRequest.downloadHandler.text;
    }
    public static async UniTask<string> StartExperiment(string experimentUrl, string itemID, string userId)
    {
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        //itemID作用：实验ID
        parameter.Add("itemID", itemID);
        parameter.Add("subID", "0");
        parameter.Add("userAutoid", userId);
        parameter.Add("key", "YOUR_PLATFORM_KEY");
        return await SendRequest(experimentUrl, parameter);
    }
    public static async UniTask<string> ExpStep(string expStepUrl, string recordId, string stepNum, string stepScore, string stepDesc, string totalScore)
    {
        Dictionary<string, string> parameter = new Dictionary<string, string>();
        parameter.Add("recordid", recordId);
        parameter.Add("stepnum", stepNum);
        parameter.Add("stepscore", stepScore);
        parameter.Add("stepdesc", stepDesc);
        parameter.Add("totalScore", totalScore);
        // mode and type carry the same fixed values on every step report.
        parameter.Add("mode", "3");
        parameter.Add("type", "study");
        return await SendRequest(expStepUrl, parameter);
    }
    /// <summary>
    /// Builds the query string: the first pair is prefixed with ? and later pairs with &amp;, and
    /// only values are percent-escaped. For example, {itemID: 7, stepdesc: a b} gives
    /// ?itemID=7&amp;stepdesc=a%20b, and an empty dictionary gives an empty string.
    /// </summary>
    private static string DictionaryToString(Dictionary<string, string> parameter)
    {
        string str = string.Empty;
        foreach (var item in parameter)
        {
            if (str == string.Empty)
            {
                str += "?";
            }
            else
            {
                str += "&";
            }
            str += item.Key + "=" + Uri.EscapeDataString(item.Value);
        }
        return str;
    }

}
