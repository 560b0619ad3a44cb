// Stand-in for SimpleJSON, the one-file JSON parser that Unity projects copy into their Assets (no registry serves it):
// only what the game calls, JSON.Parse, JSONNode's indexers, Count and its string, int and bool conversions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public class JSONNode
    {
        // A Dictionary<string, JSONNode>, a List<JSONNode>, a string, a double, a bool, or null
        readonly object value;

        internal JSONNode(object value)
        {
            this.value = value;
        }

        /// <summary>
        /// A key that an object lacks gives null in this stub, while SimpleJSON gives a placeholder
        /// node that compares equal to null.
        /// </summary>
        public JSONNode this[string key] => value is Dictionary<string, JSONNode> members && members.TryGetValue(key, out var node) ? node : null;

        /// <summary>
        /// An index outside an array gives null here, while SimpleJSON gives a placeholder node
        /// that compares equal to null.
        /// </summary>
        public JSONNode this[int index] => value is List<JSONNode> items && index >= 0 && index < items.Count ? items[index] : null;

        public int Count => value is Dictionary<string, JSONNode> members ? members.Count : value is List<JSONNode> items ? items.Count : 0;

        public static implicit operator string(JSONNode node)
        {
            switch (node?.value)
            {
                case string text: return text;
                case double number: return number.ToString(CultureInfo.InvariantCulture);
                case bool flag: return flag ? "true" : "false";
                default: return null;
            }
        }

        public static implicit operator int(JSONNode node) =>
            node?.value is double number ? (int)number :
            double.TryParse((string)node, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : 0;

        /// <summary>
        /// Only the text "true" in any case gives true here, while SimpleJSON also gives true for
        /// any other non-empty value, such as the number 1.
        /// </summary>
        public static implicit operator bool(JSONNode node) => bool.TryParse((string)node, out bool flag) && flag;

        internal static JSONNode Read(string json, ref int at)
        {
            switch (Next(json, ref at))
            {
                case '{':
                    var members = new Dictionary<string, JSONNode>();
                    if (Close(json, ref at, '}')) return new JSONNode(members);
                    do
                    {
                        Next(json, ref at);
                        string key = ReadString(json, ref at);
                        if (Next(json, ref at) != ':') throw Error(json, at);
                        at++;
                        members[key] = Read(json, ref at);
                    } while (Separator(json, ref at, '}'));
                    return new JSONNode(members);
                case '[':
                    var items = new List<JSONNode>();
                    if (Close(json, ref at, ']')) return new JSONNode(items);
                    do
                    {
                        items.Add(Read(json, ref at));
                    } while (Separator(json, ref at, ']'));
                    return new JSONNode(items);
                case '"':
                    return new JSONNode(ReadString(json, ref at));
            }
            int start = at;
            while (at < json.Length && ",:]} \t\r\n".IndexOf(json[at]) < 0) at++;
            string word = json.Substring(start, at - start);
            switch (word)
            {
                case "true": return new JSONNode(true);
                case "false": return new JSONNode(false);
                case "null": return new JSONNode(null);
            }
            if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)) return new JSONNode(number);
            throw Error(json, start);
        }

        // Skips white space and gives the next character
        internal static char Next(string json, ref int at)
        {
            while (at < json.Length && char.IsWhiteSpace(json[at])) at++;
            if (at >= json.Length) throw Error(json, at);
            return json[at];
        }

        // Steps over an opening bracket, and over its closing one when the object or array is empty
        static bool Close(string json, ref int at, char close)
        {
            at++;
            if (Next(json, ref at) != close) return false;
            at++;
            return true;
        }

        // True after a comma; false after the closing bracket
        static bool Separator(string json, ref int at, char close)
        {
            char next = Next(json, ref at);
            if (next != ',' && next != close) throw Error(json, at);
            at++;
            return next == ',';
        }

        static string ReadString(string json, ref int at)
        {
            if (json[at] != '"') throw Error(json, at);
            var text = new StringBuilder();
            for (at++; at < json.Length; at++)
            {
                char c = json[at];
                if (c == '"')
                {
                    at++;
                    return text.ToString();
                }
                if (c == '\\' && ++at < json.Length)
                {
                    c = json[at];
                    switch (c)
                    {
                        case 'b': c = '\b'; break;
                        case 'f': c = '\f'; break;
                        case 'n': c = '\n'; break;
                        case 'r': c = '\r'; break;
                        case 't': c = '\t'; break;
                        case 'u':
                            if (at + 4 >= json.Length) throw Error(json, at);
                            c = (char)int.Parse(json.Substring(at + 1, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                            at += 4;
                            break;
                    }
                }
                text.Append(c);
            }
            throw Error(json, at);
        }

        static FormatException Error(string json, int at) => new FormatException("Bad JSON at character " + at + " of " + json.Length);
    }

    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            int at = 0;
            JSONNode node = JSONNode.Read(json, ref at);
            while (at < json.Length && char.IsWhiteSpace(json[at])) at++;
            if (at < json.Length) throw new FormatException("Bad JSON at character " + at + " of " + json.Length);
            return node;
        }
    }
}
