/*
 * Holds the arena match state for both sides and turns the player's members into display stats.
 * PvpPlayData pairs a status, a member list and a PvpFormationData for the player and for the
 * enemy, and finds leaders by matching the formation's leader id against the member list.
 * PvpCharacterStatusMaking.Create reads the player side of Database.Instance.pvp.playData. It sums
 * the passive, character and costume skill effects for every member into per-member totals and
 * turns those totals into multipliers. It then builds one PvpCharacterData per member, with values
 * kept multiplied by 10000, which PvpCharacterData's getters divide back to whole numbers.
 */
using System;
using System.Collections.Generic;
using LanbeTix;
using static LandeLor.Game.Dy.DyConst;

namespace LandeLor.Game.Common
{
	public class PvpPlayData
	{
		//-----------------------------------------------------------
		// プロパティ ( 双方の状態 )
		//-----------------------------------------------------------
		public String areaID = String.Empty;
		
		//-----------------------------------------------------------
		// プロパティ ( 自分のデータ )
		//-----------------------------------------------------------
		public PvpUserStatus playerStatus { get; private set; }
		/// <summary>
		/// The setter does nothing; the id always comes from playerStatus.
		/// </summary>
		public Int32 playerUserID { get { return playerStatus.userID; } set{} }
		/// <summary>
		/// The player side is never an NPC, and assignments are ignored.
		/// </summary>
		public Boolean playerIsNPC { get{ return false; } set{} }

		/// <summary>
		/// キャラクターのリスト
		/// </summary>
		/// <value>キャラクターリスト</value>
		public List<CharacterData> playerMemberList { get; private set; }

		/// <summary>
		/// キャラクターのコンディションのリスト
		/// </summary>
		/// <value>キャラクターのコンディションリスト</value>
		public Dictionary<Int32, Condition> playerMemberCndList { get; private set; }

		public PvpFormationData playerFormation { get; private set; }
		/// <summary>
		/// The leader id lives in the formation, so clearing playerFormation resets it to -1.
		/// </summary>
		public Int32 playerLeaderCharaID { get { return playerFormation.leaderCharaID; } set{ playerFormation.leaderCharaID = value; } }

		//-----------------------------------------------------------
		// プロパティ ( 相手のデータ )
		//-----------------------------------------------------------
		public PvpUserStatus enemyStatus { get; private set; }
		/// <summary>
		/// The enemy properties forward to enemyStatus, so ClearEnemy resets them to userID 0,
		/// isNPC false and formationDataID -1.
		/// </summary>
		public Int32 enemyUserID { get { return enemyStatus.userID; } set{ enemyStatus.userID = value; } }
		public Boolean enemyIsNPC { get { return enemyStatus.isNPC; } set{ enemyStatus.isNPC = value; } }

		public Int32 enemyFormationDataID { get { return enemyStatus.formationDataID; } set{ enemyStatus.formationDataID = value; } }

		public List<PvpCharacterData> enemyMemberList { get; private set; }
		public PvpFormationData enemyFormation { get; private set; }
		public Int32 enemyLeaderCharaID { get { return enemyFormation.leaderCharaID; } set{ enemyFormation.leaderCharaID = value; } }

		/// <summary>
		/// メンバーを消去
		/// </summary>
		public void Clear()
		{
			areaID = String.Empty;
			ClearPlayer();
			ClearEnemy();
		}

		/// <summary>
		/// 自分のメンバーを消去
		/// </summary>
		public void ClearPlayer()
		{
			playerStatus.Clear();
			playerMemberList.Clear();
			playerMemberCndList.Clear();
			playerFormation.Clear();
		}

		/// <summary>
		/// 相手のメンバーを消去
		/// </summary>
		public void ClearEnemy()
		{
			enemyStatus.Clear();
			enemyMemberList.Clear();
			enemyFormation.Clear();
		}

		/// <summary>
		/// 编队的队长角色数据获取
		/// </summary>
		/// <returns>队长角色信息</returns>
		public CharacterData GetPlayerLeader() {
			// Returns null when no member carries the leader id, including after Clear, when it is
			// -1.
			return GetPlayerMember(playerLeaderCharaID);
		}

