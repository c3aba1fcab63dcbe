/*
 * Shows one party member: the player name on a text and its shadow, plus a team image chosen from
 * precomputed UV rects. Initialize must run before UpdateDisplay, because it builds one rect per
 * PvpConst.VS value.
 */
using System.Text;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy.Pvp
{
    /// <summary>
    /// バトルパーティー表示オブジェクト
    /// </summary>
    public class GamePlayerViewItem : LanbeTix.Gfx.LayoutUGUIScriptBase
    {
        [SerializeField] UnityEngine.UI.Text m_uiName;
        [SerializeField] UnityEngine.UI.Text m_uiNameShadow;
        [SerializeField] LanbeTix.Gfx.RawImageEx m_uiImage;

        Rect[] m_ImageUVs;


        public void Initialize(LanbeTix.Gfx.TexUVListManager uvMan)
        {
            StringBuilder builder = new StringBuilder("base_name_{0:D2}".Length + 8);
            // One rect per VS enum member. Index 0 uses "base_name_01", index 1 uses
            // "base_name_02", and so on.
            m_ImageUVs = new Rect[LanbeTix.Utility.EnumCount<PvpConst.VS>()];
            for (int i = 0; i < m_ImageUVs.Length; ++i)
            {
                builder.Clear();
                builder.AppendFormat("base_name_{0:D2}", i+1);
                LanbeTix.Gfx.TexUVData uvData = uvMan.GetUVData(builder.ToString());
                m_ImageUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(uvData);
            }
        }

        /// <summary>
        /// プレイヤー名
        /// </summary>
        public string playerName { get; set; }

        /// <summary>
        /// 所属チーム番号
        /// </summary>
        public int team { get; set; }

        /// <summary>
        /// データに従って表示を更新する
        /// </summary>
        public void UpdateDisplay()
        {
            if (null != m_uiImage)
            {
                // team indexes the rects directly, so it must be between 0 and the VS count minus
                // 1.
                m_uiImage.uvRect = m_ImageUVs[team];
            }
            // The name is written only when both texts exist, which keeps the text and its shadow
            // identical.
            if (null != m_uiName && null != m_uiNameShadow)
            {
                m_uiName.text = playerName;
                m_uiNameShadow.text = playerName;
            }
        }
    }
}
