/*
 * Plays a view's timeline frame by frame. The play calls (GoStop, Loop, GotoAndStop) set a frame
 * range and mode. Update advances a float frame counter by elapsed time at 30 frames per second.
 * Apply then reads the timeline's channels at the counter's whole frame into the view's
 * TransformData and enabled flag. Setting Timeline resets all playback state and rebuilds the
 * label table, so it must come before any play call. Without a timeline, the play calls and Apply
 * do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// フレームアニメーション: ビューのタイムライン (LayoutAnimation.Timeline) をラベル単位で再生する。
	/// 再生位置 AnimCount は秒 (1 フレームは FrameSec 秒)。
	/// </summary>
	public class ViewFrameAnimation
	{
		/// <summary>
		/// ラベル: フレーム番号と、その再生位置 (秒)
		/// </summary>
		public class Label
		{
			public Label(int frameIdx, float time)
			{
				FrameIdx = frameIdx;
				Time = time;
			}

			public int FrameIdx { get; private set; }
			public float Time { get; private set; }
		}

		/// <summary>1 秒あたりのフレーム数</summary>
		public const float FRAME_RATE = 30f;

		private LayoutAnimation.Timeline mTimeline;
		private readonly Dictionary<string, Label> mLabelDic = new Dictionary<string, Label>();
		/// <summary>
		/// Playback position in frames, not seconds; it is fractional between frames, and AnimCount
		/// converts it to seconds.
		/// </summary>
		private float mCount;
		private bool mIsPlaying;
		private bool mIsLoop;
		private int mFrom;
		private int mTo;
		/// <summary>
		/// Frame to rest on after a non-looping range ends; -1 means rest on the range's last frame
		/// mTo.
		/// </summary>
		private int mStopFrame = -1;
		/// <summary>
		/// Whole frame last written by Apply; -1 makes the next Apply write no matter where the
		/// counter is.
		/// </summary>
		private int mAppliedFrame = -1;

		/// <summary>タイムライン (ない場合は null)</summary>
		public LayoutAnimation.Timeline Timeline
		{
			get { return mTimeline; }
			set
			{
				mTimeline = value;
				mIsPlaying = false;
				mCount = 0f;
				mAppliedFrame = -1;
				mLabelDic.Clear();
				if (mTimeline != null) {
					foreach (var pair in mTimeline.Labels) {
						// Each label keeps its frame and its time in seconds; at 30 fps, frame 45
						// gets 1.5 s.
						mLabelDic[pair.Key] = new Label(pair.Value, pair.Value * FrameSec);
					}
				}
			}
		}

		/// <summary>ラベル名からラベル</summary>
		public Dictionary<string, Label> LabelDic
		{
			get { return mLabelDic; }
		}

		/// <summary>1 フレームの秒数</summary>
		public float FrameSec
		{
			get { return 1f / FRAME_RATE; }
		}

		/// <summary>再生位置 (秒)</summary>
		public float AnimCount
		{
			get { return mCount * FrameSec; }
			set { mCount = value / FrameSec; }
		}

		/// <summary>再生中か (ループ再生中も含む)</summary>
		public bool IsPlaying
		{
			get { return mIsPlaying; }
		}

		/// <summary>
		/// ラベル go の区間を再生し、終わったらラベル stop のフレームで止める
		/// (go がない場合は stop で止める。stop が null かない場合は go の区間の最後で止める)
		/// </summary>
		public void GoStop(string go, string stop)
		{
			if (mTimeline == null) {
				return;
			}

			int goFrame = mTimeline.GetLabelFrame(go);
			int stopFrame = stop == null ? -1 : mTimeline.GetLabelFrame(stop);
			// A missing go label falls back to jumping straight to the stop label; with neither
			// label found, nothing changes.
			if (goFrame < 0) {
				if (stopFrame >= 0) {
					GotoAndStop(stopFrame);
				}
				return;
			}

			mFrom = goFrame;
			// The range ends where the timeline reports the go label's segment ends. mStopFrame
			// stays -1 when stop is null or not found, so Update then rests on mTo.
			mTo = mTimeline.GetSegmentEnd(goFrame);
			mStopFrame = stopFrame;
			mIsLoop = false;
			mCount = goFrame;
			mIsPlaying = true;
		}

		/// <summary>
		/// フレーム from から to まで再生して to で止める
		/// </summary>
		public void GoStop(int from, int to)
		{
			if (mTimeline == null) {
				return;
			}

			// The upper bound is kept at least 0, so an empty timeline clamps to frame 0. Because
			// to is clamped no lower than from, a reversed range collapses to one frame: with 60
			// frames, GoStop(70, 5) plays just frame 59.
			mFrom = Mathf.Clamp(from, 0, Mathf.Max(0, mTimeline.frameCount - 1));
			mTo = Mathf.Clamp(to, mFrom, Mathf.Max(0, mTimeline.frameCount - 1));
			mStopFrame = mTo;
			mIsLoop = false;
			mCount = mFrom;
			mIsPlaying = true;
		}

		/// <summary>
		/// ラベル start から end まで (end が null かない場合は start の区間) をループ再生する
		/// </summary>
		public void Loop(string start, string end)
		{
			if (mTimeline == null) {
				return;
			}

			int from = mTimeline.GetLabelFrame(start);
			if (from < 0) {
				return;
			}
			int to = end == null ? -1 : mTimeline.GetLabelFrame(end);
			// An end label that is missing (-1) or lies before start is replaced by the end of
			// start's segment.
			if (to < from) {
				to = mTimeline.GetSegmentEnd(from);
			}
			Loop(from, to);
		}

		/// <summary>
		/// フレーム from から to までをループ再生する (同じフレームならそのフレームに留まる)
		/// </summary>
		public void Loop(int from, int to)
		{
			if (mTimeline == null) {
				return;
			}

			mFrom = Mathf.Clamp(from, 0, Mathf.Max(0, mTimeline.frameCount - 1));
			mTo = Mathf.Clamp(to, mFrom, Mathf.Max(0, mTimeline.frameCount - 1));
			mIsLoop = true;
			mCount = mFrom;
			mIsPlaying = true;
		}

		/// <summary>
		/// フレームへ移動して止める
		/// </summary>
		public void GotoAndStop(int frame)
		{
			if (mTimeline == null) {
				return;
			}

			mCount = Mathf.Clamp(frame, 0, Mathf.Max(0, mTimeline.frameCount - 1));
			mIsPlaying = false;
		}

		/// <summary>
		/// 停止 (今のフレームで止まる)
		/// </summary>
		public void Stop()
		{
			mIsPlaying = false;
		}

		/// <summary>
		/// 再生を進める
		/// </summary>
		public void Update(float deltaTime)
		{
			if (!mIsPlaying) {
				return;
			}

			// Converts seconds to frames: at 30 fps, a 1/60 s step adds 0.5 frames.
			mCount += deltaTime * FRAME_RATE;
			if (mIsLoop) {
				// Wraps by whole range lengths so the counter stays in [mFrom, mTo + 1). For
				// example, range 10..14 has length 5, so 15.2 becomes 10.2. A long step may wrap
				// several times, and with from equal to to the counter stays within that one
				// frame.
				float length = mTo - mFrom + 1;
				while (mCount >= mTo + 1) {
					mCount -= length;
				}
			} else if (mCount >= mTo) {
				// A non-looping range ends once the counter reaches mTo, snapping to the stop
				// frame if there is one.
				mCount = mStopFrame >= 0 ? mStopFrame : mTo;
				mIsPlaying = false;
			}
		}

		/// <summary>
		/// 今のフレームの値をビューへ書き込む (前回書き込んだフレームと同じなら何もしない)
		/// </summary>
		public void Apply(ViewBase view)
		{
			if (mTimeline == null) {
				return;
			}

			// Truncation picks the whole frame, so values change only on frame boundaries and
			// repeated calls within one frame write nothing.
			int frame = (int)mCount;
			if (frame == mAppliedFrame) {
				return;
			}
			mAppliedFrame = frame;

			var data = view.TransformData;
			float v;
			Vector2 move = data.Move;
			// Each channel the timeline has a value for at this frame overwrites only its own
			// field; the others keep the view's current values.
			if (mTimeline.Evaluate("mx", frame, out v)) {
				move.x = v;
			}
			if (mTimeline.Evaluate("my", frame, out v)) {
				move.y = v;
			}
			data.Move = move;
			if (mTimeline.Evaluate("sx", frame, out v)) {
				data.ScaleX = v;
			}
			if (mTimeline.Evaluate("sy", frame, out v)) {
				data.ScaleY = v;
			}
			if (mTimeline.Evaluate("r", frame, out v)) {
				data.Rot = v;
			}
			Color col = data.Col;
			if (mTimeline.Evaluate("cr", frame, out v)) {
				col.r = v;
			}
			if (mTimeline.Evaluate("cg", frame, out v)) {
				col.g = v;
			}
			if (mTimeline.Evaluate("cb", frame, out v)) {
				col.b = v;
			}
			if (mTimeline.Evaluate("ca", frame, out v)) {
				col.a = v;
			}
			data.Col = col;
			if (mTimeline.Evaluate("v", frame, out v)) {
				// Visibility goes through ViewBase.enabled, which also sets the uGUI object's
				// active state when one exists.
				view.enabled = v > 0.5f;
			}
		}
	}
}
