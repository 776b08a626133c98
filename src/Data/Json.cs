/*
 * Writes JSON text by hand from strings, numbers, booleans, dates, dictionaries and sequences,
 * always with invariant formatting, and reads posted JSON back into dictionaries. Value dispatches
 * on the runtime type and recurses through Obj and sequences, and Rows wraps a sequence of
 * dictionaries as an array of objects. Parsing goes through one shared JavaScriptSerializer. The
 * short accessors S, B, N and D read typed fields from a parsed object and return null, false or 0
 * instead of throwing when a field is missing or has the wrong type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web.Script.Serialization;

namespace LiteView2Showcase.Data
{
    /// <summary>
    /// JSON text for the pages is built here and page messages are parsed here.
    /// Serialization is precise and locale-independent: numbers need dots, strings need escaping.
    /// </summary>
    internal static class Json
    {
        /// <summary>
        /// Raises the serializer's input limit to 33,554,432 characters.
        /// </summary>
        private static readonly JavaScriptSerializer Parser = new JavaScriptSerializer { MaxJsonLength = 32 * 1024 * 1024 };

        public static string Str(string s)
        {
            // A null string becomes the JSON literal null rather than an empty quoted string.
            if (s == null) return "null";
            StringBuilder b = new StringBuilder(s.Length + 2);
            b.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': b.Append("\\\""); break;
                    case '\\': b.Append("\\\\"); break;
                    case '\n': b.Append("\\n"); break;
                    case '\r': b.Append("\\r"); break;
                    case '\t': b.Append("\\t"); break;
                    default:
                        if (c < 0x20) b.Append("\\u" + ((int)c).ToString("x4"));
                        else b.Append(c);
                        break;
                }
            }
            return b.Append('"').ToString();
        }

        public static string Value(object v)
        {
            if (v == null) return "null";
            // The string test must come before the IEnumerable test, because a string is itself
            // enumerable and would otherwise be written as an array of characters.
            if (v is string) return Str((string)v);
            if (v is bool) return (bool)v ? "true" : "false";
            if (v is DateTime) return Str(((DateTime)v).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            // The format prints up to ten decimals, never an exponent, and always a dot. Example:
            // 1234.5 prints 1234.5 and 0.1 + 0.2 prints 0.3.
            if (v is double || v is float || v is decimal)
                return Convert.ToDouble(v, CultureInfo.InvariantCulture).ToString("0.##########", CultureInfo.InvariantCulture);
            if (v is int || v is long || v is short) return Convert.ToString(v, CultureInfo.InvariantCulture);
            // Checked before IEnumerable because a dictionary is also enumerable and would
            // otherwise become an array of key/value pairs.
            if (v is IDictionary<string, object>) return Obj((IDictionary<string, object>)v);
            if (v is IEnumerable)
            {
                List<string> parts = new List<string>();
                foreach (object item in (IEnumerable)v) parts.Add(Value(item));
                return "[" + string.Join(",", parts) + "]";
            }
            // Any other type, for example byte or an enum, falls back to its invariant text as a
            // quoted string.
            return Str(Convert.ToString(v, CultureInfo.InvariantCulture));
        }

        public static string Obj(IDictionary<string, object> d)
        {
            List<string> parts = new List<string>();
            foreach (KeyValuePair<string, object> kv in d) parts.Add(Str(kv.Key) + ":" + Value(kv.Value));
            return "{" + string.Join(",", parts) + "}";
        }

        public static string Obj(params object[] nameValues)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            // Arguments are read as name/value pairs; names must be strings, an unpaired last
            // argument is ignored, and a repeated name keeps the last value.
            for (int i = 0; i + 1 < nameValues.Length; i += 2) d[(string)nameValues[i]] = nameValues[i + 1];
            return Obj(d);
        }

        /// <summary>An array of objects: each row is an IDictionary&lt;string,object&gt;.</summary>
        public static string Rows(IEnumerable<IDictionary<string, object>> rows)
        {
            List<string> parts = new List<string>();
            foreach (IDictionary<string, object> r in rows) parts.Add(Obj(r));
            return "[" + string.Join(",", parts) + "]";
        }

        /// <summary>Parses the JSON a page posted. Returns null when it is not a JSON object.</summary>
        public static Dictionary<string, object> Parse(string json)
        {
            // Null or empty input returns null without calling the serializer.
            if (string.IsNullOrEmpty(json)) return null;
            // Malformed text is caught and returns null; valid JSON that is not an object, such as
            // an array, also returns null through the as cast.
            try { return Parser.DeserializeObject(json) as Dictionary<string, object>; }
            catch (ArgumentException) { return null; }
            catch (InvalidOperationException) { return null; }
        }

        public static object ParseAny(string json)
        {
            // Unlike Parse, any JSON value is returned as is: array, object dictionary or
            // primitive.
            try { return Parser.DeserializeObject(json); }
            catch (ArgumentException) { return null; }
            catch (InvalidOperationException) { return null; }
        }

        /// <summary>Typed fetch from a parsed page message; missing fields read as null.</summary>
        public static string S(IDictionary<string, object> d, string key)
        {
            object v;
            // Non-string values are converted to invariant text, so a posted number 3.5 reads as
            // "3.5".
            return d != null && d.TryGetValue(key, out v) && v != null
                ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
        }

        public static bool B(IDictionary<string, object> d, string key)
        {
            object v;
            // Only a real boolean true counts; the string "true" or the number 1 returns false.
            return d != null && d.TryGetValue(key, out v) && v is bool && (bool)v;
        }

        public static double N(IDictionary<string, object> d, string key)
        {
            object v;
            if (d == null || !d.TryGetValue(key, out v) || v == null) return 0;
            // Missing, null, non-numeric text or non-convertible values all read as 0, so 0 cannot
            // be told apart from an absent field.
            try { return Convert.ToDouble(v, CultureInfo.InvariantCulture); }
            catch (FormatException) { return 0; }
            catch (InvalidCastException) { return 0; }
        }

        public static IDictionary<string, object> D(IDictionary<string, object> d, string key)
        {
            object v;
            // Returns null both when the key is missing and when its value is not a JSON object.
            return d != null && d.TryGetValue(key, out v) ? v as IDictionary<string, object> : null;
        }
    }
}
