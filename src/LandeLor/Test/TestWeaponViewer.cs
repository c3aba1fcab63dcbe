/*
 * Test scene that loads a weapon model picked by two input items, shows its asset name, and lets
 * the user turn it by dragging and move the camera along z. OnClickLoad unloads and destroys any
 * current model, then Co_Load registers InstanciateModel as the loaded callback before loading.
 * DoUpdateMain rotates the current model from touch drags, and OnClickReset restores both.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Test
{
	public class TestWeaponViewer : LandeLor.Core.MainSceneBase
	{
		[SerializeField]
		TestUGUIInputItem	m_weaponType = null;
		[SerializeField]
		TestUGUIInputItem	m_weaponID = null;
		[SerializeField]
		Slider	m_cameraSlider = null;
		[SerializeField]
		Text	m_assetname = null;

		/// <summary>
		/// Handle returned by Load and passed back to Unload when the model is replaced.
		/// </summary>
		int			mHashCode = 0;
		GameObject	mCurrentObject = null;
		float		mAngle = 0f;

		Vector3	mTestPosi0, mTestPosi1;

		protected override bool DoUpdateEnter ()
		{
			LandeLor.Game.GameManager.SetDisplayLetterbox(false);

			return true;
		}
		protected override void DoUpdateMain()
		{
			base.DoUpdateMain();

			if(null != mCurrentObject && InputManager.isTouchEmpty == false)
			{
				var	tinfo = InputManager.Instance.GetTouchInfo(0);
				// モデル回転
				Vector3	posi0 = tinfo.nativePosition;
				// The camera's absolute z is used as projection depth for both touch points before
				// they are made camera-relative.
				posi0.z = Mathf.Abs(Camera.main.transform.position.z);
				posi0 = Camera.main.ScreenToWorldPoint(posi0);

				Vector3	posi1 = tinfo.nativePrevPosition;
				posi1.z = Mathf.Abs(Camera.main.transform.position.z);
				posi1 = Camera.main.ScreenToWorldPoint(posi1);

				posi0 = posi0 - Camera.main.transform.position;
				posi1 = posi1 - Camera.main.transform.position;

				// The cross product of the current and previous rays gives the turn axis, and
				// their angle in degrees is scaled by five.
				Vector3	axis = Vector3.Cross(posi0, posi1);
				float	angle = Vector3.Angle(posi0, posi1);

				angle *= 5f;	// 補正
				Quaternion	q = Quaternion.AngleAxis(angle, axis);

				mCurrentObject.transform.localRotation = q * mCurrentObject.transform.localRotation;
			}
		}

		public void OnValueChanged(float n)
		{
			Vector3	pos = Camera.main.transform.position;
			pos.z = n;
			Camera.main.transform.position = pos;
		}

		public void OnClickReset()
		{
			if(null != mCurrentObject)
			{
				mCurrentObject.transform.localRotation = Quaternion.identity;
			}

			Vector3	pos = Camera.main.transform.position;
			pos.z = -2f;
			Camera.main.transform.position = pos;

			// Keeps the slider showing the reset camera z.
			m_cameraSlider.value = pos.z;
		}

		public void OnClickLoad()
		{
			if(null != mCurrentObject)
			{
				GameAssetManager.Instance.Unload(mHashCode, false);
				DestroyImmediate(mCurrentObject);
				mCurrentObject = null;
				mAngle = 0f;
			}

			StartCoroutine(Co_Load());
		}
		IEnumerator Co_Load()
		{
			// Set before Load so the callback is in place when loading completes.
			GameAssetManager.Instance.loadedCallback = this.InstanciateModel;

			// D4 zero-pads each value, so type 3 and ID 12 give "we0003_0012".
			m_assetname.text = string.Format("we{0:D4}_{1:D4}", m_weaponType.GetValue(), m_weaponID.GetValue());
			mHashCode = GameAssetManager.Instance.Load(GameAssetManager.FileType.Weapon, m_weaponType.GetValue(), m_weaponID.GetValue());

			while(GameAssetManager.Instance.isLoading)
			{
				yield return null;
			}
		}
		IEnumerator	InstanciateModel(Object[] objs)
		{
			// Only the first loaded object is used.
			mCurrentObject = Instantiate((GameObject)objs[0]);
			mCurrentObject.transform.localPosition = Vector3.zero;

			yield break;
		}
	}

}
