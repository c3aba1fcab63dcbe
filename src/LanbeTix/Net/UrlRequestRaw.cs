using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using MessagePack;

namespace LanbeTix.Net
{
	/// <summary>
	/// A request that speaks MessagePack: the body is the array [sessionID, sequenceID, [params...]], the reply a
	/// map (or array) read into resultData as Dictionary&lt;object, object&gt; whose keys and integers are all long
	/// and whose arrays become maps keyed 0L..n. Holds the session of the whole game (sessionID, sequenceID).
	/// </summary>
	public abstract class UrlRequestRaw : UrlRequest
	{
		/** コンストラクタ */
		protected UrlRequestRaw(string action) : base(action)
		{
		}

		/// <summary>The session id the server gave at login ("" before).</summary>
		public static string sessionID { get; set; } = string.Empty;

		/// <summary>The sequence id the next request with enableSequence carries; it advances with each reply.</summary>
		public static long sequenceID { get; set; }

		/// <summary>The decoded reply (a Dictionary&lt;object, object&gt;), null before it arrives.</summary>
		public object resultData { get; protected set; }

		/// <summary>Whether the request carries and advances the sequence id.</summary>
		public bool enableSequence { get; set; } = true;

		/// <summary>Resets the request and its reply.</summary>
		public override void Initialize(object userData)
		{
			base.Initialize(userData);
			resultData = null;
		}

		/// <summary>Encodes the params with the session into postData.</summary>
		protected void SetPostParams(List<object> param)
		{
			List<object> body = new List<object>(3);
			body.Add(sessionID ?? string.Empty);
			body.Add(enableSequence ? (object)sequenceID : null);
			body.Add(param);
			postData = MessagePackSerializer.Serialize<object>(body);
			headers["Content-Type"] = "application/x-msgpack";
		}

		/// <summary>Decodes the reply; false when it is not a MessagePack map or array.</summary>
		protected override bool ReadResult(byte[] bytes)
		{
			object value;
			try
			{
				value = Normalize(MessagePackSerializer.Deserialize<object>(bytes));
			}
			catch (MessagePackSerializationException)
			{
				return false;
			}
			resultData = value as Dictionary<object, object>;
			if (resultData == null)
			{
				return false;
			}
			if (enableSequence)
			{
				++sequenceID;
			}
			return true;
		}

		/// <summary>Turns every integer into long, binary into UTF-8 text, maps into Dictionary&lt;object, object&gt;
		/// and arrays into maps keyed 0L..n, as NetBase reads them.</summary>
		private static object Normalize(object value)
		{
			if (value == null || value is string)
			{
				return value;
			}
			if (value is bool)
			{
				return (bool)value ? 1L : 0L;
			}
			if (value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint || value is long)
			{
				return Convert.ToInt64(value);
			}
			if (value is ulong)
			{
				return unchecked((long)(ulong)value);
			}
			if (value is float)
			{
				return (double)(float)value;
			}
			if (value is byte[])
			{
				return Encoding.UTF8.GetString((byte[])value);
			}
			IDictionary map = value as IDictionary;
			if (map != null)
			{
				Dictionary<object, object> result = new Dictionary<object, object>(map.Count);
				foreach (DictionaryEntry entry in map)
				{
					result[Normalize(entry.Key)] = Normalize(entry.Value);
				}
				return result;
			}
			IList list = value as IList;
			if (list != null)
			{
				Dictionary<object, object> result = new Dictionary<object, object>(list.Count);
				for (int i = 0; i < list.Count; ++i)
				{
					result[(long)i] = Normalize(list[i]);
				}
				return result;
			}
			return value;
		}
	}
}
