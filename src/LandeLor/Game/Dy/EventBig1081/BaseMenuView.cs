using System;
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;

namespace LandeLor.Game.Dy.EventBig1081
{
	/// <summary>
	/// Base view that relays button taps to callbacks set by its owner.
	/// </summary>
	public abstract class BaseMenuView : UIObject
	{

		/// <summary> 画面遷移へのボタン押下コールバック </summary>
		public Action<BaseMenuBtnParts.CategoryType> onClickTransition { get; set; }
		/// <summary>  説明へのボタン押下コールバック </summary>
		public Action<BaseMenuBtnParts.CategoryType> onClickDescription { get; set; }
		/// <summary> エリアボタン押下コールバック </summary>
		public Action<int> onClickAreaSelect { get; set; }
		/// <summary> エリア報酬ボタン押下コールバック </summary>
		public Action<int> onClickReward { get; set; }

		/// <summary> 画面遷移のボタン押下 </summary>
		public void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate)
		{
			// If the owner has not set a callback, the tap is a no-op. The same applies to each
			// handler below.
			if (onClickTransition != null)
			{
				onClickTransition(_cate);
			}
		}
		/// <summary> 説明表しのボタン押下 </summary>
		public void OnClick_Description(BaseMenuBtnParts.CategoryType _cate)
		{
			if (onClickDescription != null)
			{
				onClickDescription(_cate);
			}
		}
		/// <summary> エリアボタン押下 </summary>
		public void OnClick_AreaSelect(int _areaIdx)
		{
			if (onClickAreaSelect != null)
			{
				onClickAreaSelect(_areaIdx);
			}
		}
		/// <summary> エリア報酬ボタン押下 </summary>
		public void OnClick_Reward(int _areaIdx)
		{
			if (onClickReward != null)
			{
				onClickReward(_areaIdx);
			}
		}
	}
}
