using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1081
{
	/// <summary>
	/// 各ウィンドウ（メニューの中のウィンドウ）の親クラス
	/// </summary>
	public class BaseWindow : WindowBase
	{
		/// <summary>
		/// カテゴリボタンを押した
		/// </summary>
		/// <param name="_cate"></param>
		public virtual void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate) { }

		/// <summary>
		/// 「あそびかた」ボタンを押した
		/// </summary>
		/// <param name="_cate"></param>
		public virtual void OnClick_Description(BaseMenuBtnParts.CategoryType _cate) { }

		/// <summary>
		/// エリア番号ボタン.
		/// </summary>
		/// <param name="_areaIdx"> 区画ボタンパーツにするリストアイテムの番号.</param>
		public virtual void OnClick_AreaSelect(int _areaIdx) { }

		/// <summary>
		/// クリア報酬ボタン.
		/// </summary>
		public virtual void OnClick_Reward(int _areaIdx) { }

		/// <summary>
		/// 実行ボタン.
		/// </summary>
		public virtual void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index) { }
	}
}
