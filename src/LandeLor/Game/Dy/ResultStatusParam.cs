/*
 * Displays one result-screen status value as an icon plus digits. InitializeFromLayout finds this
 * object's view in the parent LayoutUGUIRuntime, then builds one icon UV per Param by formatting
 * m_iconTexFormat with the enum index and looking up the result in the TexUVListManager. It then
 * applies the icon for the serialized m_mode and shows 0. After that, SetNumber is the only way to
 * change what is displayed.
 */
using System;
using System.Text;
using UnityEngine;


namespace LandeLor.Game.Dy
{
    public class ResultStatusParam : LanbeTix.Gfx.LayoutUGUIScriptBase
    {
        /// <summary>
        /// The position of each value is used both as the index into m_iconUVs and as the number
        /// formatted into the icon texture name, so reordering the members changes which icon each
        /// one gets.
        /// </summary>
        public enum Param
        {
            Level = 0,          // 0 レベル
            Attack,             // 1 攻撃力
            Defense,            // 2 防御力
            Evasion,            // 3 回避力
            Love,               // 4 愛情
            Version,            // 5 初期版
            HP,                 // 6 HP
            Precision,          // 7 ハイエンドパフォーマンス(精密度)
            Condition,          // 8 体調
        };


        [SerializeField]
        private ManualNumberDigit m_number;
        [SerializeField]
        private LanbeTix.Gfx.RawImageEx m_icon;
        [SerializeField]
        private ResultStatusParam.Param m_mode = ResultStatusParam.Param.Attack;
        /// <summary>
        /// A composite format string with a {0} slot for the Param index. For example, a format of
        /// icon_{0:D2} would look up icon_01 for Attack.
        /// </summary>
        [SerializeField]
        private string m_iconTexFormat = string.Empty;

        /// <summary>
        /// Holds one UV rect per Param, filled by InitializeFromLayout. Any entry whose texture was
        /// not found is a zero-size rect.
        /// </summary>
        private Rect[] m_iconUVs;
        private LanbeTix.Gfx.ViewBase m_view;


        /// <summary>
        /// 表示モード
        /// </summary>
        public Param mode { get { return m_mode; } }


        /// <summary>
        /// レイアウトから初期化.
        /// </summary>
        /// <param name="layout"></param>
        /// <returns></returns>
        public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
        {
            var lytRuntime = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<LanbeTix.Gfx.LayoutUGUIRuntime>(this.transform);
            m_view = lytRuntime.FindViewBase(this.transform as RectTransform);

            StringBuilder keyStrBuilder = new StringBuilder(m_iconTexFormat.Length + 8);
            // Sized by the number of Param names, so every Param value cast to int can index it.
            m_iconUVs = new Rect[System.Enum.GetNames(typeof(ResultStatusParam.Param)).Length];
            for (int i = 0; i < m_iconUVs.Length; ++i)
            {
                keyStrBuilder.Clear(); 
                keyStrBuilder.AppendFormat(m_iconTexFormat, i);
                var texUV  = uvMan.GetUVData(keyStrBuilder.ToString());
                if (texUV != null)
                {
                    m_iconUVs[i] = LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect(texUV);
                }
                else
                {
                    // A zero-size rect, so a missing texture shows no visible part of the atlas
                    // instead of failing.
                    m_iconUVs[i] = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
                }
            }
            // m_mode is applied only here, because SetParamType is private and mode has no setter.
            SetParamType(m_mode);
            SetNumber(0);
            return true;
        }


        /// <summary>
        /// 表示しているUIオブジェクトに紐づいてるXeSys.Gfx.ViewBaseを返す
        /// </summary>
        public LanbeTix.Gfx.ViewBase view { get { return m_view; } }


        /// <summary>
        /// 数値セット.
        /// </summary>
        /// <param name="number">表示する数値</param>
        public void SetNumber(int number)
        {
            // The digit component is optional. Without it, numbers are ignored.
            if (m_number != null)
            {
                m_number.SetNumber(number, false);
            }
        }


        /// <summary>
        /// 表示するパラメータの種類をセット
        /// </summary>
        private void SetParamType(ResultStatusParam.Param param)
        {
            // Before InitializeFromLayout has run there are no UVs, so the icon is left as it is.
            if (m_iconUVs == null)
            {
                return;
            }

            var index = (int)param;
            if (0 <= index && index < m_iconUVs.Length)
            {
                m_icon.uvRect = m_iconUVs[index];
            }
        }
    }
}
