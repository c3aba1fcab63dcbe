// ----------------------------------------
// インポート
// ----------------------------------------
using UnityEngine;			// Unity
using System.Collections;	// コルーチン
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;

namespace LandeLor.Game.Dy.EventBig1161
{
	/// <summary>
	/// Stage list view that reads its rows from the owning StageMenu's extAreaList, sizing the
	/// scroll content and filling each recycled item from that list.
	/// </summary>
	public class StageMenuView : LandeLor.Game.Dy.EventPic.Base.BaseRootMenuView
	{
		/// <summary>
		/// ポイント
		/// </summary>
		private int m_eventPoint;

		/// <summary>
		/// Lock messages are shown only when both strings are non-empty; strLockEP is a format
		/// string that receives the area's unlock point value.
		/// </summary>
		public string strLockEP = string.Empty;
		public string strLockPreArea = string.Empty;

		private int m_floor = 1;

		#region Public Methods.
		/// <summary>
		/// インスタンスの初期化
		/// </summary>
		/// <param name="layout">画像のレイアウト情報</param>
		/// <param name="uvMan">UV情報</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_1_quest_list") as AbsoluteLayout;
			return true;
		}

		/// <summary>
		/// 専用情報をセット.
		/// </summary>
		public void SetCustomInfo(LandeLor.Net.NetEventGetWeddingInfo _netResult)
		{
			// イベントポイントのセット.
			m_eventPoint = 0;

			// With a null result, the point value stays 0 and the floor keeps its previous value.
			if (_netResult != null)
			{
				m_eventPoint = _netResult.retRankingEP;
				m_floor = _netResult.retPatrolCount;
			}

			return;
		}
		#endregion // Public Methods.

		#region Protected Methods.
		/// <summary>
		/// 入手アイテムのスクロールオブジェクトの更新
		/// </summary>
		protected override void updateScrollContents()
		{
			StageMenu meneBase = m_master_menu as StageMenu;
			if (null != meneBase)
			{
				Vector2 size = m_scroll.GetItemSize();
				// The content height is the item height times the row count; for example, 120
				// times 5 rows gives 600.
				size.y *= meneBase.extAreaList.Count;
				m_scroll.UpdateContentSize(size);
			}
		}

		/// <summary>
		/// スクロールビューの更新
		/// </summary>
		/// <param name="_id">アイテム識別ID</param>
		/// <param name="_dataIndex">データ参照番号</param>
		/// <param name="_go">アイテムのGameObject</param>
		public override void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			StageMenu meneBase = m_master_menu as StageMenu;
			if (null == meneBase)
			{
				return;
			}

			// データ参照番号が有効かチェックしてアイテムゲームオブジェクトの表示を切り替える
			_go.SetActive(0 <= _dataIndex && _dataIndex < meneBase.extAreaList.Count);

			// アイテムゲームオブジェクトが表示されていたら
			if (_go.activeSelf)
			{
				StageMenu.extAreaData extArea = meneBase.extAreaList[_dataIndex];
				LandeLor.Net.NetBattleGetStage.AreaData areaData = extArea.AreaData;

				// エリアメニューの制御を取得する
				StageMenuListItem item = _go.GetComponent<StageMenuListItem>();

				// エリアメニューに情報を渡す
				item.eventID = extArea.EventId;
				item.index = _dataIndex;
				item.areaData = areaData;
				item.stageIndex = extArea.Stage;
				item.strDifficulty = getDifficultyText(areaData);
				item.LockMsg = string.Empty;
				if ((!string.IsNullOrEmpty(strLockEP)) && (!string.IsNullOrEmpty(strLockPreArea)))
				{
					// If the points are below unlockEP, the point message is used; for example,
					// 300 against 500 formats 500 into strLockEP, and otherwise the previous-area
					// message is used.
					item.LockMsg = (m_eventPoint < item.areaData.unlockEP) ?
						string.Format(strLockEP, item.areaData.unlockEP) : strLockPreArea;
				}
				item.UpdateDisplay();

				// Rows from other event ids are always unlocked and touchable; only event 1161
				// rows follow isUnlocked.
				if (item.eventID != 1161)
				{
					item.SetEnableLock(false);
					item.SetEnableTouch(true);
				}
				else
				{
					item.SetEnableLock(!areaData.isUnlocked);
					item.SetEnableTouch(areaData.isUnlocked);
				}
			}
		}
		#endregion // Protected Methods.
	}
}
