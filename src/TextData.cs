/*
 * Holds one localized text entry: an ID with Korean, English and Chinese content, all filled by
 * the constructor.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class TextData
{
    public string ID;
    public string ContentKR;
    public string ContentEN;
    public string ContentCN;

    public TextData(string _id, string kr, string en, string cn)
    {
        ID = _id;
        ContentKR = kr;
        ContentEN = en;
        ContentCN = cn;
    }
}
