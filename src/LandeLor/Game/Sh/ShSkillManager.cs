/*
 * Keeps two kinds of per-player skill state, each in a list with one slot per player, and finds a
 * player's slot by player.index. The first is a SkillTotal table of passive effects; the second is
 * a linked list of timed effects started by weapon special shots. Each Update rebuilds every table
 * from scratch. It does this from each living player's skill list, character skill and costume
 * skill, then pushes the tables into player status. After that it ticks every timed effect and
 * removes the ones that finished. ActivateSpSkill starts a timed effect, or refreshes one already
 * running. The start, update and end callbacks of that effect set, drive and clear the player's
 * timeBonus values. Standby clears both kinds of state and sends a first set of passive totals to
 * the players.
 */
namespace LandeLor.Game.Sh
{
	using System.Collections.Generic;
	using System.Linq;
	using LanbeTix;
	using Game = LandeLor.Game.Common;
	using Random = UnityEngine.Random;

	/// <summary>
	/// プレイヤーのスキル効果のマネージャ.
	/// </summary>
	public class ShSkillManager
	{
		//-----------------------------------------------------------------------.
		//. スキル合計のデータ
		//-----------------------------------------------------------------------.
		public class SkillTotal
		{
			/// <summary>
			/// Holds one accumulated value per SkillEffect, indexed by (int)effect; the array
			/// itself is handed to player status by ApplyStatus and StandbyPassiveSkillBonus.
			/// </summary>
			public short[] totalTable;


			public SkillTotal()
			{
				// AddTotal and GetTotal index by (int)eid, so every effect passed in must cast to
				// a value below this count.
				this.totalTable = new short[LanbeTix.Utility.EnumCount<Game.SkillEffect>()];

				this.Clear();
			}


			/// <summary>
			/// クリアします.
			/// </summary>
			public void Clear()
			{
				for (int i = 0, end = LanbeTix.Utility.EnumCount<Game.SkillEffect>(); i < end; ++i) this.totalTable[i] = 0;
			}

			/// <summary>
			/// 効果を加算します.
			/// </summary>
			public void AddTotal(Game.SkillEffect eid, short v)
			{
				// The compound assignment narrows back to short, so in the default unchecked
				// context a sum past 32767 wraps to a negative value.
				this.totalTable[(int)eid] += v;
			}

			/// <summary>
			/// 効果を取得します.
			/// </summary>
			public short GetTotal(Game.SkillEffect eid)
			{
				return this.totalTable[(int)eid];
			}
		};

		//-----------------------------------------------------------------------.
		//. ワザ効果データ
		//-----------------------------------------------------------------------.
		private class TimeSkill
		{
			//========================================================.
			// プロパティ
			//========================================================.
			/// <summary>
			/// 処理のリストノードを取得/設定します.
			/// </summary>
			public LinkedListNode<TimeSkill> node { get; set; }
			/// <summary>
			/// 初期時間を取得. このクラスのインスタンスが生成された時の時間.
			/// </summary>
			public float initTime	{ get; private set; }
			/// <summary>
			/// 効果経過時間を取得/設定します.
			/// </summary>
			public float time		{ get; set; }
			/// <summary>
			/// わずかに経過した時間を取得します.
			/// </summary>
			public float deltaTime	{ get; private set; }
			/// <summary>
			/// プレイヤーインスタンスを取得/設定します.
			/// </summary>
			public ShPlayer player	{ get; set; }
			/// <summary>
			/// DBスキルを取得/設定します.
			/// </summary>
			public Game.DbSkill dbSkill { get; private set; }

			/// <summary>
			/// 時間経過で処理を更新する関数を取得/設定します.
			/// </summary>
			public System.Action<TimeSkill> onUpdate { get; set; }
			/// <summary>
			/// 効果終了通知処理を取得/設定します.
			/// </summary>
			public System.Action<TimeSkill> onEnd { get; set; }
			/// <summary>
			/// スキル効果を取得/設定します.
			/// </summary>
			public Game.SkillEffect skillEffect { get; set; }
			/// <summary>
			/// このインスタンスの一意な識別番号を取得/設定します.
			/// </summary>
			public int uniqueID { get; set; }
			/// <summary>
			/// 計算で使用する作業用の変数を取得/設定します.
			/// </summary>
			public float fwork { get; set; }


