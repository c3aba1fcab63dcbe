namespace LanbeTix.LBGUI
{
	/// <summary>Helpers of the LBGUI controls (ListBoxUIC names it; it calls none of them).</summary>
	public static class LBUtil
	{
	}
}
