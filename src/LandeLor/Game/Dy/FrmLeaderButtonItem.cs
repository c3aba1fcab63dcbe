/*
 * Passes a select press from its button part to the onClickSelect handler; with no handler set,
 * the press does nothing.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
    /// <summary>リーダーボタン項目</summary>
    public class FrmLeaderButtonItem : UIObject
    {
        [SerializeField] private FrmLeaderButtonItemBtnParts m_btnParts;

        public System.Action onClickSelect { get; set; }

        public void OnClick_Select()
        {
            onClickSelect?.Invoke();
        }
    }
}
