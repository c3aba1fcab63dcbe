/*
 * Button part inside a MemberListItem row. Chara and CureMulti parts each load a two-frame UV pair
 * at layout time and switch between the frames as selection changes. Other part types load no
 * frames, and UpdateImage leaves their image alone. A confirmed press (Off to OffIdle) is routed
 * to the row's matching OnClick_ method by part type.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1011
{
    /// <summary>
    /// メンバー選択 一覧要素
    /// ボタンパーツクラス
    /// .
    /// </summary>
    public class MemberListItemBtnParts : AnimButtonBaseEx
    {
        /// <summary>
        /// 画像本体.
        /// </summary>
        [SerializeField]
        private RawImageEx m_uiImage;

        /// <summary>
        /// 通常Chara選択ボタン画像のUV.
        /// </summary>
        private Rect[] m_selectUVs;
        
        /// <summary>
        /// 一緒に回復ボタン画像のUV.
        /// </summary>
        private Rect[] m_cureMultiUVs;
        
        /// <summary>
        /// ボタンの種類.
        /// </summary>
        public enum PartsType
        {
            /// <summary>
            /// This is the zero value, so a part whose type was never set is ignored on press.
            /// </summary>
            Illegal,

            /// <summary>キャラ選択.</summary>
            Chara,
            
            /// <summary>回復：単品.</summary>
            CureSingle,
            
            /// <summary>回復：複数.</summary>
            CureMulti,
        }

        /// <summary>
        /// タイプ.
        /// </summary>
        [SerializeField]
        private PartsType m_partsType;
        /// <summary>
        /// タイプ(プロパティ).
        /// </summary>
        public PartsType partsType { get { return m_partsType; } }

        [SerializeField]
        private MemberListItem m_root;

        /// <summary>
        /// 選択中か.
        /// </summary>
        private bool m_isSelect;

        public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
        {
            base.InitializeFromLayout(layout, uvMan);
            
            // Only Chara and CureMulti get UV arrays. UpdateImage relies on the array for the
            // part's own type being filled here before it runs.
            if (partsType == PartsType.Chara)
            {
                // キャラ選択.
                // 必要な画像をUV管理クラスから取得.
                string format = "btn_member_list_select{0}";
                System.Text.StringBuilder work = new System.Text.StringBuilder(format.Length + 8);
                // Index 0 is the unselected frame and index 1 the selected frame, following
                // selectId in UpdateImage.
                m_selectUVs = new Rect[2]; // ２色.

                for (int i = 0; i < m_selectUVs.Length; ++i)
                {
                    work.Clear();
                    work.AppendFormat(format, i + 1);
                    TexUVData uvData = uvMan.GetUVData(work.ToString());
                    m_selectUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
                }
            }
            else if (partsType == PartsType.CureMulti)
            {
                // 行動休止時間回復チェック.
                // 必要な画像をUV管理クラスから取得.
                string format = "member_check_{0:D2}";
                System.Text.StringBuilder work = new System.Text.StringBuilder(format.Length + 8);
                m_cureMultiUVs = new Rect[2]; // ２色.

                for (int i = 0; i < m_cureMultiUVs.Length; ++i)
                {
                    work.Clear();
                    work.AppendFormat(format, i + 1);
                    TexUVData uvData = uvMan.GetUVData(work.ToString());
                    m_cureMultiUVs[i] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
                }
            }

            return true;
        }

        /// <summary>
        /// どのタイプのボタンパーツでも必須.
        /// ある階層以下のコンポーネントの選択・非選択を切り替える関数呼度.
        /// .
        /// </summary>
        /// <param name="_isSelect">On(true)/Off(false)</param>
        public void SetSelect(bool _isSelect)
        {
            // ForceOffIdle clears m_isSelect, so the requested value must be assigned after it;
            // the other order would always leave the part unselected.
            ForceOffIdle();

            m_isSelect = _isSelect;
            UpdateImage();
        }

        public override void ForceOffIdle()
        {
            base.ForceOffIdle();
            
            // Returning to OffIdle always drops the selection and redraws the unselected frame.
            m_isSelect = false;
            UpdateImage();
        }

        /// <summary>
        /// 選択に合わせて画像を更新する.
        /// .
        /// </summary>
        private void UpdateImage()
        {
            if (m_uiImage != null)
            {
                // Maps false to frame 0 and true to frame 1. A missing image component skips the
                // update.
                int selectId = m_isSelect ? 1 : 0;
                if (partsType == MemberListItemBtnParts.PartsType.Chara)
                {
                    m_uiImage.uvRect = m_selectUVs[selectId];
                }
                else if (partsType == MemberListItemBtnParts.PartsType.CureMulti)
                {
                    m_uiImage.uvRect = m_cureMultiUVs[selectId];
                }
            }
        }

        /// <summary>
        /// ボタン状態が切り替わった時に呼ばれる.
        /// .
        /// </summary>
        /// <param name="preState">Pre state.</param>
        /// <param name="nextState">Next state.</param>
        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // A decision fires only on the Off to OffIdle transition, the same rule the
            // area-select button uses.
            if(preState == State.Off && nextState == State.OffIdle)
            {
                // 決定.
                CallbackDecide();
            }
        }

        /// <summary>
        /// このパーツが押された時に呼ばれる処理.
        /// .
        /// </summary>
        private void CallbackDecide()
        {
            // A part with no row assigned ignores presses.
            if (m_root == null)
            {
                return;
            }
            
            switch (m_partsType)
            {
                case PartsType.Chara:
                    m_root.OnClick_Chara();
                    break;
                
                case PartsType.CureSingle:
                    m_root.OnClick_SingleCure();
                    break;

                case PartsType.CureMulti:
                    m_root.OnClick_MultiCure();
                    break;

                default:
                    break;
            }
        }
    }
}
