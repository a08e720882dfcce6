/*
 * Empty serializable base class for response payloads; WebRequest and WebContent require it with a
 * parameterless constructor.
 */
using FFJson;
using UnityEngine;

[System.Serializable]
public class WebData
{
}
