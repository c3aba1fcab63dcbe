using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1081
{
	/// <summary>
	/// Button that forwards its decide to the nearest parent BaseMenu, or to the nearest BaseWindow
	/// if there is no menu, and picks the handler from m_partsType.
	/// </summary>
	public class BaseMenuBtnParts : AnimButtonBaseEx
	{

		[SerializeField]
		private PartsType m_partsType;
		[SerializeField]
		private CategoryType m_CategoryType;

		/// <summary> ボタン種別 </summary>
		public PartsType Parts { get { return m_partsType; } }

		/// <summary> カテゴリ </summary>
		public CategoryType Category { get { return m_CategoryType; } }

		/// <summary> ボタンインデックス </summary>
		public int BtnIndex { get; set; }

		/// <summary> カテゴリタイプ </summary>
		public enum CategoryType
		{
			/// <summary> 不正 </summary>
			Illegal = 0,
			/// <summary> 巡回 </summary>
			Patrol,
			/// <summary> ステージ(NORMAL) </summary>
			StageNml,
			/// <summary> APバトル </summary>
			ApBattle,
			/// <summary> プレゼント </summary>
			Present,
			/// <summary> きみカス </summary>
			Customize,
			/// <summary> きみカス(受け渡し) </summary>
			Customize2,
			/// <summary> ショップ </summary>
			Shop,
			/// <summary> 詳細 </summary>
			Detail,
			/// <summary> 履歴 </summary>
			History,
			/// <summary> 放課後にチョコを食べる </summary>
			UseChoco,
			/// <summary> チョコスロットタップ </summary>
			ChocoItemTap,
			/// <summary> クッキースロットタップ </summary>
			CookItemTap,
			/// <summary> ちゃんこ まとめて選択 </summary>
			BoxSelect,
			/// <summary> ちゃんこ まとめて選択 </summary>
			CloseWindow,
			/// <summary> ちゃんこ チョコメニュー </summary>
			Choco,
		}

		/// <summary> ボタン種別 </summary>
		public enum PartsType
		{
			/// <summary> 不正 </summary>
			Illegal = 0,
			/// <summary> 画面遷移 </summary>
			Transition,
			/// <summary> 説明ダイアログ表示 </summary>
			Description,
			/// <summary> エリア選択 </summary>
			AreaSelect,
			/// <summary> エリア報酬確認 </summary>
			Reward,
			/// <summary> ちゃんこ ボタン </summary>
			Execute,
		}


		/// <summary> ステート変更時のコールバック </summary>
		protected override void CallbackChangeState(AnimButtonBaseEx.State _preState, AnimButtonBaseEx.State _nextState)
		{
			// Base state handling runs before the decide dispatch below.
			base.CallbackChangeState(_preState, _nextState);

			// Decide fires only on the Off to OffIdle transition. Every other state change just
			// goes through the base handling.
			if (_preState == AnimButtonBaseEx.State.Off && _nextState == AnimButtonBaseEx.State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary> 決定時のコールバック </summary>
		protected virtual void CallbackDecide()
		{
			BaseMenu masterMenu = LayoutUGUIUtility.GetParentComponent<BaseMenu>(this.transform);
			BaseWindow masterWindow = null;
			// The window is searched only when no menu parent exists, so a menu parent always
			// wins.
			if (masterMenu == null)
			{
				masterWindow = LayoutUGUIUtility.GetParentComponent<BaseWindow>(this.transform);
			}
			if (null == masterMenu && null == masterWindow)
			{
				// With neither parent the tap is dropped without any feedback.
				return;
			}
			if (null != masterMenu)
			{
				switch (m_partsType)
				{
				case PartsType.Transition:
					masterMenu.OnClick_Transition(m_CategoryType);
					break;
				case PartsType.Description:
					masterMenu.OnClick_Description(m_CategoryType);
					break;
				case PartsType.AreaSelect:
					// AreaSelect and Reward pass BtnIndex instead of the category, so the owner
					// must set BtnIndex before the button can be tapped.
					masterMenu.OnClick_AreaSelect(BtnIndex);
					break;
				case PartsType.Reward:
					masterMenu.OnClick_Reward(BtnIndex);
					break;
				case PartsType.Execute:
					// Execute is the only type that passes both the category and the index.
					masterMenu.OnClick_Execute(m_CategoryType, BtnIndex);
					break;
				// Illegal and any unlisted type do nothing.
				default:
					break;
				}
			}
			else
			{
				switch (m_partsType)
				{
				case PartsType.Transition:
					masterWindow.OnClick_Transition(m_CategoryType);
					break;
				case PartsType.Description:
					masterWindow.OnClick_Description(m_CategoryType);
					break;
				case PartsType.AreaSelect:
					masterWindow.OnClick_AreaSelect(BtnIndex);
					break;
				case PartsType.Reward:
					masterWindow.OnClick_Reward(BtnIndex);
					break;
				case PartsType.Execute:
					masterWindow.OnClick_Execute(m_CategoryType, BtnIndex);
					break;
				default:
					break;
				}
			}
		}
	}
}
