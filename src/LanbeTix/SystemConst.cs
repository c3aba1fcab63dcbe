namespace LanbeTix
{
	/// <summary>Constants of the framework.</summary>
	public static class SystemConst
	{
		/// <summary>The device's language.</summary>
		public enum Language
		{
			Unknown = 0,
			Japanese,
			English,
			English_UK,
		}
	}
}
