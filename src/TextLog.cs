/*
 * Describes one story log set up on a prefab and turns its inspector keys into localization
 * requests for the body text and each header line. Every getter builds a new LangKeyData in the
 * logs table. The body uses logKey with an array of four composed tag keys. The headers use the
 * single or pair format key with a label key and, for pairs, a value. Enum member names are passed
 * straight through as key names, so renaming a member changes which string is looked up.
 */
using System;
using UnityEngine;

public class TextLog : MonoBehaviour
{
    // localization
    private const string obj = "logs";
    private const string headerSingle = "header_single_format";
    private const string headerDual = "header_pair_format";

    

    // prefab keys
    [SerializeField]
    private string logKey;

    /// <summary>
    /// Unity stores the selected enum value as its number, so inserting members here shifts the
    /// choices already saved on prefabs.
    /// </summary>
    [Serializable]
    private enum Character
    {
        char1,
        char2,
        char3,
        char4,
        char5,

        group_all,
        group_research,
        medical,

        tag_unrecovered
    }

    [Serializable]
    private enum Encrypt
    {
        encrypt_none,
        encrypt_low,
        encrypt_med,
        encrypt_high,
        encrypt_voice
    }

    [SerializeField]
    private Character senderKey;

    [SerializeField]
    private Character receiverKey;

    [SerializeField]
    private Encrypt encodeKey;

    [SerializeField]
    private string timestamp;

    [SerializeField]
    private int _level;

    // content
    public LangKeyData content
    {
        get
        {
            return new LangKeyData(obj, logKey,
                new string[] { LangText.ToCompKey(obj, "tag_unrecovered"), 
                                LangText.ToCompKey(obj, "tag_redacted"), 
                                LangText.ToCompKey(obj, "tag_corrupted"),
                                LangText.ToCompKey(obj, "char3")});
        }
    }

    public LangKeyData hStart
    {
        get
        {
            // hStart and hEnd share the single format and differ only in the label key.
            return new LangKeyData(obj, headerSingle,
                new string[] { LangText.ToCompKey(obj, "header_start") });
        }
    }

    public LangKeyData hEnd
    {
        get
        {
            return new LangKeyData(obj, headerSingle,
                new string[] { LangText.ToCompKey(obj, "header_end") });
        }
    }

    public LangKeyData hTime
    {
        get
        {
            // The timestamp is passed as raw inspector text rather than as a composed key, unlike
            // the values of the other pair headers.
            return new LangKeyData(obj, headerDual,
                new string[] { LangText.ToCompKey(obj, "header_timestamp"),
                                timestamp });
        }
    }

    public LangKeyData hEncode
    {
        get
        {
            return new LangKeyData(obj, headerDual,
                new string[] { LangText.ToCompKey(obj, "header_encryption"),
                                LangText.ToCompKey(obj, encodeKey.ToString()) });
        }
    }

    public LangKeyData hSender
    {
        get
        {
            return new LangKeyData(obj, headerDual,
                new string[] { LangText.ToCompKey(obj, "header_sender"),
                                LangText.ToCompKey(obj, senderKey.ToString()) });
        }
    }

    public LangKeyData hReceiver
    {
        get
        {
            return new LangKeyData(obj, headerDual,
                new string[] { LangText.ToCompKey(obj, "header_receiver"),
                                LangText.ToCompKey(obj, receiverKey.ToString()) });
        }
    }

    public int level
    {
        get
        {
            return _level;
        }
    }

    public string guid
    {
        // Unity does not serialize this auto-property, so it stays null until a caller sets it.
        get;
        set;
    }
}
