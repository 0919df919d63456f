/*
 * Turns the plain-typed public members of an object into "prefix+Name=value" text lines and parses
 * them back. Write_Object collects lines through reflection and Write_File stores them. Read_File
 * parses a file into a dictionary keyed by everything before the first '=', and Read_Object looks
 * up each member under prefix plus name and converts the text to the member's type. Both
 * directions choose members through Plain_Members, so the members read back are the same ones that
 * were written. Text uses invariant culture, and doubles and floats use the round-trip "R" format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PresetFiles
{
    /// <summary>
    /// A preset is a folder with one plain text file per part. Each line is "Name=value" for one
    /// public field or property of a plain type (number, bool, enum, string, or an array of those
    /// written comma separated), in invariant culture. The dongle's lines start with
    /// "TSA2012Para." or "VSA2017Para.", a marker's with its array index and a dot, e.g.
    /// "0.Enable=True". Lines for unknown names are ignored, and missing names keep their value.
    /// </summary>
    internal static class PresetFileFormat
    {
        /// <summary>
        /// Each name begins with a backslash so it can be appended straight to a folder path that
        /// has no trailing separator.
        /// </summary>
        internal const string ParameterFileName = "\\Parameter.txt";
        internal const string MarkerFileName = "\\Marker.txt";
        internal const string DeltaMarkerFileName = "\\DeltaMarker.txt";
        internal const string LimitLineFileName = "\\LimitLine.txt";

        internal static void Write_Object(List<string> _Lines, string _Prefix, object _Object)
        {
            foreach (MemberInfo member in Plain_Members(_Object.GetType()))
            {
                object value = member is FieldInfo field ? field.GetValue(_Object) : ((PropertyInfo)member).GetValue(_Object);
                string text = string.Empty;
                // An array becomes its items joined by commas, so {1.5, 2} gives "1.5,2". An empty
                // array and a null value both give empty text.
                if (value is Array array)
                {
                    text = string.Join(",", array.Cast<object>().Select(Value_To_Text));
                }
                else if (value != null)
                {
                    text = Value_To_Text(value);
                }
                // A null member that is not an array is still written, as "Name=" with nothing
                // after the '='.
                _Lines.Add(_Prefix + member.Name + "=" + text);
            }
        }

        internal static void Read_Object(Dictionary<string, string> _Values, string _Prefix, object _Object)
        {
            foreach (MemberInfo member in Plain_Members(_Object.GetType()))
            {
                string text;
                // Absent keys are skipped, so the member keeps whatever value the object already
                // had.
                if (!_Values.TryGetValue(_Prefix + member.Name, out text))
                {
                    continue;
                }
                Type type = Member_Type(member);
                object value;
                if (type.IsArray)
                {
                    // Empty text gives a zero-length array rather than one empty item, so an array
                    // that was null when saved comes back empty, not null.
                    string[] items = text.Length == 0 ? new string[0] : text.Split(',');
                    Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                    for (int i = 0; i < items.Length; i++)
                    {
                        array.SetValue(Text_To_Value(items[i], type.GetElementType()), i);
                    }
                    value = array;
                }
                else
                {
                    // For a string member, empty text stays an empty string. For a number or bool,
                    // empty text makes Convert.ChangeType throw a FormatException.
                    value = Text_To_Value(text, type);
                }
                if (member is FieldInfo field)
                {
                    field.SetValue(_Object, value);
                }
                else
                {
                    ((PropertyInfo)member).SetValue(_Object, value);
                }
            }
        }

        internal static void Write_File(string _FileName, List<string> _Lines)
        {
            File.WriteAllLines(_FileName, _Lines);
        }

        internal static Dictionary<string, string> Read_File(string _FileName)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(_FileName))
            {
                // Splitting at the first '=' lets a value itself contain '='. Lines with no '=' or
                // with an empty name are dropped, and a repeated name keeps its last value.
                int i = line.IndexOf('=');
                if (i > 0)
                {
                    values[line.Substring(0, i)] = line.Substring(i + 1);
                }
            }
            return values;
        }

        private static IEnumerable<MemberInfo> Plain_Members(Type _Type)
        {
            // Readonly fields are left out because Read_Object could not set them back.
            IEnumerable<MemberInfo> fields = _Type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(f => !f.IsInitOnly);
            // Parameterless GetGetMethod and GetSetMethod find only public accessors, so a
            // property needs a public getter and setter and no index parameters.
            IEnumerable<MemberInfo> properties = _Type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0);
            // Nested objects, lists and multi-dimensional arrays are skipped silently, without
            // being written or read.
            return fields.Concat(properties).Where(m => Is_Plain(Member_Type(m))
                || (Member_Type(m).IsArray && Member_Type(m).GetArrayRank() == 1 && Is_Plain(Member_Type(m).GetElementType())));
        }

        private static Type Member_Type(MemberInfo _Member)
        {
            return _Member is FieldInfo field ? field.FieldType : ((PropertyInfo)_Member).PropertyType;
        }

        private static bool Is_Plain(Type _Type)
        {
            // IntPtr and UIntPtr are primitive but are left out of the plain types.
            return (_Type.IsPrimitive && _Type != typeof(IntPtr) && _Type != typeof(UIntPtr))
                || _Type.IsEnum || _Type == typeof(string) || _Type == typeof(decimal);
        }

        private static string Value_To_Text(object _Value)
        {
            if (_Value is double number)
            {
                // Using "R" keeps the exact double, so 0.1 is written as "0.1" and parses back to
                // the same value.
                return number.ToString("R", CultureInfo.InvariantCulture);
            }
            if (_Value is float single)
            {
                return single.ToString("R", CultureInfo.InvariantCulture);
            }
            // Bools come out as "True" or "False" and enums as their member names, and
            // Text_To_Value reads both forms back.
            return Convert.ToString(_Value, CultureInfo.InvariantCulture);
        }

        private static object Text_To_Value(string _Text, Type _Type)
        {
            if (_Type.IsEnum)
            {
                // Enum.Parse takes the name that Convert.ToString wrote, and is case-sensitive.
                return Enum.Parse(_Type, _Text);
            }
            return Convert.ChangeType(_Text, _Type, CultureInfo.InvariantCulture);
        }
    }
}
