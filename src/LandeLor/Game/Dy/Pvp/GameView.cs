/*
 * Drives the on-screen flow of a turn-based PvP battle. Co_Restart loads five sub-views (command,
 * movie, encounter, move arrow, combat) and a menu mask one after another, and Co_Clear frees
 * them. Each turn, Refresh shows the turn number, names and characters, plays the turn movie and
 * enables the buttons. A command or retire click records mCommandType and reports the choice
 * through onClickCommand. SetNetBattleData and then Battle play the encounter, the formation move,
 * the combat cut-in, HP changes and attacks, then either fetch new battle info and refresh again
 * or play the result and call onGotoResult. Co_TapCheck sets a shared skip flag that the playback
 * loops read and clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

using LandeLor.Game.Menu;
using System.Text;

namespace LandeLor.Game.Dy.Pvp
{
	/// <summary>
	/// Each lifecycle override below brackets its work with a matching Add/Sub refresh or
	/// transition count call from UIObject.
	/// </summary>
	public class GameView : UIObject
	{
		[SerializeField]
		private List<GameViewBtnParts> m_btnParts;
		[SerializeField]
		private RawImageEx m_uiTurn;
		[SerializeField]
		private List<GamePlayerViewItem> m_uiPlayerData;

		[SerializeField]
		private Game m_root;

		/// <summary>
		/// Five UV rects for turn images 01 to 05, indexed directly by the server's turn value.
		/// </summary>
		private Rect[] m_TurnImageUVs;

		/// <summary>
		/// Set by CommandDecide and combined with the enemy command in GetSituationId.
		/// </summary>
		private PvpCommandType mCommandType { get; set; }

		private GameCommandView mCommandView;
		private GameMovieView mMovieView;
		private GameEncounterView mEncounterView;
		private GameMoveArrowView mMoveArrowView;
		private GameCombatView mCombatView;
		private CmnMenuMask mUIMask;
		private AbsoluteLayout mUIMaskLayout;

		/// <summary>
		/// Set by Co_TapCheck, read through IsSkip, and cleared by ClearSkipFlag and Co_Refresh.
		/// </summary>
		private bool bSkip { get; set; }
		/// <summary>
		/// Keeps the running tap-check enumerator so StopCoroutine can stop that exact instance.
		/// </summary>
		private IEnumerator m_workTapCheck;
		private bool m_isRebuilding = false;
		/// <summary>
		/// Time the encounter animation started; the formation-move skip only takes effect once
		/// animSkipWait has passed since then.
		/// </summary>
		private float m_encounterTime = 0.0f;
		/// <summary>
		/// Time of the last accepted tap; later taps within skipWait of it are ignored.
		/// </summary>
		private float m_prevSkipTime = 0.0f;

		/// <summary>
		/// Receives the chosen command index, or -1 when the player confirms retirement.
		/// </summary>
		public System.Action<int> onClickCommand { get; set; }

		/// <summary>
		/// Called after the result movie and jingle have both finished.
		/// </summary>
		public System.Action onGotoResult { get; set; }

		public GameSetting gameSetting { get; set; }

		/// <summary>
		/// Minimum seconds between two accepted skip taps; 0.1 when no gameSetting is set.
		/// </summary>
		private float skipWait
		{
			get
			{
				if (null != gameSetting)
				{
					return gameSetting.skipWait;
				}

				return 0.1f;
			}
		}

		/// <summary>
		/// Minimum seconds a movie or the encounter must run before a skip tap stops it; 0.1
		/// without gameSetting.
		/// </summary>
		private float animSkipWait
		{
			get
			{
				if (null != gameSetting)
				{
					return gameSetting.animationSkipWait;
				}

				return 0.1f;
			}
		}

		/// <summary>
		/// Own copy of the entry data; SetEntryData clears and refills it instead of keeping the
		/// caller's list.
		/// </summary>
		List<NetPvpEntryData> entryDataList = new List<NetPvpEntryData>();



		/// <summary>
		/// Takes the retire layout node both as the in/out animation root and as the anchor used to
		/// place the mask, builds the turn-number UVs, and initializes the player items.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			m_animInOutAbs = layout.FindViewByExId("root_1_pvp_btl_btn_retire") as AbsoluteLayout;

			mUIMaskLayout = layout.FindViewByExId("root_1_pvp_btl_btn_retire") as AbsoluteLayout;

			// ターン数画像UV
			StringBuilder cache = new StringBuilder("buttle_txt_num_{0:D2}".Length + 8);
			m_TurnImageUVs = new Rect[5];

			for (int i = 0; i < m_TurnImageUVs.Length; i++)
			{
				cache.Clear();
				// With D2 formatting, i = 0 yields "buttle_txt_num_01" and i = 4 yields
				// "buttle_txt_num_05".
				cache.AppendFormat("buttle_txt_num_{0:D2}", i + 1);
				TexUVData uv = uvMan.GetUVData(cache.ToString());
				m_TurnImageUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uv);
			}

			if (m_uiPlayerData != null)
			{
				for (int i = 0; i < m_uiPlayerData.Count; i++)
				{
					m_uiPlayerData[i].Initialize(uvMan);
				}
			}

			return true;
		}

		public GameEncounterView encounterView
		{
			get
			{
				if (null != mEncounterView)
				{
					return mEncounterView;
				}

				return null;
			}
		}

		public GameMoveArrowView moveArrowView
		{
			get
			{
				if (null != mMoveArrowView)
				{
					return mMoveArrowView;
				}

				return null;
			}
		}

		/// <summary>
		/// Every Co_Setup* method follows the same steps: load the prefab, wait until the callback
		/// assigns the component, call Setup and wait for isReady if needed, then register its
		/// canvas with TransitionManager.
		/// </summary>
		private IEnumerator Co_SetupCommandView()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.PvpBattleSelect, (loadObj) =>
			{
				this.mCommandView = loadObj.GetComponent<GameCommandView>();
			}, false));

			// The load callback may fire after Co_LoadUIObjectPref returns, so this waits until
			// the field is set.
			while (this.mCommandView == null) { yield return null; }

			if (this.mCommandView.isReady == false)
			{
				this.mCommandView.Setup();
				while (this.mCommandView.isReady == false) { yield return null; }
			}
			TransitionManager.SetCanvas(this.mCommandView.gameObject);

			// Back reference for the command view; Co_Clear clears it before dropping the view.
			this.mCommandView.gameView = this;
		}

		private IEnumerator Co_SetupMovie()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.PvpBattleMovie, (loadObj) =>
			{
				this.mMovieView = loadObj.GetComponent<GameMovieView>();
			}, false));

			while (this.mMovieView == null) { yield return null; }

			if (this.mMovieView.isReady == false)
			{
				this.mMovieView.Setup();
				while (this.mMovieView.isReady == false) { yield return null; }
			}
			TransitionManager.SetCanvas(this.mMovieView.gameObject);
			// Standby runs only after setup and canvas registration have finished.
			this.mMovieView.Standby();
		}

		private IEnumerator Co_SetupEncounter()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.PvpBattleEncounter, (loadObj) =>
			{
				this.mEncounterView = loadObj.GetComponent<GameEncounterView>();
			}, false));

			while (this.mEncounterView == null) { yield return null; }

			if (this.mEncounterView.isReady == false)
			{
				this.mEncounterView.Setup();
				while (this.mEncounterView.isReady == false) { yield return null; }
			}
			TransitionManager.SetCanvas(this.mEncounterView.gameObject);
		}

		private IEnumerator Co_SetupMoveArrow()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.PvpBattleMoveArrow, (loadObj) =>
			{
				this.mMoveArrowView = loadObj.GetComponent<GameMoveArrowView>();
			}, false));

			while (this.mMoveArrowView == null) { yield return null; }

			if (this.mMoveArrowView.isReady == false)
			{
				this.mMoveArrowView.Setup();
				while (this.mMoveArrowView.isReady == false) { yield return null; }
			}
			TransitionManager.SetCanvas(this.mMoveArrowView.gameObject);
			this.mMoveArrowView.Standby();
		}

		private IEnumerator Co_SetupCombat()
		{
			yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.PvpBattleCombat, (loadObj) =>
			{
				this.mCombatView = loadObj.GetComponent<GameCombatView>();
			}, false));

			while (this.mCombatView == null) { yield return null; }

			if (this.mCombatView.isReady == false)
			{
				this.mCombatView.Setup();
				while (this.mCombatView.isReady == false) { yield return null; }
			}
			TransitionManager.SetCanvas(this.mCombatView.gameObject);
		}

		/// <summary>
		/// Sub-views load one at a time in a fixed order, and the mask loads last, straight through
		/// uiAssetManager.
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			yield return StartCoroutine(Co_SetupCommandView());
			yield return StartCoroutine(Co_SetupMovie());
			yield return StartCoroutine(Co_SetupEncounter());
			yield return StartCoroutine(Co_SetupMoveArrow());
			yield return StartCoroutine(Co_SetupCombat());

			GameManager.Instance.uiAssetManager.LoadPrefab(UIAssetManager.Type.CmnMenuMask, (_loadGO) =>
			{
				mUIMask = _loadGO.GetComponent<CmnMenuMask>();
			});
			// Waits for the asynchronous mask load callback.
			while (mUIMask == null) { yield return null; }
			RectTransform rtTrf = layoutRuntime.FindRectTransform(mUIMaskLayout);
			// The index is read before reparenting. Inserting the mask at that index puts it ahead
			// of the retire node, so in UGUI the retire node draws on top of the mask.
			int index = rtTrf.GetSiblingIndex();
			if (null != mUIMask)
			{
				mUIMask.transform.SetParent(rtTrf.transform.parent, false);
				mUIMask.transform.SetSiblingIndex(index);
			}

			SubRefreshCount();

			yield break;
		}

		/// <summary>
		/// Frees each loaded view in turn and nulls its field, so later null checks skip it. The
		/// mask is freed through uiAssetManager, matching how Co_Restart loaded it.
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (null != mCommandView)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.PvpBattleSelect, mCommandView.gameObject));
				// The back reference is cleared before the field is dropped.
				mCommandView.gameView = null;
				mCommandView = null;
			}
			if (null != mMovieView)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.PvpBattleMovie, mMovieView.gameObject));
				mMovieView = null;
			}
			if (null != mEncounterView)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.PvpBattleEncounter, mEncounterView.gameObject));
				mEncounterView = null;
			}
			if (null != mMoveArrowView)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.PvpBattleMoveArrow, mMoveArrowView.gameObject));
				mMoveArrowView = null;
			}
			if (null != mCombatView)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.PvpBattleCombat, mCombatView.gameObject));
				mCombatView = null;
			}
			if (null != mUIMask)
			{
				GameManager.Instance.uiAssetManager.FreePrefab(UIAssetManager.Type.CmnMenuMask, mUIMask.gameObject);
			}
			SubRefreshCount();
		}

		protected override IEnumerator Co_AppearMain()
		{
			AddTransitionCount();

			if (null != mUIMask)
			{
				mUIMask.AppearMain();
			}
			m_animInOutAbs.StartSiblingAnimIn();

			SubTransitionCount();

			yield return null;
		}

		protected override IEnumerator Co_AppearSub()
		{
			AddTransitionCount();
			if (null != mCommandView)
			{
				mCommandView.AppearMain();
			}
			SubTransitionCount();

			yield return null;
		}

		/// <summary>
		/// Starts the out animation and waits one frame, then has the command view leave. If a mask
		/// exists, the transition count is only released once the mask's own transition ends.
		/// </summary>
		protected override IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			m_animInOutAbs.StartSiblingAnimOut();
			yield return null;

			if (null != mCommandView)
			{
				mCommandView.LeaveMain();
			}
			if (null != mUIMask)
			{
				mUIMask.LeaveMain();
				// do/while waits at least one frame before the first isPlayTransition check.
				do
				{
					yield return null;
				}
				while (mUIMask.isPlayTransition);
			}

			SubTransitionCount();

			yield return null;
		}

		/// <summary>
		/// Plays the in animation with the "go_in" and "st_stop" states and holds the transition
		/// count until it stops playing.
		/// </summary>
		protected override IEnumerator Co_Show()
		{
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimGoStop("go_in", "st_stop");

			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}

		/// <summary>
		/// Mirror of Co_Show, using the "go_out" and "st_out" states.
		/// </summary>
		protected override IEnumerator Co_Hide()
		{
			AddTransitionCount();
			m_animInOutAbs.StartAllAnimGoStop("go_out", "st_out");

			while (m_animInOutAbs.IsPlaying())
			{
				yield return null;
			}

			SubTransitionCount();
		}

		public bool isRebuilding
		{
			get
			{
				return m_isRebuilding;
			}
		}

		public void Rebuild(NetPvpGetBattleInfo _info)
		{
			StartCoroutine(Co_Rebuild(_info));
		}

		/// <summary>
		/// isRebuilding stays true until the command view reports it has finished rebuilding. All
		/// buttons are disabled afterwards.
		/// </summary>
		private IEnumerator Co_Rebuild(NetPvpGetBattleInfo _info)
		{
			m_isRebuilding = true;

			if (null != mCommandView)
			{
				mCommandView.Rebuild(_info);
				while (mCommandView.isRebuild)
				{
					yield return null;
				}
			}

			SetAllButtonEnabled(false);

			m_isRebuilding = false;

			yield break;
		}

		private NetPvpBattle battleData { get; set; }
		private NetPvpGetBattleInfo battleInfo { get; set; }

		/// <summary>
		/// Passed to the encounter view; 0 when no battle data has been set.
		/// </summary>
		private int advantage
		{
			get
			{
				if (battleData != null)
				{
					return battleData.retAdvantage;
				}
				return 0;
			}
		}

		/// <summary>
		/// A null list is ignored and the previous entries are kept. If the command view is not
		/// loaded yet, the data is only stored.
		/// </summary>
		public void SetEntryData(List<NetPvpEntryData> _entryData)
		{
			if (_entryData == null)
			{
				return;
			}

			entryDataList.Clear();
			entryDataList.AddRange(_entryData);
			if (null != mCommandView)
			{
				mCommandView.Initialize(entryDataList);
			}
		}
		private void SetMaskVisible(bool _visible)
		{
			if (null != mUIMask)
			{
				mUIMask.gameObject.SetActive(_visible);
			}
		}

		/// <summary>
		/// retTurn is the array index itself: 0 shows image 01 and 4 shows image 05, so values
		/// outside 0 to 4 would index past the array.
		/// </summary>
		private void UpdateUI_Turn()
		{
			if (null != m_uiTurn)
			{
				m_uiTurn.uvRect = m_TurnImageUVs[battleInfo.retTurn];
			}
		}
		/// <summary>
		/// Item index i also becomes the team number, so item 0 is team 0.
		/// </summary>
		private void InitUI_Name()
		{
			if (null != m_uiPlayerData)
			{
				for (int i = 0; i < m_uiPlayerData.Count; i++)
				{
					m_uiPlayerData[i].playerName = entryDataList[i].userStatus.nickName;
					m_uiPlayerData[i].team = i;
					m_uiPlayerData[i].UpdateDisplay();
				}
			}
		}
		private void UpdateUI_Character()
		{
			if (null != mCommandView)
			{
				mCommandView.Update_UI(battleInfo);
			}
		}
		private void SetRetireButtonEnable(bool enable)
		{
			if (null != m_btnParts)
			{
				for (int i = 0; i < m_btnParts.Count; i++)
				{
					GameViewBtnParts wkBtn = m_btnParts[i];
					wkBtn.enabled = enable;
					wkBtn.SetVisible(enable);
				}
			}
		}

		/// <summary>
		/// Returns at once if the movie view is not loaded. bSkip is not cleared here; Co_Refresh
		/// clears it before calling. A tap sets bSkip and it stays set, so with animSkipWait 0.1 a
		/// tap at 0.05 s still stops the movie on the first frame at or after 0.1 s.
		/// </summary>
		public IEnumerator Co_PlayMovie(GameMovieView.MovieId _id, int _turn)
		{
			if (mMovieView == null)
			{
				yield break;
			}

			// Starts its own tap check and overwrites m_workTapCheck.
			m_workTapCheck = Co_TapCheck();
			StartCoroutine(m_workTapCheck);

			mMovieView.Play(_id, _turn);

			float playTime = TimeWrapper.time;
			while (mMovieView.IsPlaying())
			{
				float time = TimeWrapper.time - playTime;
				if (animSkipWait <= time)
				{
					if (IsSkip())
					{
						mMovieView.ForceStop();
					}
				}
				yield return null;
			}

			// Stops only the tap-check instance started above.
			StopCoroutine(m_workTapCheck);
			m_workTapCheck = null;
		}

		public void SetAllButtonEnabled(bool sw)
		{
			SetRetireButtonEnable(sw);

			if (null != mCommandView)
			{
				mCommandView.SetCommandEnabled(sw);
			}
		}

		
		/// <summary>
		/// isRefreshing_ stays true for the whole sequence, which blocks onClick_Command. The
		/// sequence is: store the info, clear skip, update the UI, play the sound and voice, play
		/// the turn movie, enable the buttons, then wait for the owner's event stop.
		/// </summary>
		private IEnumerator Co_Refresh(NetPvpGetBattleInfo _info)
		{
			isRefreshing_ = true;

			battleInfo = _info;
			bSkip = false;

			UpdateUI_Turn();
			InitUI_Name();
			UpdateUI_Character();

			PlayOtherSE(Game.PvpSeID.TurnStart);

			m_root.PlayTurnStartVoice(GetVoiceCharaID(battleInfo));
			// The turn number is passed so the movie can show it.
			yield return StartCoroutine(Co_PlayMovie(GameMovieView.MovieId.Turn, battleInfo.retTurn));

			SetAllButtonEnabled(true);
			yield return StartCoroutine(m_root.Co_CheckEventStop());

			isRefreshing_ = false;
		}

		public void Refresh(NetPvpGetBattleInfo _info)
		{
			StartCoroutine(Co_Refresh(_info));
		}

		/// <summary>
		/// Requests the next turn's info, waits for the default event, then refreshes and waits
		/// until the refresh has fully finished.
		/// </summary>
		private IEnumerator Co_RequestBattleInfo()
		{
			NetPvpGetBattleInfo netBattleInfo = null;
			yield return StartCoroutine(m_root.Co_RequestGetBattleInfo((NetPvpGetBattleInfo ret) =>
			{
				// 通信終了
				netBattleInfo = ret;
			}));

			// イベント待ち合わせ
			yield return StartCoroutine(m_root.Co_StartDefaultEventNoWait());

			Refresh(netBattleInfo);
			while (isRefreshing_)
			{
				yield return null;
			}
		}

		public void PlayShotSE(int _weaponType)
		{
			m_root.PlayShotSE(_weaponType);
		}

		public void PlayOtherSE(Game.PvpSeID _id)
		{
			m_root.PlaySE(_id);

		}
		/// <summary>
		/// Plays the hit effect first. It then collects every attacked character whose defeat flag
		/// is 1, and marks and plays each defeat one after another. Null data ends at once.
		/// </summary>
		private IEnumerator Co_Damage(int _team, NetPvpBattle.CharacterList _charaData)
		{
			// エラーチェック
			if (_charaData == null)
			{
				yield break;
			}

			// XOR with 1 flips the team: attacker 0 gives defender 1, attacker 1 gives defender 0.
			int defenceTeam = _team ^ 1;

			// エフェクト再生
			yield return StartCoroutine(mCommandView.Co_StartHitEffect(_team, _charaData));

			// 死亡チェック
			List<int> defeatList = new List<int>();
			for (int j = 0; j < _charaData.attackList.Count; j++)
			{
				int charaId = _charaData.attackList[j].characterId;
				int defeat = _charaData.attackList[j].defeat;

				if (defeat == 1)
				{
					defeatList.Add(charaId);
				}
			}

			// 死亡演出
			if (0 < defeatList.Count)
			{
				for (int i = 0; i < defeatList.Count; i++)
				{
					mCommandView.SetDefeat(defenceTeam, defeatList[i]);
					yield return StartCoroutine(Co_DefeatDirection(defenceTeam, defeatList[i]));
				}
			}
		}

		/// <summary>
		/// Each value indexes cDIRECTION_TBL, so the order here must match that table's entries.
		/// </summary>
		private enum DirectionString
		{
			eDIR_ATTACK,
			eDIR_DOWN,
			eDIR_DOWN1,
			eDIR_DOWN2,
			eDIR_DOWN3,
			eDIR_DOWN4,
			eDIR_FINISHER,
			eDIR_SENKAI,
			eDIR_TOTSUGEKI,
		}
		private static string[] cDIRECTION_TBL = new string[]{
			"SECTION_pvp_03",	// 攻撃する1〜5秒
			"SECTION_pvp_02_00",	// (味方)キャラクター戦闘不能
			"SECTION_pvp_02_01",	// (敵)キャラクター戦闘不能
			"SECTION_pvp_02_02",	// (味方)キャラクター戦闘不能
			"SECTION_pvp_02_03",	// (敵)キャラクター戦闘不能
			"SECTION_pvp_02_04",	// (味方)キャラクター戦闘不能
			"SECTION_TREASURE",		// 必殺技カットイン
			"SECTION_pvp_senkai_00",	// 先回！！（必殺技タイミング固定バージョン）
			"SECTION_pvp_totsugeki_00",	// 突撃！！（必殺技タイミング固定バージョン）
		};

		/// <summary>
		/// The attack event plays once and is not repeated until a defeat or finisher resets this
		/// flag.
		/// </summary>
		private bool isPlayAttackDir { get; set; }
		
		private IEnumerator Co_DirectionAttack()
		{
			if (!isPlayAttackDir)
			{
				yield return StartCoroutine(Co_StartDirectionNoWait(cDIRECTION_TBL[(int)DirectionString.eDIR_ATTACK]));
				isPlayAttackDir = true;
			}
		}

		/// <summary>
		/// The mask is hidden during the defeat event. Team 1 uses the eDIR_DOWN1 entry and any
		/// other team uses eDIR_DOWN. The attack flag is reset so the next attack replays its
		/// event.
		/// </summary>
		private IEnumerator Co_DefeatDirection(int _team, int _charaID)
		{
			SetMaskVisible(false);

			PlayOtherSE(Game.PvpSeID.Defeat);
			
			isPlayAttackDir = false;
			int dir_id = (int)DirectionString.eDIR_DOWN;
			if (_team == 1)
			{
				dir_id = (int)DirectionString.eDIR_DOWN1;
			}

			yield return StartCoroutine(m_root.Co_StartDefeatEvent(cDIRECTION_TBL[dir_id], _team, _charaID));

			SetMaskVisible(true);
		}

		/// <summary>
		/// Cancels any running event, then loads, plays and unloads the finisher event in sequence.
		/// Unity runs each directly yielded IEnumerator as a nested coroutine.
		/// </summary>
		private IEnumerator Co_FinisherDirection(int _charaID)
		{
			SetMaskVisible(false);

			isPlayAttackDir = false;

			m_root.CancelEvent();
			yield return m_root.Co_LoadFinisherEvent(_charaID);
			yield return m_root.Co_PlayFinisherEvent();
			yield return m_root.Co_UnloadFinisherEvent();

			SetMaskVisible(true);
		}

		/// <summary>
		/// Scans the team's character list for the acting id and handles every match. A finisher
		/// plays only for team 0 with finisherFlag 1. Damage always follows, and the finisher-ready
		/// marker is then cleared.
		/// </summary>
		private IEnumerator Co_UpdateAttack(int _team, int _charaID)
		{
			List<NetPvpBattle.CharacterList> list = new List<NetPvpBattle.CharacterList>();
			if (_team == 0)
			{
				list.AddRange(battleData.retPlayerCharacterList);
			}
			else
			{
				list.AddRange(battleData.retEnemyCharacterList);
			}

			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].characterId == _charaID)
				{
					bool isFinisher = false;

					if (list[i].finisherFlag == 1 && _team == 0)
					{
						isFinisher = true;
					}

					if (isFinisher)
					{
						// Formation input is disabled only for the length of the finisher.
						this.mCommandView.SetFormationEnabled(false);
						yield return StartCoroutine(Co_FinisherDirection(list[i].characterId));
						this.mCommandView.SetFormationEnabled(true);
					}

					yield return StartCoroutine(Co_Damage(_team, list[i]));
					mCommandView.SetFinisherReady(_team, _charaID, false);
				}
			}
		}

		/// <summary>
		/// Walks the action list in server order. Negative ids are skipped, as are actions whose
		/// opposing team is already fully defeated.
		/// </summary>
		private IEnumerator Co_UpdateDirectionAttack()
		{
			isPlayAttackDir = false;

			if (battleData != null)
			{
				for (int i = 0; i < battleData.retActionList.Count; i++)
				{
					NetPvpBattle.ActionList act = battleData.retActionList[i];
					int charaID = act.characterId;
					if (charaID < 0)
					{
						continue;
					}

					if (!mCommandView.IsAllDefeated(act.team ^ 1))
					{
						yield return StartCoroutine(Co_DirectionAttack());
						yield return StartCoroutine(Co_UpdateAttack(act.team, act.characterId));
					}
				}
			}
		}

		private IEnumerator Co_StartDirection(string _section)
		{
			yield return StartCoroutine(m_root.Co_StartEventForStop(_section));
		}
		public IEnumerator Co_StartDirectionNoWait(string _section)
		{
			yield return StartCoroutine(m_root.Co_StartEvent(_section));
		}
		/// <summary>
		/// Rows of four per command type: command 1 with enemy command 2 gives 1*4+2 = 6, which
		/// selects cCOMBAT_ID_TBL[6], Concurrent.
		/// </summary>
		private int GetSituationId()
		{
			int situ_id = (int)mCommandType * 4 + battleData.retEnemeyCommand;

			return situ_id;
		}

		/// <summary>
		/// Sets up the arrow movie for the situation and plays the senkai or totsugeki event.
		/// Senkai is used for any other command type. The command view then starts and leaves
		/// toward the arrows' starting positions, after which the arrow animation drives the
		/// formation each frame.
		/// </summary>
		private IEnumerator Co_StartFormationMove()
		{
			//フォーメーション位置同期
			int situ_id = GetSituationId();

			if (null != mMoveArrowView)
			{
				mMoveArrowView.SetupMovie(situ_id);	// 動く矢印演出を設定
			}

			int direction_id = (int)DirectionString.eDIR_SENKAI;

			switch (mCommandType)
			{
				case PvpCommandType.BattleSenkai:
					direction_id = (int)DirectionString.eDIR_SENKAI;
					break;
				case PvpCommandType.BattleTotsugeki:
					direction_id = (int)DirectionString.eDIR_TOTSUGEKI;
					break;
			}
			yield return StartCoroutine(Co_StartDirectionNoWait(cDIRECTION_TBL[direction_id]));

			yield return StartCoroutine(mCommandView.Co_Start());

			// 元の位置を覚えておく
			List<Vector2> arrowPosList = new List<Vector2>();
			// Indices 0 and 1 address both an arrow and the matching formation in the command
			// view.
			for (int i = 0; i < 2; i++)
			{
				ViewBase v = mMoveArrowView.GetViewBase(i);
				arrowPosList.Add(v.TransformData.Pos);
			}
			yield return StartCoroutine(mCommandView.Co_Leave(arrowPosList[0], arrowPosList[1]));

			// Clears skip so taps made during the lead-in do not skip the arrow movement.
			ClearSkipFlag();

			if (null != mMoveArrowView)
			{
				// エンカウント演出
				PlayOtherSE(Game.PvpSeID.Move);
				mMoveArrowView.Play();
				while (mMoveArrowView.IsPlaying())
				{
					if (IsSkip())
					{
						// Measured from the encounter start, not from the arrow start. A skip also
						// stops the encounter.
						float time = TimeWrapper.time - m_encounterTime;
						if (animSkipWait <= time)
						{
							mEncounterView.ForceStop();
							mMoveArrowView.Skip();
							ClearSkipFlag();
							yield return null;
						}
					}

					// キャラクターをズラす
					for (int i = 0; i < 2; i++)
					{
						ViewBase v = mMoveArrowView.GetViewBase(i);
						if (v != null)
						{
							Vector2 pos = v.TransformData.Pos;
							pos += v.TransformData.Move;
							mCommandView.SetPosition(i, pos);
							mCommandView.SetRotation(i, v.TransformData.Rot);
						}
					}
					yield return null;
				}
				// Skip settles the arrows on their end state, and the copy below moves the
				// formation to match that final frame.
				mMoveArrowView.Skip();
				yield return null;
				for (int i = 0; i < 2; i++)
				{
					ViewBase v = mMoveArrowView.GetViewBase(i);
					if (v != null)
					{
						Vector2 pos = v.TransformData.Pos;
						pos += v.TransformData.Move;
						mCommandView.SetPosition(i, pos);
						mCommandView.SetRotation(i, v.TransformData.Rot);
					}
				}
				yield return null;

				// エンカウント演出終了

				mMoveArrowView.Clear();

				PlayOtherSE(Game.PvpSeID.Inpact);
			}

			yield return StartCoroutine(mCommandView.Co_End());
		}

		/// <summary>
		/// A situation id at or past the table's 16 entries skips the cut-in entirely. Without
		/// gameSetting the effect list stays empty.
		/// </summary>
		private IEnumerator Co_StartCombatUI()
		{
			int situ_id = GetSituationId();
			if (cCOMBAT_ID_TBL.Length <= situ_id)
			{
				yield break;
			}
			PvpConst.CombatType combat_id = cCOMBAT_ID_TBL[situ_id];

			List<PvpConst.CombatEffectType> combatEffectList = new List<PvpConst.CombatEffectType>();
			combatEffectList.Clear();

			if (null != gameSetting)
			{
				switch (combat_id)
				{
					case PvpConst.CombatType.Front:
						for (int i = 0; i < gameSetting.frontBattleEffectList.Count; i++)
						{
							combatEffectList.Add((PvpConst.CombatEffectType)gameSetting.frontBattleEffectList[i]);
						}
						break;
					case PvpConst.CombatType.SideAttack:
						for (int i = 0; i < gameSetting.sideAttackBattleEffectList.Count; i++)
						{
							combatEffectList.Add((PvpConst.CombatEffectType)gameSetting.sideAttackBattleEffectList[i]);
						}
						break;
					case PvpConst.CombatType.Concurrent:
						for (int i = 0; i < gameSetting.concurrentBattleEffectList.Count; i++)
						{
							combatEffectList.Add((PvpConst.CombatEffectType)gameSetting.concurrentBattleEffectList[i]);
						}
						break;
					case PvpConst.CombatType.SideDefense:
						for (int i = 0; i < gameSetting.sideDefenseBattleEffectList.Count; i++)
						{
							combatEffectList.Add((PvpConst.CombatEffectType)gameSetting.sideDefenseBattleEffectList[i]);
						}
						break;
					case PvpConst.CombatType.Back:
						for (int i = 0; i < gameSetting.backBattkeEffectList.Count; i++)
						{
							combatEffectList.Add((PvpConst.CombatEffectType)gameSetting.backBattkeEffectList[i]);
						}
						break;
				}
			}

			mCombatView.Play((int)combat_id, combatEffectList);
			while (mCombatView.IsPlaying())
			{
				// Unlike the other loops, this one honours a skip without any minimum wait.
				if (IsSkip())
				{
					mCombatView.ForceStop();
					ClearSkipFlag();
				}
				yield return null;
			}
		}

		// 引き数を渡したかったけど演出メソッドが表示を切替えているため
		// 共通処理をメソッドにだすことにした
		private void SkipProc()
		{
			if (null != mEncounterView)
			{
				mEncounterView.ForceStop();
			}
			if (null != mMoveArrowView)
			{
				mMoveArrowView.ForceStop();
			}
			if (null != mCombatView)
			{
				mCombatView.ForceStop();
			}
		}


		/// <summary>
		/// The encounter starts without waiting and runs alongside the formation move. The combat
		/// cut-in begins only after the encounter has finished too.
		/// </summary>
		private IEnumerator Co_StartBattleUI()
		{
			// エンカウント
			if (null != mEncounterView)
			{
				PlayOtherSE(Game.PvpSeID.vsBattle);
				mEncounterView.Play((int)this.mCommandType, battleData.retEnemeyCommand, advantage);
				m_encounterTime = TimeWrapper.time;
			}

			// フォーメーション
			yield return StartCoroutine(Co_StartFormationMove());

			// エンカウント待機
			if (null != mEncounterView)
			{
				while (mEncounterView.IsPlaying())
				{
					yield return null;
				}
			}

			// 戦闘カットイン
			yield return StartCoroutine(Co_StartCombatUI());

			yield return null;
		}

		/// <summary>
		/// Shows each character's HP gain and then its HP loss. The two SetDamage calls differ only
		/// in which boolean flag is set, and zero amounts are skipped.
		/// </summary>
		private IEnumerator Co_SpSkillHp(int _team)
		{
			List<NetPvpBattle.CharacterList> list = new List<NetPvpBattle.CharacterList>();
			list.Clear();
			if (_team == 0)
			{
				list.AddRange(battleData.retPlayerCharacterList);
			}
			else
			{
				list.AddRange(battleData.retEnemyCharacterList);
			}

			if (0 < list.Count)
			{
				// UI反映
				for (int i = 0; i < list.Count; i++)
				{
					if (0 < list[i].hpInc)
					{
						mCommandView.SetDamage(_team, list[i].characterId, -1, list[i].hpInc, false, false, true, false, false);
					}

					if (0 < list[i].hpDec)
					{
						mCommandView.SetDamage(_team, list[i].characterId, -1, list[i].hpDec, false, false, false, true, false);
					}
				}
			}
			yield return null;
		}

		/// <summary>
		/// Player side first, then enemy side, then waits for the damage animations.
		/// </summary>
		private IEnumerator Co_UpdateBattleBeforeSpSkillEffect()
		{
			if (null == mCommandView)
			{
				yield break;
			}
			yield return StartCoroutine(Co_SpSkillHp(0));
			yield return StartCoroutine(Co_SpSkillHp(1));
			yield return StartCoroutine(mCommandView.Co_CheckDamageAnimation());
		}

		/// <summary>
		/// Marks as defeated every character on either side whose nowHp is 0 or below.
		/// </summary>
		private void SetSkipProcAfter()
		{
			if (null != mCommandView)
			{
				for (int i = 0; i < battleData.retPlayerCharacterList.Count; i++)
				{
					NetPvpBattle.CharacterList wkPlayer = battleData.retPlayerCharacterList[i];
					if (0 >= wkPlayer.nowHp)
					{
						mCommandView.SetDefeat(0, wkPlayer.characterId);
					}
				}
				for (int i = 0; i < battleData.retEnemyCharacterList.Count; i++)
				{
					NetPvpBattle.CharacterList wkEnemy = battleData.retEnemyCharacterList[i];
					if (0 >= wkEnemy.nowHp)
					{
						mCommandView.SetDefeat(1, wkEnemy.characterId);
					}
				}
			}
		}

		public void SetBattleDirUI()
		{
			SetAllButtonEnabled(false);
		}

		/// <summary>
		/// finisherFlag 2 sets the finisher-ready marker and any other value clears it. Flag 1,
		/// checked in Co_UpdateAttack, instead triggers the finisher for team 0. The formation and
		/// animations are then reset.
		/// </summary>
		private void UpdateBattleAfter()
		{
			if (null != mCommandView)
			{
				for (int i = 0; i < battleData.retPlayerCharacterList.Count; i++)
				{
					bool isFinisher = false;

					NetPvpBattle.CharacterList wkPlayer = battleData.retPlayerCharacterList[i];
					if (wkPlayer.finisherFlag == 2)
					{
						isFinisher = true;
					}
					mCommandView.SetFinisherReady(0, wkPlayer.characterId, isFinisher);
				}

				for (int i = 0; i < battleData.retEnemyCharacterList.Count; i++)
				{
					bool isFinisher = false;

					NetPvpBattle.CharacterList wkEnemy = battleData.retEnemyCharacterList[i];
					if (wkEnemy.finisherFlag == 2)
					{
						isFinisher = true;
					}
					mCommandView.SetFinisherReady(1, wkEnemy.characterId, isFinisher);
				}

				mCommandView.InitFormationItem();
				mCommandView.ClearAnimation();
			}
		}

		/// <summary>
		/// Sixteen combat types indexed by GetSituationId, four per command type.
		/// </summary>
		private static PvpConst.CombatType[] cCOMBAT_ID_TBL = new PvpConst.CombatType[]
		{
			PvpConst.CombatType.Front,
			PvpConst.CombatType.SideDefense,
			PvpConst.CombatType.SideDefense,
			PvpConst.CombatType.Front,
			PvpConst.CombatType.SideAttack,
			PvpConst.CombatType.Back,
			PvpConst.CombatType.Concurrent,
			PvpConst.CombatType.Front,
			PvpConst.CombatType.SideAttack,
			PvpConst.CombatType.Concurrent,
			PvpConst.CombatType.Back,
			PvpConst.CombatType.Front,
			PvpConst.CombatType.Front,
			PvpConst.CombatType.Front,
			PvpConst.CombatType.Front,
			PvpConst.CombatType.Front
		};



		/// <summary>
		/// Must be called before Battle; Co_Battle returns at once while this is null.
		/// </summary>
		public void SetNetBattleData(NetPvpBattle _retBattle)
		{
			battleData = _retBattle;
		}

		public void Battle()
		{
			StartCoroutine(Co_Battle());
		}
		/// <summary>
		/// Runs encounter, formation, combat cut-in, HP effects and attacks with one tap check
		/// active, then applies finisher-ready state. retResult 0 continues to the next turn. Any
		/// other value hands off to Co_SetResult, which is started without waiting, so Co_Battle
		/// ends at once.
		/// </summary>
		private IEnumerator Co_Battle()
		{
			if (battleData == null)
			{
				yield break;
			}

			m_workTapCheck = Co_TapCheck();

			if (null != mCommandView)
			{
				mCommandView.SetCommand((int)mCommandType, battleData.retEnemeyCommand);
				mCommandView.InitAnimation();
			}
			StartCoroutine(m_workTapCheck);

			yield return StartCoroutine(Co_StartBattleUI());
			yield return StartCoroutine(Co_UpdateBattleBeforeSpSkillEffect());
			yield return StartCoroutine(Co_UpdateDirectionAttack());

			StopCoroutine(m_workTapCheck);
			m_workTapCheck = null;

			// One frame separates the stop of playback from the after-battle UI updates.
			yield return null;

			UpdateBattleAfter();

			yield return null;

			if (battleData.retResult == 0)
			{
				//すべての演出が終わったあとで、サバからBattileInfo取得し、処理終了
				//設定が終わったら切替．
				yield return StartCoroutine(Co_RequestBattleInfo());
			}
			else
			{
				StartCoroutine(Co_SetResult((PvpResultType)battleData.retResult));
			}
		}
		private int GetSurvivalNum()
		{
			int count = 0;
			for (int i = 0; i < battleData.retPlayerCharacterList.Count; i++)
			{
				if (0 < battleData.retPlayerCharacterList[i].nowHp)
				{
					count++;
				}
			}
			return count;
		}
		/// <summary>
		/// Voice parameter is the number of fallen members, capped at 3: a party of 4 with 2 alive
		/// gives 2, and 5 with 1 alive gives 4, capped to 3. A negative result also gives 3.
		/// </summary>
		private void PlayResultWinVoice()
		{
			int party_num = battleData.retPlayerCharacterList.Count;
			int survive_num = GetSurvivalNum();
			int param_num = 0;
			int sur_num = (party_num - survive_num);
			if (3 <= sur_num || sur_num < 0)
			{
				param_num = 3;
			}
			else
			{
				param_num = sur_num;
			}
			m_root.PlayResultVoice(GetVoiceCharaID(battleInfo), param_num);
		}

		/// <summary>
		/// Without info, returns the leader. Otherwise it builds the living members of player entry
		/// 0 and returns the leader if alive, or else a random living member. It returns -1 when
		/// none is alive, and Random.Range excludes its max, so every index can be picked.
		/// </summary>
		public int GetVoiceCharaID(NetPvpGetBattleInfo _info)
		{
			int wkBaseKay = this.m_root.GetLeaderCharacter();

			if (_info == null)
			{
				return wkBaseKay;
			}

			List<int> memberList = new List<int>();
			memberList.Clear();
			for (int i = 0; i < _info.retPlayerList[0].memberList.Count; i++)
			{
				NetPvpGetBattleInfo.CharacterData wkData = _info.retPlayerList[0].memberList[i];
				if (0 < wkData.nowHp)
				{
					memberList.Add(wkData.characterId);
				}
			}

			if (0 < memberList.Count)
			{
				for (int i = 0; i < memberList.Count; i++)
				{
					if (wkBaseKay == memberList[i])
					{
						return memberList[i];
					}
				}
				return memberList[Random.Range(0, memberList.Count)];
			}

			return -1;

		}

		/// <summary>
		/// Disables retire and fades the BGM over 0.5 s. Win also plays the win voice. A result
		/// value outside the three cases shows the Win movie with no jingle. Turn -1 is passed to
		/// the result movie.
		/// </summary>
		private IEnumerator Co_SetResult(PvpResultType _result)
		{
			SetRetireButtonEnable(false);
			DyScene.Instance.StopBGM(0.5f);

			GameMovieView.MovieId movieId = GameMovieView.MovieId.Win;
			switch (_result)
			{
				case PvpResultType.Lose:
					movieId = GameMovieView.MovieId.Lose;
					m_root.PlayJingle(Game.JingleID.Lose);
					break;
				case PvpResultType.Draw:
					movieId = GameMovieView.MovieId.Draw;
					m_root.PlayJingle(Game.JingleID.Draw);
					break;
				case PvpResultType.Win:
					PlayResultWinVoice();
					movieId = GameMovieView.MovieId.Win;
					m_root.PlayJingle(Game.JingleID.Win);
					break;
			}
			//勝敗演出
			yield return StartCoroutine(Co_PlayMovie(movieId, -1));

			yield return StartCoroutine(m_root.Co_waitPlayingJingle());

			if (onGotoResult != null)
			{
				onGotoResult();
			}
		}

		/// <summary>
		/// Shows a No/Yes popup and waits until it is hidden. If the "pvp" bank is missing, it
		/// returns without ever calling _callback.
		/// </summary>
		private IEnumerator Co_RetireConfirmPopup(System.Action<bool> _callback)
		{
			MessageBank msgBank = Singleton<MessageManager>.Instance.GetBank("pvp");
			if (msgBank == null)
			{
				yield break;
			}

			string msg = string.Empty;
			string title = string.Empty;
			msg = msgBank.GetMessageByLabel("pvp_retire_confirm");
			title = msgBank.GetMessageByLabel("pvp_retire_title");

			bool isYes = false;
			// ポップアップ表示
			PopupWindow sysPop = GameManager.Instance.systemPopup;
			sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBody, PopupWindow.ButtonType.Double);
			sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
			sysPop.SetupText(title, msg);
			// Index 1 counts as yes, matching the No, Yes order given to SetupButtonText.
			sysPop.onClick = (_idx) =>
			{
				// Each handler removes itself so it fires once on this shared popup and is not
				// reused by its next opener.
				sysPop.onClick = null;
				isYes = _idx == 1;
			};
			sysPop.onClosed = () =>
			{
				sysPop.onClosed = null;
				if (_callback != null)
				{
					_callback(isYes);
				}
			};

			sysPop.Open();

			while (sysPop.visible)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Loops until stopped with StopCoroutine. With skipWait 0.1, a tap at 5.00 s sets skip,
		/// and a tap at 5.05 s is ignored. While bSkip is still set, further taps do not move
		/// m_prevSkipTime.
		/// </summary>
		public IEnumerator Co_TapCheck()
		{
			while (true)
			{
				TouchInfo ti = InputManager.Instance.GetTouchInfo(0);
				if (ti != null)
				{
					if (DyConst.IsTap(ti))
					{
						float currentTime = TimeWrapper.time;
						float time = currentTime - m_prevSkipTime;
						if (skipWait < time)
						{
							if (bSkip == false)
							{
								bSkip = true;
								m_prevSkipTime = currentTime;
							}
						}
					}
				}

				yield return null;
			}
		}

		public void ClearSkipFlag()
		{
			bSkip = false;
		}

		public bool IsSkip()
		{
			return bSkip;
		}

		/// <summary>
		/// Formation and commands stay disabled while the popup is open. On yes, -1 is sent as the
		/// command and only formation input returns. On no, both are re-enabled.
		/// </summary>
		private IEnumerator Co_RetireConfirm()
		{
			// Stays true if the popup callback never runs.
			bool isRecover = true;

			if (null != mCommandView)
			{
				this.mCommandView.SetFormationEnabled(false);
				this.mCommandView.SetCommandEnabled(false);
			}

			yield return StartCoroutine(Co_RetireConfirmPopup((bool ret) =>
			{
				isRecover = ret;
			}));

			if (isRecover)
			{
				CommandDecide(-1);
				mCommandView.SetFormationEnabled(true);
			}
			else
			{
				if (null != mCommandView)
				{
					mCommandView.SetFormationEnabled(true);
					mCommandView.SetCommandEnabled(true);
				}
			}
		}


		/// <summary>
		/// mCommandType is recorded only when a listener is attached.
		/// </summary>
		private void CommandDecide(int _command)
		{
			if (onClickCommand != null)
			{
				this.mCommandType = (PvpCommandType)_command;
				onClickCommand(_command);
			}
		}

		/// <summary>
		/// Clicks are dropped while a refresh is in progress.
		/// </summary>
		public void onClick_Command(int _command)
		{
			if (isRefreshing_ == false)
			{
				CommandDecide(_command);
			}
		}

		public void onClick_Retire()
		{
			//確認ポップアップ表示
			StartCoroutine(
				Co_RetireConfirm()
			);
		}
	}
}
