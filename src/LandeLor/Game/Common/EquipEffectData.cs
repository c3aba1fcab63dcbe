/*
 * Holds one equipment bonus tied to a server event: a time window, the target equipment and its
 * level, and three effect slots, each a type paired with a value scaled by 10000. Readers go
 * through GetPure, which sums every slot of the requested type. GetReal then divides that sum by
 * 10000, and GetCoef adds 1 to the result. The per-effect properties are shortcuts over these
 * three methods. Equals and CopyTo cover every field, and IsWithinPeriod hands the window test to
 * LanbeTix.Utility.
 */
namespace LandeLor.Game.Common
{
	/// <summary>
	/// 装備専用効果データ
	/// ※イメージデータ
	/// </summary>
	public class EquipEffectData
	{
		/// <summary>
		/// サーバーイベントID
		/// </summary>
		public int eventID;

		/// <summary>
		/// 出撃可能時刻
		/// </summary>
		public long beginDate;

		/// <summary>
		/// 出撃可能終了時刻
		/// </summary>
		public long endDate;

		/// <summary>
		/// 対象装備ID
		/// </summary>
		public int equipID = -1;

		/// <summary>
		/// 対象装備等級
		/// </summary>
		public int equipLv;

		/// <summary>
		///  効果種別
		/// </summary>
		private EquipEffectType[] effectType = new EquipEffectType[3];

		/// <summary>
		/// 効果値
		/// サーバーから取得した値は1万倍掛けになっており使用時は加工必要
		/// </summary>
		private int[] effectValue = new int[3];

		/// <summary>
		/// 効果種別１
		/// </summary>
		public EquipEffectType effectType01
		{
			// The numbered properties are the only public access to the fixed three-element
			// arrays: slot 01 is index 0, 02 is index 1, and 03 is index 2.
			get { return effectType[0]; }
			set { effectType[0] = value; }
		}

		/// <summary>
		/// 効果値　１万倍値取得
		/// </summary>
		public int effectValue01
		{
			// Values are stored as given, still multiplied by 10000, so 1500 means 0.15.
			get { return effectValue[0]; }
			set { effectValue[0] = value; }
		}

		/// <summary>
		/// 効果種別２
		/// </summary>
		public EquipEffectType effectType02
		{
			get { return effectType[1]; }
			set { effectType[1] = value; }
		}

		/// <summary>
		/// 効果値　１万倍値取得
		/// </summary>
		public int effectValue02
		{
			get { return effectValue[1]; }
			set { effectValue[1] = value; }
		}

		/// <summary>
		/// 効果種別３
		/// </summary>
		public EquipEffectType effectType03
		{
			get { return effectType[2]; }
			set { effectType[2] = value; }
		}

		/// <summary>
		/// 効果値　１万倍値取得
		/// </summary>
		public int effectValue03
		{
			get { return effectValue[2]; }
			set { effectValue[2] = value; }
		}

        /// <summary>
        /// 実値取得（10000スケール）
        /// </summary>
        public int GetPure(EquipEffectType _type)
        {
			// Matching slots are added together rather than returning the first match. Two ScoreUp
			// slots of 1500 and 500 give 2000, and a type found in no slot gives 0.
			int retVal = 0;
			for (int i = 0; i < this.effectType.Length; i++)
			{
				if (this.effectType[i] == _type)
				{
					retVal += this.effectValue[i];
				}
			}
            return retVal;
        }

        /// <summary>
        /// 小数実値取得
        /// </summary>
        public float GetReal(EquipEffectType _type)
        {
            // A sum of 2000 becomes 0.2. The divisor is the same 10000 as
            // DataConst.SERV_REAL_NUMBER_SCALE.
            return this.GetPure(_type) / 10000.0f ;
        }

        /// <summary>
        /// 係数取得
        /// </summary>
        public float GetCoef(EquipEffectType _type)
        {
            // Gives a multiplier around 1: 0.2 becomes 1.2, and an absent effect gives exactly
            // 1.0, so applying it changes nothing.
            return 1.0f + this.GetReal(_type);
        }

		/// <summary>
		/// スコアアップ　実値取得（10000スケール）
		/// </summary>
		public int scoreUpPure { get { return GetPure( EquipEffectType.ScoreUp ); } }

		/// <summary>
		/// スコアアップ　小数実値取得
		/// </summary>
		public float scoreUpReal { get { return GetReal( EquipEffectType.ScoreUp ); } }

		/// <summary>
		/// スコアアップ　係数取得
		/// </summary>
		public float scoreUpCoef { get { return GetCoef( EquipEffectType.ScoreUp ); } }

		/// <summary>
		/// イベントポイントアップ　実値取得（10000スケール）
		/// </summary>
		public int eventPointUpPure { get { return GetPure( EquipEffectType.EventPointUp ); } }

