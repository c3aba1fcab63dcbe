/*
 * Holds texture sets and UV text assets assigned in the Unity inspector, and exposes both arrays
 * unchanged through read-only properties.
 */
using UnityEngine;
using static LanbeTix.Gfx.LayoutUGUIRuntime;

namespace LandeLor.Game.Common
{
	public class UIResourcesList : MonoBehaviour
	{
#region field

		[SerializeField] private TextureSet[] m_textureSetList;
		[SerializeField] private TextAsset[] m_uvList;

#endregion // field

		/// <summary>テクスチャセットリスト</summary>
		public TextureSet[] TextureSetList { get { return m_textureSetList; } }
		/// <summary> UVリスト </summary>
		public TextAsset[] UvListList { get { return m_uvList; } }

		/// <summary> 終了時のマテリアル破壊 </summary>
		public void DestroyMaterial()
		{
		}
	}
}
