/*
 * Gacha kinds Normal at 1 and Event at 2; no member has the value zero.
 */
namespace LandeLor.Net {
	public enum GachaType {
		Normal = 1,
		Event = 2,
	}
}
