/*
 * Routes a button press to the nearest enclosing menu or window. Each button is configured in the
 * Inspector with a parts type and a category, and the layout code can assign a runtime index. When
 * the base button's state changes from Off to OffIdle, CallbackDecide searches the transform's
 * parents for a BaseMenu and, only if none is found, for a BaseWindow. The parts type then decides
 * which OnClick_ handler is called and whether it receives the category, the index, or both. A
 * button left at Illegal, or one with neither parent present, does nothing.
 */
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1141
{
	/// <summary>
	/// ボタン
	/// </summary>
	public class BaseMenuBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// Selects the handler: Transition and Description send the category, AreaSelect and Reward
		/// send BtnIndex, and Execute sends both.
		/// </summary>
		public enum PartsType
		{
			Illegal = 0,
			Transition,		// 階層移動
			Description,	// 説明表示
			AreaSelect,		// エリア選択
			Reward,
			Execute,		// ミニゲームを実行
		}

		/// <summary>
		/// The value passed on to the Transition, Description and Execute handlers; the button
		/// itself never branches on it.
		/// </summary>
		public enum CategoryType
		{
			Illegal = 0,
			Patrol,			// 巡回パトロール
			StageNml,		// 通常ステージ
			Boss,			// ボス戦ステージ
			Customize,		// カスタマイズ
			Customize2, 	// カスタマイズ
			Exchange,		// 交換
			Shop,			// ショップ

			Detail,			// 詳細表示
			History,        // 履歴表示


			MiniGameMulti,	// ミニゲーム複数回
			MiniGameRepeat,	// ストック以下まで一定間隔で繰り返す
			CloseWindow,	// ウィンドウを閉じる
			WonderChance,	// ワンダーチャンスを実行

		}

		/// <summary>パーツ</summary>
		[UnityEngine.SerializeField] PartsType m_partsType = PartsType.Illegal;

		/// <summary>カテゴリー</summary>
		[UnityEngine.SerializeField] CategoryType m_CategoryType = CategoryType.Illegal;

		/// <summary>パーツ</summary>
		public PartsType Parts { get { return m_partsType; } }

		/// <summary>カテゴリ</summary>
		public CategoryType Category { get { return m_CategoryType; } }

		/// <summary>ボタンのインデックス</summary>
		public int BtnIndex { get; set; }

		/// <summary>
		/// The base behaviour runs first, and the decide step fires only on the Off to OffIdle
		/// transition, so other state changes never dispatch a click.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);
			if (preState == State.Off
				&& nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// ボタンの実行元へ
		/// </summary>
		protected virtual void CallbackDecide()
		{
			// A BaseMenu takes precedence: the window lookup runs only when no menu ancestor
			// exists, so a button under both always reports to the menu.
			BaseMenu menu = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<BaseMenu>(transform);
			BaseWindow windoe = null;
			if (null == menu)
			{
				windoe = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<BaseWindow>(transform);
			}

			if(null == menu && null == windoe)
			{
				return;
			}

			if (null != menu)
			{
				// Illegal and any unlisted parts type fall through to default, so the press is
				// silently ignored.
				switch (m_partsType)
				{
					case PartsType.Transition:
						menu.OnClick_Transition(m_CategoryType);
						break;
					case PartsType.Description:
						menu.OnClick_Description(m_CategoryType);
						break;
					case PartsType.AreaSelect:
						menu.OnClick_AreaSelect(BtnIndex);
						break;
					case PartsType.Reward:
						menu.OnClick_Reward(BtnIndex);
						break;
					case PartsType.Execute:
						menu.OnClick_Execute(m_CategoryType, BtnIndex);
						break;
					default:
						break;
				}
			}
			else
			{
				switch (m_partsType)
				{
					case PartsType.Transition:
						windoe.OnClick_Transition(m_CategoryType);
						break;
					case PartsType.Description:
						windoe.OnClick_Description(m_CategoryType);
						break;
					case PartsType.AreaSelect:
						windoe.OnClick_AreaSelect(BtnIndex);
						break;
					case PartsType.Reward:
						windoe.OnClick_Reward(BtnIndex);
						break;
					case PartsType.Execute:
						windoe.OnClick_Execute(m_CategoryType, BtnIndex);
						break;
					default:
						break;
				}
			}

		}
	}
}