			/// <summary>
			/// プレイヤーインスタンスとスキル効果から一意なIDを取得します.
			/// </summary>
			public static int GetUniqueID(ShPlayer p, Game.SkillEffect se)
			{
				// Player index goes in the high 16 bits and the effect in the low 16; for example,
				// index 2 and effect 5 give (2 << 16) | 5 = 131077. An effect value of 65536 or
				// more would overlap the index bits.
				return (p.index << 16) | (int)se;
			}

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public TimeSkill(ShPlayer p, Game.DbSkill dbs, float t, System.Action<TimeSkill> update, System.Action<TimeSkill> end, Game.SkillEffect se)
			{
				this.player     = p;
				this.time       = t;
				// initTime keeps the full duration while time counts down from it;
				// timeElapsedRatio needs both. A refresh in ActivateTimeSkill resets time only.
				this.initTime   = t;
				this.onUpdate   = update;
				this.onEnd      = end;
				this.skillEffect = se;
				this.dbSkill     = dbs;
				this.uniqueID    = GetUniqueID(p, se);
			}

			/// <summary>
			/// プレイ中の時間に対して、どの程度処理を消化したかを取得します.
			/// </summary>
			public float timeElapsedRatio
			{
				get
				{
					// A zero or negative duration counts as fully elapsed, which also avoids
					// dividing by zero.
					if (0.0f >= this.initTime) return 1;
					// With initTime 5 and time 2 this gives 1 - 0.4 = 0.6; the clamp holds 1 once
					// time has gone below zero on the last tick.
					return UnityEngine.Mathf.Clamp01(1.0f - (this.time / this.initTime));
				}
			}

			/// <summary>
			/// 処理内で更新すべき時間を更新します.
			/// 終了している場合は true を返します.
			/// </summary>
			public bool Update()
			{
				// A dead player ends the effect at once, without running onUpdate, but onEnd still
				// runs so its bonuses are undone.
				if (null != player && true == player.IsDead())
				{
					this.OnEnd();
					return true;
				}

				// time is reduced before onUpdate, so the callback sees a ratio that already
				// includes this frame; deltaTime is kept for callbacks that need the step.
				this.time -= ShTimeBehaviour.deltaTime_PauseScale;
				this.deltaTime = ShTimeBehaviour.deltaTime_PauseScale;

				// onUpdate also runs on the frame that takes time to zero or below, when the ratio
				// is clamped to 1, so incremental effects reach their full amount before OnEnd.
				if (null != this.onUpdate) this.onUpdate(this);
				if (this.time <= 0)
				{
					this.OnEnd();
					return true;
				}
				return false;
			}

			/// <summary>
			/// 終了時の処理
			/// </summary>
			private void OnEnd()
			{
				// Forcing time to 0 makes timeElapsedRatio read 1 inside onEnd.
				this.time = 0.0f;
				if (null != this.onEnd) this.onEnd(this);
			}
		};

		/// <summary>
		/// Per-player passive totals, rebuilt on every Update and Standby.
		/// </summary>
		private List<SkillTotal> mSkillTotalList;
		/// <summary>
		/// Each TimeSkill stores its own node from AddLast so Update can remove it in constant
		/// time.
		/// </summary>
		private List<LinkedList<TimeSkill>> mPlayerTimeSkillList;	// プレイヤー毎の時間制限のある効果を管理するリスト
		/// <summary>
		/// Finished effects are queued here during iteration and unlinked afterwards.
		/// </summary>
		private List<List<TimeSkill>> mRemoveTaskList;				// プレイヤー毎の処理が終わったら削除するタスクリスト


		//-----------------------------------------------------------------------.
		// コンストラクタ
		//-----------------------------------------------------------------------.
		public ShSkillManager()
		{
			// Five slots, one per player.index; an index of 5 or more would go out of range in
			// every list here.
			this.mSkillTotalList = new List<SkillTotal>(5);
			for (int i = 0; i < 5; ++i) mSkillTotalList.Add(new SkillTotal());

			// 時間制のリスト
			this.mPlayerTimeSkillList = new List<LinkedList<TimeSkill>>();
			// 削除タスクのリスト
			this.mRemoveTaskList      = new List<List<TimeSkill>>(5);
			for (int i = 0; i < 5; ++i)
			{
				this.mPlayerTimeSkillList.Add(new LinkedList<TimeSkill>());
				this.mRemoveTaskList.Add(new List<TimeSkill>(8));
			}
		}


