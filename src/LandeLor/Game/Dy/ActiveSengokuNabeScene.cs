/*
 * Selection screen that also hosts a camera button. On entry, the first transition argument, an
 * int array, sets each select button's image, and then the in animation plays. A select click
 * reports its number through onClickSelect, plays the in_01 pair and sets m_isSelected. From then
 * on, camera mode changes no longer animate m_abs until OnEnable clears the flag.
 */
using UnityEngine;
using LandeLor.Core;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	public class ActiveSengokuNabeScene : TransitionRoot, ActiveCameraButtonBase.IParentScene, ILayoutUGUIPaste
	{
		[SerializeField] private ActiveCameraButtonBase m_cameraButton;

		[SerializeField] private ActiveSengokuNabeButton[] m_selectButtons;

		private AbsoluteLayout m_abs;

		public System.Action<int> onClickSelect;
		public System.Func<bool> onClickCamera;

		private bool m_isSelected;

		public bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = layout.FindViewByExId("root_1_ev_btn_switch") as AbsoluteLayout;
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			if(m_abs != null)
			{
				m_abs.StartSiblingAnimDefault();
			}

			m_isSelected = false;
		}

		protected override System.Collections.IEnumerator ExecuteEntryTransition()
		{
			if(TransitionArgs != null)
			{
				int[] foodList = TransitionArgs[0] as int[];
				for(int i = 0; i < foodList.Length; ++i)
				{
					// Subtracting 2700001 turns each value into a button image index; for example,
					// 2700003 gives index 2, shown as btn_03. The i-th value goes to the i-th
					// button, so the array must not be longer than m_selectButtons.
					int index = foodList[i] - 2700001;
					m_selectButtons[i].SetTexture(index);
				}
			}

			m_abs.StartSiblingAnimIn();
			while (m_abs.IsPlaying())
			{
				yield return null;
			}
		}

		protected override System.Collections.IEnumerator ExecuteExitTransition()
		{
			m_abs.StartSiblingAnimOut();
			while (m_abs.IsPlaying())
			{
				yield return null;
			}
		}

		public void OnClick(int number)
		{
			onClickSelect(number);
			m_abs.StartSiblingAnimGoStop("go_in_01", "st_in_01");
			m_isSelected = true;
		}

		public bool OnClickCamera()
		{
			return onClickCamera();
		}

		public void SetCameraMode(bool on)
		{
			if(m_isSelected)
			{
				return;
			}

			if (on)
			{
				m_abs.StartSiblingAnimGoStop("go_in_01", "st_in_01");
			}
			else
			{
				m_abs.StartSiblingAnimGoStop("go_out_01", "st_out_01");
			}
		}

		public void SetEnableCameraButton(bool on)
		{
			m_cameraButton.SetEnable(on);
		}
	}
}
