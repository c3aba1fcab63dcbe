/*
 * Makes every renderer under this object or a chosen root blink between a single blink color and
 * each material's own starting color. The current per-frame step is held in a delegate: idle does
 * nothing, and two exec steps swap colors each time a span elapses. Both exec steps also count
 * down the total blink time and return to idle with the colors restored when it runs out. The
 * material list records each material's color when it is built, so build it before blinking
 * starts, or call the root overload before BeginBlink.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LandeLor.Game.Sh
{
	public class MaterialColorBlinker : MonoBehaviour
	{
		/// <summary>
		/// Pairs a renderer's material with its color captured at list-building time, which is what
		/// SetupInitialColor writes back.
		/// </summary>
		private class MaterialInfo
		{
			public Material material;
			public Color initialColor;
			public MaterialInfo(Material mat_, Color col_)
			{
				material = mat_;
				initialColor = col_;
			}
		}

		/// <summary>
		/// Total blink duration in seconds, copied into mBlinkRemain by BeginBlink; zero or less
		/// ends the blink on the first exec frame.
		/// </summary>
		public float blinkTime;
		/// <summary>
		/// Seconds each color is held before swapping.
		/// </summary>
		public float blinkSpan = 1.0f;
		public Color blinkColor = Color.black;

		/// <summary>
		/// When null, materials are gathered from this object's active children; when set, from the
		/// root's children including inactive ones.
		/// </summary>
		private GameObject mRootObject;

		/// <summary>
		/// Time left in the whole blink, counted down by UpdateRemain.
		/// </summary>
		private float mBlinkRemain;
		/// <summary>
		/// Time spent in the current color, carried over between swaps.
		/// </summary>
		private float mBlinkSpan;

		private System.Action mUpdate;

		private List<MaterialInfo> mList;

		private void Awake()
		{
			mRootObject = null;
			mUpdate = Update_Idle;
			MakeMaterialList();
		}

		private void Update()
		{
			mUpdate();
		}

		private void Update_Idle()
		{
		}

		/// <summary>
		/// Runs while the blink color is showing and swaps to the starting colors once a span has
		/// passed.
		/// </summary>
		private void Update_ExecOn()
		{
			mBlinkSpan += GetDeltaTime();

			if (mBlinkSpan >= blinkSpan)
			{
				// Subtracting instead of zeroing keeps any overshoot, so with a span of 0.2 and
				// 0.25 accumulated, the next phase starts at 0.05 and the rhythm does not drift.
				mBlinkSpan -= blinkSpan;
				SetupInitialColor();

				mUpdate = Update_ExecOff;
			}

			UpdateRemain();
		}

		private void Update_ExecOff()
		{
			mBlinkSpan += GetDeltaTime();

			if (mBlinkSpan >= blinkSpan)
			{
				mBlinkSpan -= blinkSpan;
				SetupTargetColor();

				mUpdate = Update_ExecOn;
			}

			UpdateRemain();
		}

		private void UpdateRemain()
		{
			// Reached on every exec frame, so the whole duration keeps counting no matter which
			// color is showing.
			mBlinkRemain -= GetDeltaTime();
			if (0.0f < mBlinkRemain)
			{
				return;
			}

			// EndBlink restores the starting colors, so a blink never ends showing the blink
			// color.
			EndBlink();
		}

		private float GetDeltaTime()
		{
			return ShTimeBehaviour.deltaTime_Pause;
		}

		/// <summary>
		/// Rebuilds the list from scratch, so colors already changed by a running blink would be
		/// captured as the new starting colors.
		/// </summary>
		private void MakeMaterialList()
		{
			if (null != mList)
			{
				mList.Clear();
				mList = null;
			}

			mList = new List<MaterialInfo>(16);

			Renderer[] rendList;
			if (null == mRootObject)
			{
				rendList = GetComponentsInChildren<Renderer>();
			}
			else
			{
				rendList = mRootObject.GetComponentsInChildren<Renderer>(true);
			}
			for (int i = 0; i < rendList.Length; ++i)
			{
				Renderer rend = rendList[i];

				// Renderer.material gives this renderer its own material instance, so the color
				// changes do not reach other objects sharing the asset; only the first material of
				// each renderer is tracked.
				MaterialInfo informer = new MaterialInfo(rend.material, rend.material.color);
				mList.Add(informer);
			}
		}

		/// <summary>
		/// Sets the root before rebuilding, and the root stays in use for any later rebuild.
		/// </summary>
		public void MakeMaterialList(GameObject root)
		{
			mRootObject = root;
			MakeMaterialList();
		}

		// 色初期化.
		private void SetupInitialColor()
		{
			for (int i = 0; i < mList.Count; ++i)
			{
				MaterialInfo informer = mList[i];
				informer.material.color = informer.initialColor;
			}
		}

		// 色設定.
		private void SetupTargetColor()
		{
			for (int i = 0; i < mList.Count; ++i)
			{
				MaterialInfo informer = mList[i];
				informer.material.color = blinkColor;
			}
		}

		// 点滅開始.
		public void BeginBlink()
		{
			SetupTargetColor();
			mBlinkSpan = 0.0f;
			mBlinkRemain = blinkTime;

			mUpdate = Update_ExecOn;
		}

		/// <summary>
		/// Overwrites the public settings, so they also apply to any later parameterless
		/// BeginBlink.
		/// </summary>
		public void BeginBlink(Color color, float span, float time)
		{
			blinkColor = color;
			blinkSpan = span;
			blinkTime = time;

			BeginBlink();
		}

		// 点滅終了.
		public void EndBlink()
		{
			mUpdate = Update_Idle;
			SetupInitialColor();
		}

		// キャラクターの点滅が終了したと見做して、色変更状態を初期状態に戻す
		public void Clear()
		{
			SetupInitialColor();
		}
	}
}
