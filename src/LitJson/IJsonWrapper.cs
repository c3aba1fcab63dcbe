/*
 * Contract for a JSON value holder that also acts as a list, a dictionary and an ordered
 * dictionary. It offers type checks, typed getters and setters, and a way to read or set its
 * JsonType. It serializes itself to a string or to a JsonWriter.
 */
using System.Collections;
using System.Collections.Specialized;


namespace LitJson
{
	public interface IJsonWrapper : IList, ICollection, IDictionary,
									IEnumerable, IOrderedDictionary
	{
		bool IsArray   { get; }
		bool IsBoolean { get; }
		bool IsDouble  { get; }
		bool IsInt     { get; }
		bool IsLong    { get; }
		bool IsObject  { get; }
		bool IsString  { get; }
		
		bool   GetBoolean ();
		double GetDouble  ();
		int    GetInt     ();
		JsonType GetJsonType ();
		long   GetLong    ();
		string GetString  ();
		
		void SetBoolean (bool val);
		void SetDouble  (double val);
		void SetInt     (int val);
		void SetJsonType (JsonType type);
		void SetLong    (long val);
		void SetString  (string val);
		
		string ToJson ();
		void   ToJson (JsonWriter writer);
	}
}