		//-----------------------------------------------------------------------.
		// 時間と関係のある効果をクリアします.
		//-----------------------------------------------------------------------.
		private void ClearTimeSkill()
		{
			// Clearing drops the effects without calling their onEnd, so timeBonus values they set
			// are not undone by this step.
			for (int i = 0; i < this.mPlayerTimeSkillList.Count; ++i)
				this.mPlayerTimeSkillList[i].Clear();
		}
		//-----------------------------------------------------------------------.
		// 削除リストをクリアします.
		//-----------------------------------------------------------------------.
		private void ClearRemoveList()
		{
			for (int i = 0; i < this.mRemoveTaskList.Count; ++i)
				this.mRemoveTaskList[i].Clear();
		}


		//-----------------------------------------------------------------------.
		// スタンドバイ
		//-----------------------------------------------------------------------.
		public void Standby()
		{
			// Timed effects and pending removals are dropped before the passive totals are rebuilt
			// for the new session.
			this.ClearTimeSkill();
			this.ClearRemoveList();
			this.StandbyPassiveSkill();
		}

		//-----------------------------------------------------------------------.
		// パッシブスキルをスタンドバイします.
		//-----------------------------------------------------------------------.
		private void StandbyPassiveSkill()
		{
			this.ClearSkillTotal();
			this.UpdatePassiveSkill();
			// Totals come only from living players, but every start player gets its table; a start
			// player who is not living receives the cleared, all-zero table.
			ShPlayerController.Instance.ForEachStartPlayer(p => p.status.StandbyPassiveSkillBonus(this.mSkillTotalList[p.index].totalTable));
		}


		//-----------------------------------------------------------------------.
		// クリアーしました.
		//-----------------------------------------------------------------------.
		public void GameClear()
		{
			this.ClearTimeSkill();
			this.ClearRemoveList();
		}


		//-----------------------------------------------------------------------.
		// スキル効果data合計値クリア
		//-----------------------------------------------------------------------.
		private void ClearSkillTotal()
		{
			for (int i = 0; i < this.mSkillTotalList.Count; ++i) this.mSkillTotalList[i].Clear();
		}


		//-----------------------------------------------------------------------.
		// パッシブスキルのみ更新したいとき用
		//-----------------------------------------------------------------------.
		private void UpdatePassiveSkill()
		{
			// All three sources add into the same table for the player they target, which need not
			// be p itself.
			ShPlayerController.Instance.ForEachLivingPlayer(p =>
			{
				this.UpdatePassiveSkill(p, p.charaStatus.characterSkillList);
				this.UpdateCharacterSkill(p);
				this.UpdateCostumeSkill(p);
			});
		}


		public void Update()
		{
			// AddTotal only accumulates, so the tables must be zeroed first; otherwise the totals
			// would grow on every frame.
			this.ClearSkillTotal();
			this.UpdatePassiveSkill();
			ShPlayerController.Instance.ForEachLivingPlayer(p => this.ApplyStatus(p));

			// 時間による効果を更新
			this.ClearRemoveList();
			for (int i = 0; i < this.mPlayerTimeSkillList.Count; ++i)
			{
				// ts.Update returns true once the effect has ended and its onEnd has already run.
				foreach (var ts in this.mPlayerTimeSkillList[i])
					if (ts.Update()) this.mRemoveTaskList[i].Add(ts);
			}
			// 削除リストにある効果を削除します
			for (int i = 0; i < this.mRemoveTaskList.Count; ++i)
			{
				var list   = this.mPlayerTimeSkillList[i];
				var remove = this.mRemoveTaskList[i];
				// Removal goes by the node stored when the effect was added, with no search
				// through the list.
				for (int j = 0; j < remove.Count; ++j) list.Remove(remove[j].node);
			}
		}


