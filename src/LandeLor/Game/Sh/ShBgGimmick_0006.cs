/*
 * Switches a background from a sky and stream to a tornado scene. Gimmick 0 restores the opening
 * layout. Gimmick 1 jumps straight to the tornado layout once the change has been made; otherwise
 * it asks for camera 1, and the change callback starts a cross-fade and moves gimmickID to 2. The
 * cross-fade is a chain of mUpdateLayer steps: the stream fades out over 0.25 s, then the tornado
 * sky and stream fade in over 0.25 s, and finally thunder appears and the sky hides. Cut scenes
 * show m_objSky2 only in state 2.
 */
namespace LandeLor.Game.Sh
{
	public class ShBgGimmick_0006 : ShBgGimmick
	{
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_objSky;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_objSky2;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_objStream;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_objTornadoRoot;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_objTornadoSky;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_objTornadoThunder;
		[UnityEngine.SerializeField]
		private UnityEngine.GameObject m_objTornadoStream;

		private UnityEngine.Material mMatStream;
		private UnityEngine.Material mMatTornadoSky;
		private UnityEngine.Material mMatTornadoStream;

		private bool mChanged;

		private const float CROSS_FADE_TIME = 0.5f;

		private ShDemoTimer mLayerTimer;
		private System.Action mUpdateLayer;

		private void SetupOrder(UnityEngine.GameObject obj, int order)
		{
			// Includes inactive children, so parts of the hidden tornado also get their order
			// before they are shown.
			var renders = obj.transform.GetComponentsInChildren<UnityEngine.MeshRenderer>(true);
			for ( int i = 0 ; i < renders.Length ; i++)
			{
				renders[i].sortingOrder = order;
			}
		}

		/// <summary>
		/// Stream and tornado sky share order 1; the stream is deactivated before the tornado root
		/// is activated.
		/// </summary>
		private const int ORDER_SKY = 0;
		private const int ORDER_STREAM = 1;
		private const int ORDER_TORNADO_SKY = 1;
		private const int ORDER_TORNADO_STREAM = 2;
		private const int ORDER_TORNADO_THUNDER = 3;
		protected override void InitializeInner()
		{
			mLayerTimer = new ShDemoTimer();
			mUpdateLayer = Update_Idle;

			SetupOrder(m_objSky, ORDER_SKY);
			SetupTornado();
			SetupStream();
			SetupThunder();

		}

		private void SetupStream()
		{
			SetupOrder(m_objStream, ORDER_STREAM);
			UnityEngine.MeshRenderer render = m_objStream.GetComponentInChildren<UnityEngine.MeshRenderer>(true);
			// Uses the shared material, so the stream fade changes that material asset for every
			// renderer using it.
			mMatStream = render.sharedMaterial;
		}

		private void SetupTornado()
		{
			SetupOrder(m_objTornadoSky, ORDER_TORNADO_SKY);
			SetupOrder(m_objTornadoStream, ORDER_TORNADO_STREAM);

			UnityEngine.MeshRenderer render = m_objTornadoSky.GetComponentInChildren<UnityEngine.MeshRenderer>(true);
			// Renderer.material returns a per-renderer instance, so only the first renderer found
			// under each tornado object is faded.
			mMatTornadoSky = render.material;
			
			render = m_objTornadoStream.GetComponentInChildren<UnityEngine.MeshRenderer>(true);
			mMatTornadoStream = render.material;

		}

		private void SetupThunder()
		{
			SetupOrder(m_objTornadoThunder, ORDER_TORNADO_THUNDER);
			
			UnityEngine.MeshRenderer[] renders = m_objTornadoThunder.GetComponentsInChildren<UnityEngine.MeshRenderer>(true);
			for ( int i = 0 ; i < renders.Length ; i++ )
			{
				// Every thunder renderer is assigned the first one's material.
				renders[i].material = renders[0].sharedMaterial;
			}

		}

		protected override void ResetGimmickInner()
		{
			// Clearing mChanged makes the next gimmick 1 go through the camera change and
			// cross-fade again.
			mChanged = false;
			mUpdateLayer = Update_Idle;
		}

