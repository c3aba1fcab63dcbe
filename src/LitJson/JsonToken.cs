/*
 * Reader token kinds, with None first at zero, followed by structural tokens and value tokens.
 */
namespace LitJson
{
	public enum JsonToken
	{
		None,
		
		ObjectStart,
		PropertyName,
		ObjectEnd,
		ArrayStart,
		ArrayEnd,
		Int,
		Long,
		Double,
		String,
		Boolean,
		Null
	}
}