		//-----------------------------------------------------------------------.
		// コモン効果(限界突破効果など)をプレイヤーのステータスに反映させます
		//-----------------------------------------------------------------------.
		private void ApplyStatus(ShPlayer p)
		{
			p.status.ApplyPassiveSkillBonus(this.mSkillTotalList[p.index].totalTable);
		}
		private void UpdateCharacterSkill(ShPlayer p)
		{
			// Character skills always read their value from column 1 of the effect table.
			if (null == p.status.skillCharacter) return;
			// スキル条件が見ているプレイヤー
			var condPlayer = GetConditionPlayer(p, p.status.skillCharacter);
			UpdateOneEffect(p, condPlayer, p.status.skillCharacter, p.status.skillCharacter.effect1, 1);
			UpdateOneEffect(p, condPlayer, p.status.skillCharacter, p.status.skillCharacter.effect2, 1);
		}

		//-----------------------------------------------------------------------.
		private void UpdateCostumeSkill(ShPlayer p)
		{
			if (null == p.status.skillCostume) return;
			// The costume level picks the effect table column, so it must be a valid index into
			// effect1 and effect2.
			var level = p.charaStatus.equipDressLv;
			// スキル条件が見ているプレイヤー
			var condPlayer = GetConditionPlayer(p, p.status.skillCostume);
			UpdateOneEffect(p, condPlayer, p.status.skillCostume, p.status.skillCostume.effect1, level);
			UpdateOneEffect(p, condPlayer, p.status.skillCostume, p.status.skillCostume.effect2, level);
		}


		//-----------------------------------------------------------------------.
		// パッシブスキル更新
		//-----------------------------------------------------------------------.
		private void UpdatePassiveSkill(ShPlayer p, List<Game.SkillData> skillList)
		{
			if (null == skillList) return;
			if (skillList.IsEmpty()) return;
			for (int i = 0; i < skillList.Count; ++i)
			{
				Game.SkillData d = skillList[i];
				this.UpdateOneSkill(p, d);
			}
		}
		private void UpdateOneSkill(ShPlayer p, Game.SkillData skillData)
		{
			var dbSkill = Game.SkillDatabase.Instance.FindSkill(skillData.id);
			if (null == dbSkill) return;

			if (null == p) return;
			var condPlayer = GetConditionPlayer(p, dbSkill);
			if (null == condPlayer)
			{
				return;
			}

			// 効果１
			this.UpdateOneEffect(p, condPlayer, dbSkill, dbSkill.effect1, skillData.level);
			// 効果２
			this.UpdateOneEffect(p, condPlayer, dbSkill, dbSkill.effect2, skillData.level);
		}


		//-----------------------------------------------------------------------.
		// スキル有効化
		//-----------------------------------------------------------------------.
		private void ActivateSkill(ShPlayer player, Game.SkillEffect effect, short effectValue)
		{
			var total = this.mSkillTotalList[player.index];
			total.AddTotal(effect, effectValue);
		}


		//-----------------------------------------------------------------------.
		// １つの効果を更新
		//-----------------------------------------------------------------------.
		private void UpdateOneEffect(ShPlayer mine, ShPlayer condPlayer, Game.DbSkill dbSkill, short[] effectTbl, int level)
		{
			// Index 0 of an effect table holds the effect id and index level holds its value. For
			// example, with {Attack, 10, 20, 30} and level 2, 20 is added.
			var se = (Game.SkillEffect)effectTbl[0];
			if (Game.SkillEffect.None == se) return;

			if (null == condPlayer) return;

			// 条件
			bool result = CheckCondition(condPlayer, dbSkill);
			if (false == result) return;

			// 効果対象
			var target = (Game.SkillTarget)dbSkill.effectTarget;
			switch (target)
			{
			// Every living player gets the value, including mine.
			case Game.SkillTarget.All:
				// 全員に適用
				ShPlayerController.Instance.ForEachLivingPlayer(p => this.ActivateSkill(p, se, effectTbl[level]));
				break;
			case Game.SkillTarget.Mine:
				this.ActivateSkill(mine, se, effectTbl[level]);
				break;
			default:
				// Any other target value is read as a character id. If several living players
				// match, the last one wins. If none matches, the effect is dropped.
				int charaId = (int)target;
				ShPlayer targetPlayer = null;
				ShPlayerController.Instance.ForEachLivingPlayer(p =>
				{
					if (p.characterId != charaId) return;
					targetPlayer = p;
				});
				if (null != targetPlayer) this.ActivateSkill(targetPlayer, se, effectTbl[level]);
				break;
			}
		}