		protected override void StartGimmickInner()
		{
			switch(gimmickID) {			
			case 0:
				StartGimmick0();
				break;
			case 1:
				m_objSky.SetActive(true);
				m_objSky2.SetActive(false);

				// mChanged is set only by the camera-change callback, so a repeated gimmick 1
				// skips the fade.
				if ( mChanged)
				{
					StartGimmick2();
				}
				else
				{
					ShBgController.Instance.ChangeCamera(1, 0, (int current, int next) =>
					{
						ChangeLayer();
						// From here on, cut scenes and later changes treat the scene as the
						// tornado state.
						gimmickID = 2;
						mChanged = true;
					});
				}
				break;
			case 2:
				StartGimmick2();
				break;
			}			
		}

		private void StartGimmick0()
		{
			mChanged = false;
			ShBgController.Instance.PlayCamera(0);
			m_objSky.SetActive(true);
			m_objSky2.SetActive(false);

			m_objStream.SetActive(true);
			mMatStream.color = UnityEngine.Color.white;

			m_objTornadoRoot.SetActive(false);
			m_objTornadoThunder.SetActive(false);
		}
		private void StartGimmick2()
		{
			// Forces state 2 so cut-scene handling matches the tornado layout.
			gimmickID = 2;
			ShBgController.Instance.PlayCamera(2);
			m_objSky.SetActive(false);
			m_objStream.SetActive(false);
			
			m_objTornadoRoot.SetActive(true);
			m_objTornadoThunder.SetActive(true);
		}

		protected override void ChangeGimmickInner()
		{
			StartGimmickInner();
		}

		protected override void UpdateCutSceneInner()
		{
		}

		protected override void UpdateInner()
		{
			mUpdateLayer();
		}

		private void ChangeLayer()
		{
			mLayerTimer.Begin(0.25f);
			mUpdateLayer = Update_StreamOut;
		}

		private void Update_Idle()
		{
		}

		private void Update_StreamOut()
		{
			// Alpha goes from 1 to 0 as the timer's elapsed rate rises.
			mMatStream.color = UnityEngine.Color.Lerp(UnityEngine.Color.white, new UnityEngine.Color(1f,1f,1f,0f), mLayerTimer.ElapsedRate01());

			if ( mLayerTimer.IsElapsed())
			{
				m_objStream.SetActive(false);
				m_objTornadoRoot.SetActive(true);

				// Both tornado materials are set transparent in the same step that activates their
				// root, so they fade in from invisible.
				mMatTornadoSky.color = new UnityEngine.Color(1f,1f,1f,0f);
				mMatTornadoStream.color = new UnityEngine.Color(1f,1f,1f,0f);
				mLayerTimer.Begin(0.25f);
				mUpdateLayer = Update_TornadoIn;
			}
		}

		private void Update_TornadoIn()
		{
			UnityEngine.Color col = UnityEngine.Color.Lerp(new UnityEngine.Color(1f,1f,1f,0f), UnityEngine.Color.white, mLayerTimer.ElapsedRate01());
			mMatTornadoSky.color = col;
			mMatTornadoStream.color = col;
			if ( mLayerTimer.IsElapsed())
			{
				// The sky is hidden only after the tornado is fully opaque, so no gap shows during
				// the fade.
				m_objSky.SetActive(false);
				m_objTornadoThunder.SetActive(true);
				mUpdateLayer = Update_Idle;
			}
		}


		protected override void DoStartCutScene()
		{
			switch(gimmickID) {			
			case 0:
			case 1:
				m_objSky.SetActive(true);
				m_objSky2.SetActive(false);
				break;
			case 2:
				m_objSky.SetActive(false);
				m_objSky2.SetActive(true);
				break;
			}			
		}

		protected override void DoEndCutScene()
		{
			switch(gimmickID) {			
			case 0:
			case 1:
				m_objSky.SetActive(true);
				m_objSky2.SetActive(false);
				break;
			// After a cut scene in state 2 both skies are hidden, because the tornado layout uses
			// neither of them.
			case 2:
				m_objSky.SetActive(false);
				m_objSky2.SetActive(false);
				break;
			}			
		}
	}
}
