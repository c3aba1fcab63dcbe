/*
 * Animates a laser texture by showing one horizontal slice of it at a time. Update accumulates
 * pause-scaled time, steps to the next slice every changeTime seconds and wraps after the last
 * one. SetOffset then writes the material's texture offset and x scale; Start and Setup reset the
 * counters.
 */
namespace LandeLor.Game.Sh
{
	public class ShBulletLaserTexture : UnityEngine.MonoBehaviour
	{
		private UnityEngine.MeshRenderer mMeshRenderer;
		public int currentIndex { get; private set; }
		public float currentTime { get; private set; }
		public float sliceWidth { get; private set; }

		public float changeTime = 1f;
		public int slices = 4;

		public virtual float deltaTime
		{
			get { return ShTimeBehaviour.deltaTime_PauseScale; }
		}
	
		// Use this for initialization
		private void Start()
		{
			currentTime = 0f;
			currentIndex = 0;
			sliceWidth = 1f / slices;
			mMeshRenderer = GetComponent<UnityEngine.MeshRenderer>();
			SetOffset();
		}
	
		// Update is called once per frame
		protected virtual void Update()
		{
			currentTime += deltaTime;
			
			if ( currentTime >= changeTime)
			{
				// Subtracting rather than zeroing carries leftover time into the next step, so the
				// frame rate does not stretch the interval.
				currentTime -= changeTime;
				currentIndex++;
				if ( currentIndex >= slices)
				{
					currentIndex = 0;
				}
				
				SetOffset();
			}
		}
		
		private void SetOffset()
		{
			if (null == mMeshRenderer)
			{
				return;
			}
			
			// For example, index 2 of 4 slices gives an offset of 0.5.
			UnityEngine.Vector2 currentOffsetCache = new UnityEngine.Vector2((float)(currentIndex % slices)/ (float)slices, 0.0f);
			mMeshRenderer.material.mainTextureOffset = currentOffsetCache;

			UnityEngine.Vector2 currentScaleCache = mMeshRenderer.material.mainTextureScale;
			currentScaleCache.x = sliceWidth;
			mMeshRenderer.material.mainTextureScale = currentScaleCache;
		}
		
		public void Setup(int slices_,float changetime_)
		{
			changeTime = changetime_;
			currentIndex = 0;
			currentTime = 0f;
			slices = slices_;
			// The material is not updated here; the new slice width shows at the next slice
			// change.
			sliceWidth = 1f / slices;
		}
	
	}

}
