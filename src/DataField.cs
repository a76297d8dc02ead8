/*
 * Wraps one named setting so callers read and write Value without knowing where it is stored. A
 * read-only field keeps its value in memory, while a writable field goes through
 * ExtendedPlayerPrefs under Key. Type selects the string, int, float or bool path in both
 * directions, with bools stored as the ints 1 and 0. DefaultValue is the fallback when nothing is
 * stored or a value cannot be parsed.
 */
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
        // never in preferences; it reads as the type of the value it is given.
        if (defaultValue != null)
            this.Type = defaultValue.GetType();
        else
            this.ReadOnly = true;
        this._Value = defaultValue;
    }

    /// <summary>
    /// This constructor leaves the in-memory value null, so the first read falls back to
    /// DefaultValue.
    /// </summary>
    public DataField(string key, Type type, bool readOnly = false)
    {
        this.Key = key;
        this.Type = type;
        this.ReadOnly = readOnly;
        // The type's own default: 0, 0f or false for the value types.
        this.DefaultValue = type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    public string Key { get; set; }

    public Type Type { get; set; }

    public object DefaultValue { get; set; }

    /// <summary>
    /// On a writable field, a write goes only to preferences and leaves the in-memory copy alone,
    /// so later reads come from preferences.
    /// </summary>
    public object Value
    {
        get { return this.GetValue(); }
        set
        {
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
            (Type == null) ? "Undefine" : Value);
    }

    /// <summary>
    /// The type comes from Type, or from the current value's runtime type when Type is unset.
    /// Read-only fields parse the text of the in-memory value, so a read-only int field holding
    /// "12" yields 12, and one holding "x" yields the default.
    /// </summary>
    private object GetValue()
    {
        if (this._Value == null)
            this._Value = DefaultValue;

        var type = this.Type ?? this._Value?.GetType();
        var key = this.Key;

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
                // The default is the fallback for an unparsable value.
                int i;
                if (!int.TryParse(_Value.ToString(), out i))
                    i = (int) this.DefaultValue;
                return i;
            }
            
            return ExtendedPlayerPrefs.GetInt(key, (int) DefaultValue);
        }

        if (type == typeof (float))
        {
            if (this.ReadOnly)
            {
                float f;
                if (!float.TryParse(_Value.ToString(), out f))
                    f = (float) this.DefaultValue;
                return f;
            }
            
            return ExtendedPlayerPrefs.GetFloat(key, (float) DefaultValue);
        }

        if (type == typeof (bool))
        {
            if (this.ReadOnly)
            {
                bool b;
                if (!bool.TryParse(_Value.ToString(), out b))
                    b = (bool) this.DefaultValue;
                return b;
            }
            
            // The bool default becomes 1 or 0, and only a stored 1 reads back as true.
            var val = ExtendedPlayerPrefs.GetInt(key, (bool) DefaultValue ? 1 : 0);
            return val == 1;
        }

        // ArrayList values are served only from memory. A writable ArrayList field, like any type
        // not handled above, reaches the exception.
        if (type == typeof (ArrayList) && this.ReadOnly)
        {
            var arrayList = (ArrayList) this._Value;
            return arrayList;
        }

        throw new NotImplementedException("Not allow, the Value for the key '" + Key + "' is undefine!");
    }

    /// <summary>
    /// Each value is converted through its text: assigning "42" to an int field stores 42, while
    /// "abc" returns false and writes nothing. The Value setter discards this flag.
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
