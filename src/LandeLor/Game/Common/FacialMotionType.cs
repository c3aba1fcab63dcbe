namespace LandeLor.Game.Common {
    public enum FacialMotionType
    {
        /// <summary>
        /// The six talk motions come first, so Agg00 has the value 6.
        /// </summary>
        Talk00,     // しゃべり
        Talk01,     // しゃべり
        Talk02,     // しゃべり
        Talk03,     // しゃべり
        Talk04,     // しゃべり
        Talk05,     // しゃべり
        Agg00,      // 馬鹿にする
        Anger00,    // 怒る
        Bashful00,  // 照れ
        Joy00,      // 喜ぶ
        Sad00,      // 悲しみ
        Surprised00 // 驚く
    }
}
