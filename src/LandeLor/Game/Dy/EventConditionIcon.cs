/*
 * Shows or hides an icon's own absolute layout according to an event condition, and toggles the
 * parent layout that contains it. InitializeFromLayout finds the layout view for this object's
 * RectTransform and caches both that view and its parent. SetCondition and isEnabled depend on
 * those cached views: before they are found, SetCondition only records the value and isEnabled
 * reads false. SetCondition enables the icon only for Spa, then restarts the parent's "lo_" loop
 * animations.
 */
namespace LandeLor.Game.Dy
{
	/// <summary>
	/// イベント条件アイコン.
	/// </summary>
	public class EventConditionIcon : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		#region メンバ変数
		LanbeTix.Gfx.AbsoluteLayout	m_absLyt;
		LanbeTix.Gfx.AbsoluteLayout	m_parentAbs;
		DyConst.EventCondition		m_condition;
		#endregion
		#region メンバ関数
		public EventConditionIcon()
		{
		}
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			UnityEngine.RectTransform trans = base.transform as UnityEngine.RectTransform;
			LanbeTix.Gfx.LayoutUGUIRuntime layoutRuntime = LanbeTix.Gfx.LayoutUGUIUtility.GetParentRuntime( trans );
			m_absLyt = layoutRuntime.FindViewBase( trans ) as LanbeTix.Gfx.AbsoluteLayout;
			m_parentAbs = m_absLyt.Parent as LanbeTix.Gfx.AbsoluteLayout;

			return true;
		}

		/// <summary>
		/// 自身を有効にするか.
		/// </summary>
		public bool isEnabled
		{
			get
			{
				if ( m_parentAbs != null )
				{
					return m_parentAbs.enabled;
				}
				return false;
			}
			set
			{
				if ( m_parentAbs != null )
				{
					m_parentAbs.enabled = value;
				}
			}
		}
		/// <summary>
		/// 条件を取得する.
		/// </summary>
		public DyConst.EventCondition GetCondition()
		{
			return m_condition;
		}
		/// <summary>
		/// 条件を設定する.
		/// </summary>
		public void SetCondition( DyConst.EventCondition condition )
		{
			// The condition is stored before the null checks, so GetCondition returns it even when
			// the layouts have not been found yet.
			m_condition = condition;
			if ( m_absLyt == null )		return;
			if ( m_parentAbs == null )	return;

			// The icon is hidden first so that every condition except Spa leaves it disabled.
			m_absLyt.enabled = false;

			switch( condition )
			{
			case DyConst.EventCondition.Spa:
				m_absLyt.enabled = true;
				break;
			}
			m_parentAbs.StartAllAnimLoop( "lo_" );
		}
		#endregion
	}
}
