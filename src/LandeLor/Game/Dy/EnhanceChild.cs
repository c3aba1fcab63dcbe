/*
 * Base for screens under the Enhance menu: it finds that root menu through TransitionManager,
 * reads the shared EnhTempDatabase from it, and on start waits for its menu view to refresh before
 * setting the common title. Co_ConfirmWarning is a coroutine subclasses can yield on to show a
 * warning popup and wait until it closes.
 */
using System.Collections;
using System.Collections.Generic;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
    public class EnhanceChild : MenuBase
    {
        public Enhance rootMenu
        {
            get
            {
                // Cached after the first successful lookup; if the result is not an Enhance the
                // cast gives null and the lookup repeats on the next access.
                if (m_rootMenu == null)
                {
                    m_rootMenu = TransitionManager.Get(Common.UIAssetManager.Type.Enhance) as Enhance;
                }
                return m_rootMenu;
            }
        }

        public EnhTempDatabase tempDatabase
        {
            get
            {
                if (rootMenu != null)
                {
                    return rootMenu.tempDatabase;
                }
                else
                {
                    return null;
                }
            }
        }

        private Enhance m_rootMenu;

        protected override IEnumerator ExecuteStart()
        {
            if (m_menuView != null)
            {
                m_menuView.Restart();
                while (m_menuView.doRefreshing == true)
                {
                    yield return null;
                }
            }

            var comMenu = DyScene.Instance.CommonMenu4Menu;
            if (comMenu != null)
            {
                // Option 0 for dresses, 1 for accessories; any other equipment type keeps 0.
                int option = 0;
                if (tempDatabase.selectedEquipType == DyConst.EquipmentType.Dress)
                {
                    option = 0;
                }
                else if (tempDatabase.selectedEquipType == DyConst.EquipmentType.Accessary)
                {
                    option = 1;
                }
                comMenu.titleSetter.SetTitle(transitionName, option);
            }
        }

        protected virtual IEnumerator Co_ConfirmWarning(string message)
        {
            bool isShowing = true;
            var popup = GameManager.Instance.systemPopup;
            popup.SetupWindowStyle(Common.PopupWindow.WindowType.TitleBody, Common.PopupWindow.ButtonType.Single);
            popup.SetupText("警告", message);
            // The handler unhooks itself so later users of the shared system popup do not flip
            // this flag.
            popup.onClosed = () =>
            {
                popup.onClosed = null;
                isShowing = false;
            };
            popup.Open();

            while (isShowing == true)
            {
                yield return null;
            }
        }
    }
}
