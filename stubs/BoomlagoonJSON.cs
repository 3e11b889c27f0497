// Stands in for Boomlagoon JSON (namespace Boomlagoon.JSON), the small JSON reader the game's data managers
// use: JSONObject.Parse, enumerating an object's entries, JSONValue.Obj and the typed getters. The parsing
// itself is handed on to System.Text.Json; an object keeps its keys in the order the text gives them
// (DialogueTextDataManager relies on that order).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Boomlagoon.JSON {
    /// <summary>One JSON value: a string, number, boolean, object, array or null.</summary>
    public class JSONValue {
        readonly JsonValueKind kind;
        readonly string str;
        readonly double number;
        readonly bool boolean;
        readonly JSONObject obj;
        internal readonly List<JSONValue> array;

        JSONValue(JsonValueKind kind, string str = null, double number = 0, bool boolean = false, JSONObject obj = null, List<JSONValue> array = null) {
            this.kind = kind; this.str = str; this.number = number; this.boolean = boolean; this.obj = obj; this.array = array;
        }

        /// <summary>The object this value holds, or null when it is not an object.</summary>
        public JSONObject Obj { get { return obj; } }

        internal bool IsString { get { return kind == JsonValueKind.String; } }
        internal bool IsNumber { get { return kind == JsonValueKind.Number; } }
        internal bool IsBoolean { get { return kind == JsonValueKind.True || kind == JsonValueKind.False; } }
        internal string Str { get { return str; } }
        internal double Number { get { return number; } }
        internal bool Boolean { get { return boolean; } }

        internal static JSONValue From(JsonElement e) {
            switch (e.ValueKind) {
                case JsonValueKind.String: return new JSONValue(e.ValueKind, str: e.GetString());
                case JsonValueKind.Number: return new JSONValue(e.ValueKind, number: e.GetDouble());
                case JsonValueKind.True: return new JSONValue(e.ValueKind, boolean: true);
                case JsonValueKind.False: return new JSONValue(e.ValueKind, boolean: false);
                case JsonValueKind.Object: return new JSONValue(e.ValueKind, obj: JSONObject.From(e));
                case JsonValueKind.Array: {
                    var list = new List<JSONValue>();
                    foreach (var item in e.EnumerateArray()) list.Add(From(item));
                    return new JSONValue(e.ValueKind, array: list);
                }
                default: return new JSONValue(JsonValueKind.Null);
            }
        }
    }

    /// <summary>A JSON object: its entries in the order the text gives them.</summary>
    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>> {
        readonly List<KeyValuePair<string, JSONValue>> entries = new List<KeyValuePair<string, JSONValue>>();
        readonly Dictionary<string, int> index = new Dictionary<string, int>();

        static readonly JsonDocumentOptions options = new JsonDocumentOptions {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        /// <summary>Reads a JSON object from text; null (with an error logged) when the text is not a JSON object.</summary>
        public static JSONObject Parse(string jsonString) {
            if (string.IsNullOrEmpty(jsonString)) return null;
            try {
                using (var doc = JsonDocument.Parse(jsonString, options)) {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) {
                        Debug.LogError("JSONObject.Parse: the text is not a JSON object");
                        return null;
                    }
                    return From(doc.RootElement);
                }
            } catch (JsonException e) {
                Debug.LogError("JSONObject.Parse: " + e.Message);
                return null;
            }
        }

        internal static JSONObject From(JsonElement e) {
            var o = new JSONObject();
            foreach (var p in e.EnumerateObject()) o.Set(p.Name, JSONValue.From(p.Value));
            return o;
        }

        // A key given twice keeps its first place and its last value.
        void Set(string key, JSONValue value) {
            int i;
            if (index.TryGetValue(key, out i)) {
                entries[i] = new KeyValuePair<string, JSONValue>(key, value);
            } else {
                index[key] = entries.Count;
                entries.Add(new KeyValuePair<string, JSONValue>(key, value));
            }
        }

        JSONValue Get(string key) {
            int i;
            return index.TryGetValue(key, out i) ? entries[i].Value : null;
        }

        /// <summary>The string under key; null (with an error logged) when there is none.</summary>
        public string GetString(string key) {
            var v = Get(key);
            if (v == null || !v.IsString) { Missing(key, "string"); return null; }
            return v.Str;
        }

        /// <summary>The number under key; 0 (with an error logged) when there is none.</summary>
        public double GetNumber(string key) {
            var v = Get(key);
            if (v == null || !v.IsNumber) { Missing(key, "number"); return 0; }
            return v.Number;
        }

        /// <summary>The boolean under key; false (with an error logged) when there is none.</summary>
        public bool GetBoolean(string key) {
            var v = Get(key);
            if (v == null || !v.IsBoolean) { Missing(key, "boolean"); return false; }
            return v.Boolean;
        }

        static void Missing(string key, string what) {
            Debug.LogError("JSONObject: no " + what + " under \"" + key + "\"");
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return entries.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
