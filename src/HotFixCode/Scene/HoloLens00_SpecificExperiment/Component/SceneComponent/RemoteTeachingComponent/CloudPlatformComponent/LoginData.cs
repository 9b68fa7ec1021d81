/*
 * Login request body serialized to JSON by OnLogin, which fills only userName and password.
 */
using System;
using UnityEngine;

[Serializable]
public class LoginData
{
    public string userName;
    public string password;
    public string name;
}
