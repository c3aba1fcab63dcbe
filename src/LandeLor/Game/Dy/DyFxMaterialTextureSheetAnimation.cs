/*
 * Frame animation that writes the sheet cell offset, and optionally the slice scale, to one
 * assigned material.
 */
using UnityEngine;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class DyFxMaterialTextureSheetAnimation : MaterialTextureSheetAnimation
	{
		[SerializeField]
		private Material targetMaterial;




		protected override void SetOffset()
		{
			if ( null == targetMaterial ) { return; }
			
			// Integer division picks the row: with 4 columns, 4 rows and index 5, the offset is
			// (0.25, 0.75).
			Vector2 offset = new Vector2(
				( currentIndex % sheetColumn ) / ( float ) sheetColumn,
				1f - ( currentIndex / sheetColumn ) / ( float ) sheetRow );

			targetMaterial.mainTextureOffset = offset;


			if ( enableScale )
			{
				Vector2 scale = new Vector2( sliceWidth, sliceHeight );

				targetMaterial.mainTextureScale = scale;
			}			
		}
	}
}
