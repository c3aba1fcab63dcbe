/*
 * Runs a three-step background sequence through ShBgController. Gimmick 0 plays camera 0 and
 * ground clip "01", and shows the light at full white with the stone hidden. Gimmick 1 asks for a
 * change to camera 1; its callback plays "02", registers a camera-end handler and starts a
 * half-second alpha fade of the light. Gimmick 2 is reached directly or through that handler, and
 * it hides the light, shows the stone, and plays "03" with camera 2. Per-frame work is whichever
 * step mUpdate holds.
 */
namespace LandeLor.Game.Sh
{
	public class ShBgGimmick_0005 : ShBgGimmick
	{
		public UnityEngine.GameObject objGround;
		public UnityEngine.GameObject objLight;
		public UnityEngine.GameObject objFish;
		public UnityEngine.GameObject objStone;

		public UnityEngine.Animator animGround;

		private UnityEngine.Material mLightSharedMaterial;
		private ShDemoTimer mTimer;

		private System.Action mUpdate;

		protected override void InitializeInner()
		{
			// Includes inactive children and makes every light renderer share the first one's
			// material, so one colour write fades them all.
			UnityEngine.MeshRenderer[] renders = objLight.GetComponentsInChildren<UnityEngine.MeshRenderer>(true);
			for ( int i = 1 ; i < renders.Length ; i++ )
			{
				renders[i].sharedMaterial = renders[0].sharedMaterial;
			}
			mLightSharedMaterial = renders[0].sharedMaterial;

			// Without the true argument, only active renderers are found. The light draws at order
			// 1 and the fish at order 2, above it.
			renders = objLight.GetComponentsInChildren<UnityEngine.MeshRenderer>();
			for ( int i = 0 ; i < renders.Length ; i++ )
			{
				renders[i].sortingOrder = 1;
			}
			
			renders = objFish.GetComponentsInChildren<UnityEngine.MeshRenderer>();
			for ( int i = 0 ; i < renders.Length ; i++)
			{
				renders[i].sortingOrder = 2;
			}

			mUpdate = Update_Idle;

			mTimer = new ShDemoTimer();

			objStone.SetActive(false);
		}

		protected override void UpdateInner()
		{
			mUpdate();
		}

		protected override void UpdateCutSceneInner()
		{
		}

		private void Update_Idle()
		{
		}

		private void Update_Camera2()
		{
			float rate = mTimer.ElapsedRate01();
			// Alpha goes from 1 down to 0 as the timer's elapsed rate rises.
			rate = 1f - rate;
			mLightSharedMaterial.color = new UnityEngine.Color(1f,1f,1f, rate);
		}

		protected override void StartGimmickInner()
		{
			switch(gimmickID) {			
			case 0:
				mUpdate = Update_Idle;
				ShBgController.Instance.PlayCamera(0);
				animGround.Play("01");
				mLightSharedMaterial.color = UnityEngine.Color.white;
				objLight.SetActive(true);
				objStone.SetActive(false);
				break;
			case 1:
				ShBgController.Instance.ChangeCamera(1, 0, (int current, int next) =>
				{
					animGround.Play("02");
					ShBgController.Instance.SetCameraAnimEnd(OnAnimEndCamera02);
					mTimer.Begin(0.5f);
					mUpdate = Update_Camera2;
				});
				break;
			case 2:
				PlayGimmick02();
				break;
			}			
		}

		private void OnAnimEndCamera02()
		{
			PlayGimmick02();
		}


		private void PlayGimmick02()
		{
			mUpdate = Update_Idle;
			// Clears the end handler so that the camera-end callback runs PlayGimmick02 only once.
			ShBgController.Instance.SetCameraAnimEnd(null);
			objLight.SetActive(false);
			objStone.SetActive(true);
			animGround.Play("03");
			ShBgController.Instance.PlayCamera(2);
		}

		protected override void ChangeGimmickInner()
		{
			// A change simply re-enters the start logic for the current gimmickID.
			StartGimmickInner();
		}

		protected override void ResetGimmickInner()
		{
		}
	}
}