		//-----------------------------------------------------------------------.
		// 条件チェック
		//-----------------------------------------------------------------------.
		private bool CheckCondition(ShPlayer condPlayer, Game.DbSkill dbSkill)
		{
			bool result = false;
			var cond = (Game.SkillCondition)dbSkill.condition;
			switch (cond)
			{
			// An unlisted condition leaves result false, so the effect never applies.
			case Game.SkillCondition.Permanent				: result = true;			break;
			case Game.SkillCondition.Center					: if (condPlayer.isCenterFormLine) result = true;		break;	// センターの時
			case Game.SkillCondition.Wing					: if (!condPlayer.isCenterFormLine) result = true;	break;	// ウィングの時
			case Game.SkillCondition.Forward				: if (condPlayer.isForwardForm) result = true;		break;	// 前衛の時
			case Game.SkillCondition.Back					: if (!condPlayer.isForwardForm) result = true;		break;	// 後衛の時
			case Game.SkillCondition.BossBattle				: if (ShEnemyController.Instance.isBossBattle) result = true;		break;	// ボス戦時
			// Both life comparisons are inclusive, so a life percentage equal to compareValue
			// satisfies LifeLess and LifeGreater alike.
			case Game.SkillCondition.LifeLess				: if (condPlayer.status.lifePercentage <= dbSkill.compareValue) result = true;		break;	// ライフ割合　以下
			case Game.SkillCondition.LifeGreater			: if (condPlayer.status.lifePercentage >= dbSkill.compareValue) result = true;		break;	// ライフ割合　以上
			}
			return result;
		}

		//------------------------------------------------------------------------.
		// 条件を見ているプレイヤー
		//------------------------------------------------------------------------.
		private ShPlayer GetConditionPlayer(ShPlayer mine, Game.DbSkill dbSkill)
		{
			ShPlayer condPlayer = null;

			// Both -2 and -1 select the skill's owner. Any other value is a character id found
			// among living players, with the last match kept, and it gives null when none is
			// alive.
			switch (dbSkill.conditionTarget)
			{
			case -2:
				condPlayer = mine;    break;
			case -1:
				condPlayer = mine;    break;
			default:
				var targetCharaId = dbSkill.conditionTarget;
				ShPlayerController.Instance.ForEachLivingPlayer(tp =>
				{
					if (tp.characterId != targetCharaId) return;
					condPlayer = tp;
				});
				break;
			}
			return condPlayer;
		}


		//-----------------------------------------------------------------------.
		// キャラクタースキルのスキルIDを作成して取得します.
		//-----------------------------------------------------------------------.
		public static int MakeCharacterSkillID(int charaId)
		{
			// For example, character 7 gives skill id 1007.
			return 1000 + charaId;
		}

		//-----------------------------------------------------------------------.
		// 時間制限の効果があるか
		//-----------------------------------------------------------------------.
		public bool HasTimeSkill(ShPlayer player, Game.SkillEffect targetEffect)
		{
			// Only the list in the player's own slot is searched.
			var list = this.mPlayerTimeSkillList[player.index];
			foreach (var ts in list)
			{
				if (ts.player != player) continue;
				if (ts.skillEffect !=  targetEffect) continue;
				return true;
			}
			return false;
		}


