/*
 * Touch interaction scene with an end button, a touch icon, a timer, an optional touch image and a
 * heart gauge. The entry transition takes its start values from TransitionArgs, then plays the
 * main layout's in animation and waits for it. The end button and touch icon are shown or hidden
 * through SetActiveParts, which tracks each part's state in m_active. The gauge value is stored
 * clamped to 0 to 100 in HeartGauge and also pushed to CommuSingleHeartGauge.
 */
using UnityEngine;
using System.Collections;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
	public class CommuSingleScene : TransitionRoot, ILayoutUGUIPaste {
		public enum HeartType
		{
			Normal,
			Halloween
		}

		public enum TouchImage
		{
			Touch,
			Head
		}

		/// <summary>
		/// Indexes into m_abs and m_active; ABS_COUNT sizes both arrays.
		/// </summary>
		private const int ABS_END_BUTTON = 0;
		private const int ABS_TOUCH_ICON = 1;
		private const int ABS_COUNT = 2;
		public const float HEART_GAUGE_MAX = 100f;
		public static int HEART_TYPE_COUNT = Utility.EnumCount<HeartType>();
		public static int TOUCH_IMAGE_COUNT = Utility.EnumCount<TouchImage>();
		private AbsoluteLayout[] m_abs;
		/// <summary>
		/// Last requested visibility per part, so that repeated requests do not replay an
		/// animation; OnEnable marks every part visible.
		/// </summary>
		private bool[] m_active = new bool[ABS_COUNT];
		private Rect[] m_rectTouchImage;
		[SerializeField]
		private CommuSingleHeartGauge m_heartGauge;
		[SerializeField]
		private NumberBase m_time;
		[SerializeField]
		private RawImageEx m_touchImage;

		public bool IsFinish
		{
			get;
			set;
		}

		public float HeartGauge
		{
			get;
			private set;
		}

		/// <summary>
		/// ときめき度 (ハートゲージの値)
		/// </summary>
		public float Tokimeki
		{
			get {
				return HeartGauge;
			}
			set {
				SetHeartGauge(value);
			}
		}

		public bool IsHeartGaugeMax
		{
			get {
				return (HeartGauge >= HEART_GAUGE_MAX);
			}
		}

		/// <summary>
		/// Layout driven by the entry and exit transitions; by default it is the end button's
		/// layout, and subclasses may return another one.
		/// </summary>
		protected virtual AbsoluteLayout absMain
		{
			get {
				return m_abs[ABS_END_BUTTON];
			}
		}

		protected void GetTouchImageRect(TexUVListManager uvMan)
		{
			if (m_touchImage != null) {
				m_rectTouchImage = new Rect[TOUCH_IMAGE_COUNT];
				for (int i = 0; i < TOUCH_IMAGE_COUNT; ++i) {
					// Builds finger_01, finger_02 and so on, one per TouchImage value, so the enum
					// order must match the atlas numbering.
					TexUVData uvd = uvMan.GetUVData(string.Format("finger_{0:d2}", i + 1));
					m_rectTouchImage[i] = LayoutUGUIUtility.MakeUnityUVRect(uvd);
				}
			}
		}

		public virtual bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			m_abs = new AbsoluteLayout[ABS_COUNT];
			m_abs[ABS_END_BUTTON] = layout.FindViewByExId("root_touch_btn_end") as AbsoluteLayout;
			m_abs[ABS_TOUCH_ICON] = layout.FindViewByExId("root_touch_icon_touch") as AbsoluteLayout;
			GetTouchImageRect(uvMan);
			return true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Clearing IsFinish on each enable ensures an end press from a previous showing does
			// not carry over.
			IsFinish = false;
			for (int i = 0; i < m_active.Length; ++i) {
				m_active[i] = true;
			}
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			// Argument layout: 0 is the timer as an int, 1 is the heart type as an int, 2 is the
			// gauge as a float, and the optional 3 is the touch image as an int, defaulting to
			// Touch.
			if (TransitionArgs != null) {
				SetTimer((int)TransitionArgs[0]);
				if (m_heartGauge != null) {
					m_heartGauge.SetHeartType((HeartType)(int)TransitionArgs[1]);
					SetHeartGauge((float)TransitionArgs[2]);
				}
				if (m_touchImage != null && m_rectTouchImage != null) {
					TouchImage ti = TouchImage.Touch;
					if (TransitionArgs.Length >= 4) {
						ti = (TouchImage)(int)TransitionArgs[3];
					}
					m_touchImage.uvRect = m_rectTouchImage[(int)ti];
				}
			} else if (m_heartGauge != null) {
				SetHeartGauge(0f);
			}
			absMain.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_IN_START, ViewBase.ANIMLABEL_IN_END);
			while (absMain.IsPlaying()) {
				yield return null;
			}
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			absMain.StartSiblingAnimGoStop(ViewBase.ANIMLABEL_OUT_START, ViewBase.ANIMLABEL_OUT_END);
			while (absMain.IsPlaying()) {
				yield return null;
			}
		}

		private void SetActiveParts(int parts, bool active)
		{
			// A request matching the stored state returns early without animating. Because
			// OnEnable marks parts active, the first show request after an enable does nothing.
			if (m_active[parts] == active) {
				return;
			}
			string si, so;
			if (active) {
				si = ViewBase.ANIMLABEL_IN_START;
				so = ViewBase.ANIMLABEL_IN_END;
			} else {
				si = ViewBase.ANIMLABEL_OUT_START;
				so = ViewBase.ANIMLABEL_OUT_END;
			}
			m_abs[parts].StartAnimGoStop(si, so);
			m_active[parts] = active;
		}

		public void SetActiveEndButton(bool active)
		{
			SetActiveParts(ABS_END_BUTTON, active);
		}

		public void SetActiveTouchIcon(bool active)
		{
			SetActiveParts(ABS_TOUCH_ICON, active);
		}

		public void SetTimer(int time)
		{
			if (m_time != null) {
				m_time.SetNumber(time);
			}
		}

		public void SetHeartType(HeartType heart)
		{
			m_heartGauge.SetHeartType(heart);
		}

		public void SetHeartGauge(float gauge)
		{
			// Clamping keeps HeartGauge within 0 to HEART_GAUGE_MAX, so IsHeartGaugeMax becomes
			// true exactly at the cap.
			HeartGauge = Mathf.Clamp(gauge, 0f, HEART_GAUGE_MAX);
			m_heartGauge.SetHeartGauge(HeartGauge);
		}

		public void AddHeartGauge(float gauge)
		{
			// The sum is clamped by SetHeartGauge: 95 plus 10 stores 100, and 3 minus 5 stores 0.
			HeartGauge += gauge;
			SetHeartGauge(HeartGauge);
		}
	}
}
