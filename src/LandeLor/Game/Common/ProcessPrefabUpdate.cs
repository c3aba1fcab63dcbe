#if !DISABLE_IMGFONT
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Common
{
	public class ProcessPrefabUpdate : LayoutUGUIPrefabManager.ProcessEditor
	{
		[SerializeField]
		FontManager m_fontManager = null;
	}
}
#endif
