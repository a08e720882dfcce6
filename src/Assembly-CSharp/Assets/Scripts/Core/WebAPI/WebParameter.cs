/*
 * Holds one named form field whose value is a bool, int, long or string, and writes it into a
 * WWWForm. Each constructor fixes the type tag, and AddValue reads only the property that matches
 * that tag. WebRequest.TryGetForm calls AddValue for each parameter in order.
 */
using System.Text;
using UnityEngine;

public class WebParameter
{
    private enum EType : byte
    {
        Bool,
        Int,
        Long,
        String
    }

    /// <summary>
    /// Every constructor overwrites this default, so the tag always matches the constructor that
    /// was used.
    /// </summary>
    private EType type = EType.Bool;

    public WebParameter(string key, bool value)
    {
        this.Key = key;
        this.BoolValue = value;
        type = EType.Bool;
    }

    public WebParameter(string key, int value)
    {
        this.Key = key;
        this.IntValue = value;
        type = EType.Int;
    }

    public WebParameter(string key, long value)
    {
        this.Key = key;
        this.LongValue = value;
        type = EType.Long;
    }

    public WebParameter(string key, string value)
    {
        this.Key = key;
        this.StringValue = value;
        type = EType.String;
    }

    public string Key { get; private set; }

    public bool BoolValue { get; private set; }

    public int IntValue { get; private set; }

    public long LongValue { get; private set; }

    public string StringValue { get; private set; }

    public void AddValue(WWWForm form)
    {
        if(type == EType.Int)
        {
            form.AddField(this.Key, this.IntValue);
        }
        else if(type == EType.Long)
        {
            // A long is sent as its decimal text, so 12345678901 becomes "12345678901".
            form.AddField(this.Key, this.LongValue.ToString());
        }
        else if(type == EType.String)
        {
            // String values are encoded as UTF-8 in the form body.
            form.AddField(this.Key, this.StringValue, Encoding.UTF8);
        }
        else if(type == EType.Bool)
        {
            // Bools are sent as lowercase "true" or "false".
            form.AddField(this.Key, this.BoolValue ? "true" : "false");
        }
    }
}
