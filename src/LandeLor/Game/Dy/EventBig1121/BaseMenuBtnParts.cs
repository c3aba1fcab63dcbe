/*
 * A button part that turns a finished tap into a call on the nearest owning menu or window. When
 * the animated button moves from Off to OffIdle, CallbackDecide first looks for a parent BaseMenu.
 * Only if there is none does it look for a parent BaseWindow. It then forwards the press to the
 * OnClick_ handler picked by the serialized parts type, passing the serialized category, the
 * runtime BtnIndex, or both. BtnIndex is set by whoever owns the button, for example a list item,
 * before the tap happens.
 */
using UnityEngine;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1121 {
	public class BaseMenuBtnParts : AnimButtonBaseEx {
		/// <summary>
		/// パーツの分類
		/// </summary>
		public enum PartsType {
			//--------------------------------
			/// <summary>不正</summary>
			Illegal = 0,

			/// <summary>画面遷移</summary>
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
		/// ウィンドウ内ボタンの番号 (BtnIndex)
		/// </summary>
		public enum eBtnIndex {
			/// <summary>閉じる</summary>
			eBtn_Close = 0,
			/// <summary>1番目のボタン</summary>
			eBtn_1,
		}

		/// <summary>
		/// ボタンのタイプ
		/// </summary>
		public enum CategoryType {
			//--------------------------------
			// 不正
			/// <summary>不正</summary>
			Illegal = 0,

			// 遷移
			/// <summary>巡回</summary>
			Patrol,
			/// <summary>通常ステージ</summary>
			StageNml,
			/// <summary>ボス戦</summary>
			Boss,
			/// <summary>カスタマイズ１</summary>
			Customize,
			/// <summary>カスタマイズ２</summary>
			Customize2,
			/// <summary>交換所</summary>
			Exchange,
			/// <summary>ショップ</summary>
			Shop,

			// 説明
			Detail,
			History,

			// 報酬
			CandySelect,
			// 実行
			TreeTap,
			// とじる
			CloseWindow,

			WonderChance,
		}

		//===================================================
		// メンバ
		//===================================================
		//--------------------------------
		// パーツのタイプ
		[SerializeField] PartsType m_partsType;
		/// <summary>
		/// Read-only view of the parts type set in the inspector; it decides which OnClick_ handler
		/// CallbackDecide calls.
		/// </summary>
		public PartsType Parts {
			get { return m_partsType; }
		}
		// パーツIDとボタンのタイプ
		[SerializeField] CategoryType m_CategoryType;
		/// <summary>
		/// Read-only view of the inspector category, passed to the Transition, Description and
		/// Execute handlers.
		/// </summary>
		public CategoryType Category {
			get{ return m_CategoryType; }
		}

		//--------------------------------
		/// <summary>
		/// ボタンのインデックス
		/// </summary>
		public int BtnIndex { get; set; }


		//===================================================
		/// <summary>
		/// 状態変更時のコールバック
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState) {
			// Base state handling runs first, so the decide callback sees the button already in
			// its new state.
			base.CallbackChangeState(preState, nextState);

			// タップされて何かしたあとのみ
			if (preState == State.Off && nextState == State.OffIdle) {
				// Only the Off to OffIdle transition triggers a decide; every other state change
				// only runs the base handling.
				CallbackDecide();
			}
		}

		//-------------------------------------------------------------------
		protected virtual void CallbackDecide()
		{
			// 親のメニューを取得
			var parentMenu = LayoutUGUIUtility.GetParentComponent<BaseMenu>(this.transform);
			// 親メニューを取得できないということは、親はWindow
			BaseWindow parentWindow = null;
			// A menu ancestor wins; the window search runs only when no BaseMenu is found above
			// this transform.
			if (parentMenu == null)
			{
				parentWindow = LayoutUGUIUtility.GetParentComponent<BaseWindow>(this.transform);
			}

			//  両方無い場合はない
			if (null == parentMenu && null == parentWindow)
			{
				// With neither owner found, the press is dropped without any call.
				return;
			}

			//-------------------------------
			// ボタンが押されたことを伝える
			if(null != parentMenu)
			{
				// Illegal has no case, so a part left at Illegal does nothing. AreaSelect and
				// Reward send only BtnIndex, Transition and Description send only the category,
				// and Execute sends both.
				switch (m_partsType)
				{
					// 遷移
					case PartsType.Transition:
					parentMenu.OnClick_Transition(m_CategoryType);
					break;

					// 説明
					case PartsType.Description:
					parentMenu.OnClick_Description(m_CategoryType);
					break;
					// エリア選択
					case PartsType.AreaSelect:
					parentMenu.OnClick_AreaSelect(BtnIndex);
					break;
					// 報酬
					case PartsType.Reward:
					parentMenu.OnClick_Reward(BtnIndex);
					break;
					// 実行
					case PartsType.Execute:
					parentMenu.OnClick_Execute(m_CategoryType, BtnIndex);
					break;
				}
			}
			//  親がウィンドウの場合
			else
			{
				// Same mapping as the menu branch, aimed at the window; TreeWindow, for example,
				// handles Execute here.
				switch (m_partsType)
				{
					// 遷移
					case PartsType.Transition:
					parentWindow.OnClick_Transition(m_CategoryType);
					break;

					// 説明
					case PartsType.Description:
					parentWindow.OnClick_Description(m_CategoryType);
					break;
					// エリア選択
					case PartsType.AreaSelect:
					parentWindow.OnClick_AreaSelect(BtnIndex);
					break;
					// 報酬
					case PartsType.Reward:
					parentWindow.OnClick_Reward(BtnIndex);
					break;
					// 実行
					case PartsType.Execute:
					parentWindow.OnClick_Execute(m_CategoryType, BtnIndex);
					break;
				}

			}
		}
	}
}
