/*
 * Age groups numbered 1 to 3 with no zero member, so a default value matches none of them.
 */
namespace LandeLor.Net {
	//年齢タイプ
	public enum BirthType {
		Under16 = 1,
		Under20 = 2,
		Over20 = 3,
	}
}
