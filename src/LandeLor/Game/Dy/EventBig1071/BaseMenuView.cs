/*
 * Abstract base for menu views that holds four optional click callbacks. Each OnClick_ method
 * forwards its argument to the matching callback and does nothing when the callback is null.
 */
using System;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1071
{
	/// <summary>基本メニュー.</summary>
	public abstract class BaseMenuView : UIObject
	{
		/// <summary>コンストラクタ</summary>
		protected BaseMenuView()
		{
		}

		/// <summary>
		/// The category comes from the clicked button part; the int callbacks below receive its
		/// BtnIndex.
		/// </summary>
		public Action<BaseMenuBtnParts.CategoryType> onClickTransition
		{
			get;
			set;
		}

		public Action<BaseMenuBtnParts.CategoryType> onClickDescription
		{
			get;
			set;
		}

		public Action<int> onClickAreaSelect
		{
			get;
			set;
		}

		public Action<int> onClickReward
		{
			get;
			set;
		}

		/// <summary>遷移ボタンクリックコールバック</summary>
		public void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate)
		{
			if (this.onClickTransition != null)
			{
				this.onClickTransition(_cate);
			}
		}

		/// <summary>説明ボタンクリックコールバック</summary>
		public void OnClick_Description(BaseMenuBtnParts.CategoryType _cate)
		{
			if (this.onClickDescription != null)
			{
				this.onClickDescription(_cate);
			}
		}

		/// <summary>エリア選択ボタンクリックコールバック</summary>
		public void OnClick_AreaSelect(int _areaIdx)
		{
			if (this.onClickAreaSelect != null)
			{
				this.onClickAreaSelect(_areaIdx);
			}
		}

		/// <summary>報酬ボタンクリックコールバック</summary>
		public void OnClick_Reward(int _areaIdx)
		{
			if (this.onClickReward != null)
			{
				this.onClickReward(_areaIdx);
			}
		}
	}
}
