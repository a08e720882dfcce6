/*
 * Describes one call (an id, a URL and form parameters) and collects its result. WebAPI reads Url
 * and TryGetForm, then reports back through SetTime, then SetJson or SetError, and finally
 * SetCompleted. Type, Message and Data read straight through to the WebContent that SetJson fills.
 */
using UnityEngine;
using FFJson;

public class WebRequest<T> where T : WebData, new()
{
    public int Id { get; private set; }

    public string Url { get; private set; }

    public WebParameter[] Parameters { get; private set; }

    public bool IsError { get; private set; }

    public int Type { get { return content.Type; } }

    public string Message { get { return content.Message; } }

    public T Data { get { return content.Data; } }

    public float Time { get; private set; }

    public bool IsDone { get; private set; }

    public WebAPI.OnPreCompleted onPreCompleted;

    public WebAPI.OnCompleted onCompleted;

    private WebContent<T> content = null;

    /// <summary>
    /// When no parameters are given, params yields an empty array, so TryGetForm returns false and
    /// the call becomes a GET.
    /// </summary>
    public WebRequest(int id, string url, params WebParameter[] parameters)
    {
        this.Id = id;
        this.Url = url;
        this.Parameters = parameters;

        content = new WebContent<T>();
    }

    /// <summary>
    /// Always returns a form, filled in parameter order; the result only says whether any field was
    /// added.
    /// </summary>
    public bool TryGetForm(out WWWForm form)
    {
        form = new WWWForm();

        for(int i = 0; i < Parameters.Length; ++i)
        {
            Parameters[i].AddValue(form);
        }

        return Parameters.Length > 0;
    }

    /// <summary>
    /// Searches linearly by exact key; the first match wins, and null means no parameter has that
    /// key.
    /// </summary>
    public WebParameter GetParameter(string key)
    {
        for(int i = 0; i < Parameters.Length; ++i)
        {
            WebParameter param = Parameters[i];
            if (param.Key.Equals(key))
                return param;
        }

        return null;
    }

    public void SetJson(string json)
    {
        // IsDone is set before parsing, so a failed parse still leaves the request marked done.
        IsDone = true;

        try
        {
            FFJson.Json.Deserialize<WebContent<T>>(content, json);
        }
        catch(System.Exception ex)
        {
            SetError("Failed to parse json:\n" + ex.Message);

            if (Debug.isDebugBuild)
                Debug.LogWarning(Message);
        }
    }

    public void SetTime(float time)
    {
        Time = time;
    }

    public void SetError(string message)
    {
        // Any message the server sent is overwritten with the given text.
        IsError = IsDone = true;
        content.SetMessage(message);
    }

    public void SetCompleted()
    {
        // onPreCompleted runs first; onCompleted receives this request as an object, to be cast
        // back to WebRequest<T>.
        if (onPreCompleted != null)
        {
            onPreCompleted(Message, IsError);
        }

        if (onCompleted != null)
        {
            onCompleted(this);
        }
    }
}