		/// <summary>
		/// 编队的角色数据获取
		/// </summary>
		/// <returns>The player member.</returns>
		/// <param name="_id">角色Id</param>
		public CharacterData GetPlayerMember(int _id) {
			for (int i = 0; i < playerMemberList.Count; ++i) {
				if (playerMemberList [i].id == _id) {
					return playerMemberList [i];
				}
			}
			return null;
		}

		/// <summary>
		/// 编队角色身上保存的Condition获取
		/// </summary>
		/// <returns>Condition后回覆记录的信息</returns>
		/// <param name="_id">角色Id</param>
		public Condition GetPlayerMemberCondition(int _id) {
			// A condition saved in playerMemberCndList takes priority. Otherwise the member's own
			// condition is used, and Condition.Normal when the id is not a member.
			foreach(KeyValuePair<Int32, Condition> cnd in playerMemberCndList) {
				if (cnd.Key == _id) {
					return cnd.Value;
				}
			}

			CharacterData member = GetPlayerMember(_id);
			if (member != null) {
				return member.condition;
			}
			return Condition.Normal;
		}

		public PvpCharacterData GetEnemyLeader()
		{
			// Matches characterId in enemyMemberList, so it returns null when the leader id is -1
			// or not listed.
			return this.GetEnemyMember(enemyLeaderCharaID);
		}

		public PvpCharacterData GetEnemyMember(Int32 _id)
		{
			Int32 memberCount = enemyMemberList.Count;
			for (Int32 i=0; i < memberCount; i++)
			{
				if (enemyMemberList[i].characterId == _id)
				{
					return enemyMemberList[i];
				}
			}

			return null;
		}

		//-----------------------------------------------------------
		// コンストラクタ
		//-----------------------------------------------------------
		public PvpPlayData()
		{
			this.playerStatus = new PvpUserStatus();
			this.playerMemberList = new List<CharacterData>();
			this.playerMemberCndList = new Dictionary<Int32, Condition>();
			this.playerFormation = new PvpFormationData();
			this.enemyStatus = new PvpUserStatus();
			this.enemyMemberList = new List<PvpCharacterData>();
			this.enemyFormation = new PvpFormationData();

			// Runs only after every container exists, because Clear touches all of them.
			this.Clear();
		}
	}

	/// <summary>
	/// アリーナ表示用ステータスのモデル
	/// </summary>
	public class PvpCharacterData
	{
		public Int32 characterId = -1;
		/// <summary>
		/// Hp and the stat parts below hold values multiplied by 10000 and truncated, as produced
		/// by CalcValue in PvpCharacterStatusMaking.
		/// </summary>
		public Int32 Lv;
		public Int32 Hp;
		public Int32 equipmentWeaponType;
		public Int32 equipmentWeaponId = -1;
		public Int32 equipmentWeaponReality;
		public Int32 equipmentWeaponLv;
		public Int32 equipmentDressId = -1;
		public Int32 equipmentDressReality;
		public Int32 equipmentDressLv;
		public Int32 attack;
		public Int32 attackWeapon;
		public Int32 attackCharacterSkill;
		public Int32 attackBoost;
		public Int32 defense;
		public Int32 defenseEquipment;
		public Int32 defenseCharacterSkill;
		public Int32 defenseBoost;
		public Int32 precision;
		public Int32 precisionCharacterSkill;
		public Int32 precisionBoost;
		public Int32 evasion;
		public Int32 evasionEquipment;
		public Int32 evasionCharacterSkill;
		public Int32 evasionBoost;
		public Int32 finisher;
		public Int32 finisherCharacterSkill;
		public Int32 finisherBoost;
		public Int32 totalStatus;
		public Int32 totalStatusNoSkill;
		public Int32 wearingDressId = -1;
		public Int32 wearingDressLv;
		public Int32 criticalDamageSkill;
		public Int32 criticalRateSkill;
		/// <summary>
		/// SetupPlayer replaces this list with the member's working list, so both refer to the same
		/// instance.
		/// </summary>
		public List<Int32> validSkillIDList = new List<Int32>(16);

