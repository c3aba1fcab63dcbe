/*
 * Serves as an abstract base for a frame that turns button clicks into callbacks set by its owner.
 * The owner assigns the Action properties, and each OnClick_ method forwards its category or index
 * to the matching delegate. The methods match the handler names that button code calls.
 */
using System;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1141
{
	/// <summary>
	/// フレーム・基本
	/// </summary>
	public abstract class BaseMenuView : UIObject
	{
		protected BaseMenuView() : base()
		{
		}

		/// <summary>階層移動関数</summary>
		public Action<BaseMenuBtnParts.CategoryType> onClickTransition { get; set; }

		/// <summary>説明表示関数</summary>
		public Action<BaseMenuBtnParts.CategoryType> onClickDescription { get; set; }

		/// <summary>エリア選択関数</summary>
		public Action<int> onClickAreaSelect { get; set; }

		/// <summary>
		/// 報酬
		/// </summary>
		public Action<int> onClickReward { get; set; }

		/// <summary>階層移動</summary>
		public void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate)
		{
			// When no delegate is assigned the click is a no-op; every OnClick_ method here
			// follows the same null check.
			if (null != onClickTransition)
			{
				onClickTransition(_cate);
			}
		}

		/// <summary>説明表示関数</summary>
		public void OnClick_Description(BaseMenuBtnParts.CategoryType _cate)
		{
			if (null != onClickDescription)
			{
				onClickDescription(_cate);
			}
		}

		/// <summary>エリア選択関数</summary>
		public void OnClick_AreaSelect(int _areaIdx)
		{
			if (null != onClickAreaSelect)
			{
				onClickAreaSelect(_areaIdx);
			}
		}

		/// <summary>
		/// 報酬
		/// </summary>
		/// <param name="_areaIdx"></param>
		public void OnClick_Reward(int _areaIdx)
		{
			if (null != onClickReward)
			{
				onClickReward(_areaIdx);
			}
		}
	}
}
