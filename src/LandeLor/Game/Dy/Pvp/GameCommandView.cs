/*
 * Drives the PvP battle formation display. Co_Restart pools ten formation items, five hit effects
 * and five damage popups. Rebuild places the items on grid attach points from server battle info,
 * and UpdateDisplay refreshes HP, defeat, finisher and status markers from it. Co_StartHitEffect
 * plays an attack: it flies hit effects from attacker to targets, plays sounds and spends damage
 * popups through SetDamage until Co_CheckDamageAnimation frees them. A separate command-result
 * sequence tweens the two formation halves. InitAnimation must run first to record their start
 * transforms, then Co_Start, Co_End and Co_Leave animate them, and ClearAnimation restores them.
 * Formation index 0 is the player side and 1 the enemy side throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.Pvp
{
	// コマンド表示.
	public class GameCommandView : UIObject
	{
		/// <summary>
		/// Tween targets for one formation: rot (radians, set by Co_End), scale and pos feed
		/// SetStartAnimation, while the init fields hold what InitAnimation recorded so
		/// ClearAnimation and Co_Start can return to it.
		/// </summary>
		public class FrmAnimationData
		{
			public float rot;
			public ViewTransformData initBaseTransformData;
			public ViewTransformData initTransformData;
			public float scale = 1.0f;
			public Vector2 pos = new Vector2(0, 0);
			public Vector2 initPos = new Vector2(0, 0);
		}

		/// <summary>
		/// Rotation in degrees for a formation, indexed [its own command, the opposing command];
		/// Co_End converts it to radians. Example: player command 3 against enemy command 1 gives
		/// TBL[3,1] = -90 for the player side and TBL[1,3] = -90 for the enemy side, and an own
		/// command of 0 always gives 0.
		/// </summary>
		private static float[,] cCOMMAND_ROTATION_TBL = 
		{
			// ぐー  ちょき  ぱー
			{  0.0f,  0.0f,  0.0f,  0.0f },	// なし
			{ -90.0f, -90.0f, -90.0f, -90.0f },	// ぐー
			{  90.0f,  90.0f,  90.0f,  90.0f },	// ちょき
			{   0.0f, -90.0f,  90.0f,   0.0f },	// ぱー
		};

		/// <summary>
		/// One 60 Hz frame; every tween entry point reapplies it because a skip in Co_CheckAnime
		/// overwrites DT with the full duration.
		/// </summary>
		private const float cDEF_DT = (1.0f/60.0f);
		[SerializeField] private List<GameCommandViewBtnParts> m_btnParts;	// コマンドボタン.
		[SerializeField] private List<RectTransform> m_PlayerFormationAttachList;	// プレイヤー出力テーブル.
		[SerializeField] private List<RectTransform> m_EnemyFormationAttachList;	// エネミー出力テーブル.
		[SerializeField] private List<RawImageEx> m_ImageList;	// 背景パーツ.
		[SerializeField] private RawImageEx m_commandImage;	// 攻撃予想図イメージ.
		[SerializeField] private RawImageEx m_Frm1BaseImage;	// キャラ背景上.
		[SerializeField] private RawImageEx m_Frm2BaseImage; // キャラ背景下.


		/// <summary>
		/// Ten pooled items: team 0 uses slots 0-4 and team 1 slots 5-9, as assigned in
		/// Co_SetFormation.
		/// </summary>
		private List<GameFormationItem> m_FormationItemList;
		private List<GameHitEffectView> m_HitEffectList;
		/// <summary>
		/// Links each placed item to its character view in the layout; used for world positions,
		/// attacker lookup and face counter-rotation in Co_End.
		/// </summary>
		private Dictionary<GameFormationItem, ViewBase> m_CharacterViewList;
		/// <summary>
		/// Formation views found by id in Co_Restart; the list index is the team, as GetView reads
		/// it.
		/// </summary>
		private List<ViewBase> m_FormationViewList;
		private List<GameDamageView> m_DamageList;
		/// <summary>
		/// Popups started since the last Co_CheckDamageAnimation, which waits on them before the
		/// pool is reused.
		/// </summary>
		private List<GameDamageView> m_CheckDamageList;
		/// <summary>
		/// Next unused slot in m_DamageList; once it reaches 5, SetDamage still updates HP but
		/// shows no further popup.
		/// </summary>
		private int m_DamageObjCount;
		private LayoutUGUIRuntime mRuntime;	// 「SW_PVPBTL_COMMON_FORMATION」.

		public System.Action<int> onClickCommand { get; set; }          // コマンドボタン押下時のコールバック
		public System.Action onGotoResult { get; set; }                 // サーバへのデータ送信&画面遷移
		public GameView gameView { get; set; }                          // ゲームViewへの参照
		private int playerCommand { get; set; }                         // 親コマンド
		private int enemyCommand { get; set; }                          // 敵コマンド
		/// <summary>
		/// Caches the in/out animation layout and the LayoutUGUIRuntime; Co_Restart needs mRuntime
		/// to find formation views and Co_SetFormation to find character views.
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_1_btl_select_formation_2") as AbsoluteLayout;

			mRuntime = GetComponent<LayoutUGUIRuntime>();

			return true;
		}
		/// <summary>
		/// Loads the items one at a time, waiting first for the load callback to deliver the
		/// component and then, if needed, for Setup to make it ready, so only ready items enter the
		/// pool.
		/// </summary>
		private System.Collections.IEnumerator Co_SetupFormationItem()
		{
			m_FormationItemList = new List<GameFormationItem>();
			for(int i=0;i<10;i++)
			{
				GameFormationItem item = null;
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.PvpBattleFormationListItem, (loadObj) =>
				{
					item = loadObj.GetComponent<GameFormationItem>();
				}));
				while (item == null)
				{
					yield return null;
				}
				if (item.isReady == false)
				{
					item.Setup(null);
					while (item.isReady == false)
						yield return null;
				}
				m_FormationItemList.Add(item);
			}
		}
		private System.Collections.IEnumerator Co_SetupHitEffect()
		{
			m_HitEffectList = new List<GameHitEffectView>();
			for (int i = 0; i < 5; i++)
			{
				GameHitEffectView item = null;
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.PvpBattleHitEffect, (loadObj) =>
				{
					item = loadObj.GetComponent<GameHitEffectView>();
				}));
				while (item == null)
				{
					yield return null;
				}
				if (item.isReady == false)
				{
					item.Setup(null);
					while (item.isReady == false)
						yield return null;
				}
				// Hit effects and damage popups go through TransitionManager.SetCanvasFront;
				// formation items do not, since they are parented into the layout grid instead.
				TransitionManager.SetCanvasFront(item.gameObject);
				m_HitEffectList.Add(item);
			}
		}
		private System.Collections.IEnumerator Co_SetupDamageItem()
		{
			m_DamageList = new List<GameDamageView>();
			for (int i = 0; i < 5; i++)
			{
				GameDamageView item = null;
				yield return Co_LoadUIObjectPref(UIAssetManager.Type.PvpBattleDamage2, (loadObj) =>
				{
					item = loadObj.GetComponent<GameDamageView>();
				});
				while (item == null)
				{
					yield return null;
				}
				if (item.isReady == false)
				{
					item.Setup(null);
					while (item.isReady == false)
						yield return null;
				}
				TransitionManager.SetCanvasFront(item.gameObject);
				m_DamageList.Add(item);
			}
			// A fresh pool starts with no popups in use.
			m_DamageObjCount = 0;
		}

		/// <summary>
		/// Resets the per-battle collections, looks up the formation views, then loads the three
		/// pools in sequence so each is complete before the next starts; AddRefreshCount and
		/// SubRefreshCount bracket the whole sequence.
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart()
		{
			// GameDyData関連の初期化(戦闘開始時).
			AddRefreshCount();

			// ビュー系の初期化.
			m_FormationViewList = new List<ViewBase>();
			m_CharacterViewList = new Dictionary<GameFormationItem, ViewBase>();	
			m_CheckDamageList = new List<GameDamageView>();
			// Without mRuntime no formation views are collected, so GetView returns null and the
			// command animations have no views to move.
			if( null != mRuntime ) {
				// テーブル参照. アニメーションさせるのはフォーメーションのみ.
				ViewBase vb = mRuntime.Layout.FindViewById("formation_1");
				if (vb != null)
				{
					m_FormationViewList.Add(vb);
				}
				vb = mRuntime.Layout.FindViewById("formation_2");
				if (vb != null)
				{
					m_FormationViewList.Add(vb);
				}
			}
			yield return StartCoroutine(Co_SetupFormationItem());
			yield return StartCoroutine(Co_SetupHitEffect());
			yield return StartCoroutine(Co_SetupDamageItem());
			SubRefreshCount();
		}

		// 終了処理.
		public override System.Collections.IEnumerator Co_Clear()
		{
			// Formation items are detached from their grid parents before their prefab is freed,
			// and each pool list is nulled so later lookups find no items.
			AddRefreshCount();
			if (m_FormationItemList != null)
			{
				for (int i = 0; i < m_FormationItemList.Count; i++)
				{
					RemoveAttach(m_FormationItemList[i].transform, m_FormationItemList[i].parent);
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.PvpBattleFormationListItem, m_FormationItemList[i].gameObject));
				}
				m_FormationItemList.Clear();
				m_FormationItemList = null;
			}
			if(m_HitEffectList != null)
			{
				for(int i=0;i<m_HitEffectList.Count;i++)
				{
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.PvpBattleHitEffect, m_HitEffectList[i].gameObject));
				}
				m_HitEffectList.Clear();
				m_HitEffectList = null;
			}
			if(m_DamageList != null)
			{
				for(int i=0;i<m_DamageList.Count;i++)
				{
					yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.PvpBattleDamage2, m_DamageList[i].gameObject));
				}
				m_DamageList.Clear();
				m_DamageList = null;
			}
			m_DamageObjCount = 0;

			m_FormationViewList.Clear();
			m_FormationViewList = null;
			m_CharacterViewList.Clear();
			m_CharacterViewList = null;
			if (m_CheckDamageList != null)
			{
				m_CheckDamageList.Clear();
				m_CheckDamageList = null;
			}
			SubRefreshCount();
		}

		/// <summary>
		/// Parents an item under the layout view owning the attach point, only if it has no parent
		/// yet; the LayoutUGUIRuntime comes from this object or, failing that, from an ancestor.
		/// </summary>
		private void SetAttach(Transform trans, RectTransform rt)
		{
			if (trans.parent == null)
			{
				LayoutUGUIRuntime luR = GetComponent<LayoutUGUIRuntime>();
				if (luR == null)
					luR = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(transform);
				AbsoluteLayout abstL = luR.FindViewBase(rt) as AbsoluteLayout;
				DyUtility.SetParent(rt.transform, abstL, trans, false);
			}
		}
		/// <summary>
		/// Inverse of SetAttach, run only for items that still have a parent.
		/// </summary>
		private void RemoveAttach(Transform trans, RectTransform rt)
		{
			if (trans.parent != null)
			{
				LayoutUGUIRuntime luR = GetComponent<LayoutUGUIRuntime>();
				if (luR == null)
					luR = LayoutUGUIUtility.GetParentComponent<LayoutUGUIRuntime>(transform);
				AbsoluteLayout abstL = luR.FindViewBase(rt) as AbsoluteLayout;
				DyUtility.RemoveParent(rt.transform, abstL, trans);
			}
		}

		/// <summary>
		/// Starts the in-animation and drops the transition count at once, without waiting for the
		/// animation.
		/// </summary>
		protected override System.Collections.IEnumerator Co_AppearMain()
		{
			AddTransitionCount();
			m_animInOutAbs.StartSiblingAnimIn();
			SubTransitionCount();
			yield return null;
		}
		/// <summary>
		/// Unlike Co_AppearMain, holds the transition count for one frame after starting the
		/// out-animation.
		/// </summary>
		protected override System.Collections.IEnumerator Co_LeaveMain()
		{
			AddTransitionCount();
			m_animInOutAbs.StartSiblingAnimOut();
			yield return null;
			SubTransitionCount();
			yield return null;
		}
		#region Initialize

		/// <summary>
		/// Entry data per team, indexed by team in GetWeaponShotSE; Initialize replaces it
		/// wholesale and ignores null.
		/// </summary>
		private List<NetPvpEntryData> entryDataList = new List<NetPvpEntryData>();
		public NetPvpGetBattleInfo battleInfo { get; private set; }           // 戦闘情報
		public void Initialize(List<NetPvpEntryData> _entryData)
		{
			if (_entryData == null) return;
			entryDataList.Clear();
			entryDataList.AddRange(_entryData);
		}
		/// <summary>
		/// True while Co_Rebuild runs, so callers can poll until placement finishes.
		/// </summary>
		public bool isRebuild { get; set; }
		public void Rebuild(NetPvpGetBattleInfo _battleInfo)
		{
			StartCoroutine(Co_Rebuild(_battleInfo));
		}

		/// <summary>
		/// Every pooled item is hidden before placing, so members missing from the new info stay
		/// hidden; a null battle info leaves all items hidden.
		/// </summary>
		private System.Collections.IEnumerator Co_Rebuild(NetPvpGetBattleInfo _battleInfo)
		{
			isRebuild = true;
			battleInfo = _battleInfo;
			// 編成をOFF.
			ClearFormationUI();
			if (battleInfo != null)
			{
				yield return StartCoroutine(Co_SetFormation(battleInfo));
			}
			isRebuild = false;
		}
		/// <summary>
		/// Maps a grid cell to an attach point with index y*5 + x, e.g. y=1, x=2 gives 7. Team 0
		/// reads the player list and any other team the enemy list; an index at or past the list
		/// count gives null.
		/// </summary>
		private RectTransform GetAttachTransform(int _team, PvpPosition _pos)
		{
			if (m_PlayerFormationAttachList == null && m_EnemyFormationAttachList == null) return null;
			if (_pos == null) return null;
			RectTransform rt = null;
			int y = _pos.y;
			int x = _pos.x;
			int index = (y * 5) + x;
			// インデックスが範囲外.
			if (_team == 0)
			{
				if (index >= m_PlayerFormationAttachList.Count)
				{
					return null;
				}
				rt = m_PlayerFormationAttachList[index];
			}
			else
			{
				if (index >= m_EnemyFormationAttachList.Count)
				{
					return null;
				}
				rt = m_EnemyFormationAttachList[index];
			}
			return rt;
		}
		/// <summary>
		/// Places each member on its grid cell using pool slot t*5 + j, so the second member of
		/// team 1 uses item 6. Members without a position or attach point are skipped and their
		/// item stays hidden. The character view id uses 1-based team, row and column, e.g. team 0
		/// at y=0, x=1 gives sw_pvp_btl_common_formation_01_chara1_2.
		/// </summary>
		private System.Collections.IEnumerator Co_SetFormation(NetPvpGetBattleInfo _battleInfo)
		{
			if (_battleInfo == null) yield break;

			for (int t = 0; t < _battleInfo.retPlayerList.Count; t++)
			{
				NetPvpGetBattleInfo.PlayerList p = _battleInfo.retPlayerList[t];
				for (int j = 0; j < p.memberList.Count; j++)
				{
					int charaID = p.memberList[j].characterId;
					int initHp = p.memberList[j].initHp;
					int nowHp = p.memberList[j].nowHp;
					int itemIndex = (t * 5) + j;
					PvpPosition pos = p.formationData.GetPosData(charaID);
					RectTransform rt = GetAttachTransform(t, pos);
					if (null == rt) continue;
					GameFormationItem item = m_FormationItemList[itemIndex];
					item.SetEnabled(true);
					item.characterID = charaID;
					item.initHp = initHp;
					item.nowHp = nowHp;
					item.team = t;
					item.parent = rt;
					item.gameSetting = gameView.gameSetting;
					item.SetupSpEffectList();
					ViewBase v = mRuntime.Layout.FindViewByExId(string.Format("sw_pvp_btl_common_formation_{0:D2}_chara{1}_{2}", t + 1, (pos.y + 1), (pos.x + 1)));
					if (v != null)
					{
						m_CharacterViewList[item] = v;
					}
					SetAttach(item.transform, rt);
					item.UpdateDisplay();
				}
			}
		}
		/// <summary>
		/// Resets the per-turn state of every pooled item, placed or not.
		/// </summary>
		public void InitFormationItem()
		{
			if (m_FormationItemList != null)
			{
				for (int i = 0; i < m_FormationItemList.Count; i++)
				{
					m_FormationItemList[i].InitializeTurn();
				}
			}
		}
		/// <summary>
		/// アイテムの状態を更新.
		/// </summary>
		public void Update_UI(NetPvpGetBattleInfo _battleInfo)
		{
			// The new info must be stored before UpdateDisplay, which reads HP, finisher and
			// status data from it.
			if (_battleInfo == null) return;
			battleInfo = _battleInfo;
			InitFormationItem();
			UpdateDisplay();
		}

		private void ClearFormationUI()
		{
			if (m_FormationItemList != null)
			{
				for (int i = 0; i < m_FormationItemList.Count; i++)
				{
					m_FormationItemList[i].SetEnabled(false);
				}
			}
		}
		/// <summary>
		/// Linear search of the team's member list in the current battleInfo; returns null when the
		/// character is not listed.
		/// </summary>
		private NetPvpGetBattleInfo.CharacterData GetCharaData(int _team, int _charaID)
		{
			NetPvpGetBattleInfo.PlayerList p = battleInfo.retPlayerList[_team];
			for (int i = 0; i < p.memberList.Count; i++)
			{
				if (_charaID == p.memberList[i].characterId)
				{
					return p.memberList[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Copies the side's active status list (player for team 0, enemy otherwise) and applies
		/// each entry whose characterID matches, so a character with several entries gets
		/// SetSpEffect once per entry; a null list contributes nothing.
		/// </summary>
		private void UpdateSpSkillEffect(GameFormationItem _item)
		{
			if (null == _item) return;

			int team = _item.team;
			int charaId = _item.characterID;
			List<NetPvpGetBattleInfo.ActiveSkillStatus> listSE = new List<NetPvpGetBattleInfo.ActiveSkillStatus>();
			if (_item.team == 0)
			{
				if( null != battleInfo.retPlayerActiveStatusList ) {
					listSE.AddRange(battleInfo.retPlayerActiveStatusList);
				}
			}
			else
			{
				if( null != battleInfo.retEnemyActiveStatusList ) {
					listSE.AddRange(battleInfo.retEnemyActiveStatusList);
				}
			}
			if (0 < listSE.Count)
			{
				for (int j = 0; j < listSE.Count; j++)
				{
					if (_item.characterID == listSE[j].characterID)
					{
						_item.SetSpEffect(listSE[j].statusType);
					}
				}
			}
		}

		/// <summary>
		/// Items with characterID or team -1 are unassigned and skipped. For the rest, HP is
		/// overwritten from server data rather than from values tracked by SetDamage. nowHp 0 or
		/// below shows defeat; otherwise finisherFlag 2 marks the finisher ready and status effects
		/// are reapplied. Hit effects are reset afterwards.
		/// </summary>
		private void UpdateDisplay()
		{
			if (m_FormationItemList != null)
			{
				for (int i = 0; i < m_FormationItemList.Count; i++)
				{
					GameFormationItem item = m_FormationItemList[i];
					int charaID = item.characterID;
					int team = item.team;
					int initHp = item.initHp;
					int nowHp = item.nowHp;

					if (charaID == -1)
					{
						continue;
					}

					if (-1 == team)
					{
						continue;
					}

					item.SetEnabled(true);
					NetPvpGetBattleInfo.CharacterData charaInfo = GetCharaData(team, charaID);
					item.initHp = charaInfo.initHp;
					item.nowHp = charaInfo.nowHp;
					if (charaInfo.nowHp <= 0)
					{
						// 戦闘不能.
						item.SetDefeat();
					}
					else
					{
						bool b = false;

						// 必殺制限.
						if (charaInfo.finisherFlag == 2)
						{
							b = true;
						}
						item.SetFinisherReady(b);
						// SP効果ステータスを設定.
						UpdateSpSkillEffect(item);
					}
					// 表示更新.
					item.UpdateDisplay();
				}

			}
			if (m_HitEffectList != null)
			{
				for (int i = 0; i < m_HitEffectList.Count; i++)
				{
					m_HitEffectList[i].InitializeAnimation();
				}
			}
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void SetCommand(int _ownCommand, int _enemyCommand)
		{
			// Read by Co_End as row and column of the 4x4 rotation table, so each must be 0-3.
			playerCommand = _ownCommand;
			enemyCommand = _enemyCommand;
		}
		/// <summary>
		/// Returns the locally tracked nowHp of the first matching item, or 0 when none matches.
		/// </summary>
		public int GetCharaNowHp(int _team, int _charaID)
		{
			if (m_FormationItemList != null)
			{
				for (int i = 0; i < m_FormationItemList.Count; i++)
				{
					GameFormationItem item = m_FormationItemList[i];
					if (_team == item.team && _charaID == item.characterID)
					{
						return item.nowHp;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Only plain damage lowers tracked HP, clamped at zero (nowHp 30, damage 50 gives 0);
		/// recover and fixed-damage hits leave nowHp unchanged here. While fewer than 5 popups are
		/// in use, one is taken from the pool. Its type is chosen with critical first, then
		/// recover, fixed, then white, and it is positioned at the character's world position with
		/// y reduced by 20.
		/// </summary>
		public void SetDamage(int _team, int _charaID, int _givenCharaID, int _damage, bool _isEvasion, bool _isCritical, bool _isRecover, bool _isFixedDamage, bool _isDoubleHit)
		{
			if (m_FormationItemList != null)
			{
				for (int i = 0; i < m_FormationItemList.Count; i++)
				{
					GameFormationItem item = m_FormationItemList[i];
					if (_team == item.team && _charaID == item.characterID)
					{
						if (false == _isRecover && false == _isFixedDamage) 
						{
							int curHP = GetCharaNowHp(_team, _charaID);
							curHP -= _damage;
							if (curHP <= 0)
							{
								curHP = 0;
							}
							item.nowHp = curHP;
						}
						item.UpdateDisplay();
						if (m_DamageObjCount < 5)
						{
							GameDamageView obj = m_DamageList[m_DamageObjCount];
							GameDamageView.DamageType type;
							if (_isCritical == true)
							{
								type = GameDamageView.DamageType.Critical;
							}
							else if (_isRecover == true)
							{
								type = GameDamageView.DamageType.Recover;
							}
							else if (_isFixedDamage == true)
							{
								type = GameDamageView.DamageType.Red;
							}
							else
							{
								type = GameDamageView.DamageType.White;
							}
							Vector2 pos = GetWorldCharaPosition(_team, _charaID);
							pos.y -= 20.0f;
							obj.SetPosition(pos);
							obj.SetDamage(type, _damage, _isCritical, _isEvasion, _givenCharaID, _isDoubleHit);
							m_DamageObjCount++;
							m_CheckDamageList.Add(obj);
						}
					}
				}
			}
		}


		/// <summary>
		/// Waits in order until each started popup stops playing, then empties the list and resets
		/// the counter so SetDamage can reuse all five.
		/// </summary>
		public System.Collections.IEnumerator Co_CheckDamageAnimation()
		{
			if (m_CheckDamageList == null) yield break;
			if (0 >= m_CheckDamageList.Count) yield break;
			for (int i = 0; i < m_CheckDamageList.Count; i++)
			{
				while (m_CheckDamageList[i].IsPlaying() == true)
				{
					yield return null;
				}
			}
			m_CheckDamageList.Clear();
			m_DamageObjCount = 0;
		}

		/// <summary>
		/// Rotates a vector by _rot radians about the origin; e.g. (10, 0) with pi/2 gives about
		/// (0, 10).
		/// </summary>
		private Vector2 GetPosRotation(Vector2 _pos, float _rot)
		{
			Vector2 ret = new Vector2(0, 0);
			ret.x = (_pos.x * Mathf.Cos(_rot)) - (_pos.y * Mathf.Sin(_rot));
			ret.y = (_pos.x * Mathf.Sin(_rot)) + (_pos.y * Mathf.Cos(_rot));
			return ret;
		}

		/// <summary>
		/// The character view's local position is rotated by the formation's rotation and offset by
		/// the formation's position, so the result follows the formation after Co_End turns it.
		/// Returns (0, 0) if either view is missing.
		/// </summary>
		private Vector2 GetWorldCharaPosition(int _team, int _charaID)
		{
			Vector2 retPos = new Vector2(0, 0);
			LanbeTix.Gfx.ViewBase v = GetView(_team);
			LanbeTix.Gfx.ViewBase v2 = GetCharacterViewBase(_team, _charaID);
			if (v != null)
			{
				if (v2 != null)
				{
					retPos = GetPosRotation(v2.TransformData.Pos, v.TransformData.Rot);
					retPos += v.TransformData.Pos;
				}
			}
			return retPos;
		}

		/// <summary>
		/// Picks the shot sound category from the attack attribute of the member's equipped weapon
		/// in entryDataList[_team]. Unknown attributes, a missing weapon record or a character
		/// absent from the entry all end at DyUtility.GetCharaWeaponCategory. The returned int is
		/// the WeaponType value.
		/// </summary>
		private int GetWeaponShotSE(int _team, int _charaID)
		{
			WeaponType wepType = WeaponType.Off;
			if (entryDataList != null)
			{
				NetPvpEntryData e = entryDataList[_team];
				for (int j = 0; j < e.memberList.Count; j++)
				{
					LandeLor.Game.Common.PvpCharacterData p = e.memberList[j];
					if (_charaID == p.characterId)
					{
						DbWeapon dbWep = LanbeTix.SingletonBehaviour<Database>.Instance.weapon.GetDbData(p.equipmentWeaponId);
						if (dbWep != null)
						{
							switch ((WeaponAttackAttr)dbWep.attack_attr)
							{
								case WeaponAttackAttr.Piercing:	// 貫通.
									wepType = WeaponType.SniperRifle;
									break;
								case WeaponAttackAttr.Rapid:	// ラピッド.
									wepType = WeaponType.AssaultRifle;
									break;
								case WeaponAttackAttr.Explosion:	// 爆発.
									wepType = WeaponType.HeavyGun;
									break;
								case WeaponAttackAttr.Sword:// 剣.
									wepType = WeaponType.Sword;
									break;
								case WeaponAttackAttr.Twin:	// ツイン.
									wepType = WeaponType.Automatic;
									break;
								case WeaponAttackAttr.Homing:	// ホーミング.
									wepType = WeaponType.Funnel;
									break;
								default:// 未定義.
									wepType = DyUtility.GetCharaWeaponCategory(_charaID);
									break;
							}
						}
						break;
					}
				}
			}
			if (wepType == WeaponType.Off)
			{
				wepType = DyUtility.GetCharaWeaponCategory(_charaID);
			}
			return (int)wepType;
		}

		private bool IsCharacterExist(List<int> _list, int _charaID)
		{
			if (_list == null) return false;
			if (0 >= _list.Count) return false;
			for (int i = 0; i < _list.Count; i++)
			{
				if (_list[i] == _charaID)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Targets are on the other team (_team ^ 1 swaps 0 and 1), and their positions are
		/// gathered first. The attack effect and shot sound then start, and up to five hit effects
		/// fly from attacker to targets; targets beyond the fifth take damage with no effect. With
		/// skip active, flights are cut short, hit animations are not played, the attacker's effect
		/// is skipped and the skip flag is cleared.
		/// </summary>
		public System.Collections.IEnumerator Co_StartHitEffect(int _team, NetPvpBattle.CharacterList _charaData)
		{
			if (0 >= _charaData.attackList.Count) yield break;
			Vector2 attackPos = GetWorldCharaPosition(_team, _charaData.characterId);
			List<Vector2> defensePosList = new List<Vector2>();
			for (int i = 0; i < _charaData.attackList.Count; i++)
			{
				int defenseTeam = _team ^ 1;
				int defenseCharaID = _charaData.attackList[i].characterId;
				Vector2 defPos = GetWorldCharaPosition(defenseTeam, defenseCharaID);
				defensePosList.Add(defPos);
			}
			WeaponType wepType = DyUtility.GetCharaWeaponCategory(_charaData.characterId);
			if (0 < defensePosList.Count)
			{
				GameFormationItem attackCharaItem = GetCharacterFormationItem(_team, _charaData.characterId);
				if (null != attackCharaItem)
				{
					attackCharaItem.PlayAttackEffect();
				}
				// 攻撃SE.
				int wepSE = GetWeaponShotSE(_team, _charaData.characterId);
				gameView.PlayShotSE(wepSE);

				for (int i = 0; i < defensePosList.Count; i++)
				{
					if (i >= m_HitEffectList.Count) continue;
					m_HitEffectList[i].SetEnabled(true);
					m_HitEffectList[i].Move(attackPos, defensePosList[i]);
				}

				// エフェクトオブジェクトの移動を待つ.
				for (int i = 0; i < defensePosList.Count; i++)
				{
					if (i >= m_HitEffectList.Count) continue;
					// Skip is checked every frame of the wait, so pressing it mid-flight finishes
					// the remaining flights.
					while (m_HitEffectList[i].IsMoving())
					{
						if (gameView.IsSkip())
						{
							m_HitEffectList[i].Skip();
						}
						yield return null;
					}
				}


				// アニメーション開始.
				if (!gameView.IsSkip())
				{
					for (int i = 0; i < defensePosList.Count; i++)
					{
						if (i >= m_HitEffectList.Count) continue;
						m_HitEffectList[i].Play();
					}
				}
				// ヒットSE.
				gameView.PlayOtherSE(Game.PvpSeID.Hit);

				// ダメージ数値.
				List<int> multipleHitList = new List<int>();
				// A target counts as a double hit when an earlier entry in this attack list
				// already hit it, e.g. targets A, A give false then true; only Automatic weapons
				// keep the flag. Negative damage is passed as evasion.
				multipleHitList.Clear();
				for (int i = 0; i < _charaData.attackList.Count; i++)
				{
					int charaId = _charaData.attackList[i].characterId;
					int damage = _charaData.attackList[i].damage;
					bool isCritical = (_charaData.attackList[i].critical == 1) ? true : false;
					int defeat = _charaData.attackList[i].defeat;
					bool isDoubleHit = IsCharacterExist(multipleHitList, charaId);
					if (wepType != WeaponType.Automatic)
					{
						isDoubleHit = false; // ツインギア以外は、ダブルヒット表記しない.
					}
					SetDamage(_team ^ 1, charaId, _charaData.characterId, damage, (damage < 0) ? true : false, isCritical, false, false, isDoubleHit);
					multipleHitList.Add(charaId);
				}

				if (!gameView.IsSkip())
				{
					// アニメーション終了待ち.
					for (int i = 0; i < defensePosList.Count; i++)
					{
						if (i >= m_HitEffectList.Count) continue;
						while (m_HitEffectList[i].IsPlaying())
						{
							yield return null;
						}
					}
					// All pooled effects are disabled, not only the ones used by this attack.
					for (int i = 0; i < m_HitEffectList.Count; i++)
					{
						m_HitEffectList[i].SetEnabled(false);
					}
					while (null != attackCharaItem && attackCharaItem.IsAttackEffectPlaying())
					{
						yield return null;
					}
				}
				else
				{
					for (int i = 0; i < m_HitEffectList.Count; i++)
					{
						m_HitEffectList[i].SetEnabled(false);
					}
					if (null != attackCharaItem)
					{
						attackCharaItem.SkipAttackEffect();
					}
					gameView.ClearSkipFlag();
				}
				// Damage popups are waited on even after a skip.
				yield return StartCoroutine(Co_CheckDamageAnimation());
			}
			defensePosList.Clear();
		}

		/// <summary>
		/// コマンドボタンの表示・非表示.
		/// </summary>
		public void SetCommandEnabled(bool sw)
		{
			// Background images, each button part's enabled state and visibility, and the preview
			// image switch together.
			if (m_ImageList != null)
			{
				for (int i = 0; i < m_ImageList.Count; i++)
				{
					m_ImageList[i].enabled = sw;
				}
			}
			if (m_btnParts != null)
			{
				for (int i = 0; i < m_btnParts.Count; i++)
				{
					m_btnParts[i].enabled = sw;
					m_btnParts[i].SetVisible(sw);
				}
			}
			if (null != m_commandImage)
			{
				m_commandImage.enabled = sw;
			}
		}

		/// <summary>
		/// フォーメーションの表示・非表示.
		/// </summary>
		public void SetFormationEnabled(bool sw)
		{
			if (m_FormationViewList != null)
			{
				for (int i = 0; i < m_FormationViewList.Count; i++)
				{
					m_FormationViewList[i].enabled = sw;
				}
			}
		}

		/// <summary>
		/// 戦闘不能表示.
		/// </summary>
		public void SetDefeat(int _team, int _charaID)
		{
			// Only the first matching item is changed.
			if (m_FormationItemList != null)
			{
				for (int i = 0; i < m_FormationItemList.Count; i++)
				{
					GameFormationItem item = m_FormationItemList[i];
					if (_team == item.team && _charaID == item.characterID)
					{
						item.SetDefeat();
						break;
					}
				}
			}
		}

		public void SetFinisherReady(int _team, int _charaID, bool sw)
		{
			if (m_FormationItemList != null)
			{
				for (int i = 0; i < m_FormationItemList.Count; i++)
				{
					GameFormationItem item = m_FormationItemList[i];
					if (_team == item.team && _charaID == item.characterID)
					{
						item.SetFinisherReady(sw);
						break;
					}
				}
			}
		}

		/// <summary>
		/// チーム全員が戦闘不能かどうか.
		/// </summary>
		public bool IsAllDefeated(int _team)
		{
			// Returns true when no item of the team is still standing, which includes a team with
			// no items or a missing pool.
			if (m_FormationItemList != null)
			{
				for (int i = 0; i < m_FormationItemList.Count; i++)
				{
					GameFormationItem item = m_FormationItemList[i];
					if (_team == item.team && false == item.IsDefeated())
					{
						return false;
					}
				}
			}
			return true;
		}

		#endregion // Initialize

		#region コマンド結果アニメ

		/// <summary>
		/// One entry per formation view, in the same order as m_FormationViewList; filled by
		/// InitAnimation and emptied by ClearAnimation, so the tween coroutines may index it only
		/// between the two.
		/// </summary>
		private List<FrmAnimationData> animList = new List<FrmAnimationData>();
		/// <summary>
		/// Tween duration passed to StartAnim; each coroutine sets it first, and Co_CheckAnime
		/// reuses it as a one-step DT when skipping.
		/// </summary>
		private float mTime = 1.0f;	// アニメーション時間.
		/// <summary>
		/// Overwritten for each view in InitAnimation, so the last view's type is the one
		/// ClearAnimation restores to all views.
		/// </summary>
		private ViewBase.EAnimType mPrevAnimeType = ViewBase.EAnimType.frameAnim;
		private float DT = cDEF_DT;
		public void SetDt(float _dt)
		{
			DT = _dt;
		}
		// 初期化.
		public void InitAnimation()
		{
			// Switches each formation view to interpolation animation and records its base
			// transform, transform and on-screen position as the return point, with rotation and
			// scale neutral; sets mIsReady, which Co_Start checks.
			for (int i = 0; i < m_FormationViewList.Count; i++)
			{
				ViewBase v = m_FormationViewList[i];
				mPrevAnimeType = v.AnimType;
				v.AnimType = ViewBase.EAnimType.interpolationAnim;
				FrmAnimationData a = new FrmAnimationData();
				// 初期化用記録.
				a.initBaseTransformData = v.viewAnimation.Base;
				a.initTransformData = v.TransformData;
				// 表示位置.
				a.initPos.x = v.X;
				a.initPos.y = v.Y;
				// ランダムな回転情報は管理から外す.
				a.rot = 0.0f;
				a.scale = 1.0f;
				a.pos = a.initPos;
				animList.Add(a);
			}
			SetDt(cDEF_DT);
			mIsReady = true;
		}
		// 初期位置を取得(そのまま値を操作できると怖いのでゲッターでまるめる).
		private Vector2 GetInitPosition(int _index)
		{
			if (animList != null)
			{
				// Returns the position InitAnimation recorded for that formation.
				return animList[_index].initPos;
			}
			else
			{
				return new Vector2(0, 0);
			}
		}
		// アニメーションデータを削除(位置バグ対処用).
		private bool mIsReady;
		/// <summary>
		/// Returns each formation to its recorded position with zero rotation and unit scale in a
		/// single step (mTime 1 and UpdateAnim(1)). It then restores the saved animation type,
		/// resets every character face rotation and drops the animation data. animList must hold an
		/// entry for every formation view.
		/// </summary>
		public void ClearAnimation()
		{
			// 初期化.
			for (int i = 0; i < m_FormationViewList.Count; i++)
			{
				ViewBase v = m_FormationViewList[i];
				FrmAnimationData a = animList[i];
				if (v != null && a != null)
				{
					ViewTransformData baseData = v.viewAnimation.Base;
					baseData = a.initBaseTransformData;
					// 1フレで初期値に戻る.
					mTime = 1.0f;
					a.scale = 1.0f;	// 初期位置に戻すには初期化時に保存した情報からデータを更新する必要があるが
					a.rot = 0.0f;	// 初期化時にランダムな回転に対応できていなかったので、全員非表示になって戻らないバグが起きうる...ので暫定でランダムな回転処理をオフにする
					a.pos = GetInitPosition(i);
					// Position and rotation animation are both enabled so a rotation left by
					// Co_End is undone too.
					SetStartAnimation(i, true, true);
					v.UpdateAnim(1.0f);
					baseData.Rot = 0f;
					baseData.ScaleX = 1.0f;
					baseData.ScaleY = 1.0f;
					baseData.Pos = GetInitPosition(i);
					v.AnimType = mPrevAnimeType;
				}
			}
			// フォーメーションの顔の向き.
			if (m_CharacterViewList != null)
			{
				foreach (KeyValuePair<GameFormationItem, ViewBase> p in m_CharacterViewList)
				{
					p.Value.TransformData.Rot = 0.0f;
				}
			}
			animList.Clear();
			mIsReady = false;
		}
		private ViewBase GetView(int _team)
		{
			if (m_FormationViewList == null) return null;
			if (_team >= m_FormationViewList.Count) return null;
			return m_FormationViewList[_team];
		}
		private void SetStartAnimation(int _team, bool _posAnimeEnabled, bool _rotAnimeEnabled)
		{
			FrmAnimationData a = animList[_team];
			ViewBase v = GetView(_team);
			ViewTransformData baseData = v.viewAnimation.Base;
			ViewAnimation anime = v.viewAnimation;
			anime.IsPosAnim = _posAnimeEnabled;
			anime.IsRotAnim = _rotAnimeEnabled;
			baseData.Pos = new Vector2(v.X, v.Y);
			v.SetAnimTargetPos(a.pos.x, a.pos.y);
			v.SetAnimTargetRot(a.rot);
			v.SetAnimTargetScale(a.scale, a.scale);

			v.StartAnim(mTime);
		}

		/// <summary>
		/// Steps both formation tweens by DT each frame and stops as soon as either view reports
		/// its animation ended. While skip is active, DT becomes the full duration so the next step
		/// completes the tween. Afterwards each base transform is set to its target rot, scale and
		/// pos. Needs views 0 and 1 to exist.
		/// </summary>
		private System.Collections.IEnumerator Co_CheckAnime()
		{
			ViewBase ownView = GetView(0);
			ViewBase enmView = GetView(1);
			while (ownView.viewAnimation.IsAnimEnd == false && enmView.viewAnimation.IsAnimEnd == false)
			{
				if (gameView.IsSkip())
				{
					DT = mTime;
				}
				ownView.UpdateAnim(DT);
				enmView.UpdateAnim(DT);
				yield return null;
			}
			for (int i = 0; i < m_FormationViewList.Count; i++)
			{
				FrmAnimationData anim = animList[i];
				ViewBase v = GetView(i);
				ViewTransformData baseData = v.viewAnimation.Base;
				baseData.Rot = anim.rot;
				baseData.ScaleX = anim.scale;
				baseData.ScaleY = anim.scale;
				baseData.Pos = anim.pos;
			}
		}

		/// <summary>
		/// フォーメーション指定位置.
		/// </summary>
		public void SetPosition(int _team, Vector2 _pos)
		{
			// Writes the view's transform data directly, outside any tween.
			ViewBase v = GetView(_team);
			if (v != null)
			{
				ViewTransformData t = v.TransformData;
				t.Pos = _pos;
			}
		}
		/// <summary>
		/// フォーメーション指定回転.
		/// </summary>
		public void SetRotation(int _team, float _rot)
		{
			ViewBase v = GetView(_team);
			if (v != null)
			{
				ViewTransformData t = v.TransformData;
				t.Rot = _rot;
			}
		}
		/// <summary>
		/// Linear search over placed items; characters whose view id was not found in
		/// Co_SetFormation are absent from the map and give null.
		/// </summary>
		private ViewBase GetCharacterViewBase(int _team, int _charaId)
		{
			foreach (KeyValuePair<GameFormationItem, ViewBase> p in m_CharacterViewList)
			{
				if (_team == p.Key.team && _charaId == p.Key.characterID)
				{
					return p.Value;
				}
			}
			return null;
		}
		/// <summary>
		/// Same search returning the item; used to play the attacker's own effect.
		/// </summary>
		private GameFormationItem GetCharacterFormationItem(int _team, int _charaId)
		{
			foreach (KeyValuePair<GameFormationItem, ViewBase> p in m_CharacterViewList)
			{
				if (_team == p.Key.team && _charaId == p.Key.characterID)
				{
					return p.Key;
				}
			}
			return null;
		}

		/// <summary>
		/// レイアウト開始アニメ.
		/// </summary>
		public System.Collections.IEnumerator Co_Start()
		{
			// Tweens both halves to their recorded positions at half scale over 0.5 s, with
			// rotation animation off.
			if (mIsReady == false) yield break;
			mTime = 0.5f;
			SetDt(cDEF_DT);
			// 分割して作ってる画像を中心に集やせる.
			for (int i = 0; i < m_FormationViewList.Count; i++)
			{
				animList[i].pos = GetInitPosition(i);
				animList[i].scale = 0.5f;
				SetStartAnimation(i, true, false); // ランダムな回転処理をオフ
			}
			yield return StartCoroutine(Co_CheckAnime());
		}

		/// <summary>
		/// 退場開始.
		/// </summary>
		public System.Collections.IEnumerator Co_Leave(Vector2 _pos1, Vector2 _pos2)
		{
			// 分割して作ってる画像を左右に開かせる.
			mTime = 0.5f;
			// Moves formation 0 to _pos1 and formation 1 to _pos2 over 0.5 s, then holds one
			// second of scaled time.
			SetDt(cDEF_DT);
			animList[0].pos = _pos1;
			SetStartAnimation(0, true, false);
			animList[1].pos = _pos2;
			SetStartAnimation(1, true, false);
			yield return StartCoroutine(Co_CheckAnime());
			yield return new WaitForSeconds(1.0f);
		}

		public System.Collections.IEnumerator Co_End()
		{
			// Each formation is turned by the table angle for its own command against the
			// opponent's (commandList[i ^ 1]), over 0.2 s at full scale. For example, i = 1 reads
			// row enemyCommand, column playerCommand. The position and rotation flags are off, and
			// Co_CheckAnime then writes the target rotation into each base transform.
			List<int> commandList = new List<int>();
			commandList.Add(playerCommand);
			commandList.Add(enemyCommand);
			mTime = 0.2f;
			SetDt(cDEF_DT);
			for (int i = 0; i < m_FormationViewList.Count; i++)
			{
				animList[i].scale = 1.0f;
				float rot = cCOMMAND_ROTATION_TBL[commandList[i], commandList[i ^ 1]];
				animList[i].rot = PvpUtility.GetDeg2Rad(rot);
				SetStartAnimation(i, false, false);
			}
			yield return StartCoroutine(Co_CheckAnime());
			// Two more frames pass before faces are corrected.
			yield return null;
			yield return null;
			// フォーメーションは自分は前を向く、敵は自分に向き直らせる.
			for (int i = 0; i < m_FormationItemList.Count; i++)
			{
				int team = m_FormationItemList[i].team;
				int charaID = m_FormationItemList[i].characterID;
				ViewBase v = GetCharacterViewBase(team, charaID);
				if (v != null)
				{
					// Each character view gets the negative of its formation's rotation,
					// cancelling it; e.g. a formation turned -90 degrees gives its faces +90.
					v.TransformData.Rot = -animList[team].rot;
				}
			}
			commandList.Clear();
		}

		#endregion // コマンド結果アニメ

		#region btl_common_formation_bg
		// コマンド選択時の処理.
		public void onClick_Command(int _command)
		{
			// Forwards a command button press to the game view; nothing happens while gameView is
			// unset.
			if (null != gameView)
			{
				gameView.onClick_Command(_command);
			}
		}
		#endregion // btl_common_formation_bg
	}
}