        public int GetStatusHp()
        {
            // The scaled value is divided back with integer division: Hp 1234567 gives 123.
            return Hp / 10000;
        }
        public int GetStatusAttack()
        {
            // The parts are summed while still scaled and then truncated once, which keeps
            // fractions that per-part division would drop: 15000 + 15000 gives 3, not 1 + 1.
            int r = (attack + attackWeapon + attackCharacterSkill + attackBoost) / 10000;
            return r;
        }
        public int GetStatusDefence()
        {
            int r = (defense + defenseEquipment + defenseCharacterSkill + defenseBoost) / 10000;
            return r;
        }
        public int GetStatusPrecision()
        {
            int r = (precision + precisionCharacterSkill + precisionBoost) / 10000;
            return r;
        }
        public int GetStatusEvasion()
        {
            int r = (evasion + evasionEquipment + evasionCharacterSkill + evasionBoost) / 10000;
            return r;
        }
        /// <summary>
        /// 所持スキルかどうか.
        /// </summary>
        /// <returns>所持している場合 true</returns>
        public bool IsValidSkill(int skillNo)
        {
            // Linear search over the skill ids gathered by AddSkill during Create.
            return validSkillIDList.Contains(skillNo);
        }
	}

	/// <summary>
	/// アリーナ用 キャラクターのステータスを作成するための資料
	/// </summary>
	public class PvpCharacterStatusMaking
	{
		//-----------------------------------------------------------
		// プロパティ
		//-----------------------------------------------------------
		private const float cDIVISION_PER = 10000f;
		/// <summary>
		/// Result of the last Create; GetCharacterData returns null until Create has run.
		/// </summary>
		private List<PvpCharacterData> mCharacterDataList;

		/// <summary>
		/// One entry per player member, in the same order as playerMemberList and mSkillTotalList.
		/// </summary>
		private List<PlayerInner> mCharacterList;
		/// <summary>
		/// Per-member effect totals, rebuilt on each Create; ActivateSkill picks an entry by
		/// PlayerInner.index.
		/// </summary>
		private List<SkillTotal> mSkillTotalList;

		/// <summary>
		/// Working state for one member during Create: its slot, its condition, the skill ids it
		/// holds and one multiplier per effect.
		/// </summary>
		private class PlayerInner
		{
			public PlayerInner()
			{
				skillBonusList = new List<float>(Utility.EnumCount<SkillEffect>());
				for (Int32 i = 0; i < Utility.EnumCount<SkillEffect>(); i++) {
					// Starts at 0 rather than 1, so GetSkillRatio reads -1 for any effect until
					// ApplySkillBonus has run.
					skillBonusList.Add(0);
				}
				validSkillIDList = new List<Int32>(16);
			}

			public Int32 index { get; set; }

			public PvpPosition position { get; set; }

			public CharacterData charaData { get; set; }

			public List<Single> skillBonusList { get; private set; }

			public List<Int32> validSkillIDList { get; private set; }

			public Condition condition { get; set; }

			public void ApplySkillBonus(Int16[] inputList)
			{
				for (Int32 i = 0; i < inputList.Length; i++) {
					// Turns a percentage total into a multiplier: 20 becomes (20 + 100) / 100 =
					// 1.2, and -30 becomes 0.7.
					float n = inputList [i] + 100f;
					skillBonusList [i] = n / 100f;
				}
			}

			public Single GetSkillRatio(SkillEffect se)
			{
				// Gives the bonus part only: a multiplier of 1.2 gives 0.2, which SetupPlayer
				// multiplies by a base stat.
				return skillBonusList[(Int32)se] - 1f;
			}
			
			public Single GetSkillRatioInt(SkillEffect se)
			{
				// Gives the same bonus as a percentage: 1.2 gives 20.
				return (skillBonusList[(Int32)se] - 1f) * 100f;
			}

			public Single GetSkillRatioOriginal(SkillEffect se)
			{
				return skillBonusList[(Int32)se];
			}

			/// <value>編成位置</value>
			public Boolean isCenterFormLine 
			{
				get {
					// Column 2 is the centre line. A member with no slot in the formation is
					// neither centre nor forward.
					if (position != null && position.x == 2) {
						return true;
					}
					return false;
				}
			}

			public Boolean isLeftFormLine 
			{
				get {
					if (position != null && position.x < 2) {
						return true;
					}
					return false;
				}
			}

			/// <value>前衛</value>
			public Boolean isForwardForm
			{
				get {
					// Row 2 or lower counts as forward; any higher row counts as back.
					if (position != null && position.y <= 2) {
						return true;
					}
					return false;
				}
			}

