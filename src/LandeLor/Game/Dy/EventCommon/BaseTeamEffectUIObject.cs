using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventCommon
{
    /// <summary>
    /// メンバー編成エフェクトベースUI.
    /// </summary>
    public abstract class BaseTeamEffectUIObject : UIObject
    {
        /// <summary>
        /// 値をセット.
        /// </summary>
        /// <param name="_value">セットする値.</param>
        public virtual void SetValue(int _value)
        {
            // なにもしない
        }

        /// <summary>
        /// UIを有効化.
        /// </summary>
        public virtual void EnableUI()
        {
            // なにもしない
        }

        /// <summary>
        /// UIを無効化.
        /// </summary>
        public virtual void DisableUI()
        {
            // なにもしない
        }

        /// <summary>
        /// UIが有効状態かどうか.
        /// </summary>
        /// <returns>trueで有効.</returns>
        public virtual bool IsEnableUI()
        {
            // Unless overridden, this reports enabled, even if EnableUI and DisableUI do nothing.
            return true;
        }

        // 登録アセットタイプ
        public UIAssetManager.Type AssetType
        {
            // This has no initializer, so it holds the enum's zero value until assigned. It is not
            // set to UNDEFINED.
            get;
            set;
        }

    }
}
