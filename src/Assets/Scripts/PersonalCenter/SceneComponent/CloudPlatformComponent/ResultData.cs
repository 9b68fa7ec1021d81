/*
 * Shape of the platform's login response as parsed by OnLogin; result carries the user profile and
 * a token.
 */
using System;
using UnityEngine;

[Serializable]
public class ResultData
{
    public string success;
    public string message;
    public int code;
    public Result result;

    [Serializable]
    public class Result
    {
        public UserInfo userInfo;
        public string token;
    }
}