		//-----------------------------------------------------------------------.
		// 時間制限付きの効果
		//-----------------------------------------------------------------------.
		private TimeSkill ActivateTimeSkill(ShPlayer mine, Game.DbSkill dbSkill, int weplv, Game.SkillEffect se, System.Action<TimeSkill> onStart, System.Action<TimeSkill> onUpdate, System.Action<TimeSkill> onEnd)
		{
			// Durations are stored in hundredths of a second, so 250 gives 2.5. time uses weplv-1
			// because it has no id slot, while the effect tables use weplv directly.
			float time = dbSkill.time[weplv-1] / 100.0f;			// 100分率
			int uniqueID = TimeSkill.GetUniqueID(mine, se);			// 一意なIDを取得

			TimeSkill ts = null;
			var list = this.mPlayerTimeSkillList[mine.index];
			foreach (var timeskill in list)
			{
				// uniqueID is built from player and effect, and a new entry is only made when no
				// match exists, so at most one entry per ID is ever in the list.
				if (uniqueID != timeskill.uniqueID) continue;			// 同じスキルってときは時間更新だけして
				ts = timeskill;
			}
			if (null == ts)
			{
				// The node is stored so that Update can later unlink this entry directly.
				ts = new TimeSkill(mine, dbSkill, time, onUpdate, onEnd, se);
				ts.node = this.mPlayerTimeSkillList[mine.index].AddLast(ts);
			}
			else
			{
				// A refresh restarts the countdown. It keeps the original initTime, dbSkill and
				// onUpdate/onEnd, and does not run the old onEnd.
				ts.time = time;
			}


			// fwork is zeroed and onStart is run on both a new entry and a refresh, so start-time
			// bonuses are applied again with the current weplv.
			ts.fwork = 0.0f;
			if (null != onStart) onStart(ts);

			return ts;
		}


		//-----------------------------------------------------------------------.
		// 条件を満たしたターゲットにたいしてアクション
		//-----------------------------------------------------------------------.
		private void ActionTimeSkillToConditionTarget(TimeSkill ts, System.Action<TimeSkill, ShPlayer> action)
		{
			if (null == action) return;
			// 効果対象
			var target = (Game.SkillTarget)ts.dbSkill.effectTarget;
			// The living set is read at each call, so the start and end callbacks may reach
			// different players under All. Any target other than All is applied to the owner, as
			// with Mine.
			switch (target)
			{
			case Game.SkillTarget.All:
				ShPlayerController.Instance.ForEachLivingPlayer(
				p =>
				{
					action(ts, p);
				});
				break;
			case Game.SkillTarget.Mine:
				action(ts, ts.player);
				break;
			default:
				action(ts, ts.player);
				break;
			}
		}


		private void ActivateSpSkill_ReduceLife(ShPlayer player, Game.DbSkill dbSkill, int weplv)
		{
			// Life loss runs through OnUpdateReduceLife. OnEndReduceLife ends berserk and clears
			// all time bonuses, including the one set from effect2 below.
			var ts = this.ActivateTimeSkill(player, dbSkill, weplv, Game.SkillEffect.ReduceLife,
				null,
				this.OnUpdateReduceLife,
				this.OnEndReduceLife);

			// effect2 gives the stat boost that comes with the life drain; only Defence and Attack
			// are applied, and any other effect is ignored.
			player.BeginBerserk();
			var effect2 = (Game.SkillEffect)dbSkill.effect2[0];
			var effectValue = dbSkill.effect2[weplv];
			switch(effect2)
			{
			case Game.SkillEffect.Defence:
				player.status.timeBonus.SetDefence(effectValue);
				break;
			case Game.SkillEffect.Attack:
				player.status.timeBonus.SetAttack(effectValue);
				break;
			default: break;

			}
		}
		private void OnUpdateReduceLife(TimeSkill ts)
		{
			// The weapon level is read again on every frame, clamped to 1 to 3, so it can differ
			// from the level used when the effect started.
			int  weplv = UnityEngine.Mathf.Clamp(ts.player.charaStatus.equipWeaponLv, 1, 3);
			// cur is the share of the total drain due so far, and dif is this frame's part of it.
			// With a total of 30 and a ratio going from 0.5 to 0.6, cur becomes 18, the previous
			// fwork was 15, and 3 life is removed. Over the whole duration the drain adds up to
			// 30.
			float cur = ts.dbSkill.effect1[weplv] * ts.timeElapsedRatio;
			float dif = cur - ts.fwork;
			ts.fwork = cur;
			ts.player.AddLife(-dif);
			// Once the drain kills the player, the next Update sees IsDead and ends the effect
			// through onEnd.
			if (true == ts.player.IsDead())
			{
				ts.player.Dead();
			}

		}

		private void OnEndReduceLife(TimeSkill ts)
		{
			ts.player.EndBerserk();
			ts.player.status.ClearTimeBonus();
		}

