/*
 * A list-item button part that acts when its animation state changes from Off to OffIdle. What it
 * does depends on its serialized type: only Cure has an action, calling OnClick_Cure on the
 * serialized root CmnCharaListItem.
 */
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Game.Dy
{
    /// <summary>
    /// キャラクターリストで使用するボタンパーツ.
    /// </summary>
	public class CmnCharaListItemBtnParts : AnimButtonBaseEx
	{
        public enum PartsType
        {
            Illegal,
            Cure,           // 回復のキャラアイテム.
        }

        /// <summary>
        /// 状態変化時のコールバック処理.
        /// </summary>
        protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
        {
            // Only this one transition triggers the action; every other state change is ignored.
            if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
            {
                CallbackDecide();
            }
        }

        /// <summary>
        /// 決定アニメの終了時から呼ばれるコールバック.
        /// </summary>
        private void CallbackDecide()
        {
            // With no root linked there is nothing to notify. Parts of type Illegal also fall
            // through the switch and do nothing.
            if (m_root == null)
            {
                return;
            }

            switch (m_partsType)
            {
                case PartsType.Cure:
                    {
                        m_root.OnClick_Cure();
                        break;
                    }
              }
        }

        #region serialize variables

        /// <summary>
        /// パーツの種別.
        /// </summary>
        [UnityEngine.SerializeField] private PartsType m_partsType;

        [UnityEngine.SerializeField] private CmnCharaListItem m_root;
        #endregion serialize variables
    }
}