			/// <summary>
			/// 所属スキル追加
			/// </summary>
			public void AddSkill(Int32 skillNo)
			{
				// Keeps ids unique even when the same skill passes its check more than once.
				if (!validSkillIDList.Contains(skillNo)) {
					validSkillIDList.Add(skillNo);
				}
			}
		}

		private class SkillTotal
		{
			public SkillTotal()
			{
				totalTable = new Int16[Utility.EnumCount<SkillEffect>()];
				Clear();
			}

			public void Clear()
			{
				Int32 n = Utility.EnumCount<SkillEffect>();
				for (Int32 i = 0; i < n; i++) {
					totalTable[i] = 0;
				}
			}

			public void AddTotal(SkillEffect eid, Int16 v)
			{
				// Totals add up across every skill that reaches this member, including skills
				// owned by other members.
				totalTable[(Int32)eid] += v;
			}

			public Int16 GetTotal(SkillEffect eid)
			{
				return totalTable[(Int32)eid];
			}

			public Int16[] totalTable;
		}

		private void UpdateCharacterSkill(PlayerInner p, Boolean isStatusWindow)
		{
            // Character skills use ids offset from the character id and always apply their level 1
            // values.
            var charaSkillID = MakeCharacterSkillID(p.charaData.id);
            
            var dbSkill = SkillDatabase.Instance.FindSkill(charaSkillID);
            if (dbSkill == null) {
				return;
			}

			PlayerInner condPlayer = GetConditionPlayer(p, dbSkill);
			// Only the first effect decides whether the skill id is recorded as held. The second
			// effect is applied, but its result is ignored.
			bool e1 = UpdateOneEffect(p, condPlayer, dbSkill, dbSkill.effect1, 1, isStatusWindow);
			UpdateOneEffect(p, condPlayer, dbSkill, dbSkill.effect2, 1, isStatusWindow);

			if (e1) {
                p.AddSkill(charaSkillID);
			}
		}

		private void UpdateCostumeSkill(PlayerInner p, Boolean isStatusWindow)
		{
            // Costume passives count only when the dress has one and the found skill is of the
            // Costume type; the dress level picks the effect value.
            var dbCostume = Database.Instance.dress.GetDbData(p.charaData.status.equipDressID);
			
            if (dbCostume == null) return;
            if (dbCostume.passiveSkill == 0) return;

            var dbSkill = SkillDatabase.Instance.FindSkill(dbCostume.passiveSkill);
            if (dbSkill == null) return;
            if (dbSkill.skill_type != (Int32)SkillType.Costume) return;

            var skillLevel = p.charaData.status.equipDressLv;

            var condPlayer = GetConditionPlayer(p, dbSkill);
            var e1 = UpdateOneEffect(p, condPlayer, dbSkill, dbSkill.effect1, skillLevel, isStatusWindow);
            UpdateOneEffect(p, condPlayer, dbSkill, dbSkill.effect2, skillLevel, isStatusWindow);

            if (e1) p.AddSkill(dbCostume.passiveSkill);
        }

		private void UpdatePassiveSkill(PlayerInner p, List<SkillData> skillList, Boolean isStatusWindow)
		{
			// A null or empty skill list adds nothing.
			if (skillList == null) {
				return;
			}

			if (skillList.IsEmpty()) {
				return;
			}

			for (Int32 i = 0; i < skillList.Count; i++) {
				SkillData sd = skillList [i];
				UpdateOneSkill(p, sd, isStatusWindow);
			}
		}

		private void UpdateOneSkill(PlayerInner p, SkillData skillData, Boolean isStatusWindow)
		{
			DbSkill dbSkill = SkillDatabase.Instance.FindSkill(skillData.id);
			if (dbSkill == null) {
				return;
			}

			if (p == null) {
				return;
			}

			PlayerInner condPlayer = GetConditionPlayer(p, dbSkill);
			if (condPlayer == null) {
				return;
			}

			bool e1 = UpdateOneEffect(p, condPlayer, dbSkill, dbSkill.effect1, skillData.level, isStatusWindow);
			UpdateOneEffect(p, condPlayer, dbSkill, dbSkill.effect2, skillData.level, isStatusWindow);

			if (e1) {
				p.AddSkill(skillData.id);
			}
		}

		private void ActivateSkill(PlayerInner player, SkillEffect effect, Int16 effectValue)
		{
			// Adds to the totals of the receiving member, which need not be the skill's owner.
			SkillTotal st = mSkillTotalList [player.index];
			st.AddTotal(effect, effectValue);
		}