		private void ActivateSpSkill_RecoverLife(ShPlayer player, Game.DbSkill dbSkill, int weplv)
		{
			var ts = this.ActivateTimeSkill(player, dbSkill, weplv, Game.SkillEffect.RecoverLife,
				null,
				this.OnUpdateRecoverLife,
				this.OnEndRecoverLife);

			player.BeginRecoverLife();
			// Recovery uses the same incremental scheme as the drain, with fwork as the amount
			// already given.
			ts.fwork = 0.0f;
		}
		private void OnUpdateRecoverLife(TimeSkill ts)
		{
			int  weplv = UnityEngine.Mathf.Clamp(ts.player.charaStatus.equipWeaponLv, 1, 3);
			float cur = ts.dbSkill.effect1[weplv] * ts.timeElapsedRatio;
			float dif = cur - ts.fwork;
			ts.fwork = cur;
			ts.player.AddLife(dif);
		}

		private void OnEndRecoverLife(TimeSkill ts)
		{
			ts.player.EndRecoverLife();
		}


		private void ActivateSpSkill_Berserk(ShPlayer player, Game.DbSkill dbSkill, int weplv)
		{
			// Bonuses and berserk are set before the timed entry exists. There is no onStart, so a
			// refresh only extends the time, and OnEndBerserk clears every time bonus.
			player.status.timeBonus.SetAttack(dbSkill.effect1[weplv]);
			player.status.timeBonus.SetDefence(dbSkill.effect2[weplv]);
			player.BeginBerserk();

			this.ActivateTimeSkill(player, dbSkill, weplv, Game.SkillEffect.Berserk, null, null, this.OnEndBerserk);
		}
		private void OnEndBerserk(TimeSkill ts)
		{
			// ステータスのブーストを元に戻す
			ts.player.EndBerserk();
			ts.player.status.ClearTimeBonus();
		}

		//-----------------------------------------------------------------------.
		// パーセンテージ効果計算
		//-----------------------------------------------------------------------.
		private float GetPercentageBonus1(Game.DbSkill dbSkill, int weplv)
		{
			// For example, 150 gives 1.5.
			float result = dbSkill.effect1[weplv] / 100.0f;
			return result;
		}


