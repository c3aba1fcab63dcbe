/*
 * Fills a fixed set of icon slots, in list order, with the characters that may be rented, and
 * moves a selection cursor among them. UpdateDisplay hides every slot, then fills slots one by one
 * with characters whose attendance is Career and whose isApraxiaCondition is false. It records
 * their IDs in m_enabledCharaIdList, so slot position maps to character ID. SetSelected looks up
 * the stored ID in that list to place the cursor. A finished press on a slot's button part comes
 * back through OnClick_Character, which moves the cursor and forwards the ID to onClickSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class CmnCharaSelectWindow2View : UIObject
	{
		#region Serialize

		/// <summary>
		/// Indexed in parallel with m_btnParts: UpdateDisplay uses the same index into both lists.
		/// So m_btnParts needs at least as many entries, and there must be no more rentable
		/// characters than slots.
		/// </summary>
		[SerializeField] private List<LoadImageIcon>	m_uiCharacterIconList;

		[SerializeField] private List<CmnCharaSelectWindow2ViewBtnParts>	m_btnParts;
		#endregion

		#region Fields

		/// <summary>
		/// 対象キャラクターを新規に表示させた時点で
		/// 選択状態にするか
		/// </summary>
		private bool	m_doForceFocus;
		private int		m_doForceFocusCount;

		/// <summary>
		/// 選択中のキャラID
		/// </summary>
		private int m_selectedCharacterID = -1;

		/// <summary>
		/// キャラクタ情報群
		/// </summary>
		private List<CharacterData> m_charaDataList = new List<CharacterData>();

		/// <summary>
		/// 表示されるキャラのID
		/// </summary>
		private List<int> m_enabledCharaIdList = new List<int>();

		/// <summary>
		/// キャラ選択時のコールバック
		/// </summary>
		public Action<int> onClickSelect { get; set; }

		/// <summary>
		/// フィルターソート押下時のコールバック
		/// </summary>
		public Action onClickFilterSort { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// 初期化します
		/// </summary>
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			// 画面演出の親
			m_animInOutAbs= layout.FindViewById( "chara_select") as AbsoluteLayout;
			return true;
		}

		/// <summary>
		/// リスタート処理
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// クリア
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			if( m_uiCharacterIconList != null) {
				for(int i=0;i<m_uiCharacterIconList.Count;i++) {
					m_uiCharacterIconList[i].RemoveImage();
				}
			}
			SubRefreshCount();
			yield break;
		}

		#region セッター・ゲッター

		/// <summary>
		/// 選択中のキャラIDを返します
		/// </summary>
		public int selectedCharacterID
		{
			get{ return m_selectedCharacterID; }
		}

		/// <summary>
		/// 選択中のキャラIDを設定
		/// </summary>
		public void SetSelectCharacterID(int _charaID)
		{
			// The initial value of -1 means nothing is selected. GetCharacterButtonIndex then
			// returns -1, and SetSelectCursor turns off every button whose Index is not -1.
			m_selectedCharacterID = _charaID;
		}

		/// <summary>
		/// 表示するキャラ情報を構築
		/// </summary>
		public void SetCharacterData(List<CharacterData> _dataList)
		{
			m_charaDataList.Clear();
			m_charaDataList.AddRange(_dataList);
		}

		#endregion

		#region 表示更新

		/// <summary>
		/// 表示するキャラ情報を再構築
		/// </summary>
		public void Rebuild()
		{
			StartCoroutine( Co_Rebuild());
		}

		/// <summary>
		/// 再構築
		/// </summary>
		private IEnumerator Co_Rebuild()
		{
			// StartCoroutine runs this body at once up to its first yield, and none comes before
			// yield break. So the rebuild is finished when Rebuild returns, and isRefreshing_ is
			// already false.
			isRefreshing_	= true;

			m_doForceFocus	= true;
			m_doForceFocusCount	= 0;

			UpdateDisplay();

			isRefreshing_	= false;
			yield break;
		}
		#endregion
		#region Event

		/// <summary>
		/// キャラのボタンインデックスを取得
		/// </summary>
		private int GetCharacterButtonIndex(int _charaID)
		{
			// Linear search over the filled slots; an ID that was filtered out or never set gives
			// -1.
			for(int i=0; i<m_enabledCharaIdList.Count; i++)
			{
				if (_charaID == m_enabledCharaIdList[i])
				{
					return i;
				}
			}

			return -1;
		}

		private void SetSelectCursor(int _btnIndex)
		{
			// カソル表示判定
			if (m_btnParts != null)
			{
				for (int btnCnt = 0; btnCnt < m_btnParts.Count; btnCnt++)
				{
					// Buttons are matched by their serialized Index, not their position in
					// m_btnParts. The match gets the selected look and all others are forced to
					// OffIdle.
					if (_btnIndex == m_btnParts[btnCnt].Index)
					{
						m_btnParts[btnCnt].Selected();
					}
					else
					{
						m_btnParts[btnCnt].ForceOffIdle();
					}
				}
			}
		}

		private void UpdateDisplay()
		{
			m_enabledCharaIdList.Clear();

			if (m_uiCharacterIconList != null && m_charaDataList != null)
			{
				// 全て非表示
				for (int i = 0; i < m_uiCharacterIconList.Count; i++)
				{
					m_uiCharacterIconList[i].RemoveImage();
					m_btnParts[i].SetVisible(false);
				}

				// btnCnt counts filled slots separately from i, so skipped characters leave no
				// gaps. For data A (Career), B (not Career), C (Career): slot 0 shows A, slot 1
				// shows C, and m_enabledCharaIdList is [A.id, C.id].
				int btnCnt = 0;
				for (int i = 0; i < m_charaDataList.Count; i++)
				{
					CharacterData charaData = m_charaDataList[i];

					if (charaData.attendance != DyConst.AttendanceType.Career)
					{
						continue;	// 出稼ぎ表示の場合は、レンタル不可
					}

					if (charaData.isApraxiaCondition)
					{
						continue;	// 失調状態は、レンタル不可
					}

					m_enabledCharaIdList.Add(charaData.id);

					// 表示
					m_uiCharacterIconList[btnCnt].SetCharacterImage(TextureLoader.CharaPackType.Icon, charaData.id);
					m_btnParts[btnCnt].SetVisible(true);
					btnCnt++;
				}
			}
		}

		/// <summary>
		/// 選択時処理
		/// </summary>
		public void SetSelected()
		{
			int btnIndex = GetCharacterButtonIndex(m_selectedCharacterID);

			SetSelectCursor(btnIndex);
		}

		/// <summary>
		/// キャラクタ決定
		/// </summary>
		public void OnClick_Character(int _index)
		{
			// Indices below 0 or past the filled slots are ignored, so a press on a slot without a
			// character does nothing.
			if ((0 > _index) || (_index >= m_enabledCharaIdList.Count))
			{
				return;
			}

			if (onClickSelect != null)
			{
				SetSelectCursor(_index);
				onClickSelect(m_enabledCharaIdList[_index]);
			}
		}
		#endregion
		#endregion
	}


	/// <summary>
	/// ボタンパーツ共通部分
	/// </summary>
	public class CmnCharaSelectWindow2ViewBtnParts : AnimButtonBaseEx
	{
		#region Field & Property

		/// <summary>
		/// 親
		/// </summary>
		[SerializeField] private CmnCharaSelectWindow2View m_root;

		/// <summary>
		/// リストのインデックス
		/// </summary>
		[SerializeField] private int m_Index = -1;

		#endregion

		#region Methods
		/// <summary>
		/// インデックス番号を返す
		/// </summary>
		public int Index
		{
			get { return m_Index; }
		}

		#region 初期化

		/// <summary>
		/// 初期化します
		/// </summary>
		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );
			return true;
		}
		#endregion

		/// <summary>
		/// 見た目の更新。外部から呼び出される
		/// </summary>
		public void Selected()
		{
			ForceDecideIdle();
		}

		#region アニメ
		/// <summary>
		/// 状態変更コールバック
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// オンオフ状態からオフアイドル状態に遷移した
			if (preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		/// <summary>
		/// 決定
		/// </summary>
		private void CallbackDecide()
		{
			if (m_root == null) return;
			// Passes the serialized Index, which points into m_enabledCharaIdList only when each
			// part's Index equals its position in m_btnParts, the order UpdateDisplay fills.
			m_root.OnClick_Character(m_Index);
		}
		#endregion

		#endregion

	}
}
