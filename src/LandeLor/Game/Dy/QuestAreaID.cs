/*
 * Holds a quest area ID string together with its six parsed parts. Assigning areaID runs
 * DyUtility.TryParseAreaID, which fills the public fields, and the string is kept only when
 * parsing succeeds.
 */
namespace LandeLor.Game.Dy
{
    using LandeLor.Game.Common;
    using LanbeTix;

    /// <summary>
    /// クエスト識別ID.     // ※エリアID.
    /// </summary>
    public class QuestAreaID
    {
        /// <summary>
        /// 識別文字列.
        /// </summary>
        private string m_areaID = null;
        public string areaID {
            get
            {
                return m_areaID;
            }
            set
            {
                // As out arguments, the fields are overwritten even when parsing fails, while
                // m_areaID keeps its previous value.
                if (DyUtility.TryParseAreaID(value, out this.questType, out this.worldIndex, out this.stageIndex, out this.difficulty, out this.eventID, out this.areaIndex))
                {
                    m_areaID = value;
                }
            }
        }

        /// <summary>
        /// クエストタイプ.
        /// </summary>
        public int questType = 0;

        /// <summary>
        /// ワールド番号.
        /// </summary>
        public int worldIndex = 0;

        /// <summary>
        /// ステージ番号.
        /// </summary>
        public int stageIndex = 0;

        /// <summary>
        /// 難易度タイプ.
        /// </summary>
        public int difficulty = 0;

        /// <summary>
        /// イベントID.
        /// </summary>
        public int eventID = 0;

        /// <summary>
        /// エリア番号.
        /// </summary>
        public int areaIndex = 0;

        public bool IsClear(int wIdx, int sIdx, int aIdx)
        {
            // Packs progress as world × 1,000,000 + stage × 1000 + area: (2, 3, 5) is 2,003,005
            // and (2, 4, 1) is 2,004,001, so that target is not cleared. Stage and area must stay
            // below 1000 for this ordering to hold.
            int me = worldIndex * 1000 * 1000 + stageIndex * 1000 + areaIndex;
            int other = wIdx * 1000 * 1000 + sIdx * 1000 + aIdx;
            bool isClear = me >= other;
            return isClear;
        }
    };
};
