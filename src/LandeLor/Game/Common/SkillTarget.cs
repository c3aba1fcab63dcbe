namespace LandeLor.Game.Common
{
	//スキルの対象
	public enum SkillTarget
	{
		/// <summary>
		/// All and Mine are negative so they stay apart from Chara at zero.
		/// </summary>
		All = -2,						// チーム全体対象
		Mine = -1,						// 自分のみ補正 
		Chara = 0,
	}
}