		/// <summary>
		/// イベントポイントアップ　小数実値取得
		/// </summary>
		public float eventPointUpReal { get { return GetReal( EquipEffectType.EventPointUp ); } }

		/// <summary>
		/// イベントポイントアップ　係数取得
		/// </summary>
		public float eventPointUpCoef { get { return GetCoef( EquipEffectType.EventPointUp ); } }

		/// <summary>
		/// 戦闘パラメータアップ　実値取得（10000スケール）
		/// </summary>
		public int parameterUpPure { get { return GetPure( EquipEffectType.ParameterUp ); } }

		/// <summary>
		/// 戦闘パラメータアップ　小数実値取得
		/// </summary>
		public float parameterUpReal { get { return GetReal( EquipEffectType.ParameterUp ); } }

		/// <summary>
		/// 戦闘パラメータアップ　係数取得
		/// </summary>
		public float parameterUpCoef { get { return GetCoef( EquipEffectType.ParameterUp ); } }

		/// <summary>
		/// データ取得確率アップ　実値取得（10000スケール）
		/// </summary>
		public int lotteryRateUpPure { get { return GetPure( EquipEffectType.LotteryRateUp ); } }

		/// <summary>
		/// データ取得確率アップ　小数実値取得
		/// </summary>
		public float lotteryRateUpReal { get { return GetReal( EquipEffectType.LotteryRateUp ); } }

		/// <summary>
		/// データ取得確率アップ　係数取得
		/// </summary>
		public float lotteryRateUpCoef { get { return GetCoef( EquipEffectType.LotteryRateUp ); } }

		/// <summary>
		/// 制服設計図取得確率アップ　実値取得（10000スケール）
		/// </summary>
		public int itemDropRateUpPure { get { return GetPure( EquipEffectType.ItemDropRateUp ); } }

		/// <summary>
		/// 制服設計図取得確率アップ　小数実値取得
		/// </summary>
		public float itemDropRateUpReal { get { return GetReal( EquipEffectType.ItemDropRateUp ); } }

		/// <summary>
		/// 制服設計図取得確率アップ　係数取得
		/// </summary>
		public float itemDropRateUpCoef { get { return GetCoef( EquipEffectType.ItemDropRateUp ); } }

        /// <summary>
        /// 有効期間内の装備か
        /// </summary>
        public bool IsWithinPeriod(long _time)
        {
            // The begin and end bounds are passed through unchanged, and
            // LanbeTix.Utility.IsWithinPeriod decides how the edges are treated.
            return LanbeTix.Utility.IsWithinPeriod(_time, this.beginDate, this.endDate);
        }

        /// <summary>
        /// Two objects are equal only when their runtime types match exactly and all eleven fields
        /// agree, so an instance of a derived type never equals a base instance.
        /// </summary>
        public override bool Equals(object obj)
        {
            //nullまたは型が異なればfalseを返す
            //キャストする前に行う必要がある
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
			// The type test above guarantees that obj is an EquipEffectData here, so other is
			// never null.
			EquipEffectData other = obj as EquipEffectData;
            if (other.eventID != this.eventID)
            {
                return false;
            }
            if (other.beginDate != this.beginDate)
            {
                return false;
            }
            if (other.endDate != this.endDate)
            {
                return false;
            }
            if (other.equipID != this.equipID)
            {
                return false;
            }
            if (other.equipLv != this.equipLv)
            {
                return false;
            }
            if (other.effectType01 != this.effectType01)
            {
                return false;
            }
            if (other.effectValue01 != this.effectValue01)
            {
                return false;
            }
            if (other.effectType02 != this.effectType02)
            {
                return false;
            }
            if (other.effectValue02 != this.effectValue02)
            {
                return false;
            }
            if (other.effectType03 != this.effectType03)
            {
                return false;
            }
            if (other.effectValue03 != this.effectValue03)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Hashing only equipID stays consistent with Equals, because equal objects share equipID.
        /// Every effect on the same equipment lands in one bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return this.equipID;
        }

        /// <summary>
        /// Copies through the slot setters into _dest's own arrays, so source and destination never
        /// share effect arrays. _dest must not be null.
        /// </summary>
        public void CopyTo( EquipEffectData _dest )
        {
            _dest.eventID = this.eventID;
            _dest.beginDate = this.beginDate;
            _dest.endDate = this.endDate;
            _dest.equipID = this.equipID;
            _dest.equipLv = this.equipLv;
            _dest.effectType01 = this.effectType01;
            _dest.effectValue01 = this.effectValue01;
            _dest.effectType02 = this.effectType02;
            _dest.effectValue02 = this.effectValue02;
            _dest.effectType03 = this.effectType03;
            _dest.effectValue03 = this.effectValue03;
        }
	}
}
