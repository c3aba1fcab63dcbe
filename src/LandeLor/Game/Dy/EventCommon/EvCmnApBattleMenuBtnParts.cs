/*
 * Button part for the AP battle menu. When its state changes from Off to OffIdle, it forwards its
 * inspector-set part type and category to the parent EvCmnApBattleMenu: Execute parts go to
 * OnClick_Execute and Description parts go to OnClick_Description.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix.Gfx;
using LanbeTix;

namespace LandeLor.Game.Dy.EventCommon
{
	/// <summary>
	/// APバトル画面のボタンパーツ
	/// </summary>
	public class EvCmnApBattleMenuBtnParts : AnimButtonBaseEx
	{
        /// <summary>
        /// パーツ種別
        /// </summary>
        public enum PartsType
        {
            Illegal,
            Transition,         // 遷移ボタン
            Description,        // 説明ボタン
            Execute,            // 機能ボタン
        }
        /// <summary>
        /// Set in the inspector. CallbackDecide acts only on Execute and Description, so Transition
        /// and Illegal parts do nothing when pressed.
        /// </summary>
        [SerializeField]
        private PartsType m_partsType;

        /// <summary>
        /// PartsTypeの取得
        /// </summary>
        public PartsType Parts
        {
            get{return m_partsType;}
        }

		/// <summary>
        /// カテゴリ
        /// </summary>
        public enum CategoryType
        {
            Illegal,
            Boss,               // PARTSTYP Description に有効
            ApRecover,          // PARTSTYP Execute{Transition} に有効
            ApFullRecover,      // PARTSTYP Execute{Transition} に有効
            BossBattle,         // PARTSTYP Execute に有効
            BossPowerBattle,    // PARTSTYP Execute に有効
            Shop,               // PARTSTYP Execute{Transition} に有効
        }

        [SerializeField]
        private CategoryType m_CategoryType;

        /// <summary>
        /// カテゴリの取得
        /// </summary>
        public CategoryType Category
        {
            get { return m_CategoryType; }
        }

        /// <summary>
        /// ボタン配置番順インデックス
        /// </summary>
        public int BtnIndex
        {
            get;
            set;
        }

        #region MonoBehaviourMethodOverride

        /// <summary>
        /// 状態BG変更
        /// </summary>
        protected override void CallbackChangeState(State preState, State nextState)
        {
            base.CallbackChangeState(preState, nextState);

            // Only the change from Off to OffIdle counts as a decision, and the base handler still
            // sees every state change first.
            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
                return;
            }
        }

        #endregion MonoBehaviourMethodOverride

        /// <summary>
        /// ボタン決定コールバック
        /// </summary>
        protected virtual void CallbackDecide()
        {
            // The menu is found by searching this transform's parents; a part placed outside an
            // EvCmnApBattleMenu ignores presses.
            EvCmnApBattleMenu menu = LanbeTix.Gfx.LayoutUGUIUtility.GetParentComponent<EvCmnApBattleMenu>(transform);
            if (null == menu)
            {
                return;
            }

            switch (m_partsType)
            {
                case PartsType.Execute:
                    // Passes 0 as the position within the category.
                    menu.OnClick_Execute(m_CategoryType, 0);
                    break;                

                case PartsType.Description:
                    menu.OnClick_Description(m_CategoryType);
                    break;
            }
        }
    }
}
