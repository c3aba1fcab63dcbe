/*
 * JSON value kinds: None is zero, then Object through Boolean as 1 to 7.
 */
namespace LitJson
{
	public enum JsonType
	{
		None,
		
		Object,
		Array,
		String,
		Int,
		Long,
		Double,
		Boolean
	}
}
