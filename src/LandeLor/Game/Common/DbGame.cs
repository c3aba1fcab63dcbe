/*
 * Holds game tuning values (power-up durations, score awards, speeds and fever settings) as
 * Unity-serialized private fields exposed through plain get/set properties. Make fills every field
 * from a byte buffer in one fixed order, sharing a read cursor with the DbLoader helpers so that a
 * caller can parse several records back to back from the same array. The properties add no checks,
 * so any value written through them or read from the buffer is stored as is.
 */
using UnityEngine;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// Serializable together with SerializeField on the private backing fields lets Unity store
    /// these values and show them in the Inspector even though the fields are private.
    /// </summary>
    [System.Serializable]
    public class DbGame
    {
        public float MagnetDuration
        {
            get { return mMagnetDuration; }
            set { mMagnetDuration = value; }
        }
        public float ShieldDuration
        {
            get { return mShieldDuration; }
            set { mShieldDuration = value; }
        }
        public float FeverDuration
        {
            get { return mFeverDuration; }
            set { mFeverDuration = value; }
        }
        public int StreakScore
        {
            get { return mStreakScore; }
            set { mStreakScore = value; }
        }
        public int EnemyScoreRolling
        {
            get { return mEnemyScoreRolling; }
            set { mEnemyScoreRolling = value; }
        }
        public int EnemyScoreHoming
        {
            get { return mEnemyScoreHoming; }
            set { mEnemyScoreHoming = value; }
        }
        public int EnemyScoreDiving
        {
            get { return mEnemyScoreDiving; }
            set { mEnemyScoreDiving = value; }
        }
        public float MileageScore
        {
            get { return mMileageScore; }
            set { mMileageScore = value; }
        }
        public float GoldEnemyComboMag
        {
            get { return mGoldEnemyComboMag; }
            set { mGoldEnemyComboMag = value; }
        }
        public float DefaultSpeed
        {
            get { return mDefaultSpeed; }
            set { mDefaultSpeed = value; }
        }
        public float MaxSpeed
        {
            get { return mMaxSpeed; }
            set { mMaxSpeed = value; }
        }
        public int PearlScoreGold
        {
            get { return mPearlScoreGold; }
            set { mPearlScoreGold = value; }
        }
        public int PearlScoreSilver
        {
            get { return mPearlScoreSilver; }
            set { mPearlScoreSilver = value; }
        }
        public int PearlScoreCopper
        {
            get { return mPearlScoreCopper; }
            set { mPearlScoreCopper = value; }
        }
        public float ForwardAttackRecoveryTime
        {
            get { return mForwardAttackRecoveryTime; }
            set { mForwardAttackRecoveryTime = value; }
        }
        public float EvenDashLength
        {
            get { return mEvenDashLength; }
            set { mEvenDashLength = value; }
        }
        public int FeverCount
        {
            get { return mFeverCount; }
            set { mFeverCount = value; }
        }
        /// <summary>
        /// Reads seventeen values in a fixed layout: three floats, four ints, four floats, three
        /// ints, two floats and one int. The same current cursor is handed by ref to every DbLoader
        /// call, so each read starts where the previous one left off and current ends just past
        /// this record, ready for the next Make. Reordering or inserting a line shifts every later
        /// field onto the wrong bytes, and the type of each call must match the field it fills.
        /// </summary>
        public void Make(byte[] bytes, ref int current)
        {
            mMagnetDuration = DbLoader.GetFloat(bytes, ref current);
            mShieldDuration = DbLoader.GetFloat(bytes, ref current);
            mFeverDuration = DbLoader.GetFloat(bytes, ref current);
            // From here come four ints in a row: the streak score and the three per-enemy-type
            // scores.
            mStreakScore = DbLoader.GetInt(bytes, ref current);
            mEnemyScoreRolling = DbLoader.GetInt(bytes, ref current);
            mEnemyScoreHoming = DbLoader.GetInt(bytes, ref current);
            mEnemyScoreDiving = DbLoader.GetInt(bytes, ref current);
            mMileageScore = DbLoader.GetFloat(bytes, ref current);
            mGoldEnemyComboMag = DbLoader.GetFloat(bytes, ref current);
            mDefaultSpeed = DbLoader.GetFloat(bytes, ref current);
            mMaxSpeed = DbLoader.GetFloat(bytes, ref current);
            // The three pearl scores are ints, read between the speed floats and the dash-related
            // floats.
            mPearlScoreGold = DbLoader.GetInt(bytes, ref current);
            mPearlScoreSilver = DbLoader.GetInt(bytes, ref current);
            mPearlScoreCopper = DbLoader.GetInt(bytes, ref current);
            mForwardAttackRecoveryTime = DbLoader.GetFloat(bytes, ref current);
            mEvenDashLength = DbLoader.GetFloat(bytes, ref current);
            // Last value of the record; current is left pointing after it.
            mFeverCount = DbLoader.GetInt(bytes, ref current);
        }

        [SerializeField]
        private float mMagnetDuration;
        [SerializeField]
        private float mShieldDuration;
        [SerializeField]
        private float mFeverDuration;
        [SerializeField]
        private int mStreakScore;
        [SerializeField]
        private int mEnemyScoreRolling;
        [SerializeField]
        private int mEnemyScoreHoming;
        [SerializeField]
        private int mEnemyScoreDiving;
        [SerializeField]
        private float mMileageScore;
        [SerializeField]
        private float mGoldEnemyComboMag;
        [SerializeField]
        private float mDefaultSpeed;
        [SerializeField]
        private float mMaxSpeed;
        [SerializeField]
        private int mPearlScoreGold;
        [SerializeField]
        private int mPearlScoreSilver;
        [SerializeField]
        private int mPearlScoreCopper;
        [SerializeField]
        private float mForwardAttackRecoveryTime;
        [SerializeField]
        private float mEvenDashLength;
        [SerializeField]
        private int mFeverCount;
    }
}
