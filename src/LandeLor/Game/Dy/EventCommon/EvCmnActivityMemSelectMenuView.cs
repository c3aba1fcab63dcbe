/*
 * Drives a member-selection list for an event activity, with two modes: choosing members to send
 * out, and choosing members to cure. InitializeFromLayout caches the message images, Co_Setup
 * finds the owning menu, and Co_Restart loads one team-effect widget per configured effect.
 * Co_Setup must run before Co_Restart, because Co_Restart reads the menu's settings through that
 * menu. Rebuild and SwitchMode set the mode, buttons and message image. The scroll list then calls
 * OnUpdateItem for each row, marking the row selected from the select list in Active mode or from
 * the cure list in Cure mode.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Menu;
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventCommon
{
	/// <summary>
	/// イベント共通 メンバー選択ビュー
	/// </summary>
	public class EvCmnActivityMemSelectMenuView : UIObject
	{
		/// <summary>
		/// The numeric values double as indexes into m_messageUVs, so Active uses the first message
		/// image and Cure the second.
		/// </summary>
		public enum Mode
		{
			Active,
			Cure
		}

		// データリスト
		private List<CharacterData> m_charaDataList = new List<CharacterData>();
		// 選択リスト
		private List<int> m_selectList = new List<int>();
		// 回復リスト
		private List<int> m_cureList = new List<int>();

		/// <summary>
		/// スクロール
		/// </summary>
		[SerializeField]
		private UnlimitedScroll m_scroll = null;
		/// <summary>
		/// メッセージ画像
		/// </summary>
		[SerializeField]
		private RawImageEx m_uiMessage;

		/// <summary>
		/// The order must match Mode. A new Mode value without a matching name here would index
		/// past the end of m_messageUVs.
		/// </summary>
		static private List<string> MESSAGE_UV_NAME = new List<string>()
		{
			"member_list_msg",
			"member_list_msg_kaihuku",
		};

		/// <summary>
		/// タイトルロゴ
		/// </summary>
		[SerializeField]
		private RawImageEx m_uiTitleLogo = null;

		/// <summary>
		/// Button for going on to the search; enabled or disabled only through SetValidGoSearch.
		/// </summary>
		[SerializeField]
		private EvCmnActivityMemSelectMenuBtnParts m_btnGoSearch = null;
		[SerializeField]
		private EvCmnActivityMemSelectMenuBtnParts m_btnCureMulti = null;
		[SerializeField]
		private EvCmnActivityMemSelectMenuBtnParts m_btnCancelCureMulti = null;
		[SerializeField]
		private EvCmnActivityMemSelectMenuBtnParts m_btnCureAltogether = null;

		/// <summary>
		/// Filled by Co_Restart and emptied by Co_Clear. Only effects whose asset type is defined
		/// and whose prefab loaded get an entry.
		/// </summary>
		private Dictionary<EvCmnActivityMemSelectExt.eTeamEffect, BaseTeamEffectUIObject> m_uiTeamEffects = new Dictionary<EvCmnActivityMemSelectExt.eTeamEffect, BaseTeamEffectUIObject>();

		/// <summary>
		/// Null until Co_Setup runs; Co_Restart dereferences it.
		/// </summary>
		private EvCmnActivityMemSelectMenu m_master_menu = null;

		Mode m_currentMode = Mode.Active;

		/// <summary>
		/// Filled by InitializeFromLayout, in the same order as MESSAGE_UV_NAME.
		/// </summary>
		Rect[] m_messageUVs;

		AbsoluteLayout m_absLytAttachTeamEffect;

		#region 初期化

		/// <summary>
		/// 初期化処理
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_member_list_list") as AbsoluteLayout;
			m_absLytAttachTeamEffect = layout.FindViewByExId("root_1_member_list_icon_up") as AbsoluteLayout;

			// Each name that has no UV data gets an all-zero rect, so later indexing by mode still
			// finds an entry.
			m_messageUVs = new Rect[MESSAGE_UV_NAME.Count];
			for(int i = 0;i < m_messageUVs.Length;++i)
			{
				TexUVData data = uvMan.GetUVData(MESSAGE_UV_NAME[i]);
				if(data != null)
				{
					m_messageUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(data);
				}
				else
				{
					m_messageUVs[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
				}
			}
			// Returns true whatever the base initializer returned.
			return true;
		}

		protected override IEnumerator Co_Setup(GameObject src)
		{
			yield return StartCoroutine(base.Co_Setup(src));

			m_master_menu = GetComponent<EvCmnActivityMemSelectMenu>();
		}

		/// <summary>
		/// 再構築処理
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// Paired with SubRefreshCount at the end, so the count stays raised while the scroll
			// and effect prefabs load.
			AddRefreshCount();

			// スクロール初期化
			yield return StartCoroutine(m_scroll.Co_Initialize());

			m_uiTeamEffects.Clear();

			foreach (var param in EvCmnActivityMemSelectExt.TeamEffects)
			{
				// Set from inside the load callback. It stays null if the load produced nothing,
				// and the widget is then skipped.
				GameObject loadGmObj = null;

				UIAssetManager.Type assetType = m_master_menu.MenuSetting.GetUIAssetTeamEffect(param.Key);
				if (assetType != UIAssetManager.Type.UNDEFINED)
				{
					// UI読込
					yield return StartCoroutine(Co_LoadUIObjectPref(assetType, (GameObject loadObj) =>
						{
							loadGmObj = loadObj;
						}
					, true));

					if (null != loadGmObj)
					{
						// チーム効果UIの情報を取得
						BaseTeamEffectUIObject effectUI = loadGmObj.GetComponent<BaseTeamEffectUIObject>();
						effectUI.AssetType = assetType;

						// Starts hidden; Co_Rebuild shows it only when its count is positive.
						effectUI.DisableUI();

						// 表示データを張り付ける
						RectTransform rtfAttach = layoutRuntime.FindRectTransform(m_absLytAttachTeamEffect);
						DyUtility.SetParent(rtfAttach, m_absLytAttachTeamEffect, loadGmObj.transform, false);

						m_uiTeamEffects.Add(param.Key, effectUI);
					}
				}
			}

			// タイトルロゴの画像をセット
			{
				// Falls back to the "member_list_base_pop1" image when the named logo has no UV
				// data. If neither is found, the logo keeps its previous uvRect.
				if (null != m_master_menu.MenuSetting && m_master_menu.MenuSetting.TitleLogoImgName != null)
				{
					TexUVData texUV	= layoutRuntime.UvMan.GetUVData(m_master_menu.MenuSetting.TitleLogoImgName);
					if (texUV == null)
					{
						texUV = layoutRuntime.UvMan.GetUVData("member_list_base_pop1");
					}
					if(texUV != null)
					{
						m_uiTitleLogo.uvRect = LayoutUGUIUtility.MakeUnityUVRect(texUV);
					}
				}
			}

			SubRefreshCount();
		}

		/// <summary>
		/// 後始末
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			// スクロール終了
			yield return StartCoroutine(m_scroll.Co_Clear());

			// 解放処理
			foreach (var param in m_uiTeamEffects)
			{
				BaseTeamEffectUIObject uiObj = param.Value;
				if (null != uiObj)
				{
					UIAssetManager.Type assetType = uiObj.AssetType;

					// Each prefab is freed under the asset type stored on it at load time, so it
					// goes back to the pool it came from.
					yield return StartCoroutine(Co_FreePrefab(assetType, uiObj.gameObject));
				}
			}

			m_uiTeamEffects.Clear();

			SubRefreshCount();
		}
		#endregion

		#region トランスシーケンス関連
		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();

			m_animInOutAbs.StartSiblingAnimIn();
			// Waits frame by frame until the sibling animation finishes, so the transition count
			// drops only after the view is fully shown.
			while(m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}
		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();

			// Same wait as Co_Show, for the hide animation.
			m_animInOutAbs.StartSiblingAnimOut();
			while(m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}
		#endregion

		/// <summary>
		/// 現在のモード取得
		/// </summary>
		public Mode currentMode
		{
			get{ return m_currentMode; }
		}

		#region キャラデータ関連

		/// <summary>
		/// 活動できないキャラの数を数える
		/// </summary>
		public int	cannotActivityCharaCount
		{
			// Counts the characters whose canActivity is false. An empty list gives 0.
			get
			{
				int	count	= 0;

				for(int i=0;i<m_charaDataList.Count;i++)
				{
					CharacterData data = m_charaDataList[i];
					if (!data.canActivity)
					{
						count	+= 1;
					}
				}
				return	count;
			}
		}

		/// <summary>
		/// キャラデータ設定
		/// </summary>
		public void SetCharacterData(List<CharacterData> _dataLiat)
		{
			// Copies the elements into this view's own list. A null argument leaves the list
			// empty.
			m_charaDataList.Clear();
			
			if(_dataLiat != null)
			{
				m_charaDataList.AddRange(_dataLiat);			
			}
		}
		
		/// <summary>
		/// データリスト設定
		/// </summary>
		public void SetSelectMember(List<int> _dataList)
		{
			// Replaces the whole selection. A null argument clears it.
			m_selectList.Clear();
			
			if(_dataList != null)
			{
				m_selectList.AddRange(_dataList);			
			}
		}

		#endregion

		#region 構築

		/// <summary>
		/// 構築
		/// </summary>
		public void Rebuild()
		{
			// Co_Rebuild never yields before it ends, so it runs to completion inside this call.
			StartCoroutine(Co_Rebuild());
		}

		IEnumerator Co_Rebuild()
		{
			isRefreshing_ = true;

			// Always returns to Active mode. Unlike SwitchMode, this does not clear m_cureList.
			m_currentMode = Mode.Active;

			// 画像表示変更
			if(m_uiMessage != null && m_messageUVs != null)
			{
				m_uiMessage.uvRect = m_messageUVs[(int)m_currentMode];
			}
		
			if(m_btnCancelCureMulti != null)
			{
				m_btnCancelCureMulti.SetVisible(m_currentMode == Mode.Cure);
			}

			if(m_btnCureAltogether != null)
			{
				m_btnCureAltogether.SetVisible(m_currentMode == Mode.Active);
			}

			// Multi-cure is touchable only in Active mode.
			SetValidCureMulti(m_currentMode == Mode.Active);

			RefreshCureAltogether();

			// スクロールサイズ更新
			Vector2 size = m_scroll.GetItemSize();
			// The content height is the row height times the number of characters; for example,
			// rows 120 high and 8 characters give 960.
			size.y *= m_charaDataList.Count;
			m_scroll.UpdateContentSize(size);

			// ボーナス修正処理
			{
				// Each loaded widget receives its count whether or not it is shown. A count of 0
				// or less hides it.
				foreach(var param in EvCmnActivityMemSelectExt.TeamEffects)
				{
					if(m_uiTeamEffects.ContainsKey(param.Key))
					{
						BaseTeamEffectUIObject uiObj = m_uiTeamEffects[param.Key];
						if(null == uiObj)
							continue;

						switch(param.Key)
						{
							case EvCmnActivityMemSelectExt.eTeamEffect.FixedRareBoxNum:
								{
									EvCmnActivityMemSelectExt.ValueFixedRareBoxNum val = param.Value as EvCmnActivityMemSelectExt.ValueFixedRareBoxNum;

									uiObj.SetValue(val.BoxNum);

									if (0 < val.BoxNum)
									{
										uiObj.EnableUI();
									}
									else
									{
										uiObj.DisableUI();
									}
								}
								break;

							case EvCmnActivityMemSelectExt.eTeamEffect.WonderChanceNum:
								{
									// Reads BoxNum from the wonder-chance value in the same way as
									// the rare-box case.
									EvCmnActivityMemSelectExt.ValueWonderChanceNum val = param.Value as EvCmnActivityMemSelectExt.ValueWonderChanceNum;

									uiObj.SetValue(val.BoxNum);

									if (0 < val.BoxNum)
									{
										uiObj.EnableUI();
									}
									else
									{
										uiObj.DisableUI();
									}
								}
								break;
						}
					}
				}
			}

			isRefreshing_ = false;
			yield break;
		}

		/// <summary>
		/// 再描画
		/// </summary>
		public void Refresh()
		{
			// Makes the scroll update its rows, then re-evaluates the cure-all button, since
			// activity states may have changed.
			m_scroll.ForceCallUpdate();

			RefreshCureAltogether();
		}

		/// <summary>
		/// 一括回復ボタンの有効/無効更新
		/// </summary>
		public void RefreshCureAltogether()
		{
			// Cure-all is enabled only when at least 5 characters cannot act; for example, 4
			// disables it and 5 enables it.
			SetValidCureAltogether(5 <= cannotActivityCharaCount);
		}

		#endregion

		#region 選択モード関連

		/// <summary>
		/// 選択モード切替
		/// </summary>
		public void SwitchMode(Mode _mode)
		{
			// Clears the cure list on every call, even when the mode is unchanged, so cure picks
			// never carry over between modes.
			m_currentMode = _mode;

			m_cureList.Clear();

			// 画像表示変更
			if(m_uiMessage != null && m_messageUVs != null)
			{
				m_uiMessage.uvRect = m_messageUVs[(int)m_currentMode];
			}

			if(m_btnCancelCureMulti != null)
			{
				m_btnCancelCureMulti.SetVisible(m_currentMode == Mode.Cure);
			}

			if(m_btnCureAltogether != null)
			{
				m_btnCureAltogether.SetVisible(m_currentMode == Mode.Active);
			}

			SetValidCureMulti(m_currentMode == Mode.Active);

			RefreshCureAltogether();

			// 選択中情報更新
			m_scroll.ForceCallUpdate();
		}

		#endregion
		#region 選択メンバー管理

		/// <summary>
		/// 選択済みメンバー数取得
		/// </summary>
		public int	selectMemberCount
		{
			get{return m_selectList.Count;}
		}

		/// <summary>
		/// 選択対象取得
		/// </summary>
		public int	GetSelectMember(int _index)
		{
			// Returns -1 for any index outside the selection list.
			if(0 <= _index && _index < m_selectList.Count)
				return	m_selectList[_index];

			return	-1;
		}

		/// <summary>
		/// キャラデータリスト取得
		/// </summary>
		public List<CharacterData>	charaDataList
		{
			// Returns the live list, not a copy, so changes made by callers change this view's
			// state.
			get{return m_charaDataList;}
		}

		/// <summary>
		/// 選択中リスト取得
		/// </summary>
		public List<int>	selectMemberList
		{
			get{return m_selectList;}
		}

		/// <summary>
		/// 回復対象リスト取得
		/// </summary>
		public List<int>	cureMemberList
		{
			get{return m_cureList;}
		}

		/// <summary>
		/// 選択中であるか判定
		/// </summary>
		public bool IsExistSelectMember(int _charaId)
		{
			return m_selectList.Contains(_charaId);
		}

		/// <summary>
		/// キャラを選択状態にする
		/// </summary>
		public void SelectMember(int _id)
		{
			// Adds the ID at most once, so the select list holds no duplicates.
			if(!m_selectList.Contains(_id))
			{
				m_selectList.Add(_id);
			}

			// リストの更新
			for(int i = 0;i < m_scroll.GetItemCount();++i)
			{
				GameObject item_ = m_scroll.GetItem(i);
				if(item_ != null && item_.activeSelf)
				{
					EvCmnActivityMemSelectMenuItem menuItem = item_.GetComponent<EvCmnActivityMemSelectMenuItem>();
					if(menuItem.characterID == _id)
					{
						menuItem.isSelect = true;
						menuItem.UpdateDisplay();
					}
				}
			}
		}

		/// <summary>
		/// キャラを非選択状態にする
		/// </summary>
		public void UnselectMember(int _id)
		{
			if(m_selectList.Contains(_id))
			{
				m_selectList.Remove(_id);
			}

			// リストの更新
			for(int i = 0;i < m_scroll.GetItemCount();++i)
			{
				GameObject item_ = m_scroll.GetItem(i);
				if(item_ != null && item_.activeSelf)
				{
					EvCmnActivityMemSelectMenuItem menuItem = item_.GetComponent<EvCmnActivityMemSelectMenuItem>();
					if(menuItem.characterID == _id)
					{
						menuItem.isSelect = false;
						menuItem.UpdateDisplay();
					}
				}
			}
		}

		/// <summary>
		/// 回復対象を選択状態にする
		/// </summary>
		public void SelectCureMember(int _id)
		{
			// Uses the same isSelect flag as SelectMember. Which list that flag reflects depends
			// on the mode OnUpdateItem sees.
			if(!m_cureList.Contains(_id))
			{
				m_cureList.Add(_id);
			}

			// リストの更新
			for(int i = 0;i < m_scroll.GetItemCount();++i)
			{
				GameObject item_ = m_scroll.GetItem(i);
				if(item_ != null && item_.activeSelf)
				{
					EvCmnActivityMemSelectMenuItem menuItem = item_.GetComponent<EvCmnActivityMemSelectMenuItem>();
					if(menuItem.characterID == _id)
					{
						menuItem.isSelect = true;
						menuItem.UpdateDisplay();
					}
				}
			}
		}

		/// <summary>
		/// 回復対象を非選択状態にする
		/// </summary>
		public void UnselectCureMember(int _id)
		{
			// Remove drops only the first match, which is enough because SelectCureMember never
			// adds a duplicate.
			if(m_cureList.Contains(_id))
			{
				m_cureList.Remove(_id);
			}

			// リストの更新
			for(int i = 0;i < m_scroll.GetItemCount();++i)
			{
				GameObject item_ = m_scroll.GetItem(i);
				if(item_ != null && item_.activeSelf)
				{
					EvCmnActivityMemSelectMenuItem menuItem = item_.GetComponent<EvCmnActivityMemSelectMenuItem>();
					if(menuItem.characterID == _id)
					{
						menuItem.isSelect = false;
						menuItem.UpdateDisplay();
					}
				}
			}
		}
		#endregion
		#region ボタン有効無効

		/// <summary>
		/// 探索へ進むのボタンの有効無効設定
		/// </summary>
		public void SetValidGoSearch(bool _isValid)
		{
			// A null button makes this a no-op.
			if(m_btnGoSearch != null)
			{
				// An enabled button is forced out of its idle state; a disabled one gets the
				// untouchable look. Touch input is then switched to match.
				if(_isValid)
				{
					m_btnGoSearch.ForceOffIdle();
				}
				else
				{
					m_btnGoSearch.SetImpossibleTouch();
				}

				m_btnGoSearch.SetEnableTouch(_isValid);
			}
		}

		/// <summary>
		/// 複数回復のボタンの有効無効設定
		/// </summary>
		public void SetValidCureMulti(bool _isValid)
		{
			if(m_btnCureMulti != null)
			{
				if(_isValid)
				{
					m_btnCureMulti.ForceOffIdle();
				}
				else
				{
					m_btnCureMulti.SetImpossibleTouch();
				}

				m_btnCureMulti.SetEnableTouch(_isValid);
			}
		}

		/// <summary>
		/// 一括回復のボタンの有効無効設定
		/// </summary>
		public void SetValidCureAltogether(bool _isValid)
		{
			if(m_btnCureAltogether != null)
			{
				if(_isValid)
				{
					m_btnCureAltogether.ForceOffIdle();
				}
				else
				{
					m_btnCureAltogether.SetImpossibleTouch();
				}

				m_btnCureAltogether.SetEnableTouch(_isValid);
			}
		}
		#endregion

		#region スクロールリストイベント関連
		/// <summary>
		/// アイテムの更新処理
		/// スクロールリストから呼ばれる
		/// </summary>
		public void OnUpdateItem(int _id, int _dataIndex, GameObject _go)
		{
			// UIデータ情報
			var db = Database.Instance.school;

			// 初期化
			_go.SetActive(0 <= _dataIndex && _dataIndex < m_charaDataList.Count);
	
			// Recycled row objects whose index falls outside the data are deactivated; for
			// example, with 6 characters, index 6 is hidden.
			if(_go.activeSelf)
			{
				CharacterData data = m_charaDataList[_dataIndex];
				EvCmnActivityMemSelectMenuItem item = _go.GetComponent<EvCmnActivityMemSelectMenuItem>();

				bool selected = false;
				// Active mode marks members in the select list; Cure mode marks members in the
				// cure list.
				switch(currentMode)
				{
					case Mode.Active:
						selected = m_selectList.Contains(data.id);
						break;
					case Mode.Cure:
						selected = m_cureList.Contains(data.id);
						break;
				}

				item.isSelect = selected;
				// The lottery rate is the character's total LotteryRateUp equipment effect for the
				// event the player has joined.
				item.LotteryRate = data.status.GetEquipTotalEffectPure(db.joinOpenEventData.EventID, EquipEffectType.LotteryRateUp);
				item.charaData = data;
				item.mode = currentMode;
				// Gives the row a link back to this view.
				item.MasterView = this;
				item.UpdateDisplay();
			}
		}

		#endregion
		}
}
