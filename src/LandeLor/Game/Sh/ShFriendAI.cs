/*
 * Serializable settings records with no behavior of their own. FormationData holds a named set of
 * ratios and a shot-response value. FriendCombinationData describes a timed combination between
 * the player unit and a support unit, with search, check, action and dialogue fields.
 * FriendDownData describes a timed change to behavior ratios and shooting. As plain Serializable
 * classes, their public fields can be stored with Unity objects and edited in the inspector.
 */
using System;
using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Sh
{
    #region データマスタ
    [Serializable]
    public class FormationData
    {
        public string name = string.Empty;

        /// <summary>
        /// Range only limits the inspector slider to 0.5 to 10; values set from code or loaded data
        /// are not clamped by it.
        /// </summary>
        [Range(0.5f, 10.0f)]
        public float attackRatio = 1.0f;
        [Range(0.5f, 10.0f)]
        public float defenceRatio = 1.0f;
        [Range(0.5f, 10.0f)]
        public float avoidRatio = 1.0f;
        /// <summary>
        /// Unlike the ratios above, the lower bound here is 0, so a scale of zero can be chosen in
        /// the inspector.
        /// </summary>
        [Range(0.0f, 3.0f)]
        public float bulletScale = 1.0f;

        /// <summary>
        /// Plain int with no Range attribute, so any value, negative included, can be entered.
        /// </summary>
        public int shotResponse = 0;
    }

    [Serializable]
    public class FriendCombinationData
    {
        public string name;                             // ※チェック用です
        public int combinationNumber = 0;               // 切り替わる回数
        public float duration = 0.0f;                   // 継続時間(0秒は常に発生)

        // 探索
        public bool searchEnemy;                        // 敵を探索するか
        public bool searchBullet;                       // 弾を検出するか
        public int searchWidth = 0;                     // 探索幅
        public int searchDepth = 0;                     // 探索奥行
        public int threatLevel;                         // 危険度

        // 判定
        public bool centerLifeCheck = false;            // 自機の体力判定
        [Range(0, 1)]
        public float centerLifeRate = 0.0f;             // 体力しきい値
        /// <summary>
        /// Neither correction ratio has an initializer, so both start at 0 rather than 1 unless the
        /// data supplies them.
        /// </summary>
        public float supportDefenceRatio;               // 補助機の補正倍率
        public float centerDefenceRatio;                // 自機の補正倍率

        // 動作
        public bool supportEnableAttack;                // 攻撃するか
        public bool supportEnableTargetShot;            // ターゲットに弾をあてるか
        public bool supportLookCenterAttackFormData;    // 自機の攻撃フォーメーションの設定に従うか
        public float supportAttackRatio;                // 補助機の攻撃補正
        public bool supportLookCenterAvoidFormData;     // 自機の回避フォーメーションの設定に従うか
        public float supportAvoidRatio;                 // 補助機の回避補正
        public bool centerInvincible;                   // 自機の被弾無効
        public bool centerEnableAvoid;                  // 自機の回避有効

        // セリフ
        public string messageSupport;                   // 補助機のセリフ
        public string voiceSupport;                     // 補助機のセリフ読み上げID
        public string messageResponse;                  // 自機からのセリフ
        public string voiceResponse;                    // 自機からのセリフ読み上げID
    }

    [Serializable]
    public class FriendDownData
    {
        public string name;                             // ※チェック用です
        public float duration = 0;                      // 継続時間

        // データ上書き
        public string otherMessageLabel;

        // 挙動の変化
        public float avoidRatio;                        // 回避力
        /// <summary>
        /// Like avoidRatio above, these ratios have no initializer and start at 0 unless set in
        /// data.
        /// </summary>
        public float reloadRatio;                       // リロード
        public float precisionRatio;                    // 命中
        public float criticalRatio;                     // クリティカル
        /// <summary>
        /// enableShot has no initializer either, so like autoShot it starts false.
        /// </summary>
        public bool enableShot;                         // 攻撃を有効にするか
        public bool autoShot = false;                   // オート射撃にするか
    }
    #endregion
}
