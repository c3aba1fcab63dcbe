using UnityEngine;

namespace LandeLor.Game.Common
{
    /// <summary>
    /// ゲームに出てくるモデルたちのレイヤー管理クラス
    /// これを使うことで間違いが少なくなる
    /// </summary>
    public enum UserLayer
	{
        /// <summary>
        /// プレイヤーが発射する弾
        /// </summary>
        PlayerBullet = 12,

        /// <summary>
        /// プレイヤー本体
        /// </summary>
        Player = 13,

        /// <summary>
        /// 敵
        /// </summary>
        Enemy = 14,

        /// <summary>
        /// ドロップアイテム
        /// </summary>
        Item = 15,

        /// <summary>
        /// 背景
        /// </summary>
        Background = 16,

        /// <summary>
        /// 敵が発射する弾や、ボス戦で使用する弾道予測の当たり判定
        /// </summary>
        EnemyBullet = 17,

        /// <summary>
        /// カットシーン
        /// </summary>
        CutScene = 18,

        /// <summary>
        /// エフェクト
        /// </summary>
        FX = 19,

        /// <summary>
        /// プレイヤー2号
        /// </summary>
        Player2 = 25,

        /// <summary>
        /// エフェクト2号
        /// </summary>
        FX2 = 26,

        /// <summary>
        /// 無視
        /// </summary>
        Ignore = 30,

        /// <summary>
        /// デバッグ用モデル
        /// </summary>
        Debug = 31,
	}
}
