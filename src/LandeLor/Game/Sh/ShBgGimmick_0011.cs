/*
 * Picks camera 0 or 2 per gimmick, or for gimmick 1 changes once via camera 1. The change callback
 * then marks the change done, so later calls go straight to camera 2. Every update scrolls the
 * main texture of the listed renderers by writing a moving offset into one shared property block.
 */
namespace LandeLor.Game.Sh
{
	public class ShBgGimmick_0011 : ShBgGimmick
	{
		private bool mChanged;
		private const float SCROLL_SPEED = 1f;		// テクスチャのスクロール速度
		[UnityEngine.SerializeField] private System.Collections.Generic.List<UnityEngine.Renderer> texScrollRendererList;
		/// <summary>
		/// One property block is reused and applied to every scrolling renderer.
		/// </summary>
		private UnityEngine.MaterialPropertyBlock mTexScrollMpb;
		private UnityEngine.Vector4 mMainTexST;

		protected override void InitializeInner()
		{
			mTexScrollMpb = new UnityEngine.MaterialPropertyBlock();
			// Tiling 1,1 and offset 0,0; only the w component, the vertical offset, changes.
			mMainTexST = new UnityEngine.Vector4(1f, 1f, 0f, 0f);
		}

		protected override void ResetGimmickInner()
		{
			mChanged = false;
		}

		protected override void StartGimmickInner()
		{
			switch(gimmickID) {			
			case 0:
				ShBgController.Instance.PlayCamera(0);
				break;
			case 1:
				// Once the camera-1 change has finished, gimmick 1 behaves like gimmick 2.
				if ( mChanged)
				{
					ShBgController.Instance.PlayCamera(2);
					return;
				}

				ShBgController.Instance.ChangeCamera(1, 0, (int current, int next) =>
				{
					mChanged = true;
				});
				break;
			case 2:
				ShBgController.Instance.PlayCamera(2);
				break;
			}			
		}

		protected override void ChangeGimmickInner()
		{
			StartGimmickInner();
		}

		protected override void UpdateInner()
		{
			// テクスチャのオフセットを更新
			mMainTexST.w += SCROLL_SPEED * ShTimeBehaviour.deltaTime_PauseScale;
			mMainTexST.w = LanbeTix.Math.Repeat(mMainTexST.w, 0f, 1f);

			mTexScrollMpb.SetVector(ShConst.ShaderPropId_MainTexST, mMainTexST);

			if (this.texScrollRendererList != null)
			{
				// スクロール対象のレンダラーにテクスチャスクロール用のプロパティを設定
				for (int i = 0; i < this.texScrollRendererList.Count; ++i)
				{
					this.texScrollRendererList[i].SetPropertyBlock(mTexScrollMpb);
				}
			}
		}

		protected override void UpdateCutSceneInner()
		{
		}
	}
}
