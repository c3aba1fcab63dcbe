/*
 * Base class for the event's windows, giving them empty virtual click hooks; the windows shown
 * here override only OnClick_Execute.
 */
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1071
{
	public class BaseWindow : WindowBase
	{
		public virtual void OnClick_Transition( BaseMenuBtnParts.CategoryType _cate )
		{
		}

		public virtual void OnClick_Description( BaseMenuBtnParts.CategoryType _cate )
		{
		}

		public virtual void OnClick_AreaSelect( int _areaIdx )
		{
		}

		public virtual void OnClick_Reward( int _areaIdx )
		{
		}

		public virtual void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index )
		{
		}
	}
}
