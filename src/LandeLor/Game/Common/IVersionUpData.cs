/*
 * Version-up data: a settable version with its maximum and material count, grade-up target equip
 * id and version, and indexed material lookups.
 */
namespace LandeLor.Game.Common
{
	public interface IVersionUpData
	{
		int version
		{
			get;
			set;
		}
		int maxVersion
		{
			get;
		}
		bool isMaxVersion
		{
			get;
		}
		int nextVersionMaterialsNum
		{
			get;
		}

		bool isGradeUp
		{
			get;
		}
		int gradeUpEquipID
		{
			get;
		}
		int gradeUpEquipVersion
		{
			get;
		}
		int nextGradeMaterialsNum
		{
			get;
		}

		/// <summary>
		/// Each lookup returns an int for the given index and writes its quantity through the out
		/// parameter.
		/// </summary>
		int GetVersionUpMaterial(int index, out int quantity);
		int GetGradeUpMaterial(int index, out int quantity);
	}
}
