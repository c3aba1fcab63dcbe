/*
 * A menu button part whose decision is forwarded to the menu or window that contains it. The
 * serialized parts type selects the handler: Transition, Description and Execute pass the
 * serialized category, AreaSelect and Reward pass BtnIndex, and Execute passes both.
 * CallbackChangeState calls CallbackDecide only when the button state changes from Off to OffIdle.
 * The owner must set BtnIndex before a click; CrabItem.UpdateDisplay, for example, copies its
 * index into it.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1071
{
	/// <summary>メニュー_ボタンパーツ</summary>
	public class BaseMenuBtnParts : AnimButtonBaseEx
	{
		/// <summary>ボタンのパーツ種別</summary>
		public enum PartsType
		{
			/// <summary>
			/// The default of an unset serialized field; CallbackDecide has no case for it, so such
			/// a button forwards nothing.
			/// </summary>
			Illegal = 0,

			/// <summary>遷移</summary>
			Transition,

			/// <summary>説明</summary>
			Description,

			/// <summary>エリア選択</summary>
			AreaSelect,

			/// <summary>報酬</summary>
			Reward,

			/// <summary>実行</summary>
			Execute,
		}

		/// <summary>
		/// Passed unchanged to the parent's click handlers so that one handler can tell buttons
		/// apart; Illegal = 0 is the value of an unset field.
		/// </summary>
		public enum CategoryType
		{
			/// <summary>不正</summary>
			Illegal = 0,

			/// <summary>見回る</summary>
			Patrol,

			/// <summary>通常攻略</summary>
			StageNml,

			/// <summary>BOSS攻略</summary>
			Boss,

			/// <summary>アクティブイベント</summary>
			ActiveEvent,

			/// <summary>交換</summary>
			Exchange,

			/// <summary>売店</summary>
			Shop,

			/// <summary>詳細</summary>
			Detail,


			/// <summary>メンバー編成選択中(回復Ap1体)</summary>
			MemSelChara,


			/// <summary>メンバー編成選択中(回復Ap単体)</summary>
			MemSelCureSingle,

			/// <summary>メンバー編成選択中(回復Ap複数)</summary>
			MemSelCureMulti,


			/// <summary>散策に行く</summary>
			GoSearch,


			/// <summary>回復AP複数化モード</summary>
			ModeCureMulti,


			/// <summary>回復AP複数化モードキャンセル</summary>
			ModeCancelCureMulti,


			/// <summary>少し回復</summary>
			ApRecover,


			/// <summary>完全回復</summary>
			ApFullRecover,


			/// <summary>蟹選択</summary>
			CrabSelect,


			/// <summary>貯金箱タップ</summary>
			MoneyBoxTap,


			/// <summary>しし神探索クリックエリア</summary>
			BoarTap,


			/// <summary>鍋具セレクトボタン</summary>
			NabeGuSelect,


			/// <summary>鍋具セレクト全解除ボタン</summary>
			NabeGuSelectRemAll,


			/// <summary>鍋具セレクトウインドウを閉じる</summary>
			NabeGuSelectClose,


			/// <summary>キャラセレクトボタン</summary>
			ActEvSelChara,


			/// <summary>キャラセレクトキャンセルボタン</summary>
			ActEvSelCancel,

			/// <summary>ショップを開くボタン</summary>
			OpenMcShop,
		}

		/// <summary>ボタンのパーツ種別</summary>
		[SerializeField]
		private PartsType m_partsType;

		/// <summary>カテゴリー種別(遷移、説明)</summary>
		[SerializeField]
		private CategoryType m_CategoryType;

		/// <summary>部品種別を取得する</summary>
		public PartsType Parts
		{
			get
			{
				return m_partsType;
			}
		}

		/// <summary>カテゴリーを取得する</summary>
		public CategoryType Category
		{
			get
			{
				return m_CategoryType;
			}
		}

		/// <summary>ボタンインデックスを取得する</summary>
		public int BtnIndex
		{
			get;
			set;
		}

		/// <summary>状態遷移コールバック(必要に応じてオーバーライド).</summary>
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			// The base handler runs first; only Off followed by OffIdle counts as a decision, and
			// every other transition is ignored here.
			base.CallbackChangeState(preState, nextState);

			switch (preState)
			{
				case AnimButtonBaseEx.State.Off:
					switch (nextState)
					{
						case AnimButtonBaseEx.State.OffIdle:
							CallbackDecide();
							break;
						default:
							break;
					}
					break;
				default:
					break;
			}
		}

		/// <summary>決定コールバック.</summary>
		protected virtual void CallbackDecide()
		{
			// The nearest BaseMenu ancestor has priority; BaseWindow is searched for only when no
			// BaseMenu is found, so a button inside both reports to the menu.
			var rootMenu = LayoutUGUIUtility.GetParentComponent<BaseMenu>(transform);
			BaseWindow rootWin = null;
			if (rootMenu == null) rootWin = LayoutUGUIUtility.GetParentComponent<BaseWindow>(transform);

			if (rootMenu == null && rootWin == null)
			{
				// With neither ancestor present, the click is dropped silently.
				return;
			}

			if (rootMenu != null)
			{
				// The same mapping as the window branch below; a parts type with no case, such as
				// Illegal, calls nothing.
				switch (m_partsType)
				{
					case PartsType.Transition:
						rootMenu.OnClick_Transition(m_CategoryType);
						break;

					case PartsType.Description:
						rootMenu.OnClick_Description(m_CategoryType);
						break;

					case PartsType.AreaSelect:
						rootMenu.OnClick_AreaSelect(BtnIndex);
						break;

					case PartsType.Reward:
						rootMenu.OnClick_Reward(BtnIndex);
						break;

					case PartsType.Execute:
						rootMenu.OnClick_Execute(m_CategoryType, BtnIndex);
						break;
				}
			}
			else
			{
				switch (m_partsType)
				{
					case PartsType.Transition:
						rootWin.OnClick_Transition(m_CategoryType);
						break;

					case PartsType.Description:
						rootWin.OnClick_Description(m_CategoryType);
						break;

					case PartsType.AreaSelect:
						rootWin.OnClick_AreaSelect(BtnIndex);
						break;

					case PartsType.Reward:
						rootWin.OnClick_Reward(BtnIndex);
						break;

					case PartsType.Execute:
						rootWin.OnClick_Execute(m_CategoryType, BtnIndex);
						break;
				}
			}
		}
	}
}
