/*
 * Sends WebRequest objects through Unity's WWW inside coroutines on one persistent component, then
 * writes the outcome back into each request. Call starts a coroutine. Run builds the request from
 * the request's form and waits frame by frame while counting elapsed time. It then passes the
 * response text to SetJson, or the transport error to SetError. Every path ends with SetCompleted,
 * which fires the request's callbacks, so they must be attached before Call. The token overload
 * also signs the form body in a header, and IsConnected reflects only the latest finished call.
 */
using FFJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class WebAPI : MonoCreateSingleton<WebAPI>
{
    /// <summary>
    /// OnPreCompleted gets the final message and error flag, and fires before OnCompleted, which
    /// gets the request itself as an object.
    /// </summary>
    public delegate void OnPreCompleted(string message, bool isError);

    public delegate void OnCompleted(object request);

    public bool IsConnected { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        // Only the registered instance is kept across scene loads; base.Awake has already removed
        // duplicate components.
        if (this.Equals(WebAPI.Instance))
        {
            DontDestroyOnLoad(this);
        }
    }

    public void Call<T>(WebRequest<T> request) where T : WebData, new()
    {
        StartCoroutine(Run<T>(request));
    }

    public void Call<T>(WebRequest<T> request, string tokenKey, string token) where T : WebData, new()
    {
        StartCoroutine(Run<T>(request, tokenKey, token));
    }

    private IEnumerator Run<T>(WebRequest<T> request) where T : WebData, new()
    {

        WWW www = null;
        WWWForm form = null ;

        // When parameters exist, the form data makes WWW send a POST; with no parameters it is a
        // plain GET.
        if(request.TryGetForm(out form))
        {
            www = new WWW(request.Url, form.data, form.headers);
        }
        else
        {
            www = new WWW(request.Url);
        }

        float time = 0;

        // time adds Time.deltaTime once per frame, so it is in scaled game seconds at frame
        // resolution rather than a precise network timing.
        while (!www.isDone)
        {
            time += Time.deltaTime;
            yield return null;
        }

        request.SetTime(time);

        // This is true whenever the transport succeeded, even if the body later fails to parse.
        this.IsConnected = string.IsNullOrEmpty(www.error);

        if (string.IsNullOrEmpty(www.error))
        {

            try
            {
                request.SetJson(www.text);
                // A reply whose message is exactly this text is turned into an error, so callers
                // see IsError set.
                if (request.Message.Equals("Invalid access token"))
                {
                    request.SetError(request.Message);
                }
            }
            catch (Exception e)
            {
                // SetJson catches its own parse errors, so this catch covers other exceptions,
                // such as ones thrown by the message check.
                request.SetError("Failed to parse data");
                Debug.LogWarning(e.Message + "\n" + e.StackTrace);
            }
        }
        else
        {
            request.SetError(www.error);
        }

        // Every path reaches this line, so the callbacks fire once per call.
        request.SetCompleted();
        www.Dispose();
    }

    private IEnumerator Run<T>(WebRequest<T> request, string tokenKey, string token) where T : WebData, new()
    {

        WWW www = null;
        WWWForm form = null;
        // With no parameters an empty form is used, so the call still posts and there is a body to
        // sign.
        if (!request.TryGetForm(out form))
        {
            form = new WWWForm();
        }

        // The bytes are decoded as ASCII, so any byte above 127, as UTF-8 string fields produce
        // for non-ASCII text, becomes '?' in the text that gets hashed.
        string body = System.Text.Encoding.ASCII.GetString(form.data);

        // The token wraps the body on both sides before hashing: token "k" and body "a=1" hash the
        // text "ka=1k".
        string encryptedToken = CryptographyHelper.CalculateMd5Hash(string.Format("{0}{1}{0}", token, body));

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add(tokenKey, encryptedToken);

        // The headers passed here carry only the signature entry.
        www = new WWW(request.Url, form.data, headers);

        if(Debug.isDebugBuild)
        {
            string log = "<b>REQUEST</b> -> Url: \"" + request.Url + "\"\n";
            log += "\nBody: \"" + body + "\"\n";
            log += "Token Key: \"" + tokenKey + "\"\n";
            log += "Encrypted Token: \"" + encryptedToken;

            Debug.Log(log);
        }

        float time = 0;

        while(!www.isDone)
        {
            time += Time.deltaTime;
            yield return null;
        }

        request.SetTime(time);

        if(Debug.isDebugBuild)
        {
            string log = "RESPONS -> Url: \"" + request.Url + "\"\n";
            log += "Time: \"" + request.Time.ToString("0.000") + "\"\n";
            log += "Size: \"" + www.bytesDownloaded + "\"";

            Debug.Log(log);
        }

        this.IsConnected = string.IsNullOrEmpty(www.error);

        if(string.IsNullOrEmpty(www.error))
        {
            try
            {
                request.SetJson(www.text);

                if (Debug.isDebugBuild)
                {
                    Debug.Log(www.text);
                }

                // Unlike the plain Run, this check is skipped when SetJson already flagged a parse
                // error, so the parse message is kept.
                if (!request.IsError && request.Message.Equals("Invalid access token"))
                {
                    request.SetError(request.Message);
                }
            }
            catch(Exception e)
            {
                request.SetError("Failed to parse data");
                Debug.LogWarning(e.Message + "\n" + e.StackTrace);
            }
        }
        else
        {
            Debug.LogWarning("Error: " + www.error);
            request.SetError(www.error);
        }

        request.SetCompleted();
        www.Dispose();
    }
}
