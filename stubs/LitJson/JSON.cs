// Stand-in for the small JSON library the SDK scripts use under the name LitJson (the SimpleJSON-style
// JSONNode / JSON / JSONArray classes): a node tree written from its callers (ZalraVikEngine,
// ZalraVikUtils, OauthResult, CloudReco). Parsing and writing are handed on to System.Text.Json.
//   - node["key"] / node[i] read children; a missing child is an empty node that chains
//     (missing["a"]["b"] is missing too), whose ToString() is "", (string) cast is null,
//     AsBool false, AsInt 0, Count 0, and which equals null; assigning into it (or asking
//     AsArray of it) creates the child in its parent.
//   - A leaf's ToString() is its plain value ("0", an address, a token); an object's or array's
//     ToString() is its JSON text.
//   - LoadFromFile / SaveToFile read and write JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace LitJson
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
	}

	public class JSONNode : IEnumerable<JSONNode>
	{
		public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { } }
		public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(this, null); } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add(null, aItem); }
		public virtual JSONNode Remove(string aKey) { return null; }
		public virtual JSONNode Remove(int aIndex) { return null; }
		public virtual JSONNode Remove(JSONNode aNode) { return aNode; }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public IEnumerator<JSONNode> GetEnumerator() { return Childs.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public virtual int AsInt
		{
			// This stub parses the value as a double and truncates it, so "2.7" gives 2;
			// SimpleJSON's AsInt uses int.TryParse and gives 0 for that text.
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (int)v : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual double AsDouble
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual bool AsBool
		{
			// Here "0" reads as false; SimpleJSON's AsBool returns true for any non-empty value
			// that is neither true nor false, "0" included.
			get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value) && Value != "0"; }
			set { Value = value ? "true" : "false"; }
		}
		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public override string ToString() { return Value; }

		public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.ToString(); }
		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b)) return true;
			bool aNull = a is null || a is JSONLazyCreator;
			bool bNull = b is null || b is JSONLazyCreator;
			return aNull && bNull;
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		// ---- text ----
		static readonly JsonDocumentOptions readOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
		static readonly JsonWriterOptions writeOptions = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static JSONNode Parse(string aJSON)
		{
			if (string.IsNullOrWhiteSpace(aJSON)) return null;
			using (JsonDocument doc = JsonDocument.Parse(aJSON, readOptions))
				return FromElement(doc.RootElement);
		}

		static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass obj = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject()) obj.Add(p.Name, FromElement(p.Value));
					return obj;
				case JsonValueKind.Array:
					JSONArray arr = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray()) arr.Add(FromElement(item));
					return arr;
				case JsonValueKind.String: return new JSONData(e.GetString());
				case JsonValueKind.Number: return new JSONData(e.GetRawText(), JSONData.Kind.Number);
				case JsonValueKind.True: return new JSONData("true", JSONData.Kind.Bool);
				case JsonValueKind.False: return new JSONData("false", JSONData.Kind.Bool);
				default: return new JSONData("", JSONData.Kind.Null);
			}
		}

		/// <summary>The node as JSON text (a leaf as a JSON value, quoted if it is a string).</summary>
		public string ToJSON()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, writeOptions)) Write(w);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		internal virtual void Write(Utf8JsonWriter w) { w.WriteNullValue(); }

		public static JSONNode LoadFromFile(string aFileName) { return Parse(File.ReadAllText(aFileName)); }

		public void SaveToFile(string aFileName)
		{
			string dir = Path.GetDirectoryName(aFileName);
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			// This stub writes JSON text; SimpleJSON's SaveToFile writes its own binary format
			// through SaveToStream, so files saved by one cannot be loaded by the other.
			File.WriteAllText(aFileName, ToJSON());
		}
	}

	/// <summary>A JSON object: keyed children in their order.</summary>
	public class JSONClass : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

		int IndexOf(string aKey) { return items.FindIndex(p => p.Key == aKey); }

		public override JSONNode this[string aKey]
		{
			get { int i = IndexOf(aKey); return i < 0 ? new JSONLazyCreator(this, aKey) : items[i].Value; }
			set { Add(aKey, value); }
		}
		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= items.Count ? new JSONLazyCreator(this, null) : items[aIndex].Value; }
			set { if (aIndex >= 0 && aIndex < items.Count) items[aIndex] = new KeyValuePair<string, JSONNode>(items[aIndex].Key, value); }
		}
		public override int Count { get { return items.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null) aKey = Guid.NewGuid().ToString();
			int i = IndexOf(aKey);
			if (i < 0) items.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
			else items[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
		}
		public override JSONNode Remove(string aKey)
		{
			int i = IndexOf(aKey);
			return i < 0 ? null : Remove(i);
		}
		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= items.Count) return null;
			JSONNode n = items[aIndex].Value;
			items.RemoveAt(aIndex);
			return n;
		}
		public override JSONNode Remove(JSONNode aNode)
		{
			int i = items.FindIndex(p => ReferenceEquals(p.Value, aNode));
			return i < 0 ? null : Remove(i);
		}
		public override IEnumerable<JSONNode> Childs { get { foreach (var p in items) yield return p.Value; } }
		public IEnumerable<string> Keys { get { foreach (var p in items) yield return p.Key; } }

		public override string Value { get { return ""; } set { } }
		public override string ToString() { return ToJSON(); }

		internal override void Write(Utf8JsonWriter w)
		{
			w.WriteStartObject();
			foreach (var p in items)
			{
				w.WritePropertyName(p.Key);
				if (p.Value is null) w.WriteNullValue(); else p.Value.Write(w);
			}
			w.WriteEndObject();
		}
	}

	/// <summary>A JSON array: children by position.</summary>
	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= list.Count ? new JSONLazyCreator(this, null) : list[aIndex]; }
			set { if (aIndex < 0 || aIndex >= list.Count) list.Add(value); else list[aIndex] = value; }
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, null); }
			set { list.Add(value); }
		}
		public override int Count { get { return list.Count; } }

		public override void Add(string aKey, JSONNode aItem) { list.Add(aItem); }
		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= list.Count) return null;
			JSONNode n = list[aIndex];
			list.RemoveAt(aIndex);
			return n;
		}
		public override JSONNode Remove(JSONNode aNode)
		{
			int i = list.FindIndex(n => ReferenceEquals(n, aNode));
			return i < 0 ? null : Remove(i);
		}
		public override IEnumerable<JSONNode> Childs { get { return list; } }

		public override string Value { get { return ""; } set { } }
		public override string ToString() { return ToJSON(); }

		internal override void Write(Utf8JsonWriter w)
		{
			w.WriteStartArray();
			foreach (JSONNode n in list)
			{
				if (n is null) w.WriteNullValue(); else n.Write(w);
			}
			w.WriteEndArray();
		}
	}

	/// <summary>A leaf: a string, number, true/false or null, kept as its plain text.</summary>
	public class JSONData : JSONNode
	{
		public enum Kind { String, Number, Bool, Null }
		string data;
		public Kind kind;

		public JSONData(string aData) : this(aData, Kind.String) { }
		public JSONData(string aData, Kind aKind) { data = aData ?? ""; kind = aKind; }
		public JSONData(bool aData) : this(aData ? "true" : "false", Kind.Bool) { }
		public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), Kind.Number) { }
		public JSONData(float aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), Kind.Number) { }
		public JSONData(double aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), Kind.Number) { }

		public override string Value { get { return data; } set { data = value ?? ""; kind = Kind.String; } }

		internal override void Write(Utf8JsonWriter w)
		{
			switch (kind)
			{
				case Kind.Number: w.WriteRawValue(data); break;
				case Kind.Bool: w.WriteBooleanValue(data == "true"); break;
				case Kind.Null: w.WriteNullValue(); break;
				default: w.WriteStringValue(data); break;
			}
		}
	}

	/// <summary>
	/// What a missing key or position gives: empty, equal to null, chainable; assigning into it (or
	/// asking it AsArray/AsObject) creates it in its parent under its key.
	/// </summary>
	internal class JSONLazyCreator : JSONNode
	{
		readonly JSONNode parent;
		readonly string key;

		public JSONLazyCreator(JSONNode aParent, string aKey) { parent = aParent; key = aKey; }

		T Set<T>(T aVal) where T : JSONNode
		{
			if (parent is JSONLazyCreator || parent is JSONClass || parent is JSONArray)
			{
				if (key == null) parent.Add(aVal); else parent.Add(key, aVal);
			}
			return aVal;
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { JSONClass c = Set(new JSONClass()); c.Add(aKey, value); }
		}
		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, null); }
			set { JSONArray a = Set(new JSONArray()); a.Add(value); }
		}
		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null) Set(new JSONArray()).Add(aItem); else Set(new JSONClass()).Add(aKey, aItem);
		}
		public override string Value { get { return ""; } set { Set(new JSONData(value)); } }
		public override JSONArray AsArray { get { return Set(new JSONArray()); } }
		public override JSONClass AsObject { get { return Set(new JSONClass()); } }
		public override string ToString() { return ""; }
	}
}
