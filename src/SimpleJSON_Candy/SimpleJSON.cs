using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON_Candy {
	/// <summary>
	/// A node of a JSON tree: an object (JSONClass), an array (JSONArray), a text value (JSONData),
	/// or a placeholder for a missing key or index (JSONLazyCreator). Reading a missing entry never
	/// throws; it gives a placeholder that equals null, and setting a key on the placeholder
	/// creates the missing object in its parent.
	/// </summary>
	public class JSONNode {
		public virtual JSONNode this [string key] {
			get { return new JSONLazyCreator (this, key, -1); }
			set { }
		}

		public virtual JSONNode this [int index] {
			get { return new JSONLazyCreator (this, null, index); }
			set { }
		}

		public virtual int Count {
			get { return 0; }
		}

		public virtual string Value {
			get { return string.Empty; }
			set { }
		}

		/// <summary>
		/// True only for the text "true" (any case); missing nodes and other text give false.
		/// </summary>
		public virtual bool AsBool {
			get {
				bool result;
				return bool.TryParse (Value, out result) && result;
			}
		}

		public override string ToString () {
			return "null";
		}

		public static implicit operator JSONNode (string s) {
			return new JSONData (s);
		}

		public static implicit operator string (JSONNode d) {
			return d == null ? null : d.Value;
		}

		static bool IsNull (object o) {
			return o is null || (o is JSONLazyCreator && ((JSONLazyCreator)o).IsMissing);
		}

		public static bool operator == (JSONNode a, object b) {
			if (ReferenceEquals (a, b)) {
				return true;
			}
			bool aNull = IsNull (a);
			bool bNull = IsNull (b);
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return a.Equals (b);
		}

		public static bool operator != (JSONNode a, object b) {
			return !(a == b);
		}

		public override bool Equals (object obj) {
			return ReferenceEquals (this, obj);
		}

		public override int GetHashCode () {
			return base.GetHashCode ();
		}

		internal static string Quote (string s) {
			if (s == null) {
				return "null";
			}
			StringBuilder sb = new StringBuilder ("\"");
			foreach (char c in s) {
				switch (c) {
				case '"': sb.Append ("\\\""); break;
				case '\\': sb.Append ("\\\\"); break;
				case '\b': sb.Append ("\\b"); break;
				case '\f': sb.Append ("\\f"); break;
				case '\n': sb.Append ("\\n"); break;
				case '\r': sb.Append ("\\r"); break;
				case '\t': sb.Append ("\\t"); break;
				default:
					if (c < ' ') {
						sb.Append ("\\u").Append (((int)c).ToString ("x4"));
					} else {
						sb.Append (c);
					}
					break;
				}
			}
			return sb.Append ('"').ToString ();
		}
	}

	/// <summary>
	/// A JSON object: its entries are the public m_Dict, read and written through the string indexer.
	/// </summary>
	public class JSONClass : JSONNode {
		public Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode> ();

		public override JSONNode this [string key] {
			get {
				JSONNode node;
				if (key != null && m_Dict.TryGetValue (key, out node)) {
					return node;
				}
				return new JSONLazyCreator (this, key, -1);
			}
			set {
				if (key != null) {
					m_Dict [key] = value ?? new JSONData (null);
				}
			}
		}

		public override int Count {
			get { return m_Dict.Count; }
		}

		public JSONNode Remove (string key) {
			JSONNode node;
			if (key == null || !m_Dict.TryGetValue (key, out node)) {
				return null;
			}
			m_Dict.Remove (key);
			return node;
		}

		public override string ToString () {
			StringBuilder sb = new StringBuilder ("{");
			foreach (KeyValuePair<string, JSONNode> pair in m_Dict) {
				if (sb.Length > 1) {
					sb.Append (',');
				}
				sb.Append (Quote (pair.Key)).Append (':').Append (pair.Value.ToString ());
			}
			return sb.Append ('}').ToString ();
		}
	}

	/// <summary>
	/// A JSON array. The string indexer's setter ignores the key and appends, as does an int
	/// setter past the end.
	/// </summary>
	public class JSONArray : JSONNode {
		List<JSONNode> _list = new List<JSONNode> ();

		public override JSONNode this [string key] {
			get { return new JSONLazyCreator (this, key, -1); }
			set { _list.Add (value ?? new JSONData (null)); }
		}

		public override JSONNode this [int index] {
			get {
				if (index < 0 || index >= _list.Count) {
					return new JSONLazyCreator (this, null, index);
				}
				return _list [index];
			}
			set {
				if (index >= 0 && index < _list.Count) {
					_list [index] = value ?? new JSONData (null);
				} else {
					_list.Add (value ?? new JSONData (null));
				}
			}
		}

		public override int Count {
			get { return _list.Count; }
		}

		public override string ToString () {
			StringBuilder sb = new StringBuilder ("[");
			for (int i = 0; i < _list.Count; i++) {
				if (i > 0) {
					sb.Append (',');
				}
				sb.Append (_list [i].ToString ());
			}
			return sb.Append (']').ToString ();
		}
	}

	/// <summary>
	/// A text value. Numbers, true, false and null read by JSON.Parse are kept as their text.
	/// </summary>
	public class JSONData : JSONNode {
		string _value;

		public JSONData (string value) {
			_value = value;
		}

		public override string Value {
			get { return _value; }
			set { _value = value; }
		}

		public override string ToString () {
			return Quote (_value);
		}
	}

	/// <summary>
	/// Stands for a missing key (or index) of a parent node. It equals null until something is
	/// set on it: setting a key creates a JSONClass (setting an index a JSONArray) and stores it
	/// in the parent under the missing key, creating the parent too when it is missing as well.
	/// </summary>
	public class JSONLazyCreator : JSONNode {
		JSONNode _parent;
		string _key;
		int _index;
		JSONNode _created;

		public JSONLazyCreator (JSONNode parent, string key, int index) {
			_parent = parent;
			_key = key;
			_index = index;
		}

		internal bool IsMissing {
			get { return _created is null; }
		}

		JSONNode Create (JSONNode node) {
			if (_created is null) {
				_created = node;
				if (_key != null) {
					_parent [_key] = node;
				} else {
					_parent [_index] = node;
				}
			}
			return _created;
		}

		public override JSONNode this [string key] {
			get { return _created is null ? new JSONLazyCreator (this, key, -1) : _created [key]; }
			set { Create (new JSONClass ()) [key] = value; }
		}

		public override JSONNode this [int index] {
			get { return _created is null ? new JSONLazyCreator (this, null, index) : _created [index]; }
			set { Create (new JSONArray ()) [index] = value; }
		}

		public override int Count {
			get { return _created is null ? 0 : _created.Count; }
		}

		public override string Value {
			get { return _created is null ? string.Empty : _created.Value; }
			set { }
		}

		public override string ToString () {
			return _created is null ? "null" : _created.ToString ();
		}
	}

	/// <summary>
	/// Reads JSON text into nodes. Empty or blank text gives null; malformed text throws
	/// FormatException.
	/// </summary>
	public static class JSON {
		public static JSONNode Parse (string text) {
			if (text == null || text.Trim ().Length == 0) {
				return null;
			}
			int pos = 0;
			JSONNode node = ParseValue (text, ref pos);
			SkipSpace (text, ref pos);
			if (pos != text.Length) {
				throw new FormatException ("JSON: unexpected text at " + pos);
			}
			return node;
		}

		static void SkipSpace (string s, ref int pos) {
			while (pos < s.Length && char.IsWhiteSpace (s [pos])) {
				pos++;
			}
		}

		static void Expect (string s, ref int pos, char c) {
			SkipSpace (s, ref pos);
			if (pos >= s.Length || s [pos] != c) {
				throw new FormatException ("JSON: expected '" + c + "' at " + pos);
			}
			pos++;
		}

		static JSONNode ParseValue (string s, ref int pos) {
			SkipSpace (s, ref pos);
			if (pos >= s.Length) {
				throw new FormatException ("JSON: unexpected end");
			}
			char c = s [pos];
			if (c == '{') {
				JSONClass obj = new JSONClass ();
				pos++;
				SkipSpace (s, ref pos);
				if (pos < s.Length && s [pos] == '}') {
					pos++;
					return obj;
				}
				while (true) {
					SkipSpace (s, ref pos);
					if (pos >= s.Length || s [pos] != '"') {
						throw new FormatException ("JSON: expected a key at " + pos);
					}
					string key = ParseString (s, ref pos);
					Expect (s, ref pos, ':');
					obj [key] = ParseValue (s, ref pos);
					SkipSpace (s, ref pos);
					if (pos < s.Length && s [pos] == ',') {
						pos++;
						continue;
					}
					Expect (s, ref pos, '}');
					return obj;
				}
			}
			if (c == '[') {
				JSONArray array = new JSONArray ();
				pos++;
				SkipSpace (s, ref pos);
				if (pos < s.Length && s [pos] == ']') {
					pos++;
					return array;
				}
				while (true) {
					array [array.Count] = ParseValue (s, ref pos);
					SkipSpace (s, ref pos);
					if (pos < s.Length && s [pos] == ',') {
						pos++;
						continue;
					}
					Expect (s, ref pos, ']');
					return array;
				}
			}
			if (c == '"') {
				return new JSONData (ParseString (s, ref pos));
			}
			// A bare token (number, true, false, null) runs to the next delimiter.
			int start = pos;
			while (pos < s.Length && ",:]}[{\"".IndexOf (s [pos]) < 0 && !char.IsWhiteSpace (s [pos])) {
				pos++;
			}
			if (pos == start) {
				throw new FormatException ("JSON: unexpected '" + c + "' at " + pos);
			}
			return new JSONData (s.Substring (start, pos - start));
		}

		static string ParseString (string s, ref int pos) {
			StringBuilder sb = new StringBuilder ();
			pos++;
			while (pos < s.Length) {
				char c = s [pos++];
				if (c == '"') {
					return sb.ToString ();
				}
				if (c != '\\') {
					sb.Append (c);
					continue;
				}
				if (pos >= s.Length) {
					break;
				}
				char e = s [pos++];
				switch (e) {
				case 'b': sb.Append ('\b'); break;
				case 'f': sb.Append ('\f'); break;
				case 'n': sb.Append ('\n'); break;
				case 'r': sb.Append ('\r'); break;
				case 't': sb.Append ('\t'); break;
				case 'u':
					int code;
					if (pos + 4 > s.Length || !int.TryParse (s.Substring (pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) {
						throw new FormatException ("JSON: bad \\u escape at " + pos);
					}
					sb.Append ((char)code);
					pos += 4;
					break;
				default: sb.Append (e); break;
				}
			}
			throw new FormatException ("JSON: unterminated string");
		}
	}
}
