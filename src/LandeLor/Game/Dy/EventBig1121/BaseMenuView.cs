/*
 * An abstract menu view that holds four settable click callbacks and matching OnClick_ entry
 * points. Each entry point invokes its callback only when one is assigned, so a click with no
 * callback set is silently ignored.
 */
using System;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1121 {
	//-------------------------------------------------------------------
	/// <summary>
	/// メニューのビュー
	/// </summary>
	public abstract class BaseMenuView : UIObject {
		/// <summary>画面遷移：クリック時</summary>
		public Action<BaseMenuBtnParts.CategoryType> onClickTransition { get; set; }
		/// <summary>エリア選択：クリック時</summary>
		public Action<int> onClickAreaSelect { get; set; }
		/// <summary>説明：クリック時</summary>
		public Action<BaseMenuBtnParts.CategoryType> onClickDescription { get; set; }
		/// <summary>報酬：クリック時</summary>
		public Action<int> onClickReward { get; set; }

		//-------------------------------------------------------------------
		/// <summary>
		/// ボタン押下時イベント
		/// </summary>
		/// <param name="_cate"></param>
		public void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate) {
			// Null check makes the call a no-op until a handler is assigned; the category passes
			// through unchanged.
			if (onClickTransition != null) {
				onClickTransition(_cate);
			}
		}
		/// <summary>
		/// 説明ボタン押下時イベント
		/// </summary>
		/// <param name="_cate"></param>
		public void OnClick_Description(BaseMenuBtnParts.CategoryType _cate) {
			if (onClickDescription != null) {
				onClickDescription(_cate);
			}
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// エリア選択ボタン押下時
		/// </summary>
		/// <param name="_areaIdx">エリア添え字</param>
		public void OnClick_AreaSelect(int _areaIdx) {
			// The area index is forwarded as given, with no range check here; the receiving
			// handler must validate it.
			if (onClickAreaSelect != null) {
				onClickAreaSelect(_areaIdx);
			}
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 報酬ボタン押下時
		/// </summary>
		/// <param name="_areaIdx">エリア添え字</param>
		public void OnClick_Reward(int _areaIdx) {
			// Despite the parameter name, this carries whatever index the pressing button
			// reported.
			if (onClickReward != null) {
				onClickReward(_areaIdx);
			}
		}
	}
}