		private Boolean UpdateOneEffect(PlayerInner mine, PlayerInner condPlayer, DbSkill dbSkill, Int16[] effectTbl, Int32 level, Boolean isStatusWindow)
		{
			// effectTbl[0] holds the effect kind and effectTbl[level] the value for that level, so
			// a level 3 skill reads index 3.
			SkillEffect eid = (SkillEffect)effectTbl[0];
			if (eid == SkillEffect.None) {
				return false;
			}

			// A condition target that matches no member makes the effect fail.
			if (condPlayer == null) {
				return false;
			}

			// スキルターゲットの発動条件が成立しているかどうか
			Boolean bOk = CheckCondition(condPlayer, dbSkill, isStatusWindow);
			if (!bOk) {
				return false;
			}

			// Apart from All and Mine, the target value is taken as a character id. If no member
			// has that id, nothing is added, but the effect still returns true.
			SkillTarget et = (SkillTarget)dbSkill.effectTarget;
			switch (et) {

			case SkillTarget.All:
				this.ForEachCharacter(delegate(PlayerInner p) {
					// All sends the value to every player member, the owner included.
					ActivateSkill(p, eid, effectTbl[level]);
				});
				break;

			case SkillTarget.Mine :
				ActivateSkill(mine, eid, effectTbl[level]);
				break;

			default:
				{
					Int32 charaId = (Int32)et;
					PlayerInner targetPlayer = null;
					ForEachCharacter(delegate(PlayerInner p) {
						if (p.charaData.id != charaId) {
							return;
						}
						// If several members share the id, the last one found is used.
						targetPlayer = p;
					});
					if (targetPlayer != null) {
						ActivateSkill(targetPlayer, eid, effectTbl[level]);
					}
				}
				break;
			}

			return true;
		}

		private Boolean CheckCondition(PlayerInner condPlayer, DbSkill dbSkill, Boolean isStatusWindow)
		{
			// Conditions not listed in the switch leave this false, so such skills never apply.
			Boolean result = false;
			SkillCondition effectCondition = (SkillCondition)dbSkill.condition;

			switch (effectCondition) {
				
			case SkillCondition.Permanent:
				result = true;
				break;

			case SkillCondition.Center:
				// Center and Wing test the column of the condition player; Forward and Back test
				// its row.
				if (condPlayer.isCenterFormLine) {
					result = true;
				}
				break;
				
			case SkillCondition.Wing:
				if (!condPlayer.isCenterFormLine) {
					result = true;
				}
				break;
				
			case SkillCondition.Forward:
				if (condPlayer.isForwardForm) {
					result = true;
				}
				break;

			case SkillCondition.Back:
				if (!condPlayer.isForwardForm) {
					result = true;
				}
				break;
				
			case SkillCondition.BossBattle:
				// Boss battle skills always pass here.
				result = true;
				break;

			case SkillCondition.LifeLess:
				// Life-threshold conditions are not checked against HP. They pass only when Create
				// runs with isStatusWindow true.
				if (isStatusWindow) {
					result = true;
				}
				break;
				
			case SkillCondition.LifeGreater:
				if (isStatusWindow) {
					result = true;
				}
				break;
			}

			return result;
		}

		private PlayerInner GetConditionPlayer(PlayerInner mine, DbSkill dbSkill)
		{
			PlayerInner condPlayer = null;

			switch (dbSkill.conditionTarget) {

			// Both -2 and -1 make the owner the condition player. Any other value is a character
			// id, matched across player members with the last match winning, or null when none
			// match.
			case -2: //自身(発生源ver)
				condPlayer = mine;
				break;
				
			case -1: //自身
				condPlayer = mine;
				break;

			default:
				{
					Int32 targetCharaId = (Int32)dbSkill.conditionTarget;
					ForEachCharacter(delegate(PlayerInner tp) {
						if (tp.charaData.id != targetCharaId) {
							return;

						}
						condPlayer = tp;
					});
				}
				break;
			}

			return condPlayer;
		}
	
        public static int MakeCharacterSkillID(int charaId)
        {
            // Character 25 maps to skill id 1025.
            return 1000 + charaId;
        }

