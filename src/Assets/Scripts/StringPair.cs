/*
 * Serializable pair of an ID string and a value string.
 */
using System;

[Serializable]
public struct StringPair
{
    public string ID;
    public string value;

    public StringPair(string id, string value)
    {
        ID = id;
        this.value = value;
    }
}
