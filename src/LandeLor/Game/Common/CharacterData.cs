/*
 * Holds one character's saved state: progress, money, attendance, condition recovery times and
 * lists of friendliness, opposition and relation values. Condition, event condition and the
 * ability-evolution flag are not stored here; their properties read and write the
 * CharacterStatusData object the constructor creates with a reference back to this character.
 * Derived flags such as canActivity combine the attendance mode with the condition. CopyTo copies
 * state into another instance. Sort and filter interfaces read combat totals from status, and
 * several of those members return 0.
 */
using UnityEngine;
using System.Collections.Generic;
using LanbeTix;
using LandeLor.Game.Dy;
using LandeLor.Net;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// キャラクターデータ.
	/// </summary>
	[System.Serializable]
	public class CharacterData : LandeLor.Game.Common.ISortableData,LandeLor.Game.Common.IFilterableData
	{
		/// <summary>
		/// status is created here so the forwarding properties below work on any instance built
		/// with this constructor.
		/// </summary>
		public CharacterData()
		{
			this.status = new CharacterStatusData(this);
		}

		[SerializeField]
		int m_id;
		public int id
		{
			get { return m_id; }
			set { m_id = value; }
		}

		// 指定した仲良しレベルを安全に取得する。
		public int GetFriendlyLevel(int index)
		{
			// Only the upper bound is checked: an index at or past the end returns 0, while a
			// negative index throws from the List indexer. The result is not limited to
			// FRIENDLY_LEVEL_MAX.
			if (friendly_.Count <= index)
			{
				return 0;
			}
			// RoundToInt rounds halves to even: 2.6 gives 3, 2.5 gives 2, and -0.7 gives -1, which
			// the next line raises to 0.
			int level = Mathf.RoundToInt(friendly_[index]);
			level = Mathf.Max(0, level);
			return level;
		}

		/// <summary>
		/// コンディション.
		/// </summary>
		public DyConst.Condition condition
		{
			// The value lives in status, so it changes with status and is not serialized as a
			// field of this class.
			get	{ return status.condition;}
			set	{ status.condition = value;}
		}
		
		/// <summary>
		/// イベントコンディション.
		/// </summary>
		public DyConst.EventCondition eventCondition
		{
			get	{ return status.eventCondition;}
			set	{ status.eventCondition = value;}
		}

        /// <summary>
        /// アビリティ進化開放されたか.
        /// </summary>
        public bool flagArousal
        {
            get { return status.flagArousal; }
            set {  status.flagArousal = value; }
        }


        /// <summary>
        /// Public fields are what the [Serializable] attribute lets Unity save with this object.
        /// </summary>
        public string name = "unknown";
		public int level = 1;
		public long exp = 0;
		public bool haveNewEquip = false;       //!< 未確認の装備品があることを示すフラグ.
		public bool haveNewCrystal = false;     //!< 未確認のクリスタルがあることを示すフラグ.
		public DyConst.CharacterState state = DyConst.CharacterState.Work;

		public int groupMax = 0;
		/// <summary>
		/// ランチID.
		/// </summary>
		public int lunchID = 0;

		/// <summary>
		/// 所持金.
		/// </summary>
		public long money = 0;
        
		/// <summary>
		/// 活動フラグ.
		/// </summary>
		public DyConst.AttendanceType attendance = DyConst.AttendanceType.Career;
		/// <summary>
		/// 活動時間.
		/// </summary>
		public DyConst.eTime careerTime = DyConst.eTime.None;

        /// <summary>
        /// 出勤時コメントリスト.
        /// </summary>
        public List<NetAttendanceCommentData> attendCommentList = new List<NetAttendanceCommentData>();
        
		// こんでぃしょんりきばり値.
		public long conditionRecoveryTime = 0;
		/// <summary>
		/// Copied by CopyTo together with conditionRecoveryTime.
		/// </summary>
		public long eventConditionRecoveryTime = 0;

		// 仲良し度.
		public List<float> friendly_ = new List<float>();
		/// <summary>
		/// Like friendly_, read by position; CopyTo copies it element by element.
		/// </summary>
		public List<float> opposition_ = new List<float>();// 敵対度
		public List<DyConst.CharacterRelation> relation_ = new List<DyConst.CharacterRelation>();// 関係人物タイプ

		#region 拡張情報

		/// <summary>
		/// Combat totals for the sort interface are read from this object.
		/// </summary>
		public CharacterStatusData status;

        #endregion 拡張情報

        public bool IsAttendance
        {
            get
            {
                // Only Career counts as attending; every other attendance type gives false.
                return (this.attendance == DyConst.AttendanceType.Career);
            }
        }

        /// <summary>
        /// こんでぃしょんによる無理強い制限がかかっているか.
        /// </summary>
        public bool isApraxiaCondition
        {
            get
            {
                // Only Down sets this flag, while canActivity also blocks Exhaustion.
                return (this.condition == DyConst.Condition.Down);
            }
        }

        /// <summary>
        /// アクティビティ可能か.
        /// </summary>
        public bool canActivity
        {
            get
            {
                // こんでぃしんしょによる行動制限.
                if (!IsAttendance || this.condition == DyConst.Condition.Exhaustion || this.condition == DyConst.Condition.Down)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// コピー.
        /// </summary>
        public void CopyTo(CharacterData to)
		{
			// name is not copied, so the target keeps its own name.
			to.id = this.id;

            to.level = this.level;
            to.exp = this.exp;
			to.haveNewEquip = this.haveNewEquip;
            to.haveNewCrystal = this.haveNewCrystal;
            to.state = this.state;

            to.groupMax = this.groupMax;

			to.lunchID = this.lunchID;

			to.money = this.money;

			to.conditionRecoveryTime = this.conditionRecoveryTime;
			to.eventConditionRecoveryTime = this.eventConditionRecoveryTime;

			to.attendance = this.attendance;
			to.careerTime = this.careerTime;

            // This assigns the reference, so afterwards both characters share one comment list and
            // a change made through either shows in both.
            to.attendCommentList = this.attendCommentList;

			// These go through the properties and so write into to.status.
			to.condition = this.condition;
			to.eventCondition = this.eventCondition;
			// Clear then AddRange fills the target's existing lists, so references others hold to
			// those lists stay valid and no element storage is shared.
			to.friendly_.Clear();
			to.friendly_.AddRange(this.friendly_);
			to.opposition_.Clear();
			to.opposition_.AddRange(this.opposition_);
			to.relation_.Clear();
			to.relation_.AddRange(this.relation_);
			// The status object is copied into the target's own status, not replaced.
			this.status.CopyTo(to.status);
		}

		#region ISortableData

		/// <summary>
		/// ISortableData.
		/// </summary>
		int ISortableData.id { get { return this.id; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		int ISortableData.level { get { return this.level; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		float ISortableData.hp { get { return this.status.totalHP; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		float ISortableData.attack { get { return this.status.totalAttack; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		float ISortableData.defense { get { return this.status.totalDefense; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		float ISortableData.evasion { get { return this.status.totalEvasion; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		float ISortableData.reload { get { return this.status.totalReload; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		float ISortableData.precision { get { return this.status.totalPrecision; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		float ISortableData.fov { get { return this.status.totalFOV; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		int ISortableData.friendship { get { return 0; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		int ISortableData.rarity { get { return 0; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		int ISortableData.rank { get { return 0; } }
		/// <summary>
		/// ISortableData.
		/// </summary>
		long ISortableData.get { get { return 0; } }

		#endregion // ISortableData

		#region IFilterableData

		/// <summary>
		/// IFilterableData.
		/// </summary>
		int IFilterableData.rarity { get { return 0; } }
		/// <summary>
		/// IFilterableData.
		/// </summary>
		int IFilterableData.rank { get { return 0; } }

		#endregion // IFilterableData

		// 仲良しレベルの最大値.
		public const int FRIENDLY_LEVEL_MAX = 5;
	}
}