		private void ForEachCharacter(Action<PlayerInner> action)
		{
			for (Int32 i = 0; i < mCharacterList.Count; i++) {
				PlayerInner p = mCharacterList [i];
				action.Invoke(p);
			}
		}

		private Int32 CalcValue(Single _value)
		{
			// Scales by 10000 and truncates toward zero: 1.25 becomes 12500.
			return (Int32)(_value * cDIVISION_PER);
		}

		private PvpCharacterData SetupPlayer(Int32 _index, PlayerInner p)
		{
			if (p == null) {
				return null;
			}
			if (p.charaData == null) {
				return null;
			}
			
			CharacterStatusData csd = p.charaData.status;
			Condition cnd = p.condition;

			float arousalCoef = csd.arousalCoef;
			Int32 weaponID = csd.equipWeaponID;
			Int32 dressID = csd.equipDressID;

			WeaponDatabase wdb = Database.Instance.weapon;
			DbWeapon weapon = wdb.GetDbData(weaponID);
			DbCostume dress = Database.Instance.dress.GetDbData(dressID);
			
			// HP takes the condition-adjusted base times the total status coefficient, then adds
			// equipment and boost HP. The other four stats take the condition-adjusted base times
			// the arousal coefficient only.
			Single hp = CalcCharaStatusParam(cnd, csd.netCharaHP) * csd.totalCharaStatusUpCoef + csd.equipHP + csd.boostHP;
			Single attack = CalcCharaStatusParam(cnd, csd.netCharaAttack) * arousalCoef;
			Single defence = CalcCharaStatusParam(cnd, csd.netCharaDefense) * arousalCoef;
			Single precision = CalcCharaStatusParam(cnd, csd.netCharaPrecision) * arousalCoef;
			Single evasion = CalcCharaStatusParam(cnd, csd.netCharaEvasion) * arousalCoef;
			Single finisher = csd.finisherValue;

			PvpCharacterData res = new PvpCharacterData();
			res.characterId = p.charaData.id;
			res.Lv = p.charaData.level;

			// The InitialHP bonus scales the full HP, including equipment and boost: 1000 HP with
			// a 1.1 multiplier becomes 1100, stored as 11000000.
			Single fhpSkill = hp * p.GetSkillRatio(SkillEffect.InitialHP);
			hp = hp + fhpSkill;
			res.Hp = CalcValue(hp);

			res.equipmentWeaponType = weapon.weapon_type;
			res.equipmentWeaponId = weaponID;
			res.equipmentWeaponReality = weapon.rarity;
			res.equipmentWeaponLv = csd.equipWeaponLv;

			res.equipmentDressId = dressID;
			res.equipmentDressReality = dress.rarity;
			res.equipmentDressLv = csd.equipDressLv;
			
			res.attack = CalcValue(attack);
			// Weapon power comes from the weapon database for the equipped level and is kept as
			// its own part, not added to attack.
			res.attackWeapon = CalcValue(wdb.MakeCurrentNearPower(weapon, csd.equipWeaponLv));
			// Each skill part is the bonus ratio times the base stat after condition and arousal,
			// without equipment or boosts.
			res.attackCharacterSkill = CalcValue(attack * p.GetSkillRatio(SkillEffect.Attack));
			res.attackBoost = CalcValue(csd.boostAttack);
			
			res.defense = CalcValue(defence);
			res.defenseEquipment = CalcValue(csd.equipDefense);
			res.defenseCharacterSkill = CalcValue(defence * p.GetSkillRatio(SkillEffect.Defence));
			res.defenseBoost = CalcValue(csd.boostDefense);

			res.precision = CalcValue(precision);
			res.precisionCharacterSkill = CalcValue(precision * p.GetSkillRatio(SkillEffect.CriticalDamage));
			res.precisionBoost = CalcValue(csd.boostPrecision);
			
			res.evasion = CalcValue(evasion);
			res.evasionEquipment = CalcValue(csd.equipEvasion);
			res.evasionCharacterSkill = CalcValue(evasion * p.GetSkillRatio(SkillEffect.Evasion));
			res.evasionBoost = CalcValue(csd.boostEvasion);
			
			res.finisher = CalcValue(finisher);
			res.finisherCharacterSkill = CalcValue(finisher * p.GetSkillRatio(SkillEffect.SpDamage));
			// Finisher has no boost source here, so its boost part is always 0.
			res.finisherBoost = CalcValue(0f);

			// Critical values are stored as scaled percentages: a 1.15 multiplier gives 15, stored
			// as 150000.
			res.criticalDamageSkill = CalcValue(p.GetSkillRatioInt(SkillEffect.CriticalDamage));
			res.criticalRateSkill = CalcValue(p.GetSkillRatioInt(SkillEffect.CriticalRatio));

			// Sums all scaled parts and HP, leaving out the base finisher. The second total below
			// also drops every skill part.
			Int32 ttl = res.attack + res.attackWeapon + res.attackCharacterSkill + res.attackBoost;
			ttl += res.defense + res.defenseEquipment + res.defenseCharacterSkill + res.defenseBoost;
			ttl += res.precision + res.precisionCharacterSkill + res.precisionBoost;
			ttl += res.evasion + res.evasionEquipment + res.evasionCharacterSkill + res.evasionBoost;
			ttl += res.finisherCharacterSkill + res.finisherBoost;
			ttl += res.Hp;
			res.totalStatus = ttl;
			
			Int32 ttl2 = res.attack + res.attackWeapon + res.attackBoost;
			ttl2 += res.defense + res.defenseEquipment + res.defenseBoost;
			ttl2 += res.precision + res.precisionBoost;
			ttl2 += res.evasion + res.evasionEquipment + res.evasionBoost;
			ttl2 += res.finisherBoost;
			ttl2 += res.Hp;
			res.totalStatusNoSkill = ttl2;
			
			res.wearingDressId = csd.wearDressID;
			res.wearingDressLv = csd.wearDressLv;

            // 所有スキル情報
            res.validSkillIDList = p.validSkillIDList;
			return res;
		}

