using System;
using System.Collections;
using UnityEngine;

public class DataField
{

    public DataField(string key, object defaultValue = null, bool readOnly = false)
    {
        this.Key = key;
        this.DefaultValue = defaultValue;
        this.ReadOnly = readOnly;
        // A field built with a null default is forced read-only, so its value lives in memory and
        // never in preferences.
        if (defaultValue != null)
            this.Type = defaultValue.GetType();
        else
            this.ReadOnly = true;
        this._Value = defaultValue;
    }

    public DataField(string key, Type type, bool readOnly = false)
    {
        this.Key = key;
        this.Type = type;
        this.ReadOnly = readOnly;
    }

    public string Key { get; set; }

    public Type Type { get; set; }

    public object DefaultValue { get; set; }

    public object Value
    {
        get { return this.GetValue(); }
        set
        {
            // Read-only fields keep assignments only in memory and skip the type check and
            // persistence of SetValue.
            if (this.ReadOnly)
            {
                this._Value = value;
                return;
            }

            this.SetValue(value);
        }
    }

    public bool ReadOnly { get; set; }

    public override string ToString()
    {
        return string.Format("[DataFiled: Key={0}, Type={1}, DefaultValue={2}, Value={3}]", Key, Type, DefaultValue,
            (Type == null) ? "Undefine" : Key);
    }

    private object GetValue()
    {
        var type = this.Type;
        var key = this.Key;

        if (this._Value == null)
            this._Value = DefaultValue;

        if (type == typeof (string))
        {
            if (this.ReadOnly)
                return _Value.ToString();
            
            return ExtendedPlayerPrefs.GetString(key, (string) DefaultValue);
        }

        if (type == typeof (int))
        {
            if (this.ReadOnly)
            {
                // The default is the fallback, but TryParse sets the output to zero on failure, so
                // an unparsable value reads as 0.
                var i = (int) this.DefaultValue;
                int.TryParse(_Value.ToString(), out i);
                return i;
            }
            
            return ExtendedPlayerPrefs.GetInt(key, (int) DefaultValue);
        }

        if (type == typeof (float))
        {
            if (this.ReadOnly)
            {
                var f = (float) this.DefaultValue;
                float.TryParse(_Value.ToString(), out f);
                return f;
            }
            
            return ExtendedPlayerPrefs.GetFloat(key, (float) DefaultValue);
        }

        if (type == typeof (bool))
        {
            if (this.ReadOnly)
            {
                var b = (bool) this.DefaultValue;
                bool.TryParse(_Value.ToString(), out b);
                return b;
            }
            
            // Bools are stored as the ints 1 and 0.
            var val = ExtendedPlayerPrefs.GetInt(key, (bool) DefaultValue ? 1 : 0);
            return val == 1;
        }

        if (type == typeof (ArrayList) && this.ReadOnly)
        {
            var arrayList = (ArrayList) this._Value;
            return arrayList;
        }

        // Any type other than string, int, float, bool, or a read-only ArrayList throws on read.
        throw new NotImplementedException("Not allow, the Value for the key '" + Key + "' is undefine!");
    }

    /// <summary>
    /// Returns false on null or unparsable input and leaves the stored value unchanged; the result
    /// is ignored by the Value setter.
    /// </summary>
    private bool SetValue(object data)
    {
        // Note: Not allow assign NULL data
        if (data == null)
            return false;

        var type = Type;
        var key = Key;

        // String
        if (type == typeof (string))
        {
            var str = data.ToString();
            ExtendedPlayerPrefs.SetString(key, str);
        }
        // Integer
        else if (type == typeof (int))
        {
            var integer = 0;
            if (!int.TryParse(data.ToString(), out integer))
                return false;
            ExtendedPlayerPrefs.SetInt(key, integer);
        }
        // Float
        else if (type == typeof (float))
        {
            var dec = 0F;
            if (!float.TryParse(data.ToString(), out dec))
                return false;
            ExtendedPlayerPrefs.SetFloat(key, dec);
        }
        // Bool
        else if (type == typeof (bool))
        {
            var boolean = false;
            if (!bool.TryParse(data.ToString(), out boolean))
                return false;
            ExtendedPlayerPrefs.SetInt(key, boolean ? 1 : 0);
        }

        return true;
    }

    private object _Value;
}
