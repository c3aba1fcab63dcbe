/*
 * Turns a finished press on a menu button into a call on the enclosing menu or window. When the
 * button's state moves from Off to OffIdle, it looks up the nearest BaseMenu ancestor, or failing
 * that a BaseWindow. It then calls the OnClick_ handler chosen by the serialized parts type,
 * passing the serialized category, the runtime BtnIndex, or both. BtnIndex is set from outside,
 * for example by a list item that owns the button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy.EventBig1051
{
	/// <summary>ベースメニューの部品用.</summary>
	public class BaseMenuBtnParts : AnimButtonBaseEx
	{
		/// <summary>カテゴリタイプ.</summary>
		public enum CategoryType
		{
			Illegal,            // 不正.
			Patrol,             // 巡回にでる.
			StageNml,           // ステージ
			Boss,               // ボス
			Present,            // 景品交換.
			Customize,          // カスタマイズ
			Customize2,         // カスタマイズ2
			Shop,               // ショップ
			Detail,             // 参加状況

			MemSelChara,        // メンバー選択キャラ
			MemSelCureSingle,   // メンバー選択回復-単独
			MemSelCureMulti,    // メンバー選択回復-救出
			GoSearch,           // 探しに行く
			ModeCureMulti,      // 救出しに行く
			ModeCancelCureMulti,// 救出をやめる
			ApRecover,          // スタミナを回復する
			ApFullRecover,      // スタミナを全回復する

			CakeSelect,         // ケーキを選ぶ
			TurkeyTap,          // ターキーをつつく

			BoxSelect,          // ボックス開ける選択画面

			PrsSelChara,        // プレゼント選択キャラ
			PrsSelCancel,       // プレゼント選択キャンセル
			NormalBattle,		// 通常バトル
			BossBattle,			// ボスデータバトル
			BossPowerBattle,	// 最大火力求
		};

		/// <summary>パーツタイプ.</summary>
		public enum PartsType
		{
			Illegal,        // 不正.
			Transition,     // 遷移ボタン.
			Description,    // 説明ボタン.
			AreaSelect,     // エリア選択.
			Reward,         // 報酬.
			Execute,        // 実行ボタン.
		};

		/// <summary>
		/// Both fields are serialized, and Unity stores enum fields by their integer value, so
		/// inserting or reordering members of CategoryType or PartsType changes what already saved
		/// prefabs point to.
		/// </summary>
		[SerializeField] private PartsType m_partsType = PartsType.Illegal;     // パーツタイプ(ボタン以外を考慮する必要がある前提).
		[SerializeField] private CategoryType m_CategoryType = CategoryType.Illegal;        // カテゴリタイプ.

		public PartsType Parts { get { return m_partsType; } }
		public CategoryType Category { get { return m_CategoryType; } }
		/// <summary>
		/// Not serialized; callers assign it per instance, and it is the value that AreaSelect,
		/// Reward and Execute forward.
		/// </summary>
		public int BtnIndex { get; set; }

		/// <summary>状態変更後コールバック.</summary>
		/// <param name="preState">前ステート.</param>
		/// <param name="nextState">変更後ステート.</param>
		protected override void CallbackChangeState( AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState )
		{
			base.CallbackChangeState( preState, nextState );

			// Decide fires only on this one transition, after the base class has handled the state
			// change; every other transition is ignored here.
			if ( preState == AnimButtonBaseEx.State.Off && nextState == State.OffIdle )
			{
				CallbackDecide();
			}
		}

		/// <summary>決定コールバック.</summary>
		protected virtual void CallbackDecide()
		{
			// A BaseMenu ancestor takes priority: BaseWindow is searched only when no BaseMenu is
			// found, so a button under both reports to the menu.
			var baseMenu = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<BaseMenu>(this.transform);
			BaseWindow baseWindow = null;
			if(baseMenu == null)
			{
				baseWindow = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<BaseWindow>(this.transform);
			}

			if( null == baseMenu && null == baseWindow )
			{
				return;
			}

			if(baseMenu != null)
			{
				// Illegal, the serialized default, matches no case, so an unconfigured button
				// calls nothing.
				switch (m_partsType)
				{
					case PartsType.Transition:
						baseMenu.OnClick_Transition(m_CategoryType);
						break;
					case PartsType.Description:
						baseMenu.OnClick_Description(m_CategoryType);
						break;
					case PartsType.AreaSelect:
						baseMenu.OnClick_AreaSelect(BtnIndex);
						break;
					case PartsType.Reward:
						baseMenu.OnClick_Reward(BtnIndex);
						break;
					case PartsType.Execute:
						baseMenu.OnClick_Execute(m_CategoryType, BtnIndex);
						break;
				}
			}
			else
			{
				switch (m_partsType)
				{
					case PartsType.Transition:
						baseWindow.OnClick_Transition(m_CategoryType);
						break;
					case PartsType.Description:
						baseWindow.OnClick_Description(m_CategoryType);
						break;
					case PartsType.AreaSelect:
						baseWindow.OnClick_AreaSelect(BtnIndex);
						break;
					case PartsType.Reward:
						baseWindow.OnClick_Reward(BtnIndex);
						break;
					case PartsType.Execute:
						baseWindow.OnClick_Execute(m_CategoryType, BtnIndex);
						break;
				}
			}
		}
	}
}
