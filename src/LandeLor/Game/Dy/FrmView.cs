/*
 * Runs a Unity formation screen that shows one team at a time in slots, a scrollable character
 * list, and a leader mark. Players edit a team by dragging between the list, the team slots, a
 * remove area and the leader mark. Owners push data in through the Set methods, and RebuildTeam
 * and RebuildCharacter lay out the views. RefreshTeam records which model each slot needs and
 * raises m_doRefresh. Update then starts one coroutine chain that cancels pending loads, redraws
 * the slots, and loads or repositions 3D models; per-slot cameras draw those models into textures
 * shown in the slots. Drops and button taps become EditData objects or plain callbacks for the
 * owner, since this view never edits team data itself. Co_Restart loads the helper prefabs and
 * resets state, and Co_Clear stops refresh work and frees them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LandeLor.Game.Menu.EpisodeDetail;


namespace LandeLor.Game.Dy
{
	public class FrmView : UIObject
	{
		[SerializeField] UnlimitedScroll m_charaScroll;
		[SerializeField] SnapScrollRect m_charaSnapScroll;
		[SerializeField] RectTransform m_attachTeam;

		[SerializeField] FrmAreaInfo m_areaInfo;
		[SerializeField] FrmEventAreaInfo m_eventAreaInfo;
		[SerializeField] FrmTeamInfo m_teamInfo;
		[SerializeField] FrmTotalStatus m_totalParam;
		[SerializeField] FilterSortButton m_filterSortBtn;
		[SerializeField] ParameterSwitchButton m_paramSwitchButton;
		[SerializeField] PageLight m_pageTeamLight;
		[SerializeField] FrmEffectInfo m_effectInfo;
		[SerializeField] List<FrmViewBtnParts> m_btnPartsList;

		[SerializeField] RectTransform m_charaStatusParent;

		/// <summary>
		/// Loaded in Co_SetupCharaStatusPopup and freed in Co_Clear, so it is null before
		/// Co_Restart and after Co_Clear.
		/// </summary>
		CmnCharaStatusWindow m_charaStatusPopup;

		/// <summary>
		/// Leader mark item. RefreshLeaderMark parents it onto the leader's slot, and while the
		/// mark is dragged it is moved under the layout root and follows the pointer.
		/// </summary>
		FrmLeaderButtonItem m_leaderItem;
		FrmTeamListItem m_teamItem;
		/// <summary>
		/// A single character item that follows the pointer while a list or team character is
		/// dragged. It is hidden at all other times.
		/// </summary>
		CmnCharaItem m_draggingObj;
		/// <summary>
		/// Drop box that wraps the leader item; its encoded id is set in Co_SetupLeaderItem.
		/// </summary>
		DragDropBox m_leaderArea;
		/// <summary>
		/// Drop target laid over the character scroll. It is made visible only while a team member
		/// is being dragged.
		/// </summary>
		DragDropBox m_removeArea;

		Camera m_uiCamera;
		DyPlayerManager m_dyPlayerMgr;
		CharacterData m_friendlyLevelBaseCharaData;
		/// <summary>
		/// Set by RefreshTeam and consumed by Update. Several RefreshTeam calls in one frame
		/// therefore lead to a single RefreshAll on the next Update.
		/// </summary>
		bool m_doRefresh;
		bool m_isResult;

		/// <summary>
		/// m_charaDataList is the full list used for every lookup by id. m_appliedCharaDataList is
		/// the list the scroll displays, indexed by data index in OnUpdateCharaItem.
		/// </summary>
		List<CharacterData> m_charaDataList = new List<CharacterData>();
		List<CharacterData> m_appliedCharaDataList = new List<CharacterData>();
		List<TeamData> m_teamDataList = new List<TeamData>();
		/// <summary>
		/// Created in pairs in Co_SetupRenderingData, so camera i renders into texture i, and
		/// Co_RefreshUI shows that texture in team slot i.
		/// </summary>
		List<Camera> m_modelCameraList;
		List<RenderTexture> m_modelRenderTextureList;

		/// <summary>
		/// State of the drag in progress. m_dragObjID holds the encoded drop-box id and is -1 when
		/// no drag is active; OnDrag, OnEndDrag and OnDrop ignore events until OnBeginDrag sets it
		/// to a positive value.
		/// </summary>
		FrmConst.DragDropArea m_dragObjArea = FrmConst.DragDropArea.Character;
		int m_dragObjID = -1;
		/// <summary>
		/// Character whose sortie voice Co_RefreshModel plays once loading finishes; -1 means no
		/// voice.
		/// </summary>
		int m_playVoiceCharaID = -1;

		bool m_isSearchFormation;
		bool m_isMenuFormation;

		/// <summary>
		/// Both maps are keyed by character id. m_requestLoadDic holds the model settings and slot
		/// that RefreshTeam wants for each member. m_loadedLoadDic holds what the last finished
		/// model refresh applied, so Co_RefreshModel loads only new characters and replays
		/// animations only for new or moved ones.
		/// </summary>
		Dictionary<int, FormationBase.ModelLoadInfo> m_requestLoadDic = new Dictionary<int, FormationBase.ModelLoadInfo>();
		Dictionary<int, FormationBase.ModelLoadInfo> m_loadedLoadDic = new Dictionary<int, FormationBase.ModelLoadInfo>();

		/// <summary>
		/// Handles of the running refresh coroutines, kept so that RefreshAll and
		/// ForceKillLoadModelTask can stop them.
		/// </summary>
		IEnumerator m_workAllRefresh;
		IEnumerator m_workRefreshUI;
		IEnumerator m_workRefreshModel;

		AbsoluteLayout m_layerTitle;
		AbsoluteLayout m_layerTitle2;

		Canvas m_rootCanvas;

		/// <summary>
		/// True while Co_RebuildCharacter or Co_RebuildTeam is running.
		/// </summary>
		bool m_isRefreshing;
		/// <summary>
		/// Index into m_teamDataList and the team number of the shown team. currentTeamData looks
		/// the team up by number, so both fields must be kept in step.
		/// </summary>
		int m_currentTeamIdx;
		int m_currentTeamNo;

		/// <summary>
		/// Scratch list reused by CalcPlayVoiceCharaID to collect voice candidates without
		/// allocating a new list each time.
		/// </summary>
		List<int> m_tempIDList = new List<int>();


		public System.Action onClickAuto { set; get; }
		public System.Action onClickCureTeam { set; get; }
		public System.Action onClickTeamLeftArrow { set; get; }
		public System.Action onClickTeamRightArrow { set; get; }
		public System.Action onClickCharaLeftArrow { set; get; }
		public System.Action onClickCharaRightArrow { set; get; }
		public System.Action<int> onClickDetail { set; get; }
		public System.Action<int> onClickCure { set; get; }
		public System.Action onClickDecide { set; get; }
		public System.Action onClickFilterSort { set; get; }
		public System.Action onClickHome { set; get; }
		public System.Action onClickBack { set; get; }
		public System.Action<int> onClickTeamEdit { set; get; }
		public System.Action<int> onClickTeamRelease { set; get; }

		public System.Action onCallbackBeginDrag { set; get; }
		public System.Action<FormationBase.EditData> onCallbackEditTeamToTeam { set; get; }
		public System.Action<FormationBase.EditData> onCallbackEditTeamToRemove { set; get; }
		public System.Action<FormationBase.EditData> onCallbackEditListToTeam { set; get; }
		public System.Action<FormationBase.EditData> onCallbackEditLeader { set; get; }


		//--------------------------------------------------------
		// monobehaviour

		protected override void Update()
		{
			base.Update();

			// The flag is cleared only after RefreshAll has started the new chain.
			// ForceKillLoadModelTask also clears it, which cancels a refresh that is still
			// pending.
			if ( m_doRefresh )
			{
				RefreshAll();
				m_doRefresh = false;
			}
		}


		//--------------------------------------------------------
		//--------------------------------------------------------
		// accesser

		CanvasAbsoluteLayout canvasLayout {
			get {
				return layoutRuntime as CanvasAbsoluteLayout;
			}
		}

		Canvas rootCanvas {
			get {
				// The parent Canvas is looked up once and cached. OnDrag needs its RectTransform
				// to convert pointer positions on every drag event.
				if ( m_rootCanvas == null ) {
					m_rootCanvas = LayoutUGUIUtility.GetParentComponent<Canvas>( transform );
				}
				return m_rootCanvas;
			}
		}

		public CmnCharaStatusWindow charaStatusPopup {
			get { return m_charaStatusPopup; }
		}

		public bool isRefreshing {
			get { return m_isRefreshing; }
		}

		public DataConst.FilterKey currentFilterKey { get; private set; }
		public DataConst.SortKey currentSortKey { get; private set; }
		public DataConst.SortOrder currentSortOrder { get; private set; }

		public int selectCharaID {
			get {
				// Returns -1 when no character has been chosen through SelectCharaDetail.
				// RefreshCharaUI and OnUpdateCharaItem compare list items against this id to mark
				// the selection.
				var charaInfo = m_friendlyLevelBaseCharaData;
				if ( charaInfo != null ) {
					return charaInfo.id;
				}
				return -1;
			}
		}

		//--------------------------------------------------------
		//--------------------------------------------------------
		// setter (非同期以外での機能実行前の準備処理)

		public void SetUICamera( Camera _cam )
		{
			m_uiCamera = _cam;
		}

		public void SetPlayerManager( DyPlayerManager _dyPlayerMgr )
		{
			m_dyPlayerMgr = _dyPlayerMgr;
		}

		public void SetMenuFlag( bool _isMenu )
		{
			m_isMenuFormation = _isMenu;
		}

		public void SetResultFlag( bool _isResult )
		{
			m_isResult = _isResult;
		}

		public void SetAreaInfo( DyConst.QuestType _questTyp, int _worldNo, int _stageNo, int _areaNo, int _eventNo )
		{
			// Event, PickUp, BigEvent and Chara quests fill the event area panel and show the
			// second title layer. Every other quest type fills the normal area panel and shows the
			// first title layer. A panel or layer that is not assigned is skipped.
			switch ( _questTyp ) {
				case DyConst.QuestType.Event:
				case DyConst.QuestType.PickUp:
				case DyConst.QuestType.BigEvent:
				case DyConst.QuestType.Chara:
					if ( null != m_eventAreaInfo ) {
						m_eventAreaInfo.isPvp = false;
						m_eventAreaInfo.questType = _questTyp;
						m_eventAreaInfo.worldNo = _worldNo;
						m_eventAreaInfo.stageNo = _stageNo;
						m_eventAreaInfo.areaNo = _areaNo;
						m_eventAreaInfo.eventNo = _eventNo;
						m_eventAreaInfo.UpdateDisplay();
					}
					if ( m_layerTitle != null ) {
						m_layerTitle.enabled = false;
					}
					if ( m_layerTitle2 != null ) {
						m_layerTitle2.enabled = true;
					}
					break;
				default:
					if ( m_areaInfo != null ) {
						m_areaInfo.questType	= _questTyp;
						m_areaInfo.worldNo		= _worldNo;
						m_areaInfo.stageNo		= _stageNo;
						m_areaInfo.areaNo		= _areaNo;
						m_areaInfo.UpdateDisplay();
					}
					if ( m_layerTitle != null ) {
						m_layerTitle.enabled = true;
					}
					if ( m_layerTitle2 != null ) {
						m_layerTitle2.enabled = false;
					}
					break;
			}
		}

		public void SetPvpInfo(int _eventID)
		{
			// PvP reuses the event area panel with isPvp set, the Illegal quest type and zeroed
			// world, stage and area numbers; only the event id is carried, through eventNo.
			if (null != m_eventAreaInfo)
			{
				m_eventAreaInfo.isPvp  = true;
				m_eventAreaInfo.questType = DyConst.QuestType.Illegal;
				m_eventAreaInfo.worldNo = 0;
				m_eventAreaInfo.stageNo = 0;
				m_eventAreaInfo.areaNo = 0;
				m_eventAreaInfo.eventNo = _eventID;
				m_eventAreaInfo.UpdateDisplay ();
			}
			if ( m_layerTitle != null ) {
				m_layerTitle.enabled = false;
			}
			if ( m_layerTitle2 != null ) {
				m_layerTitle2.enabled = true;
			}
		}

		public void SetFilterSortKey( DataConst.FilterKey _filterKey, DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder )
		{
			currentFilterKey = _filterKey;
			currentSortKey = _sortKey;
			currentSortOrder = _sortOrder;
		}

		public void SetCharacterList( List<CharacterData> _charaDataList, List<CharacterData> _appliedCharaDataList )
		{
			// The caller's lists are copied element by element into this view's own lists, so
			// later Add or Remove calls on the caller's lists do not change what is shown. The
			// CharacterData objects themselves are shared.
			m_charaDataList.Clear();
			m_charaDataList.AddRange( _charaDataList );

			m_appliedCharaDataList.Clear();
			m_appliedCharaDataList.AddRange( _appliedCharaDataList );
		}

		public void SetTeamList( List<TeamData> _teamDataList )
		{
			m_teamDataList.Clear();
			m_teamDataList.AddRange( _teamDataList );
		}

		public void SetEnableHome( bool _isEnable )
		{
			// Changes every button part of type Home, not just the first one found.
			for ( int i = 0; i < m_btnPartsList.Count; ++i ) {
				var btn = m_btnPartsList[i];
				if ( btn.partsType == FrmViewBtnParts.PartsType.Home ) {
					btn.SetVisible( _isEnable );
				}
			}
		}

		public void SetEnableBack( bool _isEnable )
		{
			for ( int i = 0; i < m_btnPartsList.Count; ++i ) {
				var btn = m_btnPartsList[i];
				if ( btn.partsType == FrmViewBtnParts.PartsType.Back ) {
					btn.SetVisible( _isEnable );
				}
			}
		}

		public void SetFlagSearchFormation( bool _flag )
		{
			m_isSearchFormation = _flag;
		}



		//--------------------------------------------------------

		public void RefreshEffectInfo()
		{
			// When m_isSearchFormation is set, an empty id list is passed and no team effects are
			// shown.
			if ( m_effectInfo != null ) {
				var effectCharaIDs = new List<int>();

				if ( !m_isSearchFormation ) {
					var teamData = currentTeamData;
					// Reads slots 0 to 4 of the current team and skips empty slots (-1). For
					// example, a team of [12, -1, 4, -1, -1] sends [12, 4]. This path needs
					// currentTeamData to be non-null.
					for ( int i = 0; i < 5; ++i ) {
						int charaID = teamData.GetCharacterID( i );
						if ( charaID != -1 ) {
							effectCharaIDs.Add( charaID );
						}
					}
				}

				m_effectInfo.Refresh( effectCharaIDs, false );
			}
		}

		void RefreshAll()
		{
			// update all.
			if ( m_workAllRefresh != null ) {
				StopCoroutine( m_workAllRefresh );
			}
			if ( m_workRefreshUI != null ) {
				StopCoroutine( m_workRefreshUI );
				m_workRefreshUI = null;
			}
			if ( m_workRefreshModel != null ) {
				StopCoroutine( m_workRefreshModel );
				m_workRefreshModel = null;
			}
			m_workAllRefresh = Co_RefreshAll();
			StartCoroutine( m_workAllRefresh );
		}


		IEnumerator Co_RefreshAll()
		{
			// Pending texture loads and model loads are cancelled first, and the loop waits until
			// the player manager stops cancelling, so the new load never overlaps the old one. The
			// UI step then runs before the model step, so slots are bound to their render textures
			// before models are placed.
			var texLoader = TextureLoader.Instance;
			texLoader.Cancel();

			m_dyPlayerMgr.LoadCancel();

			while ( m_dyPlayerMgr.IsCanceling ) {
				yield return null;
			}

			m_workRefreshUI = Co_RefreshUI();
			yield return StartCoroutine( m_workRefreshUI );
			m_workRefreshUI = null;

			m_workRefreshModel = Co_RefreshModel();
			yield return StartCoroutine( m_workRefreshModel );
			m_workRefreshModel = null;

			m_workAllRefresh = null;
		}

		public int wallpaperID {
			get {
				// Returns the background id of the shown team, or 0 when no team matches
				// m_currentTeamNo.
				var teamData = currentTeamData;
				if ( teamData != null ) {
					return teamData.backgroundID;
				}
				return 0;
			}
		}

		IEnumerator Co_RefreshUI()
		{
			// Lists and totals are redrawn first. Then slot i is bound to render texture i, which
			// needs at least charaCount textures; Co_SetupRenderingData creates five. The loop
			// ends with UpdateDisplay, which reads currentTeamData.backgroundID.
			RefreshCharaUI();
	        RefreshTeamUI();
			RefreshCurrentTeamParam();
			RefreshEffectInfo();

			for (int i = 0; i < m_teamItem.charaCount; ++i)
			{
				var pair = m_teamItem.GetCharaBoxPair(i);
				pair.charaItem.modelImage.enabled = true;
				pair.charaItem.modelImage.texture = m_modelRenderTextureList[i];
            }

			m_teamItem.UpdateDisplay(currentTeamData.backgroundID);

			yield break;
		}


		IEnumerator Co_RefreshModel()
		{
			// Model work is skipped entirely when no team matches m_currentTeamNo.
			var teamData = currentTeamData;
			if ( teamData == null ) {
				yield break;
			}

			var sdb = Database.Instance.school;

			var loadInfoList = new List<FormationBase.ModelLoadInfo>();
			var teamCharaIDList = new List<int>();
			var diffCharaIDList = new List<int>();
			// The requested slots are compared with the loaded ones. Example: request {3: slot 0,
			// 5: slot 1} and loaded {3: slot 1}. Character 5 is new, so it is loaded and marked as
			// changed. Character 3 is already loaded but moved from slot 1 to slot 0, so it is
			// only marked as changed. Changed characters replay their entry animation further
			// down.
			foreach (var kvp in m_requestLoadDic)
			{
				teamCharaIDList.Add( kvp.Key );
				FormationBase.ModelLoadInfo loadedKvp = null;
				if (!m_loadedLoadDic.TryGetValue(kvp.Key, out loadedKvp)) {
					loadInfoList.Add(kvp.Value);
					diffCharaIDList.Add(kvp.Key);
				} else if (kvp.Value.positino != loadedKvp.positino) {
					diffCharaIDList.Add(kvp.Key);
				}
			}

			// Each slot that receives a newly loaded model shows its loading indicator until the
			// positioning loop below hides it.
			for (int i = 0; i < loadInfoList.Count; ++i)
			{
				var position = loadInfoList[i].positino;
				m_teamItem.GetCharaBoxPair(position).charaItem.loadItem.isEnabled = true;
            }

			var unloadCharaIDList = new List<int>();
			// Characters that are loaded but no longer requested are dropped from the loaded map,
			// so they count as new if they return later.
			foreach (var kvp in m_loadedLoadDic)
			{
				FormationBase.ModelLoadInfo requestKvp = null;
				if (!m_requestLoadDic.TryGetValue(kvp.Key, out requestKvp)) {
					unloadCharaIDList.Add(kvp.Key);
				}
			}

			for (int i = 0; i < unloadCharaIDList.Count; ++i)
			{
				m_loadedLoadDic.Remove(unloadCharaIDList[i]);
			}

			// UnloadWithOut receives the ids of every requested member, including those not being
			// reloaded.
			m_dyPlayerMgr.UnloadWithOut( teamCharaIDList );

			// ロードリスト作成
			var dyLoadInfoList = new List<DyPlayerManager.CharaLoadInfo>();
			for ( int i = 0; i < loadInfoList.Count; ++i ) {
				dyLoadInfoList.Add( loadInfoList[ i ] );
			}
			m_dyPlayerMgr.Load( dyLoadInfoList, 12, -1 );

			while ( m_dyPlayerMgr.IsLoading ) {
				yield return null;
			}

			// ロード情報リストの更新
			m_loadedLoadDic.Clear();
			// Once loading is finished, the loaded map becomes a copy of the request. The next
			// refresh then diffs against exactly what is on screen.
			foreach (var kvp in m_requestLoadDic)
			{
				m_loadedLoadDic.Add(kvp.Key, kvp.Value);
			}

			// Each slot shifts both its camera and its model by 10 units along x. Slot 2, for
			// example, gets offset.x = 20 for both. Each camera therefore keeps the same framing
			// of its own model, and the models stand far enough apart not to share a view.
			var offset = Vector3.zero;
			// チーム情報から表示を更新
			for ( int i = 0; i < teamData.GetPositionNum(); ++i ) {
				// A slot with no character, or whose model the manager cannot return, keeps its
				// camera in its previous state, and no model is placed for it.
				var cam = m_modelCameraList[i];
				DyPlayer dyPlayer = null;
				var charaID = teamData.GetCharacterID( i );
				if ( charaID != -1 ) {
					dyPlayer = m_dyPlayerMgr.GetPlayerScript( charaID );
				}
				if ( dyPlayer != null ) {
					cam.gameObject.SetActive(true);
					cam.transform.localPosition = sdb.formationModelCamPosition + offset;
					cam.transform.localRotation = Quaternion.Euler( sdb.formationModelCamRotation );
					cam.fieldOfView = sdb.formationModelCamFov;
					dyPlayer.SetActive( true );

					// モーションセットされてる武器で武器を持たせるか決める
					var motionID = teamData.GetMotionID(i);
					// Whether the weapon is shown follows the motion set for the slot, and unknown
					// motions show it; see IsWeaponMotion.
					bool isWeapon = IsWeaponMotion(motionID);
					dyPlayer.SetDisplayWeapon( isWeapon );

					// The model sits at the shared formation position, plus a per-slot adjustment
					// from the database, plus the slot's x offset.
					dyPlayer.transform.localPosition = sdb.formationModelPosition + sdb.formationModelAdjustPosition[i] + offset;
					dyPlayer.transform.localRotation = Quaternion.Euler( sdb.formationModelRotation );

					// 入れ替えを検知してセットされたモーションは別枠再生対応
					if ( diffCharaIDList.Contains( charaID ) ) {
						// Only characters that were newly loaded or moved slots replay their entry
						// motion. Characters that stayed in place keep their current animation.
						PlayModelSelectAnim( charaID, motionID );
					}
				}
				// The loading indicator is hidden for every slot, including empty ones, because
				// this loop runs over every position of the team.
				m_teamItem.GetCharaBoxPair(i).charaItem.loadItem.isEnabled = false;
				offset.x += 10f;
			}
			// 従来のキャラ入れ替えボイス対応
			if ( m_playVoiceCharaID != -1 ) {
				// The voice plays only when the chosen character is still in the list,
				// IsAttendance is true and isApraxiaCondition is false.
				var voiceData = GetCharacterDataByID( m_playVoiceCharaID );
				if ( voiceData != null ) {
					if ( voiceData.IsAttendance && ( !voiceData.isApraxiaCondition ) ) {
						FrmConst.PlayVoiceSortie( voiceData.id, voiceData.condition, 0 );
					}
				}
			}
		}

		public DbMotion GetMotionData(int _motionID)
		{
			// Scans the motion database in order and returns the first entry whose motion_id
			// matches, or null when there is none.
			var motionDB = Database.Instance.motion;
			for ( int i = 0; i < motionDB.motionDatabase.Count; ++i ) {
				var motion = motionDB.motionDatabase[ i ];
				if ( _motionID == motion.motion_id ) {
					return motion;
				}
			}
			return null;
		}

		bool IsWeaponMotion(int _motionID)
		{
			// weapon_flag equal to 1 means the weapon is shown and any other flag hides it. A
			// motion id missing from the database, such as 0 for the default ready motion, also
			// shows the weapon.
			var motion = GetMotionData( _motionID );
			if ( motion != null ) {
				return ( motion.weapon_flag == 1 ) ? true : false;
			}
			return true;
		}

		void PlayModelSelectAnim( int _charaID, int _motionID )
		{
			// Nothing plays while models are still loading or when the character has no loaded
			// player.
			if ( m_dyPlayerMgr.IsLoading ) {
				return;
			}
			var player = m_dyPlayerMgr.GetPlayerScript( _charaID );
			if ( player != null ) {
				// A motion id of 0 or below selects the character's ready clip, and any other id
				// selects a phrase clip. For example, character 7 with motion 0 plays
				// "ready_00_07", and motion 15 plays "cm_15". The clip starts with a 0.1 blend.
				var anim = string.Empty;
				if ( 0 >= _motionID ) {
					// ready motion.
					anim = string.Format( "ready_00_{0:D2}", _charaID );
				} else {
					// phrase motion.
					anim = string.Format( "cm_{0}", _motionID );
				}
				bool isWeapon = IsWeaponMotion(_motionID);
				player.SetDisplayWeapon( isWeapon );
				player.SetMotion( anim, 0.1f, true, 0f );
			}
		}

		/// <summary>
		/// Copies an edited team into the stored team with the same number, then rebuilds the load
		/// request from it and schedules a full refresh for the next Update. A team number that is
		/// not in m_teamDataList is ignored.
		/// </summary>
		public void RefreshTeam( TeamData _teamData, bool _forcePlayVoice=false)
		{
			// チーム情報を更新
			var teamData = GetTeamDataByNo( _teamData.no );
			if ( teamData != null ) {
				// Party change.
				if ( currentTeamNo != _teamData.no ) {
					// Flush;
					m_loadedLoadDic.Clear();
					// Moving to a different team number forgets every loaded model and hides the
					// players, so the new team's members are all treated as new. This check uses
					// m_currentTeamNo before the caller updates it; the arrow handlers update it
					// afterwards.
					m_dyPlayerMgr.SetActive(false);
				}
				// チェンジの音声を再生するキャラを選出
				m_playVoiceCharaID = CalcPlayVoiceCharaID( GetTeamDataByNo( currentTeamNo ), _teamData, _forcePlayVoice);

				// 変更内容をコピー
				_teamData.CopyTo( teamData );

				// The previous team is fetched before CopyTo overwrites the stored entry, so the
				// voice choice compares the old formation with the new one. Totals are then
				// recalculated from the copied data.
				RefreshCurrentTeamParam();

				// チーム情報のキャラ情報をロードリクエストリストに登録
				m_requestLoadDic.Clear();
				// One request is built per occupied slot from the character's current status,
				// including dress owner, weapon and dress with their levels, and the slot index.
				for ( int i = 0; i < teamData.GetPositionNum(); ++i ) {
					var charaID = teamData.GetCharacterID( i );
					if ( charaID != -1 ) {
						var chara = GetCharacterDataByID( charaID );
						var loadInfo = new FormationBase.ModelLoadInfo();
						loadInfo.charaId	= chara.status.characterID;
						loadInfo.ownerId	= chara.status.wearDressOwnerID;
						loadInfo.weaponId	= chara.status.equipWeaponID;
						loadInfo.weaponLv	= chara.status.equipWeaponLv;
						loadInfo.costumeId	= chara.status.wearDressID;
						loadInfo.costumeLv	= chara.status.wearDressLv;
						loadInfo.positino	= i;
						// When the same character id appears in two slots, only the first slot's
						// request is kept.
						if ( m_requestLoadDic.ContainsKey( loadInfo.charaId ) ) {
							Debug.LogError(string.Empty);
						} else {
							m_requestLoadDic.Add( loadInfo.charaId, loadInfo);
						}
					}
				}
				SetTeamReleaseForceDecide( _teamData );
				// Work is only flagged here; Update calls RefreshAll on the next frame.
				m_doRefresh = true;
			}
		}


		public void SetTeamReleaseForceDecide( TeamData _teamData )
		{
			if ( _teamData != null ) {
				// A team whose releaseFlag is 1 has its TeamRelease buttons forced into the
				// decided state and made untouchable. Any other value resets them to off and
				// touchable. A null team or a missing button list leaves them unchanged.
				bool isRelease = ( _teamData.releaseFlag == 1 ) ? true : false;
				if ( m_btnPartsList != null ) {
					for ( int i = 0; i < m_btnPartsList.Count; ++i ) {
						var btn = m_btnPartsList[i];
						if ( btn.partsType == FrmViewBtnParts.PartsType.TeamRelease ) {
							// 出撃解除
							if ( isRelease ) {
								btn.ForceDecideIdle();
								btn.SetEnableTouch( false );
							} else {
								btn.ForceOffIdle();
								btn.SetEnableTouch( true );
							}
						}
					}
				}
			}
		}



		public void RefreshCurrentTeamParam()
		{
			// Totals are rebuilt from scratch each time. Empty slots (-1) normally find no
			// character and add nothing. With no current team, the totals show as cleared.
			m_totalParam.ClearCharacterStatus();
			var teamData = currentTeamData;
			if ( teamData != null ) {
				for ( int i = 0; i < teamData.GetPositionNum(); ++i ) {
					var charaID = teamData.GetCharacterID( i );
					var charaData = GetCharacterDataByID( charaID );
					if ( charaData != null ) {
						m_totalParam.AddTeamMemberStatus( charaData.status );
					}
				}
			}
			m_totalParam.UpdateDisplay();
		}

		public void RefreshListDispParam( DyConst.ParamDispMode mode )
		{
			// Updates the display mode of every team slot, and of list items only where the item
			// is active; inactive pooled items pick the mode up in OnUpdateCharaItem.
			for ( int i = 0; i < m_teamItem.charaCount; ++i ) {
				var charaPair = m_teamItem.GetCharaBoxPair( i );
				charaPair.charaItem.showMode = mode;
				charaPair.charaItem.UpdateDisplay();
			}
			for ( int i = 0; i < m_charaScroll.GetItemCount(); ++i ) {
				var item = m_charaScroll.GetItem( i );
				if ( item.activeSelf ) {
					var charaPair = item.GetComponent<FrmCharaBoxPair>();
					charaPair.charaItem.showMode = mode;
					charaPair.charaItem.UpdateDisplay();
				}
			}
		}

		/// <summary>
		/// キャラ詳細表示
		/// </summary>
		/// <param name="_baseCharaData"></param>
		public void SelectCharaDetail( CharacterData _baseCharaData )
		{
			// The base character is stored first because both follow-up steps read it through
			// selectCharaID, to play its motion and to mark it in the list.
			m_friendlyLevelBaseCharaData = _baseCharaData;
			SelectCharaInTeamList();
			SelectCharaInCharaList();
		}

		/// <summary>
		/// キャラ入替音声キャラ算出
		/// </summary>
		int CalcPlayVoiceCharaID(TeamData _prev, TeamData _next, bool _force )
		{
			// Returns -1 when no voice should play, including when _next is null.
			var selectedID = -1;
			if ( _next != null ) {
				// A forced call, a first call with no previous team, or a switch to a different
				// team number picks a voice from the whole new team.
				if ( _force ||
					 ( _prev == null ) ||
					 ( ( _prev != null ) && ( _next.no != _prev.no ) ) ) {
					// 初回　or チーム切替
					m_tempIDList.Clear();

					// リーダー優先
					var charaID = _next.GetCharacterID( _next.leaderPosition );
					var charaData = GetCharacterDataByID( charaID );
					if ( ( charaData != null ) &&
						 ( charaData.IsAttendance ) &&
						 ( !charaData.isApraxiaCondition ) ) {
						selectedID = charaData.id;
					} else {
						// 配置優先
						for ( int i = 0; i < _next.GetPositionNum(); ++i ) {
							// Empty slots and ineligible members are left out. For example,
							// eligible ids 4 and 9 give an even chance to each, and no eligible
							// member gives -1.
							var id = _next.GetCharacterID( i );
							if ( id != -1 ) {
								var data = GetCharacterDataByID( id );
								if ( ( data != null ) &&
									 ( data.IsAttendance ) &&
									 ( !data.isApraxiaCondition ) ) {
									m_tempIDList.Add( id );
								}
							}
						}
						if ( 0 < m_tempIDList.Count ) {
							// UnityEngine.Random.Range with int arguments excludes the upper
							// bound, so the index always falls inside the list.
							selectedID = m_tempIDList[ UnityEngine.Random.Range( 0, m_tempIDList.Count ) ];
						}
					}
				} else if ( ( _prev != null ) && ( !_next.Equals( _prev ) ) ) {
					// 差分チェック
					int diffCount = 0;

					// For the same team number, only a change of exactly one slot to a different,
					// non-empty character chooses a voice. Example: [3, 5] becoming [3, 7] picks
					// 7. Swapping to [5, 3] changes two slots and picks nobody. Clearing a slot to
					// -1 is not counted as a change.
					var diffCharaID = -1;
					for ( int i = 0; i < _next.GetPositionNum(); ++i ) {
						var prevCharaID = _prev.GetCharacterID( i );
						var nextCharaID = _next.GetCharacterID( i );
						if ( ( nextCharaID != -1 ) &&
							 ( prevCharaID != nextCharaID ) ) {
							diffCount++;
							diffCharaID = nextCharaID;
						}
					}
					if ( diffCount != 1 ) {
						// 差分が1つ以外は無視
						diffCharaID = -1;
					}
					// The single newly placed character must still pass the same attendance and
					// apraxia checks.
					if ( diffCharaID != -1 ) {
						var charaData = GetCharacterDataByID( diffCharaID );
						if ( ( charaData != null ) &&
							 ( charaData.IsAttendance ) &&
							 ( !charaData.isApraxiaCondition ) ) {
							selectedID = diffCharaID;
						}
					}
				}
			}
			return selectedID;
		}


		/// <summary>
		/// Loads a drop box prefab, anchors it to the top-left with its local position zeroed, and
		/// wires every drag and tap event to this view before passing it to the callback.
		/// </summary>
		IEnumerator CreateDradDropObject( System.Action<DragDropBox> callback )
		{
			DragDropBox ddBox = null;

			yield return StartCoroutine( Co_LoadUIObjectPref(
				UIAssetManager.Type.DragDropBox,
				loadObj => {
					ddBox = loadObj.GetComponent<DragDropBox>();
				}, true ) );

			ddBox.Reset();
			ddBox.rectTransform.anchorMin = new Vector2( 0.0f, 1.0f );
			ddBox.rectTransform.anchorMax = ddBox.rectTransform.anchorMin;
			ddBox.rectTransform.pivot = ddBox.rectTransform.anchorMin;
			ddBox.rectTransform.transform.localPosition = Vector3.zero;

			ddBox.onBeginDrag = OnBeginDrag;
			ddBox.onDrag = OnDrag;
			ddBox.onEndDrag = OnEndDrag;
			ddBox.onDrop = OnDrop;
			ddBox.onTapSelect = OnTapSelect;
			ddBox.onPressSelect = OnPressSelect;

			if ( callback != null ) {
				callback( ddBox );
			}
		}

		/// <summary>
		/// 入替ドラッグ開始処理
		/// </summary>
		/// <param name="id"></param>
		/// <param name="ddBox"></param>
		/// <param name="pointerEventData"></param>
		public void OnBeginDrag( int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData )
		{
            // Drop-box ids encode an area, an area index and a data value. Data values are stored
            // as character id + 1, so subtracting 1 gives back the character id. An empty team
            // slot stores 0, which decodes to -1, so a drag that starts there is ignored.
            var area = FrmConst.GetDragDropArea( ddBox.id );
			int areaIdx = FrmConst.GetDragDropAreaIndex( ddBox.id );
			int idx = FrmConst.GetDragDropDataIndex( ddBox.id );
			idx--;

			if ( 0 <= idx ) {
				m_dragObjArea = area;
				m_dragObjID = ddBox.id;

				if ( (m_dragObjArea == FrmConst.DragDropArea.Character) || (m_dragObjArea == FrmConst.DragDropArea.Team) ) {
					int baseCharaIdx = idx;
					m_draggingObj.gameObject.SetActive( true );
					// For list and team drags, the decoded value is used directly as a character
					// id to fill the floating item. The remove area appears only when a team
					// member is dragged.
					m_draggingObj.charaData = GetCharacterDataByID( baseCharaIdx ).status;
					m_draggingObj.UpdateDisp();
					if ( m_removeArea != null ) {
						m_removeArea.gameObject.SetActive( area == FrmConst.DragDropArea.Team );
					}
				} else if ( m_dragObjArea == FrmConst.DragDropArea.LeaderMark ) {
					// The leader mark is moved under the layout root so it can follow the pointer,
					// and its raycasts are turned off so drops reach the slot underneath.
					DyUtility.SetParent( layoutRuntime.transform, m_leaderItem.rectTransform, false );
					DyUtility.SetEnableRaycastInChildrenGraphic( m_leaderItem.transform, false );
				} else {
					// nothing.
				}
			}

			// The owner is told a drag began even when the drag itself was ignored.
			if ( onCallbackBeginDrag != null ) {
				onCallbackBeginDrag();
			}
		}
		/// <summary>
		/// 入替ドラッグ中処理
		/// </summary>
		/// <param name="id"></param>
		/// <param name="ddBox"></param>
		/// <param name="pointerEventData"></param>
		public void OnDrag( int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData )
		{
			// Also returns when OnBeginDrag ignored the drag, because m_dragObjID then keeps its
			// reset value of -1.
			if ( m_dragObjID <= 0 ) {
				return;
			}

			var localPos = Vector2.zero;
			// The pointer is converted into the root canvas's local space using the UI camera, and
			// that point is used as the floating object's local position.
			UnityEngine.RectTransformUtility.ScreenPointToLocalPointInRectangle( rootCanvas.GetComponent<RectTransform>(),
																				 pointerEventData.position, m_uiCamera, out localPos );
			if ( ( m_dragObjArea == FrmConst.DragDropArea.Character ) ||
				 ( m_dragObjArea == FrmConst.DragDropArea.Team ) ) {
				RectTransform dragObjRT = m_draggingObj.transform as RectTransform;
				m_draggingObj.transform.localPosition = localPos;
			} else if ( m_dragObjArea == FrmConst.DragDropArea.LeaderMark ) {
				// The leader mark is raised by half its height so it sits above the pointer rather
				// than centred on it.
				localPos.y += ( m_leaderItem.size.y * 0.5f );
				m_leaderItem.transform.localPosition = localPos;
			} else {
				// nothing
			}
		}
		/// <summary>
		/// 入替ドラッグ終了処理
		/// </summary>
		/// <param name="id"></param>
		/// <param name="ddBox"></param>
		/// <param name="pointerEventData"></param>
		public void OnEndDrag( int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData )
		{
			// Whether or not a drop target was hit, the floating objects are hidden and the drag
			// state is reset to no drag, in the Character area.
			if ( m_dragObjID <= 0 ) {
				return;
			}

			if ( ( m_dragObjArea == FrmConst.DragDropArea.Character ) ||
				 ( m_dragObjArea == FrmConst.DragDropArea.Team ) ) {
				m_draggingObj.gameObject.SetActive( false );
				if ( m_removeArea != null ) {
					m_removeArea.gameObject.SetActive( false );
				}
			} else if ( m_dragObjArea == FrmConst.DragDropArea.LeaderMark ) {
				// Redrawing the leader mark returns it to the current leader's slot, which undoes
				// a drag that did not end on a valid target.
				RefreshLeaderMark();
				DyUtility.SetEnableRaycastInChildrenGraphic( m_leaderItem.transform, true );
			} else {
				// nothing
			}
			m_dragObjID = -1;
			m_dragObjArea = FrmConst.DragDropArea.Character;
		}
		/// <summary>
		/// 入替ドロップ終了処理
		/// </summary>
		/// <param name="id"></param>
		/// <param name="ddBox"></param>
		/// <param name="pointerEventData"></param>
		public void OnDrop( int id, DragDropBox ddBox, UnityEngine.EventSystems.PointerEventData pointerEventData )
		{
			// The id parameter is that of the box dropped onto, while m_dragObjID still holds the
			// source box from OnBeginDrag.
			if ( m_dragObjID <= 0 ) {
				return;
			}

			if ( ( m_dragObjArea == FrmConst.DragDropArea.Character ) ||
				 ( m_dragObjArea == FrmConst.DragDropArea.Team ) ) {
				// ドラッグを発生させた側
				var fromArea = FrmConst.GetDragDropArea( m_dragObjID );
				int fromAreaIdx = FrmConst.GetDragDropAreaIndex( m_dragObjID );
				int fromDataIdx = FrmConst.GetDragDropDataIndex( m_dragObjID );
				fromDataIdx--;

				// ドロップした側
				var toArea = FrmConst.GetDragDropArea( id );
				int toAreaIdx = FrmConst.GetDragDropAreaIndex( id );
				int toDataIdx = FrmConst.GetDragDropDataIndex( id );
				toDataIdx--;

				// Dropping a character onto itself, or moving from the list to the list, changes
				// nothing.
				if ( fromDataIdx == toDataIdx ) {
					// do nothing
				} else if ( ( fromArea == FrmConst.DragDropArea.Character ) &&
							( toArea == FrmConst.DragDropArea.Character ) ) {
					// do nothing
				} else {
					var teamData = currentTeamData;
					if ( teamData != null ) {
						// Team to team, team to remove area, and list to team each become an
						// EditData for the owner. The EditData carries the team number, the area
						// index of each end in fromPos and toPos, and the decoded character id of
						// each end.
						if ( ( fromArea == FrmConst.DragDropArea.Team ) &&
							 ( toArea == FrmConst.DragDropArea.Team ) ) {
							// Teamリストからのドラッグ & ドロップ(チーム編成 => チーム編成)
							if ( onCallbackEditTeamToTeam != null ) {
								var data = new FormationBase.EditData();
								data.teamNo = teamData.no;
								data.fromPos = fromAreaIdx;
								data.fromCharaID = fromDataIdx;
								data.toPos = toAreaIdx;
								data.toCharaID = toDataIdx;
								onCallbackEditTeamToTeam( data );
							}
						} else if ( ( fromArea == FrmConst.DragDropArea.Team ) &&
									( toArea == FrmConst.DragDropArea.RemoveArea ) ) {
							// Teamリストからのドラッグ & ドロップ(解除エリア)
							if ( onCallbackEditTeamToRemove != null ) {
								var data = new FormationBase.EditData();
								data.teamNo = teamData.no;
								data.fromPos = fromAreaIdx;
								data.fromCharaID = fromDataIdx;
								data.toPos = toAreaIdx;
								data.toCharaID = toDataIdx;
								onCallbackEditTeamToRemove( data );
							}
						} else if ( ( fromArea == FrmConst.DragDropArea.Character ) &&
									( toArea == FrmConst.DragDropArea.Team ) ) {
							// キャラリストからドラッグ & ドロップ(キャラ一覧 => チーム編成, 対象のキャラ) 
							if ( onCallbackEditListToTeam != null ) {
								var data = new FormationBase.EditData();
								data.teamNo = teamData.no;
								data.fromPos = fromAreaIdx;
								data.fromCharaID = fromDataIdx;
								data.toPos = toAreaIdx;
								data.toCharaID = toDataIdx;
								onCallbackEditListToTeam( data );
							}
						} else {
							// nothing.
						}
					}
				}

				// The floating item and the remove area are hidden once the drop has been handled.
				m_draggingObj.gameObject.SetActive( false );
				if ( m_removeArea != null ) {
					m_removeArea.gameObject.SetActive( false );
				}
			} else if ( m_dragObjArea == FrmConst.DragDropArea.LeaderMark ) {
				// The mark snaps back to the current leader. The owner decides whether the leader
				// actually changes after receiving the EditData.
				RefreshLeaderMark();

				// ドロップした側
				var toArea = FrmConst.GetDragDropArea( ddBox.id );
				int toAreaIdx = FrmConst.GetDragDropAreaIndex( ddBox.id );
				int toDataIdx = FrmConst.GetDragDropDataIndex( ddBox.id );
				toDataIdx--;

				if ( toArea == FrmConst.DragDropArea.Team ) {
					// リーダー移動
					if ( onCallbackEditLeader != null ) {
						var teamData = currentTeamData;
						if ( teamData != null ) {
							var data = new FormationBase.EditData();
							data.teamNo = teamData.no;
							data.toPos = toAreaIdx;
							onCallbackEditLeader( data );
						}
					}
				}
				DyUtility.SetEnableRaycastInChildrenGraphic( m_leaderItem.transform, true );
			} else {
				// nothing
			}
			// The state is reset here as well as in OnEndDrag, so a late end event after the drop
			// finds no active drag.
			m_dragObjID = -1;
			m_dragObjArea = FrmConst.DragDropArea.Character;
		}
		/// <summary>
		/// 入替タップ選択処理
		/// </summary>
		/// <param name="id"></param>
		/// <param name="ddBox"></param>
		public void OnTapSelect( int id, DragDropBox ddBox )
		{
			var area = FrmConst.GetDragDropArea( ddBox.id );
			int areaIdx = FrmConst.GetDragDropAreaIndex( ddBox.id );
			int idx = FrmConst.GetDragDropDataIndex( ddBox.id );
			idx--;

			// Empty slots (data 0) and boxes with no character data cannot open the detail view.
			// Otherwise the decoded character id is passed on.
			if ( idx < 0 ) {
				return;
			}

			if ( ( area == FrmConst.DragDropArea.Character ) ||
				 ( area == FrmConst.DragDropArea.Team ) ) {
				// 選択専用処理
				if ( onClickDetail != null ) {
					onClickDetail( idx );
				}
			}
		}
		/// <summary>
		/// 入替長押し選択処理
		/// </summary>
		/// <param name="id"></param>
		/// <param name="ddBox"></param>
		public void OnPressSelect( int id, DragDropBox ddBox )
		{
		}


		//--------------------------------------------------------
		// common button callback

		public void OnClick_Auto()
		{
			if ( onClickAuto != null ) {
				onClickAuto();
			}
		}

		public void OnClick_Decide()
		{
			if ( onClickDecide != null ) {
				onClickDecide();
			}
		}

		public void OnClick_CureChara( int _id )
		{
			if ( onClickCure != null ) {
				onClickCure( _id );
			}
		}

		public void OnClick_CureTeam()
		{
			if ( onClickCureTeam != null ) {
				onClickCureTeam();
			}
		}


		//--------------------------------------------------------
		// auto sort & filter & order button

		public void OnClick_FilterSort( DataConst.SortKey _sortKey, DataConst.SortOrder _sortOrder )
		{
			if ( onClickFilterSort != null ) {
				onClickFilterSort();
			}
		}

		public void OnClick_Home()
		{
			if ( onClickHome != null ) {
				onClickHome();
			}
		}

		public void OnClick_Back()
		{
			if ( onClickBack != null ) {
				onClickBack();
			}
		}

		public void OnClick_TeamEdit()
		{
			if ( onClickTeamEdit != null ) {
				// Reads currentTeamData.no, so a current team must exist when an edit or release
				// button is pressed.
				onClickTeamEdit( currentTeamData.no );
			}
		}

		public void OnClick_TeamRelease()
		{
			if ( onClickTeamRelease != null ) {
				onClickTeamRelease( currentTeamData.no );
			}
		}

		//--------------------------------------------------------
		// chardata list

		public int characterCount()
		{
			return m_charaDataList.Count;
		}

		public CharacterData GetCharacterDataByIndex( int index )
		{
			// Returns null for an index outside the list rather than throwing.
			if ( m_charaDataList != null ) {
				if ( ( 0 <= index ) && ( index < m_charaDataList.Count ) ) {
					return m_charaDataList[index];
				}
			}
			return null;
		}

		public CharacterData GetCharacterDataByID( int id )
		{
			if ( m_charaDataList != null ) {
				// Linear search that returns the first character with a matching id, or null.
				// Passing -1 for an empty slot normally returns null.
				for ( int i = 0; i < m_charaDataList.Count; ++i ) {
					if ( m_charaDataList[i].id == id ) {
						return m_charaDataList[i];
					}
				}
			}
			return null;
		}


		void ResetCharaList()
		{

			// Collapses the scroll content to zero size, scrolls back to the start and hides every
			// pooled item, so nothing shows until RebuildCharacter sets a size.
			m_charaScroll.UpdateContentSize( new Vector2( 0.0f, 0.0f ) );
			m_charaScroll.ResetPosition();

			for ( int i = 0; i < m_charaScroll.GetItemCount(); ++i ) {
				var item = m_charaScroll.GetItem( i );
				item.SetActive( false );
			}
			RefreshCharaArrowButton( false, false );
		}

		public void RefreshCharaUI()
		{
			var teamData = currentTeamData;
			for ( int i = 0; i < m_charaScroll.GetItemCount(); ++i ) {
				var item = m_charaScroll.GetItem( i );
				// Redraws only active pooled items in place, without moving the scroll. Each
				// item's id is looked up in the full list, and leader and sortie flags are
				// recomputed from the current team.
				if ( item.activeSelf ) {
					var charaPair = item.GetComponent<FrmCharaBoxPair>();
					var charaData = GetCharacterDataByID( charaPair.charaItem.charaID );
					if ( charaData != null ) {
						bool isLeader = false;
						bool isSortie = false;
						if ( teamData != null ) {
							for ( int j = 0; j < teamData.GetPositionNum(); ++j ) {
								if ( teamData.GetCharacterID( j ) == charaData.id ) {
									isLeader = ( teamData.leaderPosition == j );
									isSortie = true;
									break;
								}
							}
						}
						charaPair.gameObject.SetActive( true );
						charaPair.charaItem.isLeader = isLeader;
						charaPair.charaItem.showMode = m_paramSwitchButton.currentParam;
						charaPair.charaItem.eventID = Database.Instance.school.joinOpenEventData.EventID;
						charaPair.charaItem.characterData = charaData;
						charaPair.charaItem.selectType = CmnCharaItem.SelectType.None;
						// The selected character is highlighted and made untouchable, while all
						// other items stay touchable.
						if ( charaData.id == selectCharaID ) {
							charaPair.charaItem.selectType = CmnCharaItem.SelectType.Select;
						}
						charaPair.charaItem.isSortie = isSortie;
						charaPair.charaItem.SetEnableTouch( charaPair.charaItem.selectType == CmnCharaItem.SelectType.None );

						//パーティ編集機能復活対応
						charaPair.dragDropBox.isLockDrag = isSortie;
						// Characters already in the team cannot be dragged from the list. The
						// drop-box id is rebuilt as (Character, item index, id + 1).
						charaPair.dragDropBox.id = FrmConst.GetDragDropAreaID( FrmConst.DragDropArea.Character, i, charaData.id + 1 );
						charaPair.charaItem.UpdateDisplay();
					}
				}
			}
		}

		/// <summary>
		/// リスト再描画リクエスト
		/// </summary>
		public void RebuildCharacter()
		{
			StartCoroutine( Co_RebuildCharacter() );
		}

		/// <summary>
		/// リスト再描画
		/// </summary>
		IEnumerator Co_RebuildCharacter()
		{
			// The content width is the item width times the number of shown characters; for
			// example, 120 × 30 gives 3600. The arrow buttons are hidden.
			m_isRefreshing = true;
			m_charaScroll.ResetPosition();

			var size = m_charaScroll.GetItemSize();
			size.x = size.x * m_appliedCharaDataList.Count;
			m_charaScroll.UpdateContentSize( size );

			m_filterSortBtn.SetupKey( currentSortKey, currentSortOrder );

			RefreshCharaArrowButton( false, false );

			m_isRefreshing = false;

			yield break;
		}

		void RefreshCharaArrowButton( bool _isEnablePrev, bool _isEnableNext )
		{
			// Applies visibility to every CharaLeftArrow and CharaRightArrow part in the list.
			for ( int i = 0; i < m_btnPartsList.Count; ++i ) {
				var btn = m_btnPartsList[i];
				if ( btn.partsType == FrmViewBtnParts.PartsType.CharaLeftArrow ) {
					btn.SetVisible( _isEnablePrev );
				} else if ( btn.partsType == FrmViewBtnParts.PartsType.CharaRightArrow ) {
					btn.SetVisible( _isEnableNext );
				}
			}
		}

		void SelectCharaInCharaList()
		{
			// scrollはリロードする必要がない為表示更新のみ行う
			RefreshCharaUI();
		}

		/// <summary>
		/// キャラアイテム表示処理
		/// </summary>
		/// <param name="id"></param>
		/// <param name="dataIndex"></param>
		/// <param name="go"></param>
		public void OnUpdateCharaItem( int id, int dataIndex, GameObject go )
		{
			// The scroll calls this to fill a pooled item. An item whose data index falls outside
			// the shown list is deactivated, and nothing else is done to it.
			go.SetActive( ( m_appliedCharaDataList != null ) &&
			  ( ( 0 <= dataIndex ) && ( dataIndex < m_appliedCharaDataList.Count ) ) );

			if ( go.activeSelf ) {
				var teamData = currentTeamData;

				var charaData = m_appliedCharaDataList[dataIndex];
				var charaPair = go.GetComponent<FrmCharaBoxPair>();

				bool isLeader = false;
				bool isSortie = false;
				if ( teamData != null ) {
					for ( int i = 0; i < teamData.GetPositionNum(); ++i ) {
						if ( teamData.GetCharacterID( i ) == charaData.id ) {
							isLeader = ( teamData.leaderPosition == i );
							isSortie = true;
							break;
						}
					}
				}

				charaPair.gameObject.SetActive( true );
				// Menu formation and dungeon formation give list items different use types.
				charaPair.charaItem.useType = m_isMenuFormation ? CmnCharaListItem.UseType.Other : CmnCharaListItem.UseType.Dy_Decide;
				charaPair.charaItem.showMode = m_paramSwitchButton.currentParam;
				charaPair.charaItem.isLeader = isLeader;
				charaPair.charaItem.eventID = Database.Instance.school.joinOpenEventData.EventID;
				charaPair.charaItem.characterData = charaData;
				charaPair.charaItem.onClickCure = OnClick_CureChara;
				charaPair.charaItem.selectType = CmnCharaItem.SelectType.None;
				if ( charaData.id == selectCharaID ) {
					charaPair.charaItem.selectType = CmnCharaItem.SelectType.Select;
				}
				charaPair.charaItem.SetEnableTouch( charaPair.charaItem.selectType == CmnCharaItem.SelectType.None );
				charaPair.charaItem.isSortie = isSortie;

				charaPair.dragDropBox.isLockDrag = isSortie;
				// The id uses the data index in the shown list and stores id + 1, so that 0 can
				// mean an empty slot, and every drag and tap event is rewired to this view.
				charaPair.dragDropBox.id = FrmConst.GetDragDropAreaID( FrmConst.DragDropArea.Character, dataIndex, charaData.id + 1 );
				charaPair.dragDropBox.onBeginDrag = OnBeginDrag;
				charaPair.dragDropBox.onDrag = OnDrag;
				charaPair.dragDropBox.onEndDrag = OnEndDrag;
				charaPair.dragDropBox.onDrop = OnDrop;
				charaPair.dragDropBox.onTapSelect = OnTapSelect;
				charaPair.dragDropBox.onPressSelect = OnPressSelect;

				charaPair.charaItem.UpdateDisplay();
			}
		}

		/// <summary>
		/// キャラリストでステップが移った時の処理
		/// </summary>
		public void OnCharaPageStepOver( int prev, int next )
		{
			Debug.Log( "on step over character list. prev = " + prev + ", next = " + next );
		}

		public void OnClick_CharaLeftArrow()
		{
			if ( onClickCharaLeftArrow != null ) {
				onClickCharaLeftArrow();
			}
		}

		public void OnClick_CharaRightArrow()
		{
			if ( onClickCharaRightArrow != null ) {
				onClickCharaRightArrow();
			}
		}


		//--------------------------------------------------------
		// teamdata list

		public int currentTeamIdx {
			get { return m_currentTeamIdx; }
		}

		public int currentTeamNo {
			get { return m_currentTeamNo; }
		}

		public int teamCount {
			get { return m_teamDataList.Count; }
		}

		public TeamData GetTeamDataByIndex( int idx )
		{
			if ( m_teamDataList != null ) {
				if ( ( 0 <= idx ) && ( idx < m_teamDataList.Count ) ) {
					return m_teamDataList[idx];
				}
			}
			return null;
		}

		public TeamData GetTeamDataByNo( int no )
		{
			if ( m_teamDataList != null ) {
				// Returns the first team with a matching number, or null; currentTeamData depends
				// on this lookup.
				for ( int i = 0; i < m_teamDataList.Count; ++i ) {
					if ( m_teamDataList[i].no == no ) {
						return m_teamDataList[i];
					}
				}
			}
			return null;
		}

		public TeamData currentTeamData {
			get { return GetTeamDataByNo( m_currentTeamNo ); }
		}



		void ResetTeamList()
		{
			for ( int i = 0; i < m_teamItem.charaCount; ++i ) {
				var charaPair = m_teamItem.GetCharaBoxPair( i );
				// Marks every slot empty, re-syncs the page light and arrows, and forgets all
				// requested and loaded models, so the next refresh reloads everything.
				charaPair.isEmpty = true;
			}
			m_pageTeamLight.SetPage( m_currentTeamIdx );
			RefreshTeamArrowButton( 0 < m_currentTeamIdx, m_currentTeamIdx < m_teamDataList.Count - 1 );

			m_requestLoadDic.Clear();
			m_loadedLoadDic.Clear();
		}

		/// <summary>
		/// チーム再描画
		/// </summary>
		public void RebuildTeam()
		{
			// Starts from the team index stored in the school database when the database exists,
			// and from index 0 otherwise.
			if ( Database.Instance != null ) {
				var sdb = Database.Instance.school;
				RebuildTeam( sdb.teamIndex );
			} else {
				RebuildTeam( 0 );
			}
		}
		public void RebuildTeam( int _index )
		{
			StartCoroutine( Co_RebuildTeam( _index ) );
		}

		IEnumerator Co_RebuildTeam( int _index )
		{
			m_isRefreshing = true;

			// An index with no team falls back to index 0 and team number 0, which normally leaves
			// currentTeamData null. Arrows are then shown by position; for example, with 3 teams
			// at index 2, only the left arrow appears.
			m_currentTeamIdx = 0;
			m_currentTeamNo = 0;
			var teamData = GetTeamDataByIndex( _index );
			if ( teamData != null ) {
				m_currentTeamIdx = _index;
				m_currentTeamNo = teamData.no;
			}
			RefreshTeamUI();
			m_pageTeamLight.SetPageMax( m_teamDataList.Count );
			m_pageTeamLight.SetPage( m_currentTeamIdx );
			RefreshTeamArrowButton( 0 < m_currentTeamIdx, m_currentTeamIdx < m_teamDataList.Count - 1 );

			m_isRefreshing = false;

			yield break;
		}

		public void RefreshTeamUI()
		{
			var teamData = currentTeamData;
			if ( teamData != null ) {
				for ( int i = 0; i < m_teamItem.charaCount; ++i ) {
					var charaPair = m_teamItem.GetCharaBoxPair( i );

					// Each slot is first reset to an empty, non-leader state, so a slot left empty
					// shows no leftovers from the previous team.
					charaPair.charaItem.isLeader = false;
					charaPair.charaItem.showMode = m_paramSwitchButton.currentParam;
					charaPair.charaItem.friendshipBaseCharacterData = null;
					charaPair.charaItem.eventID = -1;
					charaPair.charaItem.charaData = null;
					charaPair.charaItem.isGrayOut = false;

					// The slot's area index is taken from its existing drop id and kept when the
					// id is re-encoded below.
					var idx = FrmConst.GetDragDropAreaIndex( charaPair.dragDropID );
					var charaID = teamData.GetCharacterID( i );
					if ( charaID != -1 ) {
						var charaData = GetCharacterDataByID( charaID );
						charaPair.isEmpty = false;
						charaPair.charaItem.isLeader = ( teamData.leaderPosition == i );
						charaPair.charaItem.showMode = m_paramSwitchButton.currentParam;
						charaPair.charaItem.friendshipBaseCharacterData = m_friendlyLevelBaseCharaData;
						charaPair.charaItem.eventID = Database.Instance.school.joinOpenEventData.EventID;
						charaPair.charaItem.charaData = charaData;
						bool isEnable = false;
						if ( charaData != null ) {
							isEnable = !charaData.isApraxiaCondition && charaData.IsAttendance;
						}
						charaPair.charaItem.isGrayOut = !isEnable;
						charaPair.charaItem.UpdateDisplay();
						// An occupied slot stores id + 1 and allows dragging. A slot whose
						// character is missing, not attending or in apraxia condition is greyed
						// out.
						charaPair.dragDropID = FrmConst.GetDragDropAreaID( FrmConst.DragDropArea.Team, idx, charaData.id + 1 );
						charaPair.isLockDrag = false;
					} else {
						charaPair.isEmpty = true;
						// An empty slot stores 0 and is drag-locked, so drags and taps on it
						// decode to -1 and are ignored.
						charaPair.dragDropID = FrmConst.GetDragDropAreaID( FrmConst.DragDropArea.Team, idx, 0 );
						charaPair.isLockDrag = true;
					}
					charaPair.charaItem.onClickCure = OnClick_CureChara;

					// All slot events are rewired on each redraw. The leader mark and friendship
					// display are then refreshed even when there is no current team.
					charaPair.onBeginDrag = OnBeginDrag;
					charaPair.onDrag = OnDrag;
					charaPair.onEndDrag = OnEndDrag;
					charaPair.onDrop = OnDrop;
					charaPair.onTapSelect = OnTapSelect;
					charaPair.onPressSelect = OnPressSelect;
				}
				m_teamInfo.teamData = teamData;
				m_teamInfo.UpdateDisplay();
			}
			RefreshLeaderMark();
			RefreshTeamFriendlyLevel();
		}

		// リーダーマーク更新
		void RefreshLeaderMark()
		{
			// The mark is detached and hidden first, then attached to the slot flagged as leader.
			// If no slot is flagged, it stays hidden.
			m_leaderItem.transform.SetParent( null, false );
			m_leaderItem.gameObject.SetActive( false );

			var teamData = currentTeamData;
			if ( teamData != null ) {
				for ( int i = 0; i < m_teamItem.charaCount; ++i ) {
					var charaPair = m_teamItem.GetCharaBoxPair( i );
					if ( charaPair.charaItem.isLeader ) {
						DyUtility.SetParent( charaPair.charaItem.attachLeaderMark,
											 charaPair.charaItem.attachLeaderMarkAbs, m_leaderItem.transform, false );
						m_leaderItem.rectTransform.anchoredPosition = Vector2.zero;
						m_leaderItem.gameObject.SetActive( true );
					}
				}
			}
		}

		void RefreshTeamFriendlyLevel()
		{
			for ( int i = 0; i < m_teamItem.charaCount; ++i ) {
				var charaPair = m_teamItem.GetCharaBoxPair( i );
				charaPair.charaItem.friendshipBaseCharacterData = m_friendlyLevelBaseCharaData;
				charaPair.charaItem.UpdateDisplay();
			}
		}

		void SelectCharaInTeamList()
		{
			// Plays the motion set for the selected character's slot, then redraws the slots with
			// the new friendship base. This needs a current team.
			int index = currentTeamData.GetPositionForCharacterID( selectCharaID );
			PlayModelSelectAnim( selectCharaID, currentTeamData.GetMotionID( index ) );

			// リスト表示更新
			for ( int i = 0; i < m_teamItem.charaCount; ++i ) {
				var charaPair = m_teamItem.GetCharaBoxPair( i );
				charaPair.charaItem.friendshipBaseCharacterData = m_friendlyLevelBaseCharaData;
				charaPair.charaItem.UpdateDisplay();
			}
		}

		void RefreshTeamArrowButton( bool _isEnablePrev, bool _isEnableNext )
		{
			// Sets the visibility of every TeamLeftArrow and TeamRightArrow part.
			for ( int i = 0; i < m_btnPartsList.Count; ++i ) {
				var btn = m_btnPartsList[i];
				if ( btn.partsType == FrmViewBtnParts.PartsType.TeamLeftArrow ) {
					btn.SetVisible( _isEnablePrev );
				} else if ( btn.partsType == FrmViewBtnParts.PartsType.TeamRightArrow ) {
					btn.SetVisible( _isEnableNext );
				}
			}
		}

		/// <summary>
		/// チームページでステップが移った時の処理
		/// </summary>
		public void OnTeamPageStepOver( int prev, int next )
		{
			// Unlike the arrow handlers, this sets the new index and number before calling
			// RefreshTeam. RefreshTeam therefore sees no team change and keeps m_loadedLoadDic.
			// Nothing happens when either page index has no team.
			Debug.Log( "on step over team list. prev = " + prev + ", next = " + next );
			var teamData = GetTeamDataByIndex( prev );
			var nextTeamData = GetTeamDataByIndex( next );
			if ( ( teamData != null ) &&
				 ( nextTeamData != null ) ) {
				m_currentTeamIdx = next;
				m_currentTeamNo = nextTeamData.no;
				RefreshTeam( currentTeamData);
			}
		}
		public void OnClick_TeamLeftArrow()
		{
			// Clamped at 0, so at the first team nothing changes, but the owner callback still
			// fires.
			int nextPage = m_currentTeamIdx - 1;
			if ( nextPage < 0 ) {
				nextPage = 0;
			}
			if ( nextPage != m_currentTeamIdx ) {
				var teamData = GetTeamDataByIndex( m_currentTeamIdx );
				var nextTeamData = GetTeamDataByIndex( nextPage );
				if ( ( teamData != null ) && ( nextTeamData != null ) ) {
					m_pageTeamLight.SetPage( nextPage );
					RefreshTeamArrowButton( 0 < nextPage, nextPage < m_teamDataList.Count - 1 );

					// RefreshTeam runs before m_currentTeamNo changes, so it detects the team
					// switch, clears the loaded models and picks a voice from the whole new team.
					RefreshTeam( nextTeamData, false );
					m_currentTeamIdx = nextPage;
					m_currentTeamNo = nextTeamData.no;
				}
			}

			if ( onClickTeamLeftArrow != null ) {
				onClickTeamLeftArrow();
			}
		}

		public void OnClick_TeamRightArrow()
		{
			// Clamped to the last index; for example, with 4 teams at index 3, nothing changes.
			// With no teams, the target is -1, which finds no team.
			int nextPage = m_currentTeamIdx + 1;
			if ( m_teamDataList.Count <= nextPage ) {
				nextPage = m_teamDataList.Count - 1;
			}
			if ( nextPage != m_currentTeamIdx ) {
				var teamData = GetTeamDataByIndex( m_currentTeamIdx );
				var nextTeamData = GetTeamDataByIndex( nextPage );
				if ( ( teamData != null ) && ( nextTeamData != null ) ) {
					m_pageTeamLight.SetPage( nextPage );
					RefreshTeamArrowButton( 0 < nextPage, nextPage < m_teamDataList.Count - 1 );

					RefreshTeam( nextTeamData, false );
					m_currentTeamIdx = nextPage;
					m_currentTeamNo = nextTeamData.no;
				}
			}

			if ( onClickTeamRightArrow != null ) {
				onClickTeamRightArrow();
			}
		}


		//--------------------------------------------------------
		//--------------------------------------------------------
		// parameter show/hide button callback

		public void OnClick_ParamSwitch( DyConst.ParamDispMode _mode )
		{
			RefreshListDispParam( _mode );
		}


		//--------------------------------------------------------
		// restart

		public override IEnumerator Co_Restart()
		{
			// Setup order matters. Co_SetupTeam must finish before Co_SetupRenderingData, which
			// sizes textures from team slot 0, and the leader item and drag objects must exist
			// before any redraw uses them.
			AddRefreshCount();

			yield return StartCoroutine( m_charaScroll.Co_Initialize() );

			// first data reset.
			yield return StartCoroutine( Co_SetupCommonButton() );
			// Each prefab is loaded by its own coroutine, and the next one starts only after the
			// previous one has finished.
			yield return StartCoroutine( Co_SetupLeaderItem() );
			yield return StartCoroutine( Co_SetupDragObj() );
			yield return StartCoroutine( Co_SetupRemoveArea() );
			yield return StartCoroutine( Co_SetupTeam() );
			yield return StartCoroutine( Co_SetupRenderingData() );
			yield return StartCoroutine( Co_SetupCharaStatusPopup() );
			yield return StartCoroutine( Co_SetupEffectInfo() );

			// field data reset.
			m_friendlyLevelBaseCharaData = null;

			// chara list.
			ResetCharaList();

			// team list.
			ResetTeamList();

			// total param.
			m_totalParam.ClearCharacterStatus();
			m_totalParam.partnerData = null;
			m_totalParam.UpdateDisplay();

			// team param.
			m_teamInfo.teamData = null;
			m_teamInfo.UpdateDisplay();

			// flag.
			m_isSearchFormation = false;

			SetEnableHome( false );
			SetEnableBack( false );

			//編成メニュー時
			var isEditEnabled = false;
			// The TeamEdit and TeamRelease buttons are shown only in menu formation and hidden
			// otherwise.
			if (m_isMenuFormation)
			{
				//許可
				isEditEnabled = true;
			}

			if (m_btnPartsList != null)
			{
				for (int i = 0; i < m_btnPartsList.Count; ++i)
				{
					var btn = m_btnPartsList[i];
					if (btn.partsType != FrmViewBtnParts.PartsType.TeamEdit &&
						btn.partsType != FrmViewBtnParts.PartsType.TeamRelease) 
					{
						continue;
					}
					btn.SetVisible(isEditEnabled);
				}
			}

			SubRefreshCount();
		}

		//--------------------------------------------------------
		//--------------------------------------------------------
		// clear

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

            // Refresh coroutines are stopped before anything is freed, so a running refresh cannot
            // touch destroyed cameras or slots. The load maps are cleared as well.
            ForceKillLoadModelTask();

            m_requestLoadDic.Clear();
			m_loadedLoadDic.Clear();

            yield return StartCoroutine( m_charaScroll.Co_Clear() );

			if ( m_leaderArea != null ) {
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.DragDropBox, m_leaderArea.gameObject ) );
				m_leaderArea = null;
			}
			if ( m_leaderItem != null ) {
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.FrmLeaderButtonItem, m_leaderItem.gameObject ) );
				m_leaderItem = null;
			}
			if ( m_draggingObj != null ) {
				//再度押す対策 (キャラ押下での入替対応)
				var tapbtns = m_draggingObj.GetComponentsInChildren<NotifyButton>( true );
				// Raycast targets that Co_SetupDragObj switched off are switched back on before
				// the item is freed.
				for ( int ix = 0; ix < tapbtns.Length ; ix++ )
				{
					LayoutUGUIUtility.SetImageRaycastTarget( tapbtns [ix].gameObject, true );
				}
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnCharaItem, m_draggingObj.gameObject ) );
				m_draggingObj = null;
			}
			if ( m_removeArea != null ) {
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.DragDropBox, m_removeArea.gameObject ) );
				m_removeArea = null;
			}
			if ( m_teamItem != null ) {
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.FrmTeamGroupItem, m_teamItem.gameObject ) );
				m_teamItem = null;
			}
			// Each camera is detached from its render texture before the camera is freed, and the
			// textures are destroyed after that.
			if ( m_modelCameraList != null ) {
				for ( int i = 0; i < m_modelCameraList.Count; ++i ) {
					m_modelCameraList[i].targetTexture = null;
					m_modelCameraList[i].gameObject.SetActive(false);
					yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.MenuModelCamera, m_modelCameraList[i].gameObject ) );
				}
				m_modelCameraList.Clear();
				m_modelCameraList = null;
			}

			if ( m_modelRenderTextureList != null ) {
				for ( int i = 0; i < m_modelRenderTextureList.Count; ++i ) {
					GameObject.Destroy( m_modelRenderTextureList[i] );
				}
				m_modelRenderTextureList.Clear();
				m_modelRenderTextureList = null;
			}

			// The status popup is freed here, so a popup opened from this screen does not stay
			// behind after the screen is cleared.
			if ( m_charaStatusPopup != null ) {
				//遷移先のポップアップが残ることがあったので更新したときに消すように変更
				yield return StartCoroutine( Co_FreePrefab( UIAssetManager.Type.CmnCharaStatusWindow, m_charaStatusPopup.gameObject ) );
				m_charaStatusPopup = null;
			}
			// Waits until the effect panel has finished its own clearing before the clear counts
			// as done.
			if ( m_effectInfo != null ) {
				m_effectInfo.Clear();

				while ( m_effectInfo.doRefreshing ) {
					yield return null;
				}
			}

			SubRefreshCount();
		}


		public void ForceKillLoadModelTask()
		{
			// Clearing the flag stops Update from starting a refresh that was already pending.
			m_doRefresh = false;
			if ( m_workAllRefresh != null ) {
				StopCoroutine( m_workAllRefresh );
				m_workAllRefresh = null;
			}
			if ( m_workRefreshUI != null ) {
				StopCoroutine( m_workRefreshUI );
				m_workRefreshUI = null;
			}
			if ( m_workRefreshModel != null ) {
				StopCoroutine( m_workRefreshModel );
				m_workRefreshModel = null;
			}
		}


		IEnumerator Co_SetupCommonButton()
		{
			// Wires the filter-sort and parameter-switch buttons to this view's handlers and
			// builds the parameter list.
			m_filterSortBtn.onClick = OnClick_FilterSort;
			m_paramSwitchButton.SetupCharaParameterList();
			m_paramSwitchButton.onClick = OnClick_ParamSwitch;

			yield break;
		}

		IEnumerator Co_SetupLeaderItem()
		{
			// Loads the leader item, wraps it in a new drop box, and hides it until
			// RefreshLeaderMark places it on a leader slot.
			yield return StartCoroutine( Co_LoadUIObjectPref(
				UIAssetManager.Type.FrmLeaderButtonItem,
				( loadObj ) => {
					m_leaderItem = loadObj.GetComponent<FrmLeaderButtonItem>();
				}, true ) );

			yield return StartCoroutine( CreateDradDropObject(
				( loadDDBox ) => {
					m_leaderArea = loadDDBox;
				} ) );

			// new.
			DyUtility.SetParent( m_leaderItem.transform, m_leaderArea.transform, false );
			// The box is shifted left by half the item's width and up by half its height, from the
			// item's position, and sized to the item. The top-left anchored box then covers the
			// item.
			m_leaderArea.rectTransform.anchoredPosition = new Vector2( m_leaderItem.rectTransform.anchoredPosition.x + m_leaderItem.size.x * -0.5f,
																	   m_leaderItem.rectTransform.anchoredPosition.y + m_leaderItem.size.y * 0.5f );
			m_leaderArea.rectTransform.sizeDelta = m_leaderItem.size;
			// The leader box stores 99 as its data value, which decodes to 98. Being non-negative,
			// it passes the check in OnBeginDrag.
			m_leaderArea.id = FrmConst.GetDragDropAreaID( FrmConst.DragDropArea.LeaderMark, 0, 99 );

			m_leaderItem.gameObject.SetActive( false );
		}

		IEnumerator Co_SetupDragObj()
		{
			// The floating drag item is loaded once and reused for every drag.
			yield return StartCoroutine( Co_LoadUIObjectPref(
				UIAssetManager.Type.CmnCharaItem,
				( loadObj ) => {
					m_draggingObj = loadObj.GetComponent<CmnCharaItem>();
				}, true ) );

			//UIのボタン押下を取りたいので、ドラッグのつかむ対象にタップの判定を取らない変更
			var tapbtns = m_draggingObj.GetComponentsInChildren<NotifyButton>( true );
			// Taps on the item's buttons stop being raycast targets, so the floating copy does not
			// intercept pointer input.
			for ( int ix = 0; ix < tapbtns.Length ; ix++ )
			{
				LayoutUGUIUtility.SetImageRaycastTarget( tapbtns [ix].gameObject, false );
			}

			var draggingRT = m_draggingObj.transform as RectTransform;
			// The item gets zero size and is placed under the layout root, so its local position
			// can be set from the canvas-local pointer point in OnDrag.
			draggingRT.sizeDelta = Vector2.zero;

			m_draggingObj.transform.SetParent( layoutRuntime.transform, false );
			m_draggingObj.gameObject.SetActive( false );
		}

		IEnumerator Co_SetupRemoveArea()
		{
			// The remove area is parented to the ScrollRect that contains the character scroll and
			// copies its size and position. It uses data value 0, so it can only be a drop target.
			var scrollRect = LayoutUGUIUtility.GetParentComponent<ScrollRect>( m_charaScroll.transform );
			var charaScrollRT = scrollRect.transform as RectTransform;

			yield return StartCoroutine( CreateDradDropObject(
				( loadDD ) => {
					m_removeArea = loadDD;
				} ) );

			m_removeArea.rectTransform.SetParent( charaScrollRT, false );
			m_removeArea.id = FrmConst.GetDragDropAreaID( FrmConst.DragDropArea.RemoveArea, 0, 0 );
			m_removeArea.rectTransform.sizeDelta = charaScrollRT.sizeDelta;
			m_removeArea.rectTransform.anchoredPosition = charaScrollRT.anchoredPosition;

			m_removeArea.gameObject.SetActive( false );
		}

		IEnumerator Co_SetupRenderingData()
		{
			// Five cameras and textures are made, one per team slot, each sized to the model image
			// of slot 0.
			m_modelCameraList = new List<Camera>( 5 );
			m_modelRenderTextureList = new List<RenderTexture>( 5 );

			var pair = m_teamItem.GetCharaBoxPair( 0 );

			Vector3 offset = Vector3.zero;

			for ( int i = 0; i < 5; ++i ) {
				var texSize = pair.charaItem.modelImage.rectTransform.sizeDelta;
				var renderTex = new RenderTexture( (int)texSize.x, (int)texSize.y, 24 );
				renderTex.enableRandomWrite = false;

				var sdb = Database.Instance.school;

				GameObject go = null;
				// LoadPrefab returns through a callback, so the loop yields frame by frame until
				// the camera object has arrived.
				GameManager.Instance.uiAssetManager.LoadPrefab( UIAssetManager.Type.MenuModelCamera, ( loadGo ) => { go = loadGo; } );
				while ( go == null ) {
					yield return null;
				}
				Camera cam = go.GetComponent<Camera>();

				cam.targetTexture = renderTex;
				// Cameras are spaced 10 units apart along x with the same pose as in
				// Co_RefreshModel, then placed under the UI asset manager's transform with their
				// local position kept.
				cam.transform.localPosition = sdb.formationModelCamPosition + offset;
				cam.transform.localRotation = Quaternion.Euler( sdb.formationModelCamRotation );
				cam.fieldOfView = sdb.formationModelCamFov;
				offset.x += 10f;
				cam.transform.SetParent(GameManager.Instance.uiAssetManager.transform, false);

				m_modelCameraList.Add( cam );
				m_modelRenderTextureList.Add( renderTex );
			}
		}

		IEnumerator Co_SetupTeam()
		{
			// Loads the team group item, adds it to the m_attachTeam view, and disables the
			// surrounding ScrollRect so the team view cannot scroll.
			yield return StartCoroutine( Co_LoadUIObjectPref(
				UIAssetManager.Type.FrmTeamGroupItem,
				( loadObj ) => {
					m_teamItem = loadObj.GetComponent<FrmTeamListItem>();
				}, true ) );

			// select team.
			var attachAbs = layoutRuntime.FindViewBase( m_attachTeam ) as AbsoluteLayout;
			LayoutUGUIUtility.AddView( m_attachTeam.gameObject, attachAbs, m_teamItem.gameObject );

			var scrollRect = LayoutUGUIUtility.GetParentComponent<ScrollRect>( m_attachTeam.transform );
			scrollRect.horizontal = false;
			scrollRect.vertical = false;
			scrollRect.enabled = false;

			var rt = m_teamItem.rectTransform;
			// Anchored and pivoted at the top-left.
			rt.pivot = new Vector2( 0.0f, 1.0f );
			rt.anchorMin = new Vector2( 0.0f, 1.0f );
			rt.anchorMax = rt.anchorMin;
			// Waits one frame before reading the item's size. The item is then offset by half its
			// width to the right and half its height down; for example, a 600 × 200 item goes to
			// (300, -100).
			yield return null;
			rt.anchoredPosition = new Vector2( m_teamItem.size.x * 0.5f, m_teamItem.size.y * -0.5f );
		}


		IEnumerator Co_SetupCharaStatusPopup()
		{
			// The status popup is loaded and parented under m_charaStatusParent.
			yield return StartCoroutine( Co_LoadUIObjectPref(
				UIAssetManager.Type.CmnCharaStatusWindow,
				( loadObj ) => {
					m_charaStatusPopup = loadObj.GetComponent<CmnCharaStatusWindow>();
				}, true ) );
			DyUtility.SetParent( m_charaStatusParent, m_charaStatusPopup.transform, false );
		}

		IEnumerator Co_SetupEffectInfo()
		{
			// Restarts the effect panel and waits until it finishes refreshing. If no effect panel
			// is assigned, nothing is done.
			if ( m_effectInfo != null ) {
				m_effectInfo.Restart();
				while ( m_effectInfo.doRefreshing ) {
					yield return null;
				}
			}
		}

		//--------------------------------------------------------
		// override ugui

		public override bool InitializeFromLayout( Layout layout, TexUVListManager uvMan )
		{
			// Looks up the frame and both title layers by id from the layout, hides the drop-up
			// and score-up icons when present, and makes every CloseStatus button untouchable,
			// including its hit-only component.
			base.InitializeFromLayout( layout, uvMan );

			m_animInOutAbs = layout.FindViewById( "frame" ) as AbsoluteLayout;

			m_layerTitle = layout.FindViewByExId( "root_formation_title" ) as AbsoluteLayout;
			m_layerTitle2 = layout.FindViewByExId( "root_formation_title2" ) as AbsoluteLayout;

			var ico_dropup = layout.FindViewByExId( "root_formation_icon_dropup" );
			if ( ico_dropup != null ) {
				ico_dropup.enabled = false;
			}
			var ico_scoreup = layout.FindViewByExId( "root_formation_icon_scoreup" );
			if ( ico_scoreup != null ) {
				ico_scoreup.enabled = false;
			}

			for ( int i = 0; i < m_btnPartsList.Count; ++i ) {
				var btn = m_btnPartsList[ i ];
				if ( btn.partsType == FrmViewBtnParts.PartsType.CloseStatus ) {
					btn.SetEnableTouch( false );

					var hit = btn.GetComponent<LayoutUGUIHitOnly>();
					if ( null != hit ) {
						hit.enabled = false;
					}
				}
			}

			return true;
		}
	}
}
