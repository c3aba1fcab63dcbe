namespace LandeLor.Game.Common
{
	//スキルタイプ
	public enum SkillType
	{
		/// <summary>
		/// Starts at 1, so zero is not a valid skill type.
		/// </summary>
		Effort = 1,					// 自ランク固有スキル
		Character,					// キャラクター固有スキル
		Special,					// 特殊スキル
		Costume,					// 衣装スキル
	}
}
