/*
 * Displays a friend's team without editing: the team name, a background image, and up to five 3D
 * character models, each drawn by its own camera into a render texture that a raw image shows.
 * Co_Restart creates the loading indicators, the cameras and textures, and the status popup.
 * Co_Clear stops model loading and frees them again. Rebuild turns teamData into a request map
 * keyed by character ID and then refreshes the UI and the models. Co_RefreshModel compares these
 * requests with the previous load, so only new characters are loaded and only new or moved ones
 * restart their motion. A touch that begins on a hit area and then ends is mapped to a formation
 * position, which plays that character's motion and opens its status popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// Receives touch notifications while it is registered; OnEnable registers it with
	/// UITouchManager and OnDestroy unregisters it.
	/// </summary>
	public class TeamShowWindowView : UIObject, Common.IUITouchListener
	{
		/// <summary>
		/// Invoked through OnClick_Comment and OnClick_Close; when a callback is null, the click
		/// does nothing.
		/// </summary>
		public Action cbClickComment { get; set; }
		public Action cbClickClose { get; set; }

		[SerializeField]
		private Text					m_uiTeamName;

		[SerializeField]
		private LoadImageIcon			m_uiBGImage;

		[SerializeField]
		private List<RectTransform>		m_attachLoaingList;

		/// <summary>
		/// The list index is used directly as the formation position in CallbackTouch.
		/// </summary>
		[SerializeField]
		private List<RectTransform>		m_hitAreaList;

		/// <summary>
		/// The image at each index shows the render texture at the same index.
		/// </summary>
		[SerializeField]
		private List<RawImageEx>		m_uiCharaImageList;

		[SerializeField]
		private List<TeamShowWindowViewBtnParts> m_btnParts;

		[SerializeField]
		private TeamShowWindow			m_Root;

		[SerializeField]
		private RectTransform			m_attachStatusWindow;

		private CmnCharaStatusWindow	m_charaStatusPopup;
		private List<CmnLoadingItem>	m_loadItemList;
		private List<Camera>			m_modelCameraList;
		private List<RenderTexture>		m_modelRenderTextureList;

		private DyPlayerManager			m_dyPlayerMgr;
		/// <summary>
		/// Holds the pending requests keyed by character ID; SetupModelLoad rebuilds it.
		/// </summary>
		private Dictionary<int, TeamShowWindow.ModelLoadInfo> m_requestLoadDic = new Dictionary<int, TeamShowWindow.ModelLoadInfo>();
		/// <summary>
		/// Holds a snapshot of what the last finished Co_RefreshModel loaded; it is compared
		/// against m_requestLoadDic.
		/// </summary>
		private Dictionary<int, TeamShowWindow.ModelLoadInfo> m_loadedLoadDic = new Dictionary<int, TeamShowWindow.ModelLoadInfo>();
		private Dictionary<int, RawImageEx> m_CharaPositionList;
		/// <summary>
		/// Kept so ForceKillLoadModelTask can stop the running model refresh.
		/// </summary>
		private System.Collections.IEnumerator m_loadTask;

		/// <summary>
		/// Index into m_hitAreaList where the current touch began, or -1 when it began on no hit
		/// area.
		/// </summary>
		private int m_hitObjectIndex = -1;
		private bool m_isShowStatus = false;
		/// <summary>
		/// True only between an On state that began on a hit area and the following End.
		/// </summary>
		private bool m_isTouchOn = false;

		public LandeLor.Net.NetFormationGetFriendTeam teamData { get; set; }

		/// <summary>
		/// アクティブ状態になった時に呼ばれます(タッチリスナーの登録)
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();

			if (null != Common.UITouchManager.Instance)
			{
				Common.UITouchManager.Instance.RegistListener(this);
			}
		}


		/// <summary>
		/// このインスタンスが消去される時に呼び出されます(タッチリスナーの解除)
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (null != Common.UITouchManager.Instance)
			{
				Common.UITouchManager.Instance.UnregistListener(this);
			}
		}

		//====================================================================================================
		/// <summary>
		/// Initializes from layout.
		/// </summary>
		/// <returns><c>true</c>, if from layout was initialized, <c>false</c> otherwise.</returns>
		/// <param name="layout">Layout.</param>
		/// <param name="uvMan">Uv man.</param>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, TexUVListManager uvMan)
		{

			base.InitializeFromLayout(layout, uvMan);
			// The appear, leave and edit animations all drive this layout, so it must be set
			// before they run.
			m_animInOutAbs = layout.FindViewById("view") as AbsoluteLayout;
			return true;
		}

		/// <summary>
		/// Setup order: loading items, then cameras and textures, then the status popup. The
		/// refresh count stays raised until all three have finished.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			// Loading
			yield return StartCoroutine(Co_SetupLoading());

			// RenderingData
			yield return StartCoroutine(Co_SetupRenderingData());
			yield return StartCoroutine(Co_SetupCharaStatusPopup());

			SubRefreshCount();
		}
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();
			// Stops the model coroutine first so it cannot touch the cameras or loading items
			// freed below. Emptying both dictionaries makes the next refresh treat every character
			// as new.
			ForceKillLoadModelTask();
			m_requestLoadDic.Clear();
			m_loadedLoadDic.Clear();

			yield return StartCoroutine(Co_ClearLoading());
			yield return StartCoroutine(Co_ClearRenderingData());
			yield return StartCoroutine(Co_ClearCharaStatusPopup());

			if (null != m_uiBGImage)
			{
				m_uiBGImage.RemoveImage();
			}


			SubRefreshCount();
			yield break;
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			m_animInOutAbs.StartSiblingAnimIn();

			SubTransitionCount();

			yield return null;
		}
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();

			m_animInOutAbs.StartSiblingAnimOut();

			SubTransitionCount();

			yield return null;
		}
		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();

			SubTransitionCount();

			yield return null;
		}
		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();
			SubTransitionCount();

			yield return null;
		}

		public IEnumerator Co_StartWindowEditAnime()
		{
			// Plays the hide labels and yields until the animation stops. Co_ExitWindowEditAnime
			// does the same with the show labels.
			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_HIDE_LABEL, ANIM_ST_HIDE_LABEL);

			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}
		}

		public IEnumerator Co_ExitWindowEditAnime()
		{
			m_animInOutAbs.StartSiblingAnimGoStop(ANIM_GO_SHOW_LABEL, ANIM_ST_SHOW_LABEL);

			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}
		}

		private IEnumerator Co_SetupLoading()
		{
			// With no anchors, nothing is built.
			if (null == m_attachLoaingList)
			{
				yield break;
			}

			if (null == m_loadItemList)
			{
				m_loadItemList = new List<CmnLoadingItem>();
			}

			m_loadItemList.Clear();

			if (null != m_attachLoaingList)
			{
				for (int i = 0; i < m_attachLoaingList.Count; i++)
				{
					CmnLoadingItem loadItem = null;
					// loadItem is filled in by the load callback. Each item starts disabled and is
					// enabled only while its slot's model is loading.
					yield return StartCoroutine(Co_LoadUIObjectPref(Common.UIAssetManager.Type.CmnLoadingItem, (loadObj) => { loadItem = loadObj.GetComponent<CmnLoadingItem>(); }, true));
					loadItem.isEnabled = false;
					LanbeTix.Gfx.AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachLoaingList[i]) as LanbeTix.Gfx.AbsoluteLayout;
					DyUtility.SetParent(m_attachLoaingList[i], attachAbs, loadItem.transform, false);

					m_loadItemList.Add(loadItem);
				}
			}
		}

		private IEnumerator Co_SetupRenderingData()
		{
			if ( null == m_uiCharaImageList )
			{
				yield break;
			}

			if (null == m_modelCameraList)
			{
				// The capacity of five matches the fixed five formation slots.
				m_modelCameraList = new List<Camera>(5);
			}

			if (null == m_modelRenderTextureList)
			{
				m_modelRenderTextureList = new List<RenderTexture>(5);
			}

			LandeLor.Game.Common.SchoolDatabase sdb = Database.Instance.school;
			Vector3 offset = Vector3.zero;

			// Always builds five slots. Each texture takes its size from the matching image's
			// sizeDelta and has a 24-bit depth buffer.
			for ( int ui = 0; ui < 5; ui++)
			{
				Vector2 texSize = m_uiCharaImageList[ui].rectTransform.sizeDelta;
				RenderTexture renderTex = new RenderTexture((int)texSize.x, (int)texSize.y, 24);
				renderTex.enableRandomWrite = false;
				GameObject go = null;
				// LoadPrefab reports its result through the callback, so this polls each frame
				// until go is set.
				GameManager.Instance.uiAssetManager.LoadPrefab(Common.UIAssetManager.Type.MenuModelCamera, (loadGo) => { go = loadGo; });
				while (null == go)
				{
					yield return null;
				}
				Camera cam = go.GetComponent<Camera>();
				cam.targetTexture = renderTex;
				cam.transform.localPosition = sdb.formationModelCamPosition + offset;
				cam.transform.localRotation = Quaternion.Euler(sdb.formationModelCamRotation);
				cam.fieldOfView = sdb.formationModelCamFov;

				// The cameras sit at base+0, +10, +20, +30 and +40 on x. Co_RefreshModel places
				// the models with the same offsets, so each camera frames only its own model.
				offset.x += 10.0f; // カメラの位置が被らないようにずらしていく

				cam.transform.SetParent(GameManager.Instance.uiAssetManager.transform, false);

				m_modelCameraList.Add(cam);
				m_modelRenderTextureList.Add(renderTex);
			}
		}

		private IEnumerator Co_SetupCharaStatusPopup()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(Common.UIAssetManager.Type.CmnCharaStatusWindow, (loadObj) => { m_charaStatusPopup = loadObj.GetComponent<CmnCharaStatusWindow>(); }, true));
			DyUtility.SetParent( m_attachStatusWindow, m_charaStatusPopup.transform, false );
		}

		private IEnumerator Co_ClearLoading()
		{
			if (null != m_loadItemList)
			{
				for (int i = 0; i < m_loadItemList.Count; i++)
				{
					// After freeing, the list is set to null, and Co_SetupLoading creates a new
					// one.
					yield return StartCoroutine(Co_FreePrefab(Common.UIAssetManager.Type.CmnLoadingItem, m_loadItemList[i].gameObject));
				}
				m_loadItemList.Clear();
				m_loadItemList = null;
			}
		}

		private IEnumerator Co_ClearRenderingData()
		{
			if (null != m_modelCameraList)
			{
				for (int i = 0; i < m_modelCameraList.Count; i++)
				{
					// Detaches the texture before the camera is freed and before the textures are
					// destroyed below.
					m_modelCameraList[i].targetTexture = null;
					m_modelCameraList[i].gameObject.SetActive(false);
					yield return StartCoroutine(Co_FreePrefab(Common.UIAssetManager.Type.MenuModelCamera, m_modelCameraList[i].gameObject));
				}
				m_modelCameraList.Clear();
				m_modelCameraList = null;
			}

			if (null != m_modelRenderTextureList)
			{
				for (int i = 0; i < m_modelRenderTextureList.Count; i++)
				{
					Destroy(m_modelRenderTextureList[i]);
				}
				m_modelRenderTextureList.Clear();
				m_modelRenderTextureList = null;
			}
		}

		private IEnumerator Co_ClearCharaStatusPopup()
		{
			if (null != m_charaStatusPopup)
			{
				yield return StartCoroutine(Co_FreePrefab(Common.UIAssetManager.Type.CmnCharaStatusWindow, m_charaStatusPopup.gameObject));
				m_charaStatusPopup = null;
			}
		}

		public void SetPlayerManager(DyPlayerManager _dyPlayerMgr)
		{
			m_dyPlayerMgr = _dyPlayerMgr;
		}

		public void RefreshAll()
		{
			StartCoroutine(Co_RefreshAll());
		}

		private IEnumerator Co_RefreshAll()
		{
			// Cancels pending texture loads and player-manager loads and waits for the cancel to
			// finish, then refreshes the UI, then the models. m_loadTask is stored so it can be
			// stopped.
			Common.TextureLoader loader = TextureLoader.Instance;
			loader.Cancel();

			m_dyPlayerMgr.LoadCancel();
			while (m_dyPlayerMgr.IsCanceling)
			{
				yield return null;
			}
			
			yield return StartCoroutine(Co_RefreshUI());

			m_loadTask = Co_RefreshModel();
			yield return StartCoroutine(m_loadTask);
		}

		private IEnumerator Co_RefreshUI()
		{
			if ( null != m_uiCharaImageList )
			{
				for (int ui = 0; ui < m_uiCharaImageList.Count; ui++)
				{
					m_uiCharaImageList[ui].enabled = false;
					// Each image gets the render texture of its slot but stays disabled until
					// Co_RefreshModel enables it.
					m_uiCharaImageList[ui].texture = m_modelRenderTextureList[ui];// サムネイル仮置き
				}
			}


			UpdateDisplay();

			yield break;
		}

		/// <summary>
		/// Linear search through the team's characters; returns null when no character sits at that
		/// position.
		/// </summary>
		private LandeLor.Net.NetFormationGetFriendTeam.CharacterData GetFormationLineCharaData(int _position)
		{
			for (int ui = 0; ui < teamData.retCharacterList.Count; ui++)
			{
				LandeLor.Net.NetFormationGetFriendTeam.CharacterData sampleData = teamData.retCharacterList[ui];
				if (_position == sampleData.position)
				{
					return sampleData;
				}
			}
			return null;
		}

		/// <summary>
		/// Example: requested {10 at 0, 20 at 1} and loaded {20 at 2, 30 at 0} give loadInfoList
		/// [10], diffCharaIDList [10, 20], teamCharaIDList [10, 20] and unloadCharaIDList [30].
		/// </summary>
		private IEnumerator Co_RefreshModel()
		{
			List<TeamShowWindow.ModelLoadInfo> loadInfoList = new List<TeamShowWindow.ModelLoadInfo>();
			List<int> teamCharaIDList = new List<int>();
			List<int> diffCharaIDList = new List<int>();
			foreach (KeyValuePair<int, TeamShowWindow.ModelLoadInfo> kvp in m_requestLoadDic)
			{
				teamCharaIDList.Add(kvp.Key);
				TeamShowWindow.ModelLoadInfo loadedKvp = null;
				if (false == m_loadedLoadDic.TryGetValue(kvp.Key, out loadedKvp))
				{
					loadInfoList.Add(kvp.Value);
					diffCharaIDList.Add(kvp.Key);
				}
				else if( kvp.Value.positionNo != loadedKvp.positionNo )
				{
					diffCharaIDList.Add(kvp.Key);
				}
			}

			if (null != m_loadItemList)
			{
				for (int ui = 0; ui < loadInfoList.Count; ui++)
				{
					int position = loadInfoList[ui].positionNo;
					// positionNo is used as the index into the loading items, which shows an
					// indicator only for slots being newly loaded.
					m_loadItemList[position].isEnabled = true;
				}
			}

			List<int> unloadCharaIDList = new List<int>();
			foreach (KeyValuePair<int, TeamShowWindow.ModelLoadInfo> kvp in m_loadedLoadDic)
			{
				TeamShowWindow.ModelLoadInfo requestKvp = null;
				if (false == m_requestLoadDic.TryGetValue(kvp.Key, out requestKvp))
				{
					unloadCharaIDList.Add(kvp.Key);
				}
			}

			// Removal happens after the foreach, because changing a Dictionary while enumerating
			// it throws.
			for (int ui = 0; ui < unloadCharaIDList.Count; ui++)
			{
				m_loadedLoadDic.Remove(unloadCharaIDList[ui]);
			}

			// Passes every requested ID, including characters already loaded.
			m_dyPlayerMgr.UnloadWithOut(teamCharaIDList);

			List<DyPlayerManager.CharaLoadInfo> dyLoadInfoList = new List<DyPlayerManager.CharaLoadInfo>();
			for (int ui = 0; ui < loadInfoList.Count; ui++)
			{
				dyLoadInfoList.Add(loadInfoList[ui]);
			}

			m_dyPlayerMgr.Load(dyLoadInfoList, 12, -1);

			// Waits for the player manager before the models are placed.
			while (m_dyPlayerMgr.IsLoading)
			{
				yield return null;
			}

			// The loaded snapshot becomes a copy of the requests, ready for the next diff.
			m_loadedLoadDic.Clear();
			foreach (KeyValuePair<int, TeamShowWindow.ModelLoadInfo> kvp in m_requestLoadDic)
			{
				m_loadedLoadDic.Add(kvp.Key, kvp.Value);
			}

			LandeLor.Game.Common.SchoolDatabase sdb = Database.Instance.school;
			// Uses the same 10-unit step as Co_SetupRenderingData, so model ui sits in front of
			// camera ui.
			Vector3 offset = Vector3.zero;

			for (int ui = 0; ui < 5; ui++)
			{
				LandeLor.Net.NetFormationGetFriendTeam.CharacterData charaData = GetFormationLineCharaData(ui);

				// 画面内ではキャラの位置情報をCharaIDで引いてインスタンスに設定しているが、子供キャラについて管理しないのでここでは position で設定してある
				if (null != charaData)
				{
					Camera cam = m_modelCameraList[ui];
					DyPlayer dyPlayer = null;
					int charaID = charaData.characterID;
					// A character ID of -1 means the slot is empty.
					if (-1 != charaID)
					{
						dyPlayer = m_dyPlayerMgr.GetPlayerScript(charaID);
					}

					if (null != dyPlayer)
					{
						cam.gameObject.SetActive(true);
						cam.transform.localPosition = sdb.formationModelCamPosition + offset;
						cam.transform.localRotation = Quaternion.Euler(sdb.formationModelCamRotation);
						cam.fieldOfView = sdb.formationModelCamFov;

						dyPlayer.SetActive(true);
						int motionID = charaData.motionID;
						bool isWeapon = IsWeaponMotion(motionID);
						dyPlayer.SetDisplayWeapon(isWeapon);
						dyPlayer.transform.localPosition = sdb.formationModelPosition + sdb.formationModelAdjustPosition[ui] + offset;
						dyPlayer.transform.localRotation = Quaternion.Euler(sdb.formationModelRotation);

						// Only new or moved characters restart their motion; unchanged ones keep
						// playing.
						if (diffCharaIDList.Contains(charaID))// 初期時、戦闘カメラ準拠のモーションから差し替える
						{
							PlayModelSelectAnim(charaID, motionID);
						}
					}
				}

				// Runs for every slot, including empty ones: the loading indicator is hidden and
				// the image is shown.
				m_loadItemList[ui].isEnabled = false;
				m_uiCharaImageList[ui].enabled = true;

				offset.x += 10.0f; // キャラの位置が被らないようにずらしていく
			}
		}
		/// <summary>
		/// Linear scan of the motion database; returns null when no entry matches.
		/// </summary>
		public Common.DbMotion GetMotionData(int _motionID)
		{
			Common.MotionDatabase db = Database.Instance.motion;

			for (int ui = 0; ui < db.motionDatabase.Count; ui++)
			{
				Common.DbMotion data = db.motionDatabase[ui];
				if (_motionID == data.motion_id)
				{
					return data;
				}
			}

			return null;
		}
		private bool IsWeaponMotion(int _motionID)
		{
			Common.DbMotion dbData = GetMotionData( _motionID );
			if( null != dbData )
			{
				return (1 == dbData.weapon_flag) ? true : false;
			}
			// 見つからなければ武器を出しておく
			return true;
		}

		private void PlayModelSelectAnim(int _charaID, int _motionID)
		{
			// Returns early while the player manager is loading, so a tap during a load plays
			// nothing.
			if (m_dyPlayerMgr.IsLoading)
			{
				// Loading途中はモーションを再生しない
				return;
			}

			DyPlayer dyPlayer = m_dyPlayerMgr.GetPlayerScript(_charaID);
			if (null != dyPlayer)
			{
				string motionName = string.Empty;
				// A motion ID of zero or less uses the per-character ready motion: character 7
				// gives "ready_00_07", and motion 15 gives "cm_15".
				if (0 >= _motionID)
				{
					motionName = string.Format("ready_00_{0:D2}", _charaID);
				}
				else
				{
					motionName = string.Format("cm_{0}", _motionID);
				}

				bool isWeapon = IsWeaponMotion(_motionID);
				dyPlayer.SetDisplayWeapon(isWeapon);
				dyPlayer.SetMotion(motionName, 0.1f, true, 0.0f);
			}
		}

		public void ForceKillLoadModelTask()
		{
			if (null != m_loadTask)
			{
				StopCoroutine(m_loadTask);
				m_loadTask = null;
			}
		}

		private void SetupModelLoad()
		{
			// Rebuilt from scratch on each call. Null entries and entries with characterID -1 are
			// skipped.
			m_requestLoadDic.Clear();
			for ( int ui = 0; ui < teamData.retCharacterList.Count; ui++)
			{
				LandeLor.Net.NetFormationGetFriendTeam.CharacterData charaData = teamData.retCharacterList[ui];
				if (null != charaData && -1 != charaData.characterID)
				{
					TeamShowWindow.ModelLoadInfo loadInfo = new TeamShowWindow.ModelLoadInfo();
					loadInfo.charaId = charaData.characterID;
					if( 0 > charaData.owenerID )
					{
						loadInfo.charaId = charaData.characterID;
					}
					else
					{
						loadInfo.ownerId = charaData.owenerID;
					}
					loadInfo.weaponId = charaData.equipWeaponID;
					loadInfo.weaponLv = charaData.equipWeaponLv;
					loadInfo.costumeId = charaData.wearDressID;
					loadInfo.costumeLv = charaData.wearDressLv;
					loadInfo.positionNo = charaData.position;
					// When a character ID is duplicated, the first entry is kept and an error is
					// logged.
					if (m_requestLoadDic.ContainsKey(loadInfo.charaId))
					{
						Debug.LogError(string.Empty);
					}
					else
					{
						m_requestLoadDic.Add(loadInfo.charaId, loadInfo);
					}
				}
			}
		}

		public void Rebuild()
		{
			// Without team data, neither the request map nor the view is touched.
			if (null == teamData)
			{
				return;
			}

			SetupModelLoad();
			RefreshAll();
		}

		private void UpdateDisplay()
		{
			if (null != m_uiTeamName)
			{
				// The label is formatted with the config nickname and the team name; without the
				// "day" bank, only the raw team name is shown.
				MessageBank bank = LanbeTix.Singleton<MessageManager>.Instance.GetBank("day");
				string textWord = string.Empty;
				if (null != bank)
				{
					string sample = bank.GetMessageByLabel("teamedit_teamrelease_teamname", 0);
					textWord = string.Format(sample, TeamShowWindow.config.nickname, teamData.retTeamName);
				}
				else
				{
					textWord = teamData.retTeamName;
				}
				m_uiTeamName.text = textWord;
			}

			if (null != m_uiBGImage)
			{
				// A background ID of zero or less hides the image instead of loading one.
				if (0 >= teamData.retBackgroundId)
				{
					m_uiBGImage.isVisible = false;
				}
				else
				{
					m_uiBGImage.SetTeamEditBackgroundImage(teamData.retBackgroundId);
				}
			}
		}

		public void OnClick_Comment()
		{
			if (null != cbClickComment)
			{
				cbClickComment();
			}
		}

		public void OnClick_Close()
		{
			if (null != cbClickClose)
			{
				cbClickClose();
			}
		}

		/// <summary>
		/// キャラの詳細情報を表示する
		/// </summary>
		private void ShowCharacterDetail( LandeLor.Net.NetFormationGetFriendTeam.CharacterData _charaData )
		{
			if(null == m_charaStatusPopup)
			{
				return;
			}

			// 固定表示データを取得
			Common.CharacterData charaData = new Common.CharacterData();

			// Starts from the database entry for the character when one exists, then overwrites
			// its ID, level and equipment with the friend's values.
			Common.CharacterData tempChaData = Database.Instance.chara.GetData_(_charaData.characterID);
			if (null != tempChaData)
			{
				tempChaData.CopyTo(charaData);
			}
			charaData.id = _charaData.characterID;
			charaData.level = _charaData.Lv;
			charaData.status.equipDressID = _charaData.equipDressID;
			charaData.status.equipDressLv = _charaData.equipDressLv;
			charaData.status.equipWeaponID = _charaData.equipWeaponID;
			charaData.status.equipWeaponLv = _charaData.equipWeaponLv;
			charaData.status.equipAccessoryID = _charaData.equipAccessoryID;
			charaData.status.equipAccessoryLv = _charaData.equipAccessoryLv;
			charaData.status.equipWingID = _charaData.equipWingID;
			charaData.status.equipWingLv = _charaData.equipWingLv;
			charaData.status.wearDressID = _charaData.wearDressID;
			charaData.status.wearDressLv = _charaData.wearDressLv;
			charaData.status.wearAccessoryID = _charaData.wearAccessoryID;
			charaData.status.wearAccessoryLv = _charaData.wearAccessoryLv;

			m_charaStatusPopup.SetCharacterData(charaData, null);
			m_charaStatusPopup.SetWearPageEnabled(true);

			m_charaStatusPopup.Appear();
			// The close handler clears itself and turns off the wear page that was enabled above.
			m_charaStatusPopup.onClickClosed = () =>
			{
				m_charaStatusPopup.onClickClosed = null;
				m_charaStatusPopup.SetWearPageEnabled(false);
			};
		}

		//====================================================================================================
		//====================================================================================================
		/// <summary>
		/// タッチ状態の通知を受けて、タップされたキャラの詳細を表示する
		/// </summary>
		public void CallbackTouch(
					Common.UITouchManager.State _state,
					TouchInfo _touchInfo,
					List<GameObject> _results)
		{

			// On records which hit area contains the object where the touch began. Move is
			// ignored. End opens that slot's character only if the touch began on a hit area.
			// Where the touch ends is not checked.
			if( null != m_hitAreaList)
			{
				switch (_state)
				{
					case Common.UITouchManager.State.On:
						m_isTouchOn = false;
						m_hitObjectIndex = -1;
						if (0 < Common.UITouchManager.Instance.latestBeginList.Count)
						{
							Transform touchBegin = Common.UITouchManager.Instance.latestBeginList[0].transform;
							for (int ui = 0; ui < m_hitAreaList.Count; ui++)
							{
								if (true == DyUtility.IsExistHierarchy(m_hitAreaList[ui].transform, touchBegin))
								{
									m_hitObjectIndex = ui;
									m_isTouchOn = true;
									break;
								}
							}
						}
						break;

					case Common.UITouchManager.State.Move:
						break;

					case Common.UITouchManager.State.End:
						if (m_isTouchOn)
						{
							// Only indices 0–4 map to formation positions.
							if (0 <= m_hitObjectIndex && 5 > m_hitObjectIndex)
							{
								LandeLor.Net.NetFormationGetFriendTeam.CharacterData charaData = GetFormationLineCharaData(m_hitObjectIndex);
								if (null != charaData)
								{
									PlayModelSelectAnim(charaData.characterID, charaData.motionID);
									ShowCharacterDetail(charaData);
								}
							}
						}
						m_isTouchOn = false;
						break;
				}
			}
		}
	}
}
