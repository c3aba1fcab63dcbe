using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor.Core;
using LandeLor.Game;
using LanbeTix;

namespace LandeLor.Game
{
    /// <summary>
    /// Debug menu.
    /// </summary>
    [Serializable]
    public class DebugMenu
    {
        private const float BUTTON_START_X = 50.0f;

        private const float BUTTON_START_Y = 50.0f;

        /// <summary>
        /// The width of the button.
        /// </summary>
        private const float BUTTON_WIDTH = 200.0f;

        /// <summary>
        /// The height of the button.
        /// </summary>
        private const float BUTTON_HEIGHT = 100.0f;

        /// <summary>
        /// The button span.
        /// </summary>
        private const float BUTTON_SPAN = 10.0f;

        /// <summary>
        /// Item.
        /// </summary>
        public class Item
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="DebugMenu.Item"/> class.
            /// </summary>
            /// <param name="name">Name.</param>
            /// <param name="scene">Scene.</param>
            /// <param name="itemType">Item type.</param>
            public Item(string name, string scene, Type itemType)
            {
                Name = name;
                Scene = scene;
                ItemType = itemType;
            }
            public Item(string name, string scene)
            {
                Name = name;
                Scene = scene;
                ItemType = Type.Menu;
            }
            public Item(string name, Type type)
            {
                Name = name;
                Scene = null;
                ItemType = type;
            }

            public Type ItemType
            {
                get;
                private set;
            }

            /// <summary>
            /// Item type.
            /// </summary>
            public enum Type
            {
                Menu,
                Back,
                Span,
            }

            /// <summary>
            /// Gets or sets the name.
            /// </summary>
            /// <value>The name.</value>
            public string Name
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets or sets the scene.
            /// </summary>
            /// <value>The scene.</value>
            public string Scene
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// The name.
        /// </summary>
        private string mName;

        /// <summary>
        /// The position of the scroll.
        /// </summary>
        private Vector2 mScrollPosition;

        /// <summary>
        /// The rectangle of the view.
        /// </summary>
        private Rect mViewRect;

        /// <summary>
        /// The rectangle of the position.
        /// </summary>
        private Rect mPositionRect;

        /// <summary>
        /// The label rectangle.
        /// </summary>
        private Rect mLabelRect;

        /// <summary>
        /// The choose item.
        /// </summary>
        private Item mChooseItem;

        /// <summary>
        /// The list.
        /// 引き継ぎ情報の為にpublic
        /// </summary>
        public List<Item> MenuList;

        /// <summary>
        /// The list.
        /// </summary>
        private List<Item> mList;

        /// <summary>
        /// パブリックコンストラクタ禁止
        /// </summary>
        private DebugMenu() : this("Unknown")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugMenu"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        public DebugMenu(string name)
        {
            // Stays null until a Menu button is pressed. Back returns without touching it.
            mChooseItem = null;

            mName = name;
            mList = new List<Item>();
            Add("Back", Item.Type.Back);
            Add("Span", Item.Type.Span);

            mScrollPosition = new Vector2(0, 0);

            float width = BUTTON_WIDTH + 150;
            // Computed once, from only the items present now (Back and Span). That gives 2 * 110 +
            // 50 = 270, and items added later do not enlarge it.
            float height = mList.Count * (BUTTON_HEIGHT + BUTTON_SPAN) + BUTTON_START_Y;
            mViewRect = new Rect(0, 0, width, height);

            // Visible area starts BUTTON_HEIGHT down and stops BUTTON_START_Y above the base
            // screen bottom. For a base height of 1080 that is 930 high and 380 wide.
            mPositionRect = new Rect(
                BUTTON_START_X, BUTTON_HEIGHT,
                width + 30, SystemManager.BaseScreenSize.y - BUTTON_HEIGHT - BUTTON_START_Y);

            mLabelRect = new Rect(BUTTON_START_X, 20, 150, BUTTON_START_Y);
        }

        /// <summary>
        /// Add the specified text and scene.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="scene">Scene.</param>
        protected void Add(string title, string scene, string[] sceneParams = null)
        {
            // Entries added with a scene are always of type Menu.
            var param = new Item(title, scene);
            mList.Add(param);
        }

        private void Add(string title, Item.Type itemType)
        {
            var param = new Item(title, null, itemType);
            mList.Add(param);
        }

        /// <summary>
        /// next scene name
        /// </summary>
        /// <returns></returns>
        public string GetNextSceneName()
        {
            // Returns null before any choice. After Back it returns the previous choice, if there
            // was one.
            if (mChooseItem == null)
            {
                return null;
            }
            return mChooseItem.Scene;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// Raises the GU event.
        /// </summary>
        public virtual bool OnGUI()
        {
            //	label.
            ScaleGUI.Label(mLabelRect, mName);

            //	button up/down
            float scroll = 5;
            // UP and DOWN move 5 units per repeat event, clamped between 0 and the view height
            // minus the visible height.
            if (ScaleGUI.RepeatButton(
                new Rect(
                    mPositionRect.x + mPositionRect.width + BUTTON_SPAN, mPositionRect.y,
                    BUTTON_HEIGHT, BUTTON_HEIGHT), "UP"))
            {
                mScrollPosition.y -= scroll;
                if (0.0f > mScrollPosition.y)
                {
                    mScrollPosition.y = 0.0f;
                }
            }
            if (ScaleGUI.RepeatButton(
                new Rect(
                    mPositionRect.x + mPositionRect.width + BUTTON_SPAN, mPositionRect.y + mPositionRect.height - BUTTON_HEIGHT,
                    BUTTON_HEIGHT, BUTTON_HEIGHT), "DOWN"))
            {
                mScrollPosition.y += scroll;
                if (mViewRect.height - mPositionRect.height < mScrollPosition.y)
                {
                    mScrollPosition.y = mViewRect.height - mPositionRect.height;
                }
            }

            //	scroll view
            mScrollPosition = ScaleGUI.BeginScrollView(mPositionRect, mScrollPosition, mViewRect);
            // Buttons start 50 units in from the top-left of the scroll view.
            float x = BUTTON_START_X;
            float y = BUTTON_START_Y;
            float width = BUTTON_WIDTH;
            float height = BUTTON_HEIGHT;

            //	button list
            foreach (var item in mList)
            {
                switch (item.ItemType)
                {
                    case Item.Type.Span:
                        // A Span draws nothing and only adds a 20-unit gap, although the
                        // constructor's height counts it as a full button step.
                        y += 20;
                        break;
                    // Back reports true without setting a choice.
                    case Item.Type.Back:
                        if (ScaleGUI.Button(new Rect(x, y, width, height), item.Name))
                        {
                            return true;
                        }
                        y += height + BUTTON_SPAN;
                        break;
                    default:
                        if (ScaleGUI.Button(new Rect(x, y, width, height), item.Name))
                        {
                            // The choice is recorded before returning, so GetNextSceneName can
                            // read its scene.
                            mChooseItem = item;
                            return true;
                        }
                        y += height + BUTTON_SPAN;
                        break;
                }
            }

            ScaleGUI.EndScrollView();
            return false;
        }
    }
}
