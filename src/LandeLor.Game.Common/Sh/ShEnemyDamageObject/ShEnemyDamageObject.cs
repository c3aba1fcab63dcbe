namespace LandeLor.Game.Sh
{
    /// <summary>
    /// ダメージ床移動クラス.
    /// </summary>
    public class ShEnemyDamageObject : ShEnemyObject
    {
        #region メソッド

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void DoBegin()
        {
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        protected override void DoUpdateMain()
        {
        }
        #endregion メソッド
    }
}
