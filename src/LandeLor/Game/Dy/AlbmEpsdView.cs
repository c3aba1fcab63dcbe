/*
 * View of one character's episode album: title, episode image, episode title, love icons, episode
 * buttons and a "new" badge. Co_Restart resets these widgets and loads the CmnNewItem badge prefab
 * under m_attachNew; Co_Clear frees the badge and resets both animation layouts. Co_Rebuild stores
 * the character and AlbumData, builds the title, waits a frame and selects episode 0, keeping
 * isRebuild true meanwhile so a caller can poll it. SelectEpisode refreshes everything that
 * depends on the chosen episode. Clicks are forwarded to the onClick callbacks that the owning
 * menu assigns.
 */
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// アルバム：回想アルバムビュー
	/// </summary>
	public class AlbmEpsdView : UIObject
	{
		[SerializeField] Text m_uiTitle = null;
		[SerializeField] LoadImageIcon m_uiImage = null;
		[SerializeField] AlbmCharaLoves m_uiCharaLoves = null;
		[SerializeField] List<AlbmEpsdViewBtnParts>		m_btnList = null;
		[SerializeField] Text	m_uiEpisodeTitle = null;
		[SerializeField] RectTransform	m_attachNew = null;

		CmnNewItem	m_newItem = null;
		AlbumData	m_albumData = null;

		/// <summary>
		/// Layout whose animation label is switched to the number of appearing characters in
		/// SelectEpisode.
		/// </summary>
		LanbeTix.Gfx.AbsoluteLayout m_animLoveAbs = null;

		bool			m_isRebuild = false;
		public bool 	isRebuild { get { return m_isRebuild; } }
		int				m_selectedEpisodeIndex = 0;
		public int		selectedEpisodeIndex { get { return m_selectedEpisodeIndex; } }
		int m_characterID = -1;

		public override bool InitializeFromLayout (Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout (layout, uvMan);
			// Both layouts are found by their ex IDs; Co_Clear resets them to the default
			// animation.
			m_animInOutAbs = (layout.FindViewByExId ("root_1_episode_sel_bg")) as AbsoluteLayout;
			m_animLoveAbs = layout.FindViewByExId ("swtbl_icon_chara_love_chara_love_01") as AbsoluteLayout;
			m_uiTitle.text = string.Empty;
			return true;
		}

		public override IEnumerator Co_Restart()
		{
			// Paired with SubRefreshCount at the end of this coroutine.
			AddRefreshCount();
			m_uiImage.RemoveImage ();
			// Points the love icons at event ID -1 and redraws them, which hides the previous
			// episode's icons.
			m_uiCharaLoves.SetupData (-1, -1);
			m_uiCharaLoves.UpdateDisplay ();

			// Episode の ui.
			for (int i = 0; i < m_btnList.Count; i++) {
				AlbmEpsdViewBtnParts btn = m_btnList[i];

				if (btn.partsType == AlbmEpsdViewBtnParts.PartsType.Episode) {
					btn.SetVisible(false);
				}
			}

			// Waits for the badge load so that m_newItem is assigned before it is disabled.
			yield return StartCoroutine (Co_SetupNew ());
			m_newItem.SetEnable (false);

			SubRefreshCount();
		}

		private IEnumerator Co_SetupNew()
		{
			if(m_attachNew != null)
			{
				yield return StartCoroutine(Co_LoadUIObjectPref(Common.UIAssetManager.Type.CmnNewItem, (GameObject loadObj) => {
					m_newItem = loadObj.GetComponent<CmnNewItem>();
				}, true));
				// Finds the layout view for the attach point and reparents the loaded badge under
				// it.
				LanbeTix.Gfx.AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachNew) as LanbeTix.Gfx.AbsoluteLayout;
				DyUtility.SetParent(m_attachNew.transform, attachAbs, m_newItem.transform, false);
			}
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_newItem != null) {
				// Frees the badge through the asset manager and drops the reference, so the next
				// Co_Restart loads a new one.
				yield return StartCoroutine (Co_FreePrefab (Common.UIAssetManager.Type.CmnNewItem, m_newItem.gameObject));
				m_newItem = null;
			}

			m_animInOutAbs.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT);
			m_animLoveAbs.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_DEFAULT, ViewBase.ANIMLABEL_DEFAULT);
			SubRefreshCount();
		}

		/// <summary>再構築</summary>
		public void Rebuild(int _characterID, AlbumData _albumData)
		{
			// Starts the rebuild without waiting for it; callers poll isRebuild until it turns
			// false.
			StartCoroutine(Co_Rebuild(_characterID, _albumData));
		}
		/// <summary>再構築</summary>
		public IEnumerator Co_Rebuild(int _characterID, AlbumData _albumData)
		{
			m_isRebuild = true;
			m_characterID = _characterID;
			m_albumData = _albumData;
			// タイトルテキスト.
			m_uiTitle.text = string.Empty;
			// Uses the "ALBUM_TITLE" format from the "day" bank, filled with the character's full
			// name; if the bank is missing, the title stays empty.
			LanbeTix.MessageBank bank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("day");

			if (bank != null) 
			{
				Common.CharacterDatabase cdb = LanbeTix.SingletonBehaviour<Common.Database>.Instance.chara;
				m_uiTitle.text = string.Format(bank.GetMessageByLabel("ALBUM_TITLE"), cdb.GetFullName(m_characterID));
			}
			// Waits one frame before selecting episode 0.
			yield return null;
			SelectEpisode(0);
			m_isRebuild = false;
		}

		/// <summary>エピソードを選択</summary>
		public void SelectEpisode(int _episodeIndex)
		{
			// Reset to 0 first, so an out-of-range index leaves the selection at 0 and changes
			// nothing else; with 3 episodes, index 5 gives no data and the method returns.
			m_selectedEpisodeIndex = 0;

			EpisodeData data = null;
			if (0 <= _episodeIndex && _episodeIndex < m_albumData.episodeList.Count) {
				data = m_albumData.episodeList[_episodeIndex];
			}

			if (data != null) {
				m_selectedEpisodeIndex = _episodeIndex;

				// エピソード.
				for (int i = 0; i < m_btnList.Count; i++) {
					AlbmEpsdViewBtnParts btn = m_btnList [i];

					if (btn.partsType == AlbmEpsdViewBtnParts.PartsType.Episode) {
						// Buttons past the album's episode count are hidden; with episodeCount 3,
						// only buttons for indices 0 to 2 show.
						bool isVisible = (btn.episodeIndex < m_albumData.episodeCount);
						btn.SetVisible (isVisible);

						if (isVisible) {
							// Compares the button index with the number of unlocked episodes, so
							// with 2 unlocked, buttons 0 and 1 count as unlocked whichever entries
							// carry isUnlocked.
							bool isUnlock = (btn.episodeIndex < m_albumData.unlockedEpisodeCount);

							if (isUnlock) {
								if (btn.episodeIndex == _episodeIndex) {
									// The selected button is made untouchable, so clicking it
									// again does nothing.
									btn.Select ();
									btn.SetEnableTouch (false);
								} else {
									btn.ForceOffIdle ();
									btn.SetEnableTouch (true);
								}
							} else {
								btn.Lock ();
								btn.SetEnableTouch (false);
							}
						}
					}
				}

				m_uiEpisodeTitle.text = string.Empty;
				// Friend mode takes the image from the Album textures; the title comes from the
				// friend mission for FRIEND-group events, otherwise from the "quest_chara" bank by
				// episode index and character.
				if (m_albumData.albumMode == Net.NetAlbumData.Mode.Friend)
				{
					m_uiImage.SetImage(Common.TextureLoader.TextureType.Album, data.eventID);
					if (EventID.GetGroup(data.eventID) == (int)EventID.Type.FRIEND) {
						Common.MissionDatabase mdb = SingletonBehaviour<Common.Database>.Instance.mission;
						Common.DbFriendMission	mFriend = mdb.GetFriendMissionData (data.eventID);
						m_uiEpisodeTitle.text = mFriend.mission_name;
					}
					else
					{
						m_uiEpisodeTitle.text = Singleton<MessageManager>.Instance.GetBank("quest_chara").GetMessageByIndex(m_selectedEpisodeIndex, m_characterID);
					}
				}
				else if (m_albumData.albumMode == Net.NetAlbumData.Mode.Entry)
				{
					m_uiImage.SetImage(Common.TextureLoader.TextureType.AlbumEntry, data.eventID);
					// The label uses a two-digit character ID, so character 7 gives
					// "entrance_episode_07".
					m_uiEpisodeTitle.text = Singleton<MessageManager>.Instance.GetBank("day").GetMessageByLabel(
						string.Format("entrance_episode_{0:d2}", m_characterID));
				}

				if (m_uiCharaLoves != null) {
					m_uiCharaLoves.SetupData(data.eventID, m_characterID);
					m_uiCharaLoves.UpdateDisplay ();
				}

				// The label is the character count as text, so 3 appearing characters plays the
				// "3" animation.
				m_animLoveAbs.StartSiblingAnimGoStop(m_uiCharaLoves.partCharaCount.ToString());

				// The badge shows only when this episode is marked new.
				m_newItem.SetEnable (data.isNew);

			}
		}

		public System.Action<int> onClickEpisode { get; set; }
		/// <summary>
		/// Forwarded only when a handler has been assigned.
		/// </summary>
		public void OnClick_Episode(int index){
			if (onClickEpisode != null)
			{
				onClickEpisode(index);
			}
		}

		public System.Action onClickPlay { get; set; }
		public void OnClick_Play(){
			if (onClickPlay != null)
			{
				onClickPlay ();
			}
		}

		public System.Action onClickBack { get; set; }
		public void OnClick_Bakc(){
			if (onClickBack != null)
			{
				onClickBack ();
			}
		}
	}
}
