/*
 * Hooks the Button on the same GameObject to the overridable OnClick when Start runs, so a Button
 * must be present there.
 */
using UnityEngine.UI;

namespace LandeLor.Game.Dy
{
    public class ButtonBase : LanbeTix.Gfx.LayoutUGUIScriptBase
    {
        protected virtual void Start()
        {
            var button = gameObject.GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        protected virtual void OnClick()
        {
        }
    }
}
