/*
 * Animated button that carries a part type and a category set in the inspector, plus a runtime
 * BtnIndex. When its state moves from Off to OffIdle, it looks for the nearest parent BaseMenu, or
 * a BaseWindow if there is none, and calls the handler that matches its part type. Transition and
 * Description pass the category, AreaSelect and Reward pass BtnIndex, and Execute passes both.
 * Illegal, or having no parent menu or window, leads to no call.
 */
using UnityEngine;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy.EventBig1101 {
    public class BaseMenuBtnParts : AnimButtonBaseEx {
        public enum CategoryType {
            Illegal,
            Patrol,
            StageNml,
            Boss,
            Customize,
            Customize2,
            Exchange,
            Shop,
            Detail,
            History,
            FlowerSelect,
            CardsTap,           //カードを引く
            CloseWindow,        //ウインドウを閉じる
            WonderChance,       //ワンダーチャンス
        };

        public enum PartsType {
            Illegal,
            Transition,     // 画面遷移
            Description,    // 説明文
            AreaSelect,     // エリア決定画面へ
            Reward,         // 報酬画面へ
            Execute,        // 準備（決定）してきた選択を実行
        };

        [SerializeField]
        BaseMenuBtnParts.PartsType m_partsType;
        [SerializeField]
        BaseMenuBtnParts.CategoryType m_CategoryType;

        public PartsType Parts {
            get { return m_partsType; }
        }

        public CategoryType Category {
            get { return m_CategoryType; }
        }

        /// <summary>
        /// Set from outside; for example, FlowerItem.UpdateDisplay copies its list index here. It
        /// is 0 until set.
        /// </summary>
        public int BtnIndex { get; set; }

        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState) {
            // The base handling runs first, so the state change is fully applied before the decide
            // routing.
            base.CallbackChangeState(preState, nextState);

            // 決定アニメーション 終了時イベント
            if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle) {
                CallbackDecide();
            }
        }




        /// <summary>
        /// A menu takes priority, and the window lookup only happens when no menu is found. A part
        /// type of Illegal matches no case in either switch, so nothing is called. The method is
        /// virtual, so subclasses can replace the routing.
        /// </summary>
        protected virtual void CallbackDecide() {
            var menu = LayoutUGUIUtility.GetParentComponent<BaseMenu>(transform);
            BaseWindow win = null;
            if(menu == null){
                win = LayoutUGUIUtility.GetParentComponent<BaseWindow> (transform);
            }
            if(null == menu && null == win) {
                return;
            }
            
            if(null != menu) {
                switch (m_partsType) {
                    case BaseMenuBtnParts.PartsType.Transition:
                        menu.OnClick_Transition(m_CategoryType);
                        break;
                    case BaseMenuBtnParts.PartsType.Description:
                        menu.OnClick_Description(m_CategoryType);
                        break;
                    case BaseMenuBtnParts.PartsType.AreaSelect:
                        menu.OnClick_AreaSelect(BtnIndex);
                        break;
                    case BaseMenuBtnParts.PartsType.Reward:
                        menu.OnClick_Reward(BtnIndex);
                        break;
                    case BaseMenuBtnParts.PartsType.Execute:
                        menu.OnClick_Execute(m_CategoryType, BtnIndex);
                        break;
                }
            } else {
                switch (m_partsType) {
                    case BaseMenuBtnParts.PartsType.Transition:
                        win.OnClick_Transition(m_CategoryType);
                        break;
                    case BaseMenuBtnParts.PartsType.Description:
                        win.OnClick_Description(m_CategoryType);
                        break;
                    case BaseMenuBtnParts.PartsType.AreaSelect:
                        win.OnClick_AreaSelect(BtnIndex);
                        break;
                    case BaseMenuBtnParts.PartsType.Reward:
                        win.OnClick_Reward(BtnIndex);
                        break;
                    case BaseMenuBtnParts.PartsType.Execute:
                        win.OnClick_Execute(m_CategoryType, BtnIndex);
                        break;
                }
            }
        }
    }
}
