/*
 * Implements a button part of the training selection view; only the TrainingDisp type has
 * behaviour. At layout time it loads one UV rect per display mode. Each completed press advances
 * the mode, cycling back to Start after End, swaps the image to that mode's rect and tells the
 * owning TrnSelView to redraw its items.
 */
using UnityEngine;
using System.Text;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// トレーニング選択のボタンパーツ
    /// </summary>
    public class TrnSelViewBtnParts : AnimButtonBaseEx
    {
        /// <summary>
        /// パーツ種別
        /// </summary>
        public enum PartsType
        {
            Illegal = 0,

            TrainingDisp = 1,
        }

        /// <summary>
        /// パーツ種別
        /// </summary>
        [SerializeField]
        private PartsType m_partsType = PartsType.Illegal;

        /// <summary>
        /// ルート
        /// </summary>
        [SerializeField]
        private TrnSelView m_root = null;

        /// <summary>
        /// 画像
        /// </summary>
        [SerializeField]
        private RawImageEx m_image = null;

        /// <summary>
        /// Indexed by TrainingDispMode; filled only for TrainingDisp parts.
        /// </summary>
        private Rect[] m_trainDispUVRects = null;
        
        private TrnConst.TrainingDispMode m_trainDispMode = TrnConst.TrainingDispMode.Start;

        #region Base methods

        public PartsType partsType {
            get{ return m_partsType; }
        }



        /// <summary>
        /// 初期化
        /// </summary>
        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);

            #region スキル表記切り替え
            if (m_partsType == PartsType.TrainingDisp)
            {
                // Keys are this template with a two-digit mode index, so modes 0 and 1 look up
                // tra_sel_kirikae_txt00 and tra_sel_kirikae_txt01.
                string key = "tra_sel_kirikae_txt{0:D2}";

                // The builder is sized for the key plus room for the formatted digits, and it is
                // reused across iterations.
                StringBuilder sb = new StringBuilder(key.Length + 8);
                m_trainDispUVRects = new Rect[(int)TrnConst.TrainingDispMode.Num];
                for (int i = 0; i < m_trainDispUVRects.Length; ++i)
                {
                    sb.Clear();
                    sb.AppendFormat(key, i);
                    TexUVData uvData = uvMan.GetUVData(sb.ToString());
                    m_trainDispUVRects[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
                }
            }
            #endregion

            // Shows the rect for the current mode once the layout is loaded.
            UpdateImage();

            return true;
        }
        #endregion

        #region Others methods

        // 状態変化通知
        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            base.CallbackChangeState(preState, nextState);
            // A decide fires only on the change from Off to OffIdle; every other transition just
            // runs the base handling.
            switch (preState)
            {
                //ボタンを押された直後
                case AnimButtonBaseEx.State.Off:
                    if (nextState == AnimButtonBaseEx.State.OffIdle)
                    {
                        CallbackDecide();
                    }
                    break;
                default:
                    break;
            }
        }

        private void CallbackDecide()
        {
            // Without a root, a press has no effect, not even the mode change.
            if (m_root == null)
                return;

            switch (m_partsType)
            {
                case PartsType.TrainingDisp:
                    // The mode is advanced before the root is notified, because the root's
                    // dispMode reads this part's current mode.
                    CountUpShowMode();
                    UpdateImage();
                    m_root.OnClick_TrainingDisp(trainDispMode);
                    break;
                default:
                    break;
            }
        }

        #region トレーニング表記切り替え
        public TrnConst.TrainingDispMode trainDispMode {
            get{ return m_trainDispMode; }
        }

        private void CountUpShowMode()
        {
            // Wraps past End: 0 becomes 1, then 1 + 1 = 2 is greater than End (1), so it returns
            // to Start (0).
            int next = (int)m_trainDispMode + 1;
            if ((int)TrnConst.TrainingDispMode.End < next)
            {
                next = (int)TrnConst.TrainingDispMode.Start;
            }
            m_trainDispMode = (TrnConst.TrainingDispMode)next;
        }

        private void UpdateImage()
        {
            if (m_image != null)
            {
                m_image.uvRect = m_trainDispUVRects[(int)this.trainDispMode];
            }
        }

        #endregion
        #endregion
    }
}
