/*
 * Animates the color of this object's MeshRenderer material over a cycle lasting life seconds.
 * Each frame it advances a timer by ShTimeBehaviour's pause-scaled delta, then wraps or clamps it
 * and turns it into a rate. Each enabled channel is overwritten with its curve's value at that
 * rate. Disabled channels keep the material's current value.
 */
using UnityEngine;


namespace LandeLor.Game.Sh
{
    /// <summary>
    /// マテリアルのカラーアニメーションを行います。
    /// </summary>
    public class ShColorAnimator : MonoBehaviour
    {
        /// <summary>
        /// カラーアニメーション解放までの時間( 秒 )
        /// </summary>
        public float life = 1f;

        /// <summary>
        /// ループアニメーション.
        /// </summary>
        public bool loop;

        /// <summary>
        /// alpha機能を有効にする
        /// </summary>
        public bool enableAlpha;

        /// <summary>
        /// alpha現在値からアニメーションの再生
        /// </summary>
        [SerializeField] 
        private AnimationCurve m_alphaCurve;

        /// <summary>
        /// red機能を有効にする
        /// </summary>
        public bool enableRed;

		/// <summary>
		/// red現在値からアニメーションの再生
		/// </summary>
		[SerializeField]
		private AnimationCurve m_redCurve;

		/// <summary>
		/// green機能を有効にする
		/// </summary>
		public bool enableGreen;

		/// <summary>
		/// green現在値からアニメーションの再生
		/// </summary>
		[SerializeField]
		private AnimationCurve m_greenCurve;

		/// <summary>
		/// blue機能を有効にする
		/// </summary>
		public bool enableBlue;

		/// <summary>
		/// blue現在値からアニメーションの再生
		/// </summary>
		[SerializeField]
		private AnimationCurve m_blueCurve;

        /// <summary>
        /// 現在のカウント
        /// </summary>
        private float mCurrentTime;

		/// <summary>
		/// マテリアル
		/// </summary>
		private Material mMaterial;


		private void Awake()
        {
			MeshRenderer meshRenderer = this.GetComponent<MeshRenderer>();
            if (null == meshRenderer)
            {
                return;
            }
            // Renderer.material gives this renderer its own material instance, so other objects
            // that share the asset are not recolored.
            this.mMaterial = meshRenderer.material;
            this.mCurrentTime = 0f;
        }

        void Update()
        {
            var mat = this.mMaterial;
            mCurrentTime += ShTimeBehaviour.deltaTime_PauseScale;
            if (this.mCurrentTime >= this.life)
            {
                if (this.loop)
                {
                    // Only one life is subtracted per frame; with life 2, a time of 2.1 becomes
                    // 0.1.
                    this.mCurrentTime -= this.life;
                }
                else
                {
                    // A non-looping animation holds its last curve value.
                    this.mCurrentTime = this.life;
                }
            }
            // Keeps the division below from running with a life of 0 or less.
            if (0f >= this.life)
            {
                return;
            }

            Color color = mat.color;
            // Example: life 2 and time 0.5 give rate 0.25.
            float rate = this.mCurrentTime / this.life;//０～１の間でアニメーション位置が入る.
			if (this.enableAlpha)
            {
                color.a = this.m_alphaCurve.Evaluate(rate);
            }
			if (this.enableRed)
			{
				color.r = this.m_redCurve.Evaluate(rate);
			}
			if (this.enableGreen)
			{
				color.g = this.m_greenCurve.Evaluate(rate);
			}
			if (this.enableBlue)
			{
				color.b = this.m_blueCurve.Evaluate(rate);
			}
            // The whole color is written back, including the channels that were not changed.
            mat.color = color;
        }
    }
}
