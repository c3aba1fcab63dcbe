using LanbeTix;

namespace LandeLor.Game.Dy {
    /// <summary>
    /// 弁当・パン について
    /// </summary>
    public static class LunchID
    {
        // 弁当・パン
        public const int ID_BOX_POOR   = 6001; // お弁当（しょぼい）
        /// <summary>
        /// The helpers below compare exact IDs only, never ranges.
        /// </summary>
        public const int ID_BOX_MIDDLE = 6002; // お弁当（普通）
        public const int ID_BOX_GOOD   = 6003; // お弁当（おいしそう）

        public const int ID_BREAD_POOR   = 6004; // パン（しょぼい）
        public const int ID_BREAD_MIDDLE = 6005; // パン（普通）
        public const int ID_BREAD_GOOD   = 6006; // パン（おいしそう）

        public const int ID_SALAD = 6007; // ライチーちゃん手作りのサラダ
        public const int ID_FISH  = 6008; // メグ姉さん手製の焼き魚

        public const int ID_CHOCO_BANANA = 6009; // チョコバナナ
        public const int ID_PERO_CANDY   = 6010; // ふかふかペロキャンディ
        public const int ID_MONKEY       = 6011; // ミヅキ特製猿焼き
        public const int ID_CHOCO_FONDUE = 6012; // フロストちゃんのチョコレートフォンデュ

        /// <summary>
        /// チョコバナナかどうか.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public static bool IsChocoBanana(int id)
        {
            // Only 6009 matches. Other chocolate items such as the fondue do not.
            return id == ID_CHOCO_BANANA;
        }

        /// <summary>
        /// チョコフォンデュかどうか.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public static bool IsChocoFondue(int id)
        {
            return id == ID_CHOCO_FONDUE;
        }
    }
}
