/*
 * Parses comma-separated text into an array of T by reflection. The first line names the columns,
 * and ReadColumn maps each name to a public instance field or property. Every later line is split,
 * and ReadValue converts each cell to its member's type before it is assigned. A cell that fails
 * is logged and left at its default, so one bad cell never stops the rest of the row or the table.
 */
using System;
using UnityEngine;
using System.Reflection;
using System.Globalization;

public class CSV
{
    /// <summary>
    /// Split has no quote handling, so no cell can contain a comma.
    /// </summary>
    readonly static char separator = ',';
    readonly static string[] eol = new string[]{ "\r\n", "\n"};

    static MemberInfo[] ReadColumn(Type _type, string _line)
    {
        string[] columnList = _line.Split(separator);
        MemberInfo[] memeberInfoList = new MemberInfo[columnList.Length];
        
        for (int i = 0; i < columnList.Length; ++i)
        { 
            // A field takes precedence over a property of the same name; a header with no matching
            // member leaves null, which Read skips.
            memeberInfoList[i] = _type.GetField(columnList[i].Trim(), BindingFlags.Public | BindingFlags.Instance);
            
            if (memeberInfoList[i] == null)
            {
                memeberInfoList[i] = _type.GetProperty(columnList[i].Trim(), BindingFlags.Public | BindingFlags.Instance);
            }
        }
        
        return memeberInfoList;
    }

    static object ReadValue(Type _type, string _value)
    {
        // An empty cell gives 0 or the default value instead of a parse error. Integer and
        // DateTime parsing uses the current culture; float and double use the invariant culture.
        bool isEmpty = string.IsNullOrEmpty(_value);
        
        if (_type == typeof(int))
            return isEmpty ? 0 : int.Parse(_value);
        if (_type == typeof(short))
            return (short)(isEmpty ? 0 : short.Parse(_value));
        if (_type == typeof(long))
            return isEmpty ? 0 : long.Parse(_value);
        if (_type == typeof(byte))
            return (byte)(isEmpty ? 0 : byte.Parse(_value));
        if (_type == typeof(ulong))
            return (ulong)(isEmpty ? 0 : ulong.Parse(_value));
        if (_type == typeof(float))
            return isEmpty ? 0f : float.Parse(_value, CultureInfo.InvariantCulture);
        if (_type == typeof(double))
            return isEmpty ? 0d : double.Parse(_value, CultureInfo.InvariantCulture);
        if (_type == typeof(NmIntImpl))
            return new NmInt(isEmpty ? 0 : int.Parse(_value));
        if (_type == typeof(NmShortImpl))
            return new NmShort((short)(isEmpty ? 0 : short.Parse(_value)));
        if (_type == typeof(NmInt64Impl))
            return new NmInt64(isEmpty ? 0 : long.Parse(_value));
        if (_type == typeof(NmByteImpl))
            return new NmByte((byte)(isEmpty ? 0 : byte.Parse(_value)));
        if (_type == typeof(NmUInt64Impl))
            return new NmUInt64((ulong)(isEmpty ? 0 : ulong.Parse(_value)));
        if (_type == typeof(NmFloatImpl))
            return new NmFloat(isEmpty ? 0f : float.Parse(_value, CultureInfo.InvariantCulture));
        if (_type == typeof(NmDoubleImpl))
            return new NmDouble(isEmpty ? 0d : double.Parse(_value, CultureInfo.InvariantCulture));
        if (_type == typeof(DateTime))
            return isEmpty ? default(DateTime) : DateTime.Parse(_value);
        if (_type == typeof(string))
            return _value;
        // A member type not listed above yields null rather than an error.
        return null;
    }

    static T Read<T>(MemberInfo[] _columnList, string _line) where T : new()
    {
        string[] valueList = _line.Split(separator);
        T row = new T();
        
        for (int i = 0; i < _columnList.Length; ++i)
        {
            MemberInfo memberInfo = _columnList[i];
            
            if (memberInfo == null)
                continue;

            try
            {
                if (memberInfo.MemberType == MemberTypes.Field)
                {
                    FieldInfo field = (FieldInfo)memberInfo;
                    // A row with fewer cells than headers throws IndexOutOfRangeException here;
                    // the catch logs it with a null value.
                    field.SetValue(row, ReadValue(field.FieldType, valueList[i]));
                }
                else
                {
                    PropertyInfo prop = (PropertyInfo)memberInfo;
                    prop.SetValue(row, ReadValue(prop.PropertyType, valueList[i]), null);
                }
            }
            catch
            {
                Debug.LogError($"[read csv error] table: {typeof(T)} column: {memberInfo.Name}, column_type: {memberInfo.MemberType}, column_value: {(i < valueList.Length ? valueList[i] : null)}");
            }
        }
        
        return row;
    }

    public static void Read<T>(string _data, out T[] _resultList) where T : new()
    {
        // Splits on CRLF or LF and drops empty lines, so blank lines never become rows;
        // "id,name\n1,a\n\n2,b" yields three lines and two rows.
        string[] lineList = _data.Split(eol, StringSplitOptions.RemoveEmptyEntries);
        
        // Input that is empty or holds only line breaks gives an empty array.
        if (lineList.Length == 0)
        {
            _resultList = new T[0];
            return;
        }
        
        MemberInfo[] memberInfoList = ReadColumn(typeof(T), lineList[0]);
        // Each line after the header becomes one row, so header-only input gives an empty array.
        _resultList = new T[lineList.Length - 1];
        
        for (int i = 1; i < lineList.Length; i++)
        {
            _resultList[i - 1] = Read<T>(memberInfoList, lineList[i]);
        }
    }
}
