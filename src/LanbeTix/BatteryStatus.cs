namespace LanbeTix
{
	/// <summary>
	/// バッテリー接続状態
	/// </summary>
	public enum BatteryStatus
	{
		/// <summary>
		/// Unknown is zero, so a default status reads as Unknown.
		/// </summary>
		Unknown = 0,
		Full = 1,
		Charging = 2,
		NotCharging = 3
	}
}
