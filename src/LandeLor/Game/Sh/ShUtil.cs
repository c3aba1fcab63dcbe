/*
 * Returns the perspective scale for a Z position by evaluating config.persScaleCurve at posiZ
 * minus persScaleStartZ; for example, a start of 5 and a posiZ of 12 evaluates the curve at 7.
 */
namespace LandeLor.Game.Sh {
	public static class ShUtil {
		public static float GetPersScale(float posiZ) {
			var config = ShPlayerController.Instance.config;
			var persScalePosZ = posiZ - config.persScaleStartZ;
			var persScale =
				ShPlayerController.Instance.config.persScaleCurve.Evaluate(persScalePosZ);
			return persScale;
		}
	}
}
