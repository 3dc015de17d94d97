/*
 * A serializable pair of public key and value strings, for Unity to store.
 */
using System;
using UnityEngine;

[Serializable]
public class DebugSetting
{
    public string key;
    public string value;
}
