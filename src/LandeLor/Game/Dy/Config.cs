/*
 * Settings menu. Setup wires the view's volume, rendering-quality and age callbacks to this class.
 * The entry refreshes the view from the stored settings, shows the common menu slide, then plays
 * the main and sub appear animations one after the other. An age change opens a confirm window
 * and, after it closes with a choice, registers the new age over the network and updates the age
 * row.
 */
using System.Collections;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;

namespace LandeLor.Game.Dy {
	public class Config : MenuBase {
		private CnfgView m_myView;

		/// <summary>
		/// The view is cast from m_menuView on first use and cached afterwards.
		/// </summary>
		private CnfgView myView
		{
			get {
				if (m_myView == null) {
					m_myView = m_menuView as CnfgView;
				}
				return m_myView;
			}
		}

		protected override IEnumerator ExecuteSetup()
		{
			// The base setup must finish before the callbacks are assigned to the view.
			yield return StartCoroutine(base.ExecuteSetup());
			myView.onCallbackChangeVolumeBGM = OnCallback_ChangeVolumeBGM;
			myView.onCallbackChangeVolumeSE = OnCallback_ChangeVolumeSE;
			myView.onCallbackChangeVolumeVoice = OnCallback_ChangeVolumeVoice;
			myView.onCallbackChangeRenderingQuality = OnCallback_ChangeRenderingQuality;
			myView.onCallbackAge = OnCallback_Age;
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// Waits until the refresh has filled the view before anything appears, then waits for
			// each appear animation before starting the next.
			yield return StartCoroutine(Co_Refresh());
			CommonMenu2 comMenu = DyScene.Instance.CommonMenu4Menu;
			comMenu.slideMgr.Appear(null);
			myView.AppearMain();
			while (myView.isPlayTransition) {
				yield return null;
			}
			myView.AppearSub();
			while (myView.isPlayTransition) {
				yield return null;
			}
		}

		private IEnumerator Co_Refresh()
		{
			Database database = SingletonBehaviour<Database>.Instance;
			myView.Refresh(database.setting);
			while (myView.isRefresh) {
				yield return null;
			}
		}

		public void OnCallback_ChangeVolumeBGM(float value)
		{
			// The slider value is truncated to an int level, so 7.9 becomes level 7; the SE and
			// voice handlers below do the same.
			GameSettings.ChangeBGMLevel((int)value);
		}

		public void OnCallback_ChangeVolumeSE(float value)
		{
			GameSettings.ChangeSELevel((int)value);
		}

		public void OnCallback_ChangeVolumeVoice(float value)
		{
			GameSettings.ChangeVoiceLevel((int)value);
		}

		public void OnCallback_ChangeRenderingQuality(GameSettings.RenderingQuality quality)
		{
		}

		public override void OnClick_Back()
		{
			DyScene.Instance.PrevTransition(true, null);
		}

		public void OnCallback_Age()
		{
			// The age choice is captured in these locals by the window's callbacks. Registration
			// runs only on close, and only if an age was chosen, using the last one picked;
			// closing without a choice does nothing.
			bool doRegist = false;
			int registAgeType = 0;

			WindowManager manager = SingletonMonoBehaviour<WindowManager>.Instance;
			manager.OpenOver(
				UIAssetManager.Type.ShopMCConfirmAge,
				_window => {
					ShopMCConfirmAge window = _window as ShopMCConfirmAge;
					window.onClickAge = (_ageType) => {
						doRegist = true;
						registAgeType = _ageType;
					};
					window.onClosed = () => {
						if (doRegist) {
							StartCoroutine(Co_RegistAge(registAgeType));
						}
					};
				}
			);
		}

		private IEnumerator Co_RegistAge(int ageType)
		{
			// Menu touch is disabled and the indicator shown for the whole request, and both are
			// restored at the end.
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
				1,
				false
			);
			Singleton<IndicatorController>.Instance.Show();

			// The local user record is updated before the request is sent.
			SingletonBehaviour<Database>.Instance.user.birthType = ageType;
			NetUserRegistBirth net = new NetUserRegistBirth();
			yield return StartCoroutine(
				SingletonBehaviour<NetController>.Instance
				.CoroutineRequest(net)
			);

			// The age row is redrawn only after the request coroutine has finished.
			myView.ageItem.AgeType = ageType;
			myView.ageItem.UpdateDisplay();

			Singleton<IndicatorController>.Instance.Hide();
			SingletonBehaviour<MenuTouchManager>.Instance.SetEnableApply(
				1,
				true
			);
		}
	}
}