		private Single CalcCharaStatusParam(Condition _cnd, Single _param)
		{
			return CharacterStatusData.CalcAddedConditionParamValue(_cnd, _param);
		}

		public void Create(Boolean isStatusWindow = false)
		{
			// The result list is kept and emptied between calls, while the working lists are
			// rebuilt on every call.
			if (mCharacterDataList == null) {
				mCharacterDataList = new List<PvpCharacterData>();
			}
			mCharacterDataList.Clear();
			
			// Reads only the player side of the shared pvp play data.
			PvpDatabase pdb = Database.Instance.pvp;
			PvpPlayData pd = pdb.playData;
			
			mSkillTotalList = new List<SkillTotal>(5);
			mCharacterList = new List<PlayerInner>();
			// Index i ties each PlayerInner to its SkillTotal and to its place in
			// playerMemberList.
			for (Int32 i = 0; i < pd.playerMemberList.Count; i++) {
				mSkillTotalList.Add(new SkillTotal());
				PlayerInner p = new PlayerInner();
				p.charaData = pd.playerMemberList [i];
				p.index = i;
				p.position = pd.playerFormation.GetPosData(p.charaData.id);
				p.condition = pd.GetPlayerMemberCondition(p.charaData.id);
				mCharacterList.Add(p);
			}

			// パッシブスキルの更新
			this.ForEachCharacter(delegate(PlayerInner p) {
				// Every member's skills are gathered in this pass because a skill can add to
				// another member's totals.
				UpdatePassiveSkill(p, p.charaData.status.characterSkillList, isStatusWindow);
				UpdateCharacterSkill(p, isStatusWindow);
				UpdateCostumeSkill(p, isStatusWindow);
			});
			
			this.ForEachCharacter(delegate(PlayerInner p) {
				// Multipliers are set only after all skills have been totalled, so bonuses from
				// other members are included.
				p.ApplySkillBonus(this.mSkillTotalList [p.index].totalTable);
			});
			
			for (Int32 i = 0; i < mCharacterList.Count; i++) {
				// Members with no character data are left out, so the result can be shorter than
				// playerMemberList.
				PvpCharacterData data = SetupPlayer(i, mCharacterList [i]);
				if (data != null) {
					mCharacterDataList.Add(data);
				}
			}
		}

		public PvpCharacterData GetCharacterData(Int32 _charaId)
		{
			// Returns null before the first Create or when the id is not a player member.
			if (mCharacterDataList != null) {
				for (Int32 i = 0; i < mCharacterDataList.Count; i++) {
					if (_charaId == mCharacterDataList[i].characterId) {
						return mCharacterDataList[i];
					}
				}
			}
			return null;
		}
	}
}
