/*
 * When the layout initializes, fills the assigned Text with the menu name that DyUtility gives for
 * the training root; with no Text assigned it changes nothing and still reports success.
 */
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using LanbeTix;
using UnityEngine.UI;
using UnityEngine;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 訓練ステータス上昇値画面の説明文管理クラス
    /// </summary>
    public class TrnTitle : LayoutUGUIScriptBase
    {
        [SerializeField]
        private Text m_uiText;

        public TrnTitle()
        {
        }

        /// <summary>
        /// RootBase.InitializeFromLayout
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            if(m_uiText != null)
            {
                m_uiText.text = DyUtility.GetMenuName(UIAssetManager.Type.TrainingRoot);
            }

            return true;
        }
    }
}
