// Stand-in for LitJson's JsonData (LitJson library; src holds only part of LitJson): one JSON value — object,
// array, string, number or boolean — as JsonMapper reads it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace LitJson
{
	/// <summary>
	/// A JSON value. Objects keep their keys in order, so an entry can be read by index (GetKey gives its key).
	/// </summary>
	public class JsonData
	{
		/// <summary>
		/// Holds one JSON value as a type tag plus either a boxed scalar in m_value or, for objects
		/// and arrays, entries in m_items whose object keys sit at matching positions in m_keys.
		/// </summary>
		JsonType m_type;
		object m_value;
		List<JsonData> m_items;
		List<string> m_keys;

		public JsonData()
		{
		}

		public JsonData(string value)
		{
			m_type = JsonType.String;
			m_value = value;
		}

		public JsonData(int value)
		{
			m_type = JsonType.Int;
			m_value = value;
		}

		public JsonData(long value)
		{
			m_type = JsonType.Long;
			m_value = value;
		}

		public JsonData(double value)
		{
			m_type = JsonType.Double;
			m_value = value;
		}

		public JsonData(bool value)
		{
			m_type = JsonType.Boolean;
			m_value = value;
		}

		internal static JsonData NewObject()
		{
			JsonData d = new JsonData();
			d.m_type = JsonType.Object;
			d.m_items = new List<JsonData>();
			d.m_keys = new List<string>();
			return d;
		}

		internal static JsonData NewArray()
		{
			JsonData d = new JsonData();
			d.m_type = JsonType.Array;
			d.m_items = new List<JsonData>();
			return d;
		}

		public bool IsArray { get { return m_type == JsonType.Array; } }
		public bool IsBoolean { get { return m_type == JsonType.Boolean; } }
		public bool IsDouble { get { return m_type == JsonType.Double; } }
		public bool IsInt { get { return m_type == JsonType.Int; } }
		public bool IsLong { get { return m_type == JsonType.Long; } }
		public bool IsObject { get { return m_type == JsonType.Object; } }
		public bool IsString { get { return m_type == JsonType.String; } }

		public JsonType GetJsonType()
		{
			return m_type;
		}

		/// <summary>Entries of an object or array.</summary>
		public int Count
		{
			// Gives 0 for a value that is not an object or array, where LitJson throws an
			// InvalidOperationException.
			get { return m_items != null ? m_items.Count : 0; }
		}

		public JsonData this[int index]
		{
			get { return m_items[index]; }
		}

		public JsonData this[string key]
		{
			get
			{
				int i = m_keys != null ? m_keys.IndexOf(key) : -1;
				if (i < 0)
				{
					throw new KeyNotFoundException("The given key '" + key + "' was not present in the JSON object.");
				}
				return m_items[i];
			}
		}

		/// <summary>The key of the index-th entry of an object.</summary>
		public string GetKey(int index)
		{
			return m_keys[index];
		}

		public bool ContainsKey(string key)
		{
			return m_keys != null && m_keys.Contains(key);
		}

		internal void Add(JsonData value)
		{
			m_items.Add(value);
		}

		internal void Add(string key, JsonData value)
		{
			int i = m_keys.IndexOf(key);
			if (i >= 0)
			{
				m_items[i] = value;
				return;
			}
			m_keys.Add(key);
			m_items.Add(value);
		}

		public static explicit operator string(JsonData data)
		{
			if (data.m_type != JsonType.String)
			{
				throw new InvalidCastException("Instance of JsonData doesn't hold a string");
			}
			return (string)data.m_value;
		}

		public static explicit operator int(JsonData data)
		{
			if (data.m_type != JsonType.Int && data.m_type != JsonType.Long)
			{
				throw new InvalidCastException("Instance of JsonData doesn't hold an int");
			}
			return Convert.ToInt32(data.m_value, CultureInfo.InvariantCulture);
		}

		public static explicit operator long(JsonData data)
		{
			if (data.m_type != JsonType.Int && data.m_type != JsonType.Long)
			{
				throw new InvalidCastException("Instance of JsonData doesn't hold a long");
			}
			return Convert.ToInt64(data.m_value, CultureInfo.InvariantCulture);
		}

		public static explicit operator double(JsonData data)
		{
			if (data.m_type != JsonType.Double)
			{
				throw new InvalidCastException("Instance of JsonData doesn't hold a double");
			}
			return (double)data.m_value;
		}

		public static explicit operator bool(JsonData data)
		{
			if (data.m_type != JsonType.Boolean)
			{
				throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
			}
			return (bool)data.m_value;
		}

		public string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			ToJson(writer);
			return writer.ToString();
		}

		public void ToJson(JsonWriter writer)
		{
			switch (m_type)
			{
			case JsonType.Object:
				writer.WriteObjectStart();
				for (int i = 0; i < m_items.Count; i++)
				{
					writer.WritePropertyName(m_keys[i]);
					m_items[i].ToJson(writer);
				}
				writer.WriteObjectEnd();
				break;
			case JsonType.Array:
				writer.WriteArrayStart();
				foreach (JsonData item in m_items)
				{
					item.ToJson(writer);
				}
				writer.WriteArrayEnd();
				break;
			case JsonType.String:
				writer.Write((string)m_value);
				break;
			case JsonType.Int:
				writer.Write((int)m_value);
				break;
			case JsonType.Long:
				writer.Write((long)m_value);
				break;
			case JsonType.Double:
				writer.Write((double)m_value);
				break;
			case JsonType.Boolean:
				writer.Write((bool)m_value);
				break;
			default:
				writer.WriteNull();
				break;
			}
		}

		public override string ToString()
		{
			// Non-string values give their JSON text here (a boolean gives true), unlike LitJson,
			// whose ToString gives the .NET text of a scalar, such as True, and a fixed label for
			// objects and arrays.
			return m_type == JsonType.String ? (string)m_value : ToJson();
		}
	}
}
