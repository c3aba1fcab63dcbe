/*
 * Drives one stat row of the training gain screen: the held value as digits, the gain as
 * plus-prefixed text, a rank icon chosen by UV rect, and a show or hide animation.
 * InitializeFromLayout must run first, because it fills the eight rank rects and finds the
 * animated layout; until then SetRank and SetEnable do nothing. It ends by resetting the row to 0,
 * +0, rank E and the disabled animation.
 */
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Menu;
using LandeLor.Game.Common;
using LandeLor.Game.UI;
using LanbeTix;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// 訓練ステータス上昇値画面の数値管理クラス
    /// </summary>
    public class TrnTrainingParamValue : LayoutUGUIScriptBase
    {
        [SerializeField]
        private ManualNumberDigit m_uiSavedValue = null;

        [SerializeField]
        private UnityEngine.UI.Text m_uiGainValue = null;

        [SerializeField]
        RectTransform m_animViewRT = null;

        [SerializeField]
        private RawImageEx m_uiRank = null;

        private StringBuilder m_animLabel = new StringBuilder(10);
        private AbsoluteLayout m_absLyt = null;
        private StringBuilder m_gainValueStr = new StringBuilder(10);

        private Rect[] m_rankUVRestList = null;

        /// <summary>
        /// RootBase.InitializeFromLayout
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            var uvName = new StringBuilder("all_prm_rank{0:D2}".Length + 8);
            m_rankUVRestList = new Rect[8];
            // Index i maps to the UV named with i + 1 zero-padded to two digits: i = 0 gives
            // all_prm_rank01 and i = 7 gives all_prm_rank08.
            for(int i=0; i < m_rankUVRestList.Length; ++i)
            {
                uvName.Clear();
                uvName.AppendFormat("all_prm_rank{0:D2}", i + 1);

                var uvData = uvMan.GetUVData(uvName.ToString());
                m_rankUVRestList[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
            }

            LayoutUGUIRuntime parentRuntime = LayoutUGUIUtility.GetParentRuntime(transform);
            // If the view found there is not an AbsoluteLayout, the cast yields null and SetEnable
            // becomes a no-op.
            m_absLyt = parentRuntime.FindViewBase(m_animViewRT) as AbsoluteLayout;
            SetSavedValue(0);
            SetGainValue(0);
            SetRank(TrnConst.ParamRank.E);
            SetEnable(false);

            return true;
        }

        /// <summary>
        /// 所持ステータスの値を設定
        /// </summary>
        /// <param name="value">ステータス値</param>
        public void SetSavedValue(int value)
        {
            if(m_uiSavedValue != null)
            {
                m_uiSavedValue.SetNumber(value, false);
            }
        }

        /// <summary>
        /// 上昇値を設定
        /// </summary>
        /// <param name="value">ステータス値</param>
        public void SetGainValue(int value)
        {
            if(m_uiGainValue != null)
            {
                // The builder is cleared and reused on each call; a value of 5 yields +5.
                m_gainValueStr.Clear();
                m_gainValueStr.AppendFormat("+{0}", value);
                m_uiGainValue.text = m_gainValueStr.ToString();
            }
        }

        /// <summary>
        /// TrnConst.ParamRank変数を入力として渡しランクを表示
        /// </summary>
        /// <param name="rank">Eから順に0始まり</param>
        public void SetRank(TrnConst.ParamRank rank)
        {
            if(m_uiRank != null && m_rankUVRestList != null)
            {
                // The enum's integer value indexes the eight rects directly, so values outside 0
                // to 7 throw IndexOutOfRangeException.
                m_uiRank.uvRect = m_rankUVRestList[(int)rank];
            }
        }

        public void SetEnable(bool isEnable)
        {
            if(m_absLyt != null)
            {
                if(isEnable)
                {
                    m_absLyt.StartSiblingAnimGoStop("go_out");
                }
                else
                {
                    m_absLyt.StartSiblingAnimGoStop("go_in");
                }
            }

        }
    }
}
