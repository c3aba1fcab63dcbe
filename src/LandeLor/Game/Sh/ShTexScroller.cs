namespace LandeLor.Game.Sh {
	using LanbeTix.Gfx;

	public class ShTexScroller : MaterialTextureScroller {
		public override float deltaTime {
			get {
				// While paused, deltaTime is 0, so the base scroll does not move.
				if (isPaused) {
					return 0;
				}
				return ShTimeBehaviour.deltaTime_PauseScale;
			}
		}
		public static ShTexScroller AddComponent(UnityEngine.GameObject target, float speedX, float speedY) {
			var result = target.AddComponent<ShTexScroller>();
			// The new scroll has the given speed, which is multiplied by deltaTime to get each
			// frame's offset change.
			result.scroll = new ScrollInfo();
			result.scroll.speed = new UnityEngine.Vector2(speedX, speedY);
			return result;
		}
	}

	public class ShTexScrollerAllMeshes : ShTexScroller {
		/// <summary>
		/// When true, only the first renderer's sharedMaterial is moved, which changes every object
		/// using that material. Otherwise each renderer's Unity Renderer.material, its own material
		/// instance, is moved.
		/// </summary>
		public bool useSharedMaterial;
		private UnityEngine.MeshRenderer[] mMeshRenderers;

		protected override void Start() {
			// Renderers are collected once here, so renderers added later are not scrolled, and
			// the shared mode needs at least one renderer.
			mMeshRenderers = GetComponentsInChildren<UnityEngine.MeshRenderer>();
		}
		protected override void Update() {
			if (isPaused) {
				return;
			}
			// Example: speed (0.5, 0) with deltaTime 0.1 gives a step of (0.05, 0). The step is
			// then added to the offset and passed through Repeat with bounds zero and one.
			var taking = scroll.speed * deltaTime;
			if (useSharedMaterial) { 
				var meshRenderer = mMeshRenderers[0];
				var offset = meshRenderer.sharedMaterial.mainTextureOffset;
				offset += taking;
				offset = LanbeTix.Math.Repeat(offset, UnityEngine.Vector2.zero, UnityEngine.Vector2.one);
				meshRenderer.sharedMaterial.mainTextureOffset = offset;
			} else {
				for (var i = 0; i < mMeshRenderers.Length; i++) {
					var meshRenderer = mMeshRenderers[i];
					var offset = meshRenderer.material.mainTextureOffset;
					offset += taking;
					offset = LanbeTix.Math.Repeat(offset, UnityEngine.Vector2.zero, UnityEngine.Vector2.one);
					meshRenderer.material.mainTextureOffset = offset;
				}
			}
		}
	}
}
