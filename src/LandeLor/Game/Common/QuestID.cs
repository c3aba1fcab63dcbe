/*
 * Packs a quest ID into one int as group0 times a million, plus group1 times ten thousand, plus
 * index; the getters split it back by division and remainder.
 */
namespace LandeLor.Game.Common
{
    public class QuestID
    {
        /// <summary>
        /// Example: GetID(10, 0, 5) gives 10000005. Decoding round-trips only while index stays in
        /// 0..9999 and group1 in 0..99, since larger values spill into the next field.
        /// </summary>
        public static int GetID(int group0, int group1, int index)
        {
            int chapter = group0 * 1000000 + group1 * 10000 + index;
            return chapter;
        }
        public const int GroupNormal = 10;
        public const int GroupSpecial = 20;
        public static int GetNormalID(int index)
        {
            return GetID(GroupNormal, 0, index);
        }
        public static int GetSpecialID(int index)
        {
            return GetID(GroupSpecial, 0, index);
        }

        public static int GetGroup0(int ID)
        {
            int chapter = ID / 1000000;
            return chapter;
        }

        public static int GetGroup1(int ID)
        {
            int chapter = ID / 1000000;
            ID -= chapter * 1000000;
            int stage = ID / 10000;
            return stage;
        }

        public static int GetIndex(int ID)
        {
            int index = ID % 10000;
            return index;
        }
    }
}
