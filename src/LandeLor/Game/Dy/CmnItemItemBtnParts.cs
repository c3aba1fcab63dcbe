/*
 * Button part inside an item cell. While overrideButton is set, the down, exit and click events go
 * to that button instead of this part's own base handling. Otherwise AnimButtonBaseEx handles
 * them. After the base state handling, a change from Off to OffIdle counts as a decide. An
 * Item-type part then calls its root's OnClick_Item, which reports the item ID and quantity. The
 * root assigns overrideButton through CmnItemItem.OverrideButton.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
    public class CmnItemItemBtnParts : AnimButtonBaseEx
    {
        [UnityEngine.SerializeField]
        private PartsType m_partsType;
        [UnityEngine.SerializeField]
        private CmnItemItem m_root;

        public PartsType partsType
        {
            get { return m_partsType; }
        }

        /// <summary>
        /// Set by CmnItemItem.OverrideButton; null means this part handles its own input.
        /// </summary>
        public AnimButtonBaseEx overrideButton { get; set; }

        public override void OnDown(UnityEngine.EventSystems.BaseEventData evantData)
        {
            // When an override is present, base.OnDown is skipped for this part entirely.
            if (overrideButton != null)
            {
                overrideButton.OnDown(evantData);
            }
            else
            {
                base.OnDown(evantData);
            }
        }

        public override void OnExit(UnityEngine.EventSystems.BaseEventData evantData)
        {
            if (overrideButton != null)
            {
                overrideButton.OnExit(evantData);
            }
            else
            {
                base.OnExit(evantData);
            }
        }

        public override void OnClick(UnityEngine.EventSystems.BaseEventData evantData)
        {
            if (overrideButton != null)
            {
                overrideButton.OnClick(evantData);
            }
            else
            {
                base.OnClick(evantData);
            }
        }

        protected override void CallbackChangeState(State preState, State nextState)
        {
            // The base handling runs first; only after it does the decide check run.
            base.CallbackChangeState(preState, nextState);

            if (preState == State.Off && nextState == State.OffIdle)
            {
                CallbackDecide();
            }
        }

        private void CallbackDecide()
        {
            if (m_root == null)
            {
                return;
            }

            // Only Item triggers a callback; a part left as Illegal does nothing when decided.
            switch (m_partsType)
            {
            case PartsType.Item:
                {
                    m_root.OnClick_Item();
                }
                break;
            }
        }

        /// <summary>
        /// Illegal is the zero value, so it is what an unset serialized m_partsType holds.
        /// </summary>
        public enum PartsType
        {
            /// <summary>不正.</summary>
            Illegal,
            /// <summary>アイテム.</summary>
            Item,
        }
    }
}
