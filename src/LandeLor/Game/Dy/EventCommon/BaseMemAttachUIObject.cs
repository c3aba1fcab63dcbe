using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventCommon
{
    /// <summary>
    /// メンバーに装着するアタッチUIの基礎クラス.
    /// </summary>
    public abstract class BaseMemAttachUIObject : UIObject
    {
        /// <summary>
        /// 値をセット.
        /// </summary>
        /// <param name="_value"></param>
        public virtual void SetValue(int _value)
        {
        }

        /// <summary>
        /// UIを有効化.
        /// </summary>
        public virtual void EnableUI()
        {
        }

        /// <summary>
        /// UIを無効化.
        /// </summary>
        public virtual void DisableUI()
        {
        }

        /// <summary>
        /// UIが有効状態かどうか.
        /// </summary>
        /// <returns>trueで有効.</returns>
        public virtual bool IsEnableUI()
        {
            // By default the UI reports enabled, so subclasses without a toggle always count as
            // enabled.
            return true;
        }

        /// <summary>
        /// 同期.
        /// </summary>
        public virtual void SyncAnim()
        {
        }

        /// <summary>
        /// Update時実行用.
        /// </summary>
        protected virtual void onUpdateSync()
        {
        }

        /// <summary>
        /// 登録しているアセットタイプを返す.
        /// </summary>
        /// <returns>アセットタイプ</returns>
        public virtual UIAssetManager.Type GetAssetType()
        {
            // UNDEFINED means no asset type is registered unless a subclass overrides this.
            return UIAssetManager.Type.UNDEFINED;
        }


        protected override void Update()
        {
            // Base per-frame work runs first, then the subclass sync hook, every frame.
            base.Update();
            this.onUpdateSync();
        }
    }
}
