/*
 * Key-value store that tree actions use to pass values between ticks, with one dictionary per
 * value type so bool, int, float, Vector3 and string values stay unboxed. Every typed Put also
 * sets the key's flag in allFields, which HasField reads, and each Remove clears that flag only
 * when it actually removed something. One key can live in several typed maps at once, so a lookup
 * must use the matching typed Fetch, or FetchAny, which checks the maps in a fixed order. The
 * perms map is written only through PutPerm and is not touched by Clear or the Remove methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class Blackboard
{
    /// <summary>
    /// Holds values passed as object, including structs the caller boxed, such as a RaycastHit.
    /// </summary>
    private Dictionary<string, object> fields = new Dictionary<string, object>();
    /// <summary>
    /// Permanent entries, written only by PutPerm and read only by FetchPerm.
    /// </summary>
    private Dictionary<string, object> perms = new Dictionary<string, object>();

    private Dictionary<string, bool> fieldsBool = new Dictionary<string, bool>();
    private Dictionary<string, int> fieldsInt = new Dictionary<string, int>();
    private Dictionary<string, float> fieldsFloat = new Dictionary<string, float>();
    private Dictionary<string, Vector3> fieldsV3 = new Dictionary<string, Vector3>();
    private Dictionary<string, string> fieldsString = new Dictionary<string, string>();
    /// <summary>
    /// Presence flag per key shared by all typed maps: true after any Put, false after a successful
    /// Remove of that key from any one map.
    /// </summary>
    private Dictionary<string, bool> allFields = new Dictionary<string, bool>();

    /// <summary>
    /// Empties every map except perms, so permanent entries outlive a reset.
    /// </summary>
    public void Clear()
    {
        fields.Clear();
        fieldsBool.Clear();
        fieldsInt.Clear();
        fieldsFloat.Clear();
        fieldsV3.Clear();
        fieldsString.Clear();
        allFields.Clear();
    }

    /// <summary>
    /// C# overload resolution sends bool, int, float, Vector3 and string arguments to their typed
    /// overloads, so only other types, or values already typed as object, land here.
    /// </summary>
    public void Put(string field, object data)
    {     
        fields[field] = data;
        allFields[field] = true;
    }

    public void Put(string field, bool data)
    {
        fieldsBool[field] = data;
        allFields[field] = true;
    }

    public void Put(string field, int data)
    {
        fieldsInt[field] = data;
        allFields[field] = true;
    }

    public void Put(string field, float data)
    {
        fieldsFloat[field] = data;
        allFields[field] = true;
    }

    public void Put(string field, Vector3 data)
    {
        fieldsV3[field] = data;
        allFields[field] = true;
    }

    public void Put(string field, string data)
    {
        fieldsString[field] = data;
        allFields[field] = true;
    }

    public void PutPerm(string field, object data)
    {
        perms[field] = data;
    }

    /// <summary>
    /// Reads the presence flag only, so a key removed once from any map reports false, and an
    /// unknown key also gives false.
    /// </summary>
    public bool HasField(string field)
    {
        bool ret;
        if (allFields.TryGetValue(field, out ret))
        {
            return ret;
        }
        return false;
    }

    /// <summary>
    /// Returns null both when the key is absent and when null was stored, and searches only the
    /// object map.
    /// </summary>
    public object Fetch(string field)
    {
        object ret;
        if (fields.TryGetValue(field, out ret))
        {
            return ret;
        }
        return null;
    }

    /// <summary>
    /// Searches the object, bool, int, float, Vector3 and string maps in that order and returns the
    /// first hit, boxing value types; e.g. a key put as both int 3 and float 2.5 returns 3.
    /// </summary>
    public object FetchAny(string field)
    {
        object o;
        if (fields.TryGetValue(field, out o))
        {
            return o;
        }

        bool b;
        if (fieldsBool.TryGetValue(field, out b))
        {
            return b;
        }

        int i;
        if (fieldsInt.TryGetValue(field, out i))
        {
            return i;
        }

        float f;
        if (fieldsFloat.TryGetValue(field, out f))
        {
            return f;
        }

        Vector3 v;
        if (fieldsV3.TryGetValue(field, out v))
        {
            return v;
        }

        string s;
        if (fieldsString.TryGetValue(field, out s))
        {
            return s;
        }

        return null;
    }

    /// <summary>
    /// Each typed Fetch returns false on a miss and leaves value at its type's default, such as
    /// Vector3.zero, or null for strings.
    /// </summary>
    public bool Fetch(string field, out object value)
    {
        return fields.TryGetValue(field, out value);
    }

    public bool Fetch(string field, out bool value)
    {
        return fieldsBool.TryGetValue(field, out value);
    }

    public bool Fetch(string field, out int value)
    {
        return fieldsInt.TryGetValue(field, out value);
    }

    public bool Fetch(string field, out float value)
    {
        return fieldsFloat.TryGetValue(field, out value);
    }

    public bool Fetch(string field, out Vector3 value)
    {
        return fieldsV3.TryGetValue(field, out value);
    }

    public bool Fetch(string field, out string value)
    {
        return fieldsString.TryGetValue(field, out value);
    }

    public object FetchPerm(string field)
    {
        object ret;
        if (perms.TryGetValue(field, out ret))
        {
            return ret;
        }
        return null;
    }

    /// <summary>
    /// The &amp;&amp; chain stops at the first map that held the key, so only that one entry goes;
    /// e.g. a key stored as bool and float loses only the bool. Returns false when no map had it.
    /// </summary>
    public bool RemoveAny(string field)
    {
        if (!Remove(field) && !RemoveBool(field) && !RemoveInt(field) && !RemoveFloat(field)
                && !RemoveVector3(field) && !RemoveString(field))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// On a miss allFields is left alone, so a key still held in another typed map keeps its flag.
    /// </summary>
    public bool Remove(string field)
    {
        bool ret = fields.Remove(field);
        if (ret) { allFields[field] = false; }
        return ret;
    }

    public bool RemoveBool(string field)
    {
        bool ret = fieldsBool.Remove(field);
        if (ret) { allFields[field] = false; }
        return ret;
    }

    public bool RemoveInt(string field)
    {
        bool ret = fieldsInt.Remove(field);
        if (ret) { allFields[field] = false; }
        return ret;
    }

    public bool RemoveFloat(string field)
    {
        bool ret = fieldsFloat.Remove(field);
        if (ret) { allFields[field] = false; }
        return ret;
    }

    public bool RemoveVector3(string field)
    {
        bool ret = fieldsV3.Remove(field);
        if (ret) { allFields[field] = false; }
        return ret;
    }

    public bool RemoveString(string field)
    {
        bool ret = fieldsString.Remove(field);
        if (ret) { allFields[field] = false; }
        return ret;
    }
}
