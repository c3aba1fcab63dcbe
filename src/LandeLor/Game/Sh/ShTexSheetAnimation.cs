/*
 * Texture sheet animations timed by ShTimeBehaviour.deltaTime_PauseScale. The model variant also
 * computes each cell's offset itself, with the row offset negated.
 */
namespace LandeLor.Game.Sh {
	using LanbeTix.Gfx;
	using Vec2 = UnityEngine.Vector2;

	public class ShTexSheetAnimation : MaterialTextureSheetAnimation {
		public override float deltaTime {
			get {
				return ShTimeBehaviour.deltaTime_PauseScale;
			}
		}
	}

	public class ShTexSheetAnimationForModel : MaterialTextureSheetAnimation {
		public override float deltaTime {
			get {
				return ShTimeBehaviour.deltaTime_PauseScale;
			}
		}

		protected override void SetOffset() {
			// Without a material, nothing is set.
			if (null == material) return;
			//現在のマテリアルオフセット値
			var currentOffset = new Vec2 (
				                   (currentIndex % sheetColumn) / (float)sheetColumn,
				                   - (currentIndex / sheetColumn) / (float)sheetRow
			                   );
			// The column is the index modulo sheetColumn and the row is the index divided by
			// sheetColumn, with V negated. Example: with 4 columns and 2 rows, index 5 gives (1/4,
			// -1/2) = (0.25, -0.5).
			material.mainTextureOffset = currentOffset;
			// The scale is set to the slice size only when enableScale is on.
			if (enableScale) {
				var size = new Vec2(sliceWidth, sliceHeight);
				material.mainTextureScale = size;
			}
		}
	}
}
