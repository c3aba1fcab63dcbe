/*
 * Shows a horizontal scroll of character cells from which a support character is chosen for a
 * training. The caller sets the training character, support ID, training ID and character list,
 * then calls Rebuild. Rebuild resolves the training character from the list, sizes the scroll
 * content to one item per character and arms a delayed focus. LateUpdate then scrolls so that the
 * support character sits near the middle. OnUpdateItem fills each cell from the list, and cell
 * clicks are forwarded to onClickSelect. Co_Restart resets the parameters and Co_Clear empties the
 * scroll.
 */
namespace LandeLor.Game.Dy
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using LandeLor.Game.Common;
	using LanbeTix;
	using LanbeTix.Gfx;

	/// <summary>
	/// トレーニングのサポート選択画面.
	/// </summary>
	public class TrnSprtPopView : UIObject
	{
		#region Serialize

		/// <summary>スクロール.</summary>
		[SerializeField]
		private UnlimitedScroll m_scroll = null;

		/// <summary>ガイド画像.</summary>
		[SerializeField]
		private RawImageEx m_message = null;

		/// <summary>パーツリスト</summary>
		[SerializeField]
		private List<TrnSprtPopViewBtnParts> m_btnPartsList = null;
		#endregion Serialize

		/// <summary>トレーニングのキャラクターID.</summary>
		public int m_trainingCharacterID = -1;

		/// <summary>サポートキャラクターのキャラクターID.</summary>
		public int m_supportCharacterID = -1;

		/// <summary>トレーニングID.</summary>
		public int m_trainingID = -1;

		/// <summary>トレーニングのキャラクターデータ.</summary>
		private CharacterData m_trainingCharaData = null;

		/// <summary>キャラクターデータリスト.</summary>
		private List<CharacterData> m_charaDataList = new List<CharacterData>();

		/// <summary>強制でフォーカスを当てるか.</summary>
		private bool m_doForceFocus = false;

		/// <summary>強制でフォーカスを当てるまでのカウント数.</summary>
		private int m_doForceFocusCount = 0;

		/// <summary>
		/// アイテム選択時イベントの登録/取得用プロパティ.
		/// </summary>
		public Action<int> onClickSelect
		{
			get;
			set;
		}

		/// <summary>
		/// ソートフィルタ時イベントの登録/取得用プロパティ.
		/// </summary>
		public Action onClickFilterSort
		{
			get;
			set;
		}

		/// <summary>
		/// レイアウトからパーツ作成.
		/// </summary>
		/// <param name="layout">レイアウト.</param>
		/// <param name="uvMan">UVマネージャー.</param>
		/// <returns>成否.</returns>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			// m_animInOutAbs comes from the layout node with this id; the method returns true
			// whatever the base call returns.
			m_animInOutAbs = layout.FindViewByExId("root_support_select_pop_chara_select") as AbsoluteLayout;

			TexUVData tex = uvMan.GetUVData("chara_select_guide_02");
			m_message.uvRect = LayoutUGUIUtility.MakeUnityUVRect(tex);

			// おすすめキャラクターボタンのレイアウトパーツを無効にする
			ViewBase osusumeBtn = layout.FindViewByExId("sw_chara_select_btn_osusume");
			if (null != osusumeBtn)
			{
				osusumeBtn.enabled = false;
			}
			return true;
		}

		/// <summary>
		/// 後処理.
		/// </summary>
		private void LateUpdate()
		{
			// 強制でフォーカスを当てるとき(配置されてからしばらく後にスクロール位置を変更しないと反映されない)
			if (this.m_doForceFocus && m_scroll.gameObject.activeInHierarchy)
			{
				// The count advances only on frames where the scroll is active in the hierarchy,
				// so the focus is applied on the second such frame after Rebuild.
				this.m_doForceFocusCount++;

				if (1 < this.m_doForceFocusCount)
				{
					// The flag is cleared before searching, so if the support ID is not in the
					// list, no scroll happens and the focus is not retried.
					this.m_doForceFocus = false;
					this.m_doForceFocusCount = 0;

					// サポートキャラクターIDの位置にスクロール
					for (int i = 0; i < this.m_charaDataList.Count; ++i)
					{
						if (this.m_charaDataList[i].id == this.m_supportCharacterID)
						{
							RectTransform viewRtf = m_scroll.scrollRect.transform as RectTransform;
							float viewWidth = viewRtf.sizeDelta.x;
							float contentWidth = m_scroll.scrollRect.content.sizeDelta.x;

							// 表示領域の方がコンテンツ領域より大きい時は、スクロール位置に意味が無い
							if (contentWidth <= viewWidth)
							{
								break;
							}

							// サポートキャラが真ん中にくるような、コンテンツに対するスクロール位置(0.0f～1.0f)を求める
							int supportCount = this.m_charaDataList.Count;
							// Worked example: 10 characters, support at i=3, view 400 wide,
							// content 1000 wide. insPos = 3.5/10 = 0.35, posMin = 0.35 - 0.5*0.4 =
							// 0.15, posMax = 1 - 0.4 = 0.6, so the normalized position is 0.15/0.6
							// = 0.25.
							float insPos = (float)(i + 0.5f) / (float)supportCount;
							float posMin = insPos - 0.5f * viewWidth / contentWidth;
							float posMax = 1f - viewWidth / contentWidth;
							float rateScrollPos = posMin / posMax;
							// Clamping keeps characters near either end inside 0..1; for example,
							// i=0 gives a negative posMin and ends at 0.
							m_scroll.scrollRect.horizontalNormalizedPosition = Mathf.Clamp(rateScrollPos, 0f, 1f);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// 再開.
		/// </summary>
		/// <returns>コルーチン.</returns>
		public override IEnumerator Co_Restart()
		{
			// The reset is bracketed by AddRefreshCount and SubRefreshCount, which come in
			// matching pairs here and in Co_Clear.
			AddRefreshCount();
			this.m_trainingCharacterID = -1;
			this.m_supportCharacterID = -1;
			this.m_trainingID = -1;

			this.m_trainingCharaData = null;
			this.m_charaDataList.Clear();

			SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// クリア.
		/// </summary>
		/// <returns>コルーチン.</returns>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			// Waits for the scroll's own clear to finish before decrementing the refresh count.
			yield return StartCoroutine(m_scroll.Co_Clear());
			SubRefreshCount();
		}

		#region SetParameter

		/// <summary>
		/// トレーニングのキャラクターデータの適用.
		/// </summary>
		/// <param name="_data">キャラクターデータ.</param>
		public void SetTrainingCharacterData(CharacterData _data)
		{
			this.m_trainingCharaData = _data;
			this.m_trainingCharacterID = -1;
			// Null data leaves the training ID at -1, so no list entry will be marked as the
			// training character.
			if (this.m_trainingCharaData != null)
			{
				this.m_trainingCharacterID = this.m_trainingCharaData.id;
			}
		}

		/// <summary>
		/// サポートキャラクターID.
		/// </summary>
		/// <param name="_charaID">サポートキャラクターのキャラクターID.</param>
		public void SetSupportCharacterID(int _charaID)
		{
			this.m_supportCharacterID = _charaID;
		}

		/// <summary>
		/// トレーニング.
		/// </summary>
		/// <param name="_trainingID">トレーニングID.</param>
		public void SetTrainingID(int _trainingID)
		{
			this.m_trainingID = _trainingID;
		}

		/// <summary>
		/// キャラデータリストの適用.
		/// </summary>
		/// <param name="_dataList">キャラデータリスト.</param>
		public void SetCharacterData(List<CharacterData> _dataList)
		{
			m_charaDataList.Clear();
			// The entries are copied into this view's own list, so later adds or removals on the
			// caller's list do not change the view; a null list makes AddRange throw.
			m_charaDataList.AddRange(_dataList);
		}

		#endregion SetParameter

		#region Rebuild

		/// <summary>
		/// 再構築.
		/// </summary>
		public void Rebuild()
		{
			// Co_Rebuild can run across frames, with isRefreshing_ true until it ends.
			StartCoroutine(Co_Rebuild());
		}

		/// <summary>
		/// 再構築.
		/// </summary>
		/// <returns>コルーチン.</returns>
		private IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			// トレーニングキャラデータ適用
			for (int i = 0; i < m_charaDataList.Count; i++)
			{
				// If a list entry matches the training ID, it replaces the object set by
				// SetTrainingCharacterData; with no match, the earlier data stays.
				if (m_trainingCharacterID == m_charaDataList[i].id)
				{
					m_trainingCharaData = m_charaDataList[i];
					break;
				}
			}

			// 初回のスクロールパネル展開
			if (false == m_scroll.isInitialized)
			{
				// The scroll is initialized only once; later rebuilds reuse it.
				yield return StartCoroutine(m_scroll.Co_Initialize());
			}

			// 左端に戻す
			m_scroll.ResetPosition();

			// サイズ変更
			Vector2 size = m_scroll.GetItemSize();
			// Content width is one item width per character; for example, 5 characters 200 wide
			// give 1000, while the height stays the item height.
			size.x *= m_charaDataList.Count;
			m_scroll.UpdateContentSize(size);

			// 強制でフォーカスを行うように変更する
			m_doForceFocus = true;
			// Arms LateUpdate to center the support character once the new size has taken effect.
			m_doForceFocusCount = 0;

			// 矢印ボタンを非表示
			UpdateArrowButton(false, false);
			isRefreshing_ = false;
		}

		#endregion Rebuild

		#region Update

		/// <summary>
		/// 両矢印ボタンを更新.
		/// </summary>
		/// <param name="_isEnablePrev">左矢印ボタンの表示状態.</param>
		/// <param name="_isEnableNext">右矢印ボタンの表示状態.</param>
		private void UpdateArrowButton(bool _isEnablePrev, bool _isEnableNext)
		{
			// Parts of any other type, including Illegal, are left unchanged.
			for (int i = 0; i < m_btnPartsList.Count; i++)
			{
				TrnSprtPopViewBtnParts btnParts = m_btnPartsList[i];
				if (btnParts.partsType == TrnSprtPopViewBtnParts.PartsType.LeftArrow)
				{
					// 左矢印ボタン
					btnParts.SetVisible(_isEnablePrev);
				}
				else if (btnParts.partsType == TrnSprtPopViewBtnParts.PartsType.RightArrow)
				{
					// 右矢印ボタン
					btnParts.SetVisible(_isEnableNext);
				}
			}
		}

		#endregion Update

		#region Reference

		/// <summary>
		/// 更新時イベント.
		/// </summary>
		/// <param name="id">ID.</param>
		/// <param name="dataIndex">データインデックス.</param>
		/// <param name="go">ゲームオブジェクト.</param>
		public void OnUpdateItem(int id, int dataIndex, GameObject go)
		{
			// Cells whose index falls outside the character list are hidden, and only visible
			// cells are filled.
			go.SetActive(m_charaDataList != null && 0 <= dataIndex && dataIndex < m_charaDataList.Count);
			if(go.activeSelf)
			{
				CharacterData charaData = m_charaDataList[dataIndex];
				CmnCharaListItem charaItem = go.GetComponent<CmnCharaListItem>();
				charaItem.selectType = m_supportCharacterID == charaData.id ? CmnCharaItem.SelectType.Select : CmnCharaItem.SelectType.None;

				CmnCharaItem.TrainingTargetType trainingTargetType = CmnCharaItem.TrainingTargetType.None;
				// The training match is checked first, so an ID that is both training and support
				// shows as Training, while selectType still shows Select.
				if (m_trainingCharacterID == charaData.id)
				{
					// トレーニング
					trainingTargetType = CmnCharaItem.TrainingTargetType.Training;
				}
				else if (m_supportCharacterID == charaData.id)
				{
					// サポート
					trainingTargetType = CmnCharaItem.TrainingTargetType.Support;
				}

				charaItem.useType = CmnCharaListItem.UseType.Training;
				charaItem.showMode = DyConst.ParamDispMode.Condition;
				charaItem.trainingID = m_trainingID;
				charaItem.characterData = charaData;
				// Friendship on each cell is measured against the training character resolved in
				// Co_Rebuild.
				charaItem.friendshipBaseCharacterData = m_trainingCharaData;
				charaItem.trainingType = trainingTargetType;
				charaItem.SetEnableTouch(!charaItem.isApraxiaCondition && charaItem.attendance == DyConst.AttendanceType.Career); // 失踪中・不契約一覧にいる間は選択しない
				charaItem.onClickCharacter = OnClick_Character;
				charaItem.UpdateDisplay();
			}
		}

		/// <summary>
		/// キャラクター選択処理時のイベント.
		/// </summary>
		/// <param name="_charaID">キャラクターID.</param>
		public void OnClick_Character(int _charaID)
		{
			// With no onClickSelect subscriber, the click is ignored.
			if (null != this.onClickSelect)
			{
				this.onClickSelect(_charaID);
			}
		}
		#endregion Reference
	}
}
