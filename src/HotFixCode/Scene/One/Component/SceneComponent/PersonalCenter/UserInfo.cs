/*
 * User profile from the login response; every field is a string, including the id that
 * StartExperiment sends as userAutoid.
 */
using System;
using UnityEngine;

[Serializable]
public class UserInfo
{

    public string id;
    public string userName;
    public string realName;
    public string avatar;
    public string birthday;
    public string sex;
    public string email;
    public string phone;
    public string departName;
    public string workNo;
}
