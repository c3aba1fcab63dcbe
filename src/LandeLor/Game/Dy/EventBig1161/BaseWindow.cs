using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1161
{
	//==============================================================
	/** @brief ウインドウベース */
	//==============================================================
	public class BaseWindow : WindowBase
	{
		/// @brief  内容物 タブ
		public virtual void OnClick_Transition( BaseMenuBtnParts.CategoryType _cate ) { }
		/// @brief  内容物 説明
		public virtual void OnClick_Description( BaseMenuBtnParts.CategoryType _cate ) { }

		/// @brief  エリア選択
		public virtual void OnClick_AreaSelect( int _areaIdx ) { }
		/// @brief  エリア報酬
		public virtual void OnClick_Reward( int _areaIdx ) { }
		
		/// @brief  イベント内容
		public virtual void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index ) { }
	}
}
