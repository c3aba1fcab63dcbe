/*
 * Holds the children of one node in the layout tree and fans lookups, animation control, play
 * checks, ticks and uGUI updates out over them. Methods without a prefix come from ViewBase and
 * act on this node alone. Sibling methods add its direct children, and All methods cover the whole
 * subtree by recursing into each child that is itself an AbsoluteLayout. Every fan-out handles
 * this node first, then the children in the order they were added.
 */
using System.Collections.Generic;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// 子ビューを絶対位置で並べるビュー (レイアウトの木の節)
	/// アニメーション操作は 3 通り: 自分だけ (StartAnim*)、自分と直下の子 (StartSiblingAnim*)、
	/// 自分と子孫すべて (StartAllAnim*)。
	/// </summary>
	public class AbsoluteLayout : ViewBase
	{
		/// <summary>
		/// Insertion order sets search precedence and the order of every fan-out; only AddView adds
		/// entries.
		/// </summary>
		private readonly List<ViewBase> mViews = new List<ViewBase>();

		/// <summary>子ビューの数</summary>
		public int viewCount
		{
			get { return mViews.Count; }
		}

		/// <summary>子ビュー</summary>
		public ViewBase this[int index]
		{
			get { return mViews[index]; }
		}

		/// <summary>
		/// 子ビューの追加
		/// </summary>
		public void AddView(ViewBase view)
		{
			// The back-link is set before listing; a view added twice appears twice and is ticked
			// twice.
			view.Parent = this;
			mViews.Add(view);
		}

		/// <summary>
		/// ID で自分と子孫からビューを探す (深さ優先、ない場合は null)
		/// </summary>
		public ViewBase FindViewById(string id)
		{
			// Pre-order, depth first: a child layout is searched completely before the next
			// sibling, so with duplicate ids the first one met wins. Example: root holds abs A
			// containing id x, then img x; the one inside A is returned.
			if (Id == id) {
				return this;
			}
			foreach (var view in mViews) {
				var layout = view as AbsoluteLayout;
				if (layout != null) {
					var found = layout.FindViewById(id);
					if (found != null) {
						return found;
					}
				} else if (view.Id == id) {
					return view;
				}
			}
			return null;
		}

		/// <summary>
		/// 拡張 ID で自分と子孫からビューを探す (深さ優先、ない場合は null)
		/// </summary>
		public ViewBase FindViewByExId(string exId)
		{
			// ExId equals Id unless the layout line set exid, so the two searches can hit
			// different views.
			if (ExId == exId) {
				return this;
			}
			foreach (var view in mViews) {
				var layout = view as AbsoluteLayout;
				if (layout != null) {
					var found = layout.FindViewByExId(exId);
					if (found != null) {
						return found;
					}
				} else if (view.ExId == exId) {
					return view;
				}
			}
			return null;
		}

		//------------------------------------------------------------------
		// 自分と直下の子
		//------------------------------------------------------------------

		public void StartSiblingAnimGoStop(string go, string stop = null)
		{
			// One level only: grandchildren inside a child layout are not started.
			StartAnimGoStop(go, stop);
			foreach (var view in mViews) {
				view.StartAnimGoStop(go, stop);
			}
		}

		public void StartSiblingAnimGoStop(int start, int stop)
		{
			StartAnimGoStop(start, stop);
			foreach (var view in mViews) {
				view.StartAnimGoStop(start, stop);
			}
		}

		public void StartSiblingAnimIn()
		{
			StartSiblingAnimGoStop(ANIMLABEL_IN_START, ANIMLABEL_IN_END);
		}

		public void StartSiblingAnimOut()
		{
			StartSiblingAnimGoStop(ANIMLABEL_OUT_START, ANIMLABEL_OUT_END);
		}

		public void StartSiblingAnimDefault()
		{
			StartSiblingAnimGoStop(ANIMLABEL_DEFAULT, ANIMLABEL_DEFAULT);
		}

		public void StartSiblingAnimLoop(string start, string end = null)
		{
			StartAnimLoop(start, end);
			foreach (var view in mViews) {
				view.StartAnimLoop(start, end);
			}
		}

		public void StartSiblingAnimLoop(int start, int end)
		{
			StartAnimLoop(start, end);
			foreach (var view in mViews) {
				view.StartAnimLoop(start, end);
			}
		}

		/// <summary>
		/// 自分と直下の子のアニメーションの速さの倍率
		/// </summary>
		public void SetSiblingAnimTimeScale(float scale)
		{
			// Deeper descendants keep their own TimeScale.
			TimeScale = scale;
			foreach (var view in mViews) {
				view.TimeScale = scale;
			}
		}

		/// <summary>
		/// 自分か直下の子が再生中か
		/// </summary>
		public bool IsPlayingSibling()
		{
			if (IsPlaying()) {
				return true;
			}
			foreach (var view in mViews) {
				if (view.IsPlaying()) {
					return true;
				}
			}
			return false;
		}

		//------------------------------------------------------------------
		// 自分と子孫すべて
		//------------------------------------------------------------------

		public void StartAllAnimGoStop(string go, string stop = null)
		{
			// A child layout starts itself inside its recursive call, so each view in the subtree
			// is started once.
			StartAnimGoStop(go, stop);
			foreach (var view in mViews) {
				var layout = view as AbsoluteLayout;
				if (layout != null) {
					layout.StartAllAnimGoStop(go, stop);
				} else {
					view.StartAnimGoStop(go, stop);
				}
			}
		}

		public void StartAllAnimGoStop(int start, int stop)
		{
			StartAnimGoStop(start, stop);
			foreach (var view in mViews) {
				var layout = view as AbsoluteLayout;
				if (layout != null) {
					layout.StartAllAnimGoStop(start, stop);
				} else {
					view.StartAnimGoStop(start, stop);
				}
			}
		}

		public void StartAllAnimIn()
		{
			StartAllAnimGoStop(ANIMLABEL_IN_START, ANIMLABEL_IN_END);
		}

		public void StartAllAnimOut()
		{
			StartAllAnimGoStop(ANIMLABEL_OUT_START, ANIMLABEL_OUT_END);
		}

		public void StartAllAnimDefault()
		{
			StartAllAnimGoStop(ANIMLABEL_DEFAULT, ANIMLABEL_DEFAULT);
		}

		public void StartAllAnimLoop(string start, string end = null)
		{
			StartAnimLoop(start, end);
			foreach (var view in mViews) {
				var layout = view as AbsoluteLayout;
				if (layout != null) {
					layout.StartAllAnimLoop(start, end);
				} else {
					view.StartAnimLoop(start, end);
				}
			}
		}

		public void StopAllAnim()
		{
			StopAnim();
			foreach (var view in mViews) {
				var layout = view as AbsoluteLayout;
				if (layout != null) {
					layout.StopAllAnim();
				} else {
					view.StopAnim();
				}
			}
		}

		/// <summary>
		/// 自分か子孫が再生中か
		/// </summary>
		public bool IsPlayingAll()
		{
			if (IsPlaying()) {
				return true;
			}
			foreach (var view in mViews) {
				var layout = view as AbsoluteLayout;
				// Returns at the first playing view, checking each child's whole subtree before
				// the next child.
				if (layout != null ? layout.IsPlayingAll() : view.IsPlaying()) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 自分と子孫の uGUI 上の実体へ今の値を反映 (色のアルファは親から掛かる)
		/// </summary>
		internal override void ApplyToUGUI()
		{
			// This node is applied before its children, and each child layout recurses through
			// this override.
			base.ApplyToUGUI();
			foreach (var view in mViews) {
				view.ApplyToUGUI();
			}
		}

		internal override void Tick(float deltaTime)
		{
			// The whole subtree advances by the same deltaTime; Layout.Update calls this on the
			// root.
			base.Tick(deltaTime);
			foreach (var view in mViews) {
				view.Tick(deltaTime);
			}
		}
	}
}
