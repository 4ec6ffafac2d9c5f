// Stand-in for MiniJSON: reads JSON into Dictionary<string, object>, List<object>, string, long, double, bool and null (null for text that is not JSON) and writes such values back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                return new Reader(json).ReadValue();
            }
            catch (Exception e) when (e is FormatException || e is ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, object value)
        {
            switch (value)
            {
                case null:
                    sb.Append("null");
                    break;
                case string s:
                    WriteString(sb, s);
                    break;
                case bool b:
                    sb.Append(b ? "true" : "false");
                    break;
                case char c:
                    WriteString(sb, c.ToString());
                    break;
                case IDictionary dict:
                    sb.Append('{');
                    var first = true;
                    foreach (DictionaryEntry entry in dict)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(sb, entry.Key.ToString());
                        sb.Append(':');
                        Write(sb, entry.Value);
                    }
                    sb.Append('}');
                    break;
                // Any IEnumerable is written as an array here, whereas MiniJSON takes only an
                // IList as an array and writes other objects as strings.
                case IEnumerable list:
                    sb.Append('[');
                    var firstItem = true;
                    foreach (var item in list)
                    {
                        if (!firstItem) sb.Append(',');
                        firstItem = false;
                        Write(sb, item);
                    }
                    sb.Append(']');
                    break;
                case IFormattable number when value.GetType().IsPrimitive || value is decimal:
                    sb.Append(number.ToString(null, CultureInfo.InvariantCulture));
                    break;
                default:
                    WriteString(sb, value.ToString());
                    break;
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (var c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        private class Reader
        {
            private readonly string _s;
            private int _i;

            public Reader(string s)
            {
                _s = s;
            }

            private char Peek()
            {
                while (_i < _s.Length && char.IsWhiteSpace(_s[_i])) _i++;
                if (_i >= _s.Length) throw new FormatException();
                return _s[_i];
            }

            private char Take()
            {
                var c = Peek();
                _i++;
                return c;
            }

            public object ReadValue()
            {
                switch (Peek())
                {
                    case '{': return ReadObject();
                    case '[': return ReadArray();
                    case '"': return ReadString();
                }
                var start = _i;
                while (_i < _s.Length && ",:]} \t\r\n".IndexOf(_s[_i]) < 0) _i++;
                var word = _s.Substring(start, _i - start);
                switch (word)
                {
                    case "true": return true;
                    case "false": return false;
                    case "null": return null;
                }
                if (long.TryParse(word, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var l)) return l;
                if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return d;
                throw new FormatException();
            }

            private Dictionary<string, object> ReadObject()
            {
                var dict = new Dictionary<string, object>();
                Take();
                if (Peek() == '}')
                {
                    Take();
                    return dict;
                }
                while (true)
                {
                    if (Peek() != '"') throw new FormatException();
                    var key = ReadString();
                    if (Take() != ':') throw new FormatException();
                    dict[key] = ReadValue();
                    var c = Take();
                    if (c == '}') return dict;
                    if (c != ',') throw new FormatException();
                }
            }

            private List<object> ReadArray()
            {
                var list = new List<object>();
                Take();
                if (Peek() == ']')
                {
                    Take();
                    return list;
                }
                while (true)
                {
                    list.Add(ReadValue());
                    var c = Take();
                    if (c == ']') return list;
                    if (c != ',') throw new FormatException();
                }
            }

            private string ReadString()
            {
                var sb = new StringBuilder();
                _i++;
                while (true)
                {
                    if (_i >= _s.Length) throw new FormatException();
                    var c = _s[_i++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (_i >= _s.Length) throw new FormatException();
                    c = _s[_i++];
                    switch (c)
                    {
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            sb.Append((char)int.Parse(_s.Substring(_i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                            _i += 4;
                            break;
                        default: sb.Append(c); break;
                    }
                }
            }
        }
    }
}
