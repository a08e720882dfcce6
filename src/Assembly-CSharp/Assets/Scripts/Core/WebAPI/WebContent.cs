/*
 * Holds the parsed response envelope (a numeric type, a payload of type T and a message), which
 * FFJson fills in place. data is created up front, so Data is never null before parsing.
 */
using FFJson;
using UnityEngine;

[System.Serializable]
public class WebContent<T> where T : WebData, new()
{
    [SerializeField]
    private int type = 0;

    [SerializeField]
    private T data;

    [SerializeField]
    private string message = string.Empty;

    public WebContent()
    {
        data = new T();
    }

    public int Type { get { return type; } }

    public string Message { get { return message; } }

    public T Data { get { return data; } }

    public void SetMessage(string message)
    {
        this.message = message;
    }
}