		//-----------------------------------------------------------------------.
		// 武器の必殺スキルを発動します.
		// 射撃準備のタイミングで呼ばれます.
		//-----------------------------------------------------------------------.
		public void ActivateSpSkill(ShPlayer mine)
		{
			// Only players in the special-shot list can trigger their weapon skill; any other
			// caller returns at once.
			if (ShPlayerController.Instance.isEmptySpShotPlayers) return;

			bool isSkillShot = false;
			var list = ShPlayerController.Instance.spShotPlayers;
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i] != mine) continue;
				isSkillShot = true;
				break;
			}

			// スキルショットじゃない
			if (false == isSkillShot) return;

			// 武器使用スキルをチェック
			var weaponDb = mine.weapon.weaponDB;
			var dbSkill  = Game.SkillDatabase.Instance.FindSkill(weaponDb.skill_id);
			if (null == dbSkill)
			{
				return;
			}

			// weplv also serves as the column index into effect1 and effect2, which holds the
			// value for that level.
			int weplv = UnityEngine.Mathf.Clamp(mine.charaStatus.equipWeaponLv, 1, 3);        // 武器の１， ２， ３レベル

			// 効果
			var skeff = (Game.SkillEffect)dbSkill.effect1[0];
			switch (skeff)
			{
			// Barrier is applied once, with no timed entry and no end handling.
			case Game.SkillEffect.Barrier:
				mine.status.SetupBarrier(dbSkill.effect1[weplv]);
				break;
			case Game.SkillEffect.Berserk:
				this.ActivateSpSkill_Berserk(mine, dbSkill, weplv);
				break;
			case Game.SkillEffect.RecoverLife:
				this.ActivateSpSkill_RecoverLife(mine, dbSkill, weplv);
				break;
			case Game.SkillEffect.ReduceLife:
				this.ActivateSpSkill_ReduceLife(mine, dbSkill, weplv);
				break;
			case Game.SkillEffect.Attack:
				// Each timed case below follows the same pattern: onStart sets the timeBonus on
				// the targets, there is no per-frame update, and onEnd clears that bonus.
				this.ActivateTimeSkill(mine, dbSkill, weplv, Game.SkillEffect.Attack,
					(ts) =>	// start
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.SetAttack(ts.dbSkill.effect1[weplv]);
						});
					},
					null,
					(ts) => // end
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.ClearAttack();
						});
					}
				);
				break;
			case Game.SkillEffect.Defence:
				this.ActivateTimeSkill(mine, dbSkill, weplv, Game.SkillEffect.Defence,
					(ts) =>	// start
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.SetDefence(ts.dbSkill.effect1[weplv]);
						});
					},
					null, 
					(ts) => // end
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.ClearDefence();
						});
					}
				);
				break;
			case Game.SkillEffect.Evasion:
				this.ActivateTimeSkill(mine, dbSkill, weplv, Game.SkillEffect.Evasion,
					(ts) =>	// start
					{
						// Negative evasion values are raised to 0 before being applied.
						var bonus = UnityEngine.Mathf.Max(0, (int)ts.dbSkill.effect1[weplv]);
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.SetEvasion(bonus);
						});
					},
					null, 
					(ts) => // end
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.ClearEvasion();
						});
					}
				);
				break;
			case Game.SkillEffect.Reload:
				this.ActivateTimeSkill(mine, dbSkill, weplv, Game.SkillEffect.Reload,
					(ts) =>  // start
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.SetReload(ts.dbSkill.effect1[weplv]);
							player.BeginReloadFx();
						});
					},
					null,
					(ts) => // end
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.ClearReload();
							player.EndReloadFx();
						});
					}
				);
				break;
			case Game.SkillEffect.CriticalRatio:
				this.ActivateTimeSkill(mine, dbSkill, weplv, Game.SkillEffect.CriticalRatio,
					(ts) =>
					{
						var bonus = ts.dbSkill.effect1[weplv];
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.SetCriticalRatio(bonus);
						});
					},
					null,
					(ts) => // end
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.ClearCriticalRatio();
						});
					}
				);
				break;
			case Game.SkillEffect.CriticalDamage:
				this.ActivateTimeSkill(mine, dbSkill, weplv, Game.SkillEffect.CriticalDamage,
					(ts) =>
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.SetCriticalDamage(ts.dbSkill.effect1[weplv]);
						});
					},
					null,
					(ts) => // end
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.ClearCriticalDamage();
						});
					}
				);
				break;
			case Game.SkillEffect.EvasionRecover:
				this.ActivateTimeSkill(mine, dbSkill, weplv, Game.SkillEffect.EvasionRecover,
					(ts) =>
					{
						var bonus = ts.dbSkill.effect1[weplv];
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.SetEvasionRecoverRatio(bonus);
						});
					},
					null,
					(ts) => // end
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.ClearEvasionRecoverRatio();
						});
					}
				);
				break;
			case Game.SkillEffect.Invincible:
				this.ActivateTimeSkill(mine, dbSkill, weplv, Game.SkillEffect.Invincible,
					(ts) =>
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.SetInvincible(true);
							player.BeginInvincibleFx();
						});
					},
					null,
					(ts) => // end
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.ClearInvincible();
							player.EndInvincibleFx();
						});
					}
				);
				break;
			case Game.SkillEffect.PreventDamage:
				// This is registered under Invincible, so it shares a unique ID with Invincible.
				// HasTimeSkill for Invincible finds it, and triggering either one while the other
				// runs refreshes that entry, which keeps the onEnd it started with.
				this.ActivateTimeSkill(mine, dbSkill, weplv, Game.SkillEffect.Invincible,
					(ts) =>
					{
						var bonus = ts.dbSkill.effect1[weplv];
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.SetPreventDamage(bonus);
							player.BeginInvincibleFx();
						});
					},
					null,
					(ts) => // end
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.ClearPreventDamage();
							player.EndInvincibleFx();

						});
					}
				);
				break;
			case Game.SkillEffect.PreventDead:
				this.ActivateTimeSkill(mine, dbSkill, weplv, Game.SkillEffect.PreventDead,
					(ts) =>
					{
						var bonus = ts.dbSkill.effect1[weplv];
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.SetPreventDead(bonus);
						});
					},
					null,
					(ts) => // end
					{
						this.ActionTimeSkillToConditionTarget(ts, (TimeSkill timeskill, ShPlayer player) =>
						{
							player.status.timeBonus.ClearPreventDead();
						});
					}
				);
				break;
			}
		}


	}

}
