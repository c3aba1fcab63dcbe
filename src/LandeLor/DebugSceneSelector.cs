using System;
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor
{
    /// <summary>
    /// Debug scene info.
    /// </summary>
    [Serializable]
    public class DebugSceneInfo
    {
        /// <summary>
        /// The name of the display.
        /// </summary>
        public string displayName = "display";

        /// <summary>
        /// The name of the scene.
        /// </summary>
        public string sceneName = "scene";
    }

    /// <summary>
    /// Debug scene selector.
    /// </summary>
    [Serializable]
    public class DebugSceneSelector
    {
        /// <summary>
        /// State.
        /// </summary>
        public enum State
        {
            /// <summary>
            /// Exec means keep showing the list, Next means selectedSceneName holds a choice, Exit
            /// means the Exit button was pressed.
            /// </summary>
            Exec,
            Next,
            Exit,
        }

        /// <summary>
        /// The exit button span.
        /// </summary>
        private const int EXIT_BUTTON_SPAN = 2;

        /// <summary>
        /// The name of the exit.
        /// </summary>
        private const string EXIT_NAME = "Exit";

        /// <summary>
        /// The x.
        /// </summary>
        public int x;

        /// <summary>
        /// The y.
        /// </summary>
        public int y;

        /// <summary>
        /// The width of the button.
        /// </summary>
        public int buttonWidth;

        /// <summary>
        /// The height of the button.
        /// </summary>
        public int buttonHeight;

        /// <summary>
        /// The scene list.
        /// </summary>
        public List<DebugSceneInfo> sceneList;

        /// <summary>
        /// The position of the scroll.
        /// </summary>
        private Vector2 mScrollPosition;

        /// <summary>
        /// Gets the name of the selected scene.
        /// </summary>
        /// <value>The name of the selected scene.</value>
        public string selectedSceneName { get; private set; }

        /// <summary>
        /// Prevs the width of the button font size.
        /// </summary>
        private int mPrevButtonFontSize;

        /// <summary>
        /// Prevs the width.
        /// </summary>
        private float mPrevWidth;

        /// <summary>
        /// Prevs the width2.
        /// </summary>
        private float mPrevWidth2;

        /// <summary>
        /// Initializes a new instance of the <see cref="LandeLor.DebugSceneSelector"/> class.
        /// </summary>
        public DebugSceneSelector()
        {
            selectedSceneName = null;
            mScrollPosition = Vector2.zero;
        }

        /// <summary>
        /// Stores the GUI size.
        /// </summary>
        private void StoreGuiSize()
        {
            mPrevButtonFontSize = GUI.skin.button.fontSize;
            mPrevWidth = GUI.skin.verticalScrollbar.fixedWidth;
            mPrevWidth2 = GUI.skin.verticalScrollbarThumb.fixedWidth;
        }

        /// <summary>
        /// Restores the GUI size.
        /// </summary>
        private void RestoreGuiSize()
        {
            GUI.skin.verticalScrollbar.fixedWidth = mPrevWidth;
            GUI.skin.verticalScrollbarThumb.fixedWidth = mPrevWidth2;
            GUI.skin.button.fontSize = mPrevButtonFontSize;
        }

        /// <summary>
        /// Raises the GU event.
        /// </summary>
        public State OnGUI()
        {
            // An empty list draws nothing and reports Exec. A null sceneList throws here.
            if (0 >= sceneList.Count)
            {
                //	見せるシーンが無い
                return State.Exec;
            }
            // The skin is shared by all IMGUI drawing, so its sizes are saved here and restored
            // before every return below. No return may be added between this point and
            // RestoreGuiSize.
            StoreGuiSize();

            //	全長
            int height = buttonHeight * sceneList.Count;
            //	plus exit button
            height += buttonHeight + EXIT_BUTTON_SPAN;

            //	目盛りと文字の幅
            float addWidth = (UnityEngine.Screen.width) * 0.075f;
            GUI.skin.verticalScrollbar.fixedWidth = addWidth;
            GUI.skin.verticalScrollbarThumb.fixedWidth = addWidth;

            //	スクロール＆ボタン表示位置
            Rect positionRect = GUIUtil.PercentageRect(
                x, y,
                buttonWidth,
                95 - y);

            //	全体の大きさ
            Rect viewRect = GUIUtil.PercentageRect(
                0,
                0,
                0,
                height);

            mScrollPosition = GUI.BeginScrollView(positionRect, mScrollPosition, viewRect);

            int buttonY = 0;

            bool isExit = false;
            Rect exitButtonRect = GUIUtil.PercentageRect(
                0,
                buttonY,
                buttonWidth,
                buttonHeight);
            //	スクロールの分
            exitButtonRect.width -= addWidth;
            if (GUI.Button(exitButtonRect, EXIT_NAME))
            {
                //	終了
                isExit = true;
            }
            buttonY += buttonHeight + EXIT_BUTTON_SPAN;

            DebugSceneInfo selectedScene = null;
            foreach (var scene in sceneList)
            {
                Rect buttonRect = GUIUtil.PercentageRect(
                    0,
                    buttonY,
                    buttonWidth,
                    buttonHeight);
                //	スクロールの分
                buttonRect.width -= addWidth;

                if (GUI.Button(buttonRect, scene.displayName))
                {
                    selectedScene = scene;
                }
                buttonY += buttonHeight;
            }

            // Must pair with BeginScrollView above on every path.
            GUI.EndScrollView();

            RestoreGuiSize();

            // Exit is checked before a scene choice, so it wins if both were flagged.
            if (isExit)
            {
                //	終了
                return State.Exit;
            }

            if (selectedScene != null)
            {
                // Only set on a selection. Otherwise it keeps its previous value.
                selectedSceneName = selectedScene.sceneName;
                return State.Next;
            }

            return State.Exec;
        }
    }
}
