/*
 * Shows the name image of the selected group's place with an in and out animation. Update polls a
 * small state machine each frame. IDLE starts loading the image, LOAD waits for it and plays the
 * in animation, IN starts the out animation on the next frame, and OUT waits for it to end and
 * releases the image. A new place is detected by comparing it with m_place, and OnEnable resets
 * m_place to -1 to force a refresh.
 */
using UnityEngine;

namespace LandeLor.Game.Dy
{
	public class CommonMenuPlace : LanbeTix.Gfx.LayoutUGUIScriptBase
	{
		enum eStep
		{
			INIT,
			IDLE,
			LOAD,
			IN,
			OUT,
		}
		
		[SerializeField]
		LoadImageIcon m_placeImage;

		LanbeTix.Gfx.AbsoluteLayout m_abs;
		eStep m_step;
		int m_place = -1;
		int m_loadPlace = -1;

		public CommonMenuPlace() { }

		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("sw_plc_anim_plcbase") as LanbeTix.Gfx.AbsoluteLayout;
			m_step = eStep.IDLE;

			this.OnEnable();

			return true;
		}

		private void OnEnable()
		{
			if (m_abs != null)
			{
				m_abs.StartSiblingAnimGoStop("st_out");
			}

			m_place = -1;	// リフレッシュを加える
		}

		private void OnDisable()
		{
			m_placeImage.RemoveImage();
		}

		private void Update()
		{
			int place = (int)DyScene.Instance.SelectGroupState.Place;

			if (m_place == place)
			{	// 同じIDを指していれば抜ける
				return;
			}

			// Places whose names are not displayed are skipped without changing the step.
			if (DyConst.IsDisplayName((DyConst.ePlace)place) == false)
			{
				return;
			}

			if (m_step == eStep.IDLE)
			{
				if (place < 0)
				{
					return;
				}
				m_placeImage.SetImage(Common.TextureLoader.TextureType.PlaceName, place);

				m_loadPlace = place;
				m_step = eStep.LOAD;
			}
			else if (m_step == eStep.LOAD)
			{
				if (m_placeImage.isLoading)
				{	// ロード完了まで待機
					return;
				}
				// m_place is updated only once loading completes; a place change during loading
				// shows the loaded image first and is picked up on the next cycle.
				m_place = m_loadPlace;

				m_abs.StartSiblingAnimGoStop("go_in");
				m_step = eStep.IN;
			}
			else if (m_step == eStep.IN)
			{
				m_abs.StartSiblingAnimGoStop("go_out");
				m_step = eStep.OUT;
			}
			else if (m_step == eStep.OUT)
			{
				if (m_abs.IsPlayingAll() == false)
				{
					m_placeImage.RemoveImage();
					m_step = eStep.IDLE;
				}
      }
		}
	}
}
