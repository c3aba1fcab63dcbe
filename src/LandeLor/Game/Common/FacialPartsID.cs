namespace LandeLor.Game.Common
{
    // 顔パーツ
    public enum FacialPartsID
    {
        /// <summary>
        /// Values are implicit, from Mouth at zero through Tear at 8.
        /// </summary>
        Mouth = 0,  // 口
        Nose,       // 鼻
        Highlight,  // 目にハイライトを入れる
        Cheek,      // 頬
        Eye,        // 目
        Eyebrow,    // 眉
        Eyelash,    // まつげ
        Eyelid,     // 瞼（上まぶた）
        Tear        // 涙
    }
}
