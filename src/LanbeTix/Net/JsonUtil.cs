using LitJson;

namespace LanbeTix.Net
{
	/// <summary>Reads the values of a JSON object (LitJson) by key; a missing key gives the type's default.</summary>
	public static class JsonUtil
	{
		/// <summary>The int under key (a number, or a string that holds one); 0 when absent.</summary>
		public static int GetInt(JsonData json, string key)
		{
			// Also 0 when json is not an object, for example an array.
			if (json == null || !json.IsObject || !json.ContainsKey(key))
			{
				return 0;
			}
			JsonData value = json[key];
			if (value == null)
			{
				return 0;
			}
			if (value.IsInt || value.IsLong)
			{
				return (int)value;
			}
			int result;
			// Other values give 0, including floats (1.5 gives 0), booleans and strings that are
			// not integers.
			return value.IsString && int.TryParse((string)value, out result) ? result : 0;
		}

		/// <summary>The string under key (other values as their JSON text); null when absent.</summary>
		public static string GetString(JsonData json, string key)
		{
			if (json == null || !json.IsObject || !json.ContainsKey(key))
			{
				return null;
			}
			JsonData value = json[key];
			if (value == null)
			{
				return null;
			}
			// Other values come back as their JSON text: the number 5 gives "5", and an object
			// gives its "{...}" text.
			return value.IsString ? (string)value : value.ToJson();
		}
	}
}
