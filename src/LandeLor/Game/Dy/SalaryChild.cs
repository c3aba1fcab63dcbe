using LandeLor.Game.Common;
namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 給料メニューの子供用のクラス.
	/// </summary>
	public class SalaryChild : MenuBase
	{
		/// <summary>
		/// 親メニュー.
		/// </summary>
		Salary	m_rootMenu;

		// ----------------------------------------------
		// property

		/// <summary>
		/// 親メニュー.
		/// </summary>
		/// <value>The menu.</value>
		public Salary root
		{
			get
			{
				// Looked up on first access and cached. If the lookup gives null or something
				// other than a Salary, the next access tries again.
				if (m_rootMenu == null)
				{
					m_rootMenu = TransitionManager.Get( Common.UIAssetManager.Type.Salary ) as Salary;
				}
				return m_rootMenu;
			}
		}
	}
}
