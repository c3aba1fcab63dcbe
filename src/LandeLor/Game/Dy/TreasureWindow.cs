/*
 * Runs a treasure-box draw. Co_TryTreasure sends a first request with box id 0 and, on success,
 * opens this window with the mode, event id, response and once-only flag. It then waits for the
 * window to close and reports the window's latest return code. Once its appear finishes, the
 * window opens a CmnTreasureWindow over itself, fills it from the response and closes itself when
 * that child closes. A box click checks the cost, confirms a charge and sends a request for the
 * box. The window then refreshes the child, shows one popup per gained item and closes the child
 * when the draw is once-only or fails. Co_Close resets the per-run fields.
 */
using System;
using System.Collections;
using LanbeTix;
using LandeLor.Net;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public class TreasureWindow : WindowBase
    {
        public enum ExecuteMode
        {
            Event,
            Pvp,
        }

        private ExecuteMode m_executeMode = ExecuteMode.Event;
        private bool m_isOpenOnlyOnce = false;
        private int m_eventID = -1;
        private CmnTreasureWindow m_window;
        /// <summary>
        /// The response that the child window is filled from. SetNetData sets it first, and each
        /// box request replaces it, so later clicks read the newest cost.
        /// </summary>
        private NetGetTreasure m_latestNet;
        /// <summary>
        /// Set only by Co_OpenTreasure and not reset in Co_Close, so Co_TryTreasure can still read
        /// it after close. If no box was opened, it keeps the enum's default value.
        /// </summary>
        private NetConst.ReturnCode m_latestReturnCode;

        /// <summary> 直近の戻り値. </summary>
        public NetConst.ReturnCode latestReturnCode { get { return m_latestReturnCode; } }

        // Monobehavior.
        protected override void OnEnable()
        {
            base.OnEnable();
            // Runs on enable, before any Open, so Co_OpenImp never waits for a mask for this
            // window. Base runs first to register the touch listener.
            isUseMask = false;
        }

        public void SetExecuteMode(ExecuteMode _mode)
        {
            m_executeMode = _mode;
        }

        public void SetOpenOnlyOnce(bool _isOnlyOnce)
        {
            m_isOpenOnlyOnce = _isOnlyOnce;
        }

        public void SetEventID(int _eventID)
        {
            m_eventID = _eventID;
        }

        private void SetNetData(NetGetTreasure _net)
        {
            m_latestNet = _net;
        }

        protected override IEnumerator Co_Open()
        {
            // Co_Execute is started but not awaited. Co_OpenImp clears isAppearing only after
            // Co_Open returns, so awaiting Co_Execute here, which waits on isAppearing, would
            // never finish.
            StartCoroutine(Co_Execute());
            yield break;
        }

        protected override IEnumerator Co_Close()
        {
            // Resets the fields so a reused instance starts from the defaults. m_latestReturnCode
            // is deliberately kept.
            m_executeMode = ExecuteMode.Event;
            m_isOpenOnlyOnce = false;
            m_window = null;
            m_latestNet = null;
            m_eventID = -1;
            yield break;
        }

        private IEnumerator Co_Execute()
        {
            while(isAppearing)
            {
                yield return null;
            }

            bool doneClosed = false;
            // The child is filled from m_latestNet, which SetNetData must have set. Its onClosed
            // sets the local flag that ends the wait below.
            SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.CmnTreasureWindow, (_window) => 
            {
                m_window = _window as CmnTreasureWindow;
                m_window.onClickBox = OnClick_Box;
                m_window.onClickShopMC = OnClick_ShopMC;
                m_window.settingData.Clear();
                m_window.settingData.boxType = m_latestNet.retBoxType;
                m_window.settingData.isOpenOnlyOnce = m_isOpenOnlyOnce;
                m_window.settingData.cost = m_latestNet.retCostMC;
                m_window.settingData.openBoxID = m_latestNet.reqBoxID;
                m_window.settingData.treasureItemList.AddRange(m_latestNet.retTreasureItemList);
                m_window.settingData.getItemList.AddRange(m_latestNet.retGetItemList);
                m_window.onClosed = () => doneClosed = true;
            });
            while (!doneClosed)
            {
                yield return null;
            }

            CloseOwn();
        }

        /// <summary>
        /// Popup buttons are set up as No then Yes, so index 1 means Yes and opens the shop after
        /// the popup closes. Each handler clears itself, because the system popup is shared.
        /// </summary>
        private void ExecMCShortage()
        {
            bool isOK = false;
            string msg = Singleton<MessageManager>.Instance.GetMessage("common", "event_common_treasure_short_mc");
            PopupWindow sysPop = GameManager.Instance.systemPopup;
            sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBodyHave, PopupWindow.ButtonType.Double);
            sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
            sysPop.SetupText(string.Empty, msg);
            sysPop.SetupHaveNumber(1000001, (int)SingletonBehaviour<Database>.Instance.user.totalMC, false);
            sysPop.onClick = (int _idx) =>
            {
                sysPop.onClick = null;
                isOK = (_idx == 1);
            };
            sysPop.onClosed = () =>
            {
                sysPop.onClosed = null;
                if (isOK)
                {
                    OnClick_ShopMC();
                }
            };
            sysPop.Open();
        }

        private IEnumerator Co_OpenTreasure(int _id)
        {
            // Touch is switched off only for the duration of the request. It is switched off again
            // below while the child refreshes.
            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.ApplyFlag.GreeTouch, false);

            // The request is built for the current mode with the chosen box index and replaces the
            // stored response.
            m_latestNet = GenerateNetInstance(m_executeMode);
            m_latestNet.reqEventID = m_eventID;
            m_latestNet.reqBoxID = _id;
            yield return StartCoroutine(SingletonBehaviour<NetController>.Instance.CoroutineRequest(m_latestNet));

            SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.ApplyFlag.GreeTouch, true);
            m_latestReturnCode = NetState.returnCode;
            if (m_latestReturnCode == NetConst.ReturnCode.OK)
            {
                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.ApplyFlag.GreeTouch, false);

                m_window.settingData.Clear();
                m_window.settingData.boxType = m_latestNet.retBoxType;
                m_window.settingData.isOpenOnlyOnce = m_isOpenOnlyOnce;
                m_window.settingData.cost = m_latestNet.retCostMC;
                m_window.settingData.openBoxID = m_latestNet.reqBoxID;
                m_window.settingData.treasureItemList.AddRange(m_latestNet.retTreasureItemList);
                m_window.settingData.getItemList.AddRange(m_latestNet.retGetItemList);

                // ウィンドウ更新開始.
                m_window.Refresh();
                while(m_window.isRefreshing)
                {
                    yield return null;
                }

                SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(MenuTouchManager.ApplyFlag.GreeTouch, true);

                // お宝獲得情報.
                for (int i = 0; i < m_latestNet.retGetItemList.Count; ++i)
                {
                    NetGetItemData getData = m_latestNet.retGetItemList[i];

                    string itemNameText = DyUtility.GetItemNameQuantity(getData.itemID, getData.quantity);
                    string msg = Singleton<MessageManager>.Instance.GetMessage("common", "common_get_item_message_short");
                    msg = string.Format(msg, itemNameText);

                    PopupWindow sysPop = GameManager.Instance.systemPopup;
                    sysPop.SetupWindowStyle(PopupWindow.WindowType.Item, PopupWindow.ButtonType.Single);
                    sysPop.SetupButtonText(PopupWindow.ButtonTextType.Yes);
                    sysPop.SetupItemQuantity(getData.itemID, getData.quantity);
                    sysPop.SetupText(string.Empty, msg);
                    sysPop.Open();
                    while (sysPop.visible)
                    {
                        yield return null;
                    }
                }

                // 一回だけの抽選.
                if (m_isOpenOnlyOnce)
                {
                    // Closing the child fires its onClosed, which ends Co_Execute's wait and
                    // closes this window.
                    m_window.OnClick_Close();
                }
            }
            else
            {
                // A currency shortfall keeps the child open and offers the shop. Any other error
                // closes the child, which also closes this window.
                switch(NetState.returnCode)
                {
                    case NetConst.ReturnCode.USER_SHORT_MC:
                        ExecMCShortage();
                        break;
                    default:
                        m_window.OnClick_Close();
                        break;
                }
            }
        }

        public void OnClick_ShopMC()
        {
            SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.ShopMCWindow, (_window)=> 
            {
                ShopMCWindow ctrlWindow = _window as ShopMCWindow;
                // When the shop closes, the child window refreshes its displayed cost.
                ctrlWindow.onClosed = () =>
                {
                    ctrlWindow.onClosed = null;
                    m_window.RefreshHaveCost();
                };
            });
        }

        public void OnClick_Box(int _index)
        {
            // Clicks are ignored until a response has been set.
            if(m_latestNet == null)
            {
                return;
            }

            //ジュエル残高確認
            UserData userData = SingletonBehaviour<Database>.Instance.user;

            // Example: with a cost of 300 and a total of 250, the shortage popup appears. With a
            // total of 500, a confirmation appears, and Yes (index 1) requests the box. A cost of
            // 0 requests the box without asking.
            if (0 < m_latestNet.retCostMC)
            {
                if (userData.totalMC < m_latestNet.retCostMC)
                {
                    ExecMCShortage();
                }
                else
                {
                    bool isOK = false;
                    string msg = Singleton<MessageManager>.Instance.GetMessage("common", "event_common_treasure_confirm");
                    msg = string.Format(msg, m_latestNet.retCostMC);
                    PopupWindow sysPop = GameManager.Instance.systemPopup;
                    sysPop.SetupWindowStyle(PopupWindow.WindowType.TitleBodyHave, PopupWindow.ButtonType.Double);
                    sysPop.SetupButtonText(PopupWindow.ButtonTextType.No, PopupWindow.ButtonTextType.Yes);
                    sysPop.SetupText(string.Empty, msg);
                    sysPop.SetupHaveNumber(1000001, (int)userData.totalMC, false);
                    sysPop.onClick = (int _idx) =>
                    {
                        sysPop.onClick = null;
                        isOK = (_idx == 1);
                    };
                    sysPop.onClosed = () =>
                    {
                        sysPop.onClosed = null;
                        if (isOK)
                        {
                            StartCoroutine(Co_OpenTreasure(_index));
                        }
                    };
                    sysPop.Open();
                }
            }
            else
            {
                StartCoroutine(Co_OpenTreasure(_index));
            }
        }

        /// <summary>
        /// 各種宝箱を抽選して結果表示・・・
        /// </summary>
        public static IEnumerator Co_TryTreasure(ExecuteMode _mode, int _eventID, Action<NetConst.ReturnCode> _callbackFinished)
        {
            // The first request uses box id 0. Completion is found by polling
            // NetController.isCompleted.
            NetGetTreasure net = GenerateNetInstance(_mode);
            net.reqEventID = _eventID;
            net.reqBoxID = 0;
            SingletonBehaviour<NetController>.Instance.Request(net);
            while (!SingletonBehaviour<NetController>.Instance.isCompleted)
            {
                yield return null;
            }

            NetConst.ReturnCode retCode = NetState.returnCode;
            if (retCode == NetConst.ReturnCode.OK)
            {
                bool doneClosed = false;
                TreasureWindow myWindow = null;
                SingletonMonoBehaviour<WindowManager>.Instance.OpenOver(UIAssetManager.Type.TreasureWindow, (_window) =>
                {
                    myWindow = _window as TreasureWindow;
                    myWindow.SetExecuteMode(_mode);
                    // Any box type other than Rare makes the draw once-only.
                    myWindow.SetOpenOnlyOnce(net.retBoxType != NetGetTreasure.eBoxType.Rare);
                    myWindow.SetEventID(_eventID);
                    myWindow.SetNetData(net);
                    myWindow.onClosed = () => doneClosed = true;
                });
                while (!doneClosed)
                {
                    yield return null;
                }

                // Replaces the first request's code with the last box request's code.
                retCode = myWindow.latestReturnCode;
            }

            // The callback runs on both paths; when the first request fails, it receives that
            // request's code.
            if (_callbackFinished != null)
            {
                _callbackFinished(retCode);
            }
        }

        /// <summary>
        /// Event maps to NetEventGetTreasure and Pvp to NetPvpGetExtraPrize. Any other value
        /// returns null.
        /// </summary>
        private static NetGetTreasure GenerateNetInstance(ExecuteMode _mode)
        {
            switch(_mode)
            {
                case ExecuteMode.Event:
                    return new NetEventGetTreasure();
                case ExecuteMode.Pvp:
                    return new NetPvpGetExtraPrize();
            }

            return null;
        }
    }
}
