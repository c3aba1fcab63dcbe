/*
 * Overrides Start to take the renderer's shared material, and that material's current main texture
 * offset, as the scroll start.
 */
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class DyFxMaterialTextureScroller : MaterialTextureScroller
	{
		#region MonoBehaviour
		protected override void Start()
		{
			var meshRenderer = GetComponent< UnityEngine.Renderer >();
			material = meshRenderer.sharedMaterial;
			offset = material.mainTextureOffset;
		}
		#endregion
	}
}
