using LanbeTix;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 状況に応じて ON/OFF が変化するタッチレイヤー.
    /// </summary>
    public class TouchLayer
    {
        /// <summary> デフォルトでは消えない (常に ON). </summary>
        public const int LAYER_NEVER_OFF = 0;
        /// <summary> 演出やボタンアニメ中に禁止される範囲. </summary>
        public const int LAYER_DEFAULT = 1;
        /// <summary> ポップアップチェイン中に禁止される範囲. </summary>
        public const int LAYER_POPUP = 2;
        /// <summary> 必ず一番上 (チュートリアル中除く) に表示される何かが開いている間に禁止される範囲. (接続クエストリザルトや戦闘後報酬チェックなど) </summary>
        public const int LAYER_SYSTEM_POPUP = 3;
        /// <summary> チュートリアル中に邪魔なタッチを禁止する範囲. (隣の人を説明: チュートリアルのタイミングで表示のするので他レイヤーだと足りない). </summary>
        public const int LAYER_TUTORIAL = 4;
    }
};
