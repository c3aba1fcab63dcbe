/*
 * Shows a Layout through uGUI objects and animates it every frame. Start loads the layout from the
 * serialized assets unless one was already assigned. Build then maps each view to a RectTransform
 * named after its id under its parent view's object, adds RawImageEx or Text where needed, and
 * calls InitializeFromLayout on the ILayoutUGUIPaste components below before IsReady turns true.
 * After that, Update ticks the animations and LateUpdate writes view values to uGUI while IsReady
 * and IsUpdate both hold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LanbeTix.Gfx
{
	/// <summary>
	/// レイアウトを uGUI で表示するコンポーネント
	/// Start で (コードから Layout が渡されていなければ) シリアライズされたレイアウト・アニメ・UV リストの
	/// データからレイアウトを作り、ビューごとの uGUI オブジェクトを探すか作って対応付け、
	/// 配下の ILayoutUGUIPaste に InitializeFromLayout を呼んでから IsReady になる。
	/// 以後は毎フレーム (IsUpdate の間) アニメーションを進めてビューの値を uGUI へ反映する。
	/// ビューの uGUI オブジェクトは親ビューのオブジェクトの子で、名前はビューの ID。
	/// ルートはこのコンポーネントの GameObject (サブレイアウトのときは子オブジェクト)。
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class LayoutUGUIRuntime : MonoBehaviour
	{
		/// <summary>レイアウトデータ (Layout 参照)</summary>
		[SerializeField]
		private TextAsset m_layoutData;

		/// <summary>アニメデータ (LayoutAnimation 参照)</summary>
		[SerializeField]
		private TextAsset[] m_animData;

		/// <summary>UV リストデータ (TexUVList 参照)</summary>
		[SerializeField]
		private TextAsset[] m_uvListData;

		/// <summary>UV リストの指すテクスチャ (UV リスト名と同じ名前のものを使う)</summary>
		[SerializeField]
		private Texture[] m_textures;

		private Layout m_layout;
		private TexUVListManager m_uvMan;
		private bool m_isReady;
		private bool m_isUpdate = true;
		private bool m_isStarted;
		private Dictionary<RectTransform, ViewBase> m_viewMap;

		/// <summary>レイアウト (設定すると uGUI オブジェクトを作り直す)</summary>
		public Layout Layout
		{
			get { return m_layout; }
			set
			{
				m_layout = value;
				// Before Start the layout is only stored, and Start builds it; afterwards it
				// builds at once. Assigning null leaves IsReady false, which halts Update and
				// LateUpdate.
				m_isReady = false;
				if (m_isStarted && m_layout != null) {
					Build();
				}
			}
		}

		/// <summary>UV リスト</summary>
		public TexUVListManager UvMan
		{
			get { return m_uvMan; }
			set { m_uvMan = value; }
		}

		/// <summary>uGUI オブジェクトの対応付けと InitializeFromLayout が済んだか</summary>
		public bool IsReady
		{
			get { return m_isReady; }
		}

		/// <summary>アニメーションを進めて uGUI へ反映するか</summary>
		public bool IsUpdate
		{
			get { return m_isUpdate; }
			set { m_isUpdate = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		/// <summary>
		/// ビューの uGUI オブジェクト (ない場合は null)
		/// </summary>
		public RectTransform FindRectTransform(ViewBase view)
		{
			if (view == null || view.UguiInfo == null) {
				return null;
			}
			return view.UguiInfo.RectTrans;
		}

		/// <summary>
		/// uGUI オブジェクトのビュー (ない場合は null)
		/// </summary>
		/// <param name="rectTransform">uGUI オブジェクト</param>
		/// <param name="searchParent">ビューでなければ親をたどって探すか</param>
		public ViewBase FindViewBase(RectTransform rectTransform, bool searchParent = true)
		{
			if (m_viewMap == null) {
				return null;
			}
			// Walks upward until a mapped object is found, but never past this component's
			// transform; with searchParent false only the given object is checked.
			for (Transform t = rectTransform; t != null; t = t.parent) {
				var rt = t as RectTransform;
				ViewBase view;
				if (rt != null && m_viewMap.TryGetValue(rt, out view)) {
					return view;
				}
				if (!searchParent || t == transform) {
					break;
				}
			}
			return null;
		}

		/// <summary>
		/// 子オブジェクトのアクティブを一括で切り替える (アクティブにするとき、非表示のビューは非表示のまま)
		/// </summary>
		public void SetActiveChildren(bool active)
		{
			for (int i = 0; i < transform.childCount; ++i) {
				var child = transform.GetChild(i);
				var view = FindViewBase(child as RectTransform, false);
				// A child mapped to a hidden view stays inactive even when active is true; only
				// direct children are touched.
				child.gameObject.SetActive(active && (view == null || view.enabled));
			}
		}

		private void Awake()
		{
			if (m_viewMap != null) {
				// Instantiate の複製: シリアライズされない状態は複製元から引き継がない
				m_layout = null;
				m_uvMan = null;
				m_isReady = false;
				m_isUpdate = true;
				m_isStarted = false;
			}
			m_viewMap = new Dictionary<RectTransform, ViewBase>();
		}

		private void Start()
		{
			m_isStarted = true;
			if (m_layout == null) {
				LoadFromData();
			}
			// A layout assigned through the property before Start is used as it is and skips
			// LoadFromData.
			if (m_layout != null && !m_isReady) {
				Build();
			}
		}

		private void Update()
		{
			if (!m_isReady || !m_isUpdate) {
				return;
			}
			m_layout.Update(Time.deltaTime);
		}

		private void LateUpdate()
		{
			if (!m_isReady || !m_isUpdate || m_layout.Root == null) {
				return;
			}
			m_layout.Root.ApplyToUGUI();
		}

		/// <summary>
		/// シリアライズされたデータからレイアウトと UV リストを作る
		/// </summary>
		private void LoadFromData()
		{
			if (m_layoutData == null) {
				return;
			}

			// A UvMan set from code is kept; the serialized UV lists and textures are then
			// ignored.
			if (m_uvMan == null) {
				m_uvMan = new TexUVListManager();
				if (m_uvListData != null) {
					foreach (var data in m_uvListData) {
						m_uvMan.Add(data.bytes, null);
					}
				}
				if (m_textures != null) {
					foreach (var tex in m_textures) {
						// Textures pair with UV lists by asset name; a texture without a
						// same-named list is skipped.
						var list = tex != null ? m_uvMan.GetTexUVList(tex.name) : null;
						if (list != null) {
							list.texture = tex;
						}
					}
				}
			}

			var layout = new Layout();
			layout.LoadFromBytes(m_layoutData.bytes);
			layout.SettingTexture(m_uvMan);
			// All anim assets feed one LayoutAnimation, so an ExId repeated in a later asset
			// replaces the earlier timeline.
			if (m_animData != null && m_animData.Length > 0) {
				var anim = new LayoutAnimation();
				foreach (var data in m_animData) {
					anim.LoadFromBytes(data.bytes);
				}
				layout.SettingAnimation(anim);
			}
			m_layout = layout;
		}

		/// <summary>
		/// uGUI オブジェクトの対応付けと InitializeFromLayout
		/// </summary>
		private void Build()
		{
			// Objects made for an earlier layout stay under their names and are reused when a new
			// view has the same id.
			m_viewMap.Clear();
			var self = transform as RectTransform;
			if (self == null) {
				self = gameObject.AddComponent<RectTransform>();
			}

			var root = m_layout.Root;
			if (root == null) {
				return;
			}
			// A sub-layout's root gets a child object named after its id; otherwise this object is
			// the root, flagged in ViewUGUIInfo.
			if (m_layout.IsSubLayout) {
				Link(root, FindOrCreateChild(self, root), false);
			} else {
				Link(root, self, true);
			}
			// Written once before the paste components run, so they see objects already holding
			// the views' values.
			root.ApplyToUGUI();

			var pastes = new List<ILayoutUGUIPaste>();
			CollectPastes(transform, pastes);
			foreach (var paste in pastes) {
				paste.InitializeFromLayout(m_layout, m_uvMan);
			}
			m_isReady = true;
		}

		private void Link(ViewBase view, RectTransform rt, bool isRoot)
		{
			view.UguiInfo = new ViewUGUIInfo(rt, isRoot);
			// Two sibling views with the same id find the same child object, so the map keeps only
			// the later view.
			m_viewMap[rt] = view;

			var image = view as ImageView;
			if (image != null && rt.GetComponent<RawImage>() == null) {
				rt.gameObject.AddComponent<RawImageEx>();
			}
			var textView = view as TextView;
			if (textView != null) {
				var text = rt.GetComponent<Text>();
				if (text == null) {
					text = rt.gameObject.AddComponent<Text>();
				}
				if (textView.Text != null) {
					text.text = textView.Text;
				}
				var fontInfo = m_layout.fontInfo;
				if (textView.FontSize > 0) {
					// Scaled by fontInfo.size when set: size=10 with fontInfo.size 2 gives 20; a
					// size of 0 or less keeps the Text's own.
					text.fontSize = textView.FontSize * (fontInfo != null ? fontInfo.size : 1);
				}
				if (fontInfo != null && fontInfo.font != null) {
					text.font = fontInfo.font;
				}
			}

			var layout = view as AbsoluteLayout;
			if (layout != null) {
				for (int i = 0; i < layout.viewCount; ++i) {
					Link(layout[i], FindOrCreateChild(rt, layout[i]), false);
				}
			}
		}

		/// <summary>
		/// ビューの ID と同じ名前の子を探す (ない場合は左上基準で作る)
		/// </summary>
		private static RectTransform FindOrCreateChild(RectTransform parent, ViewBase view)
		{
			for (int i = 0; i < parent.childCount; ++i) {
				var child = parent.GetChild(i) as RectTransform;
				// The first child with a matching name wins, so objects already placed in the
				// scene are used instead of new ones.
				if (child != null && child.gameObject.name == view.Id) {
					return child;
				}
			}

			var go = new GameObject(view.Id, typeof(RectTransform));
			var rt = (RectTransform)go.transform;
			rt.SetParent(parent, false);
			// Created objects are anchored and pivoted at the parent's top-left corner.
			rt.anchorMin = new Vector2(0f, 1f);
			rt.anchorMax = rt.anchorMin;
			rt.pivot = rt.anchorMin;
			return rt;
		}

		/// <summary>
		/// 配下の ILayoutUGUIPaste を集める (別の LayoutUGUIRuntime の配下は除く)
		/// </summary>
		private void CollectPastes(Transform t, List<ILayoutUGUIPaste> result)
		{
			// Pastes under a nested LayoutUGUIRuntime are left to that runtime and its own layout.
			if (t != transform && t.GetComponent<LayoutUGUIRuntime>() != null) {
				return;
			}
			result.AddRange(t.GetComponents<ILayoutUGUIPaste>());
			for (int i = 0; i < t.childCount; ++i) {
				CollectPastes(t.GetChild(i), result);
			}
		}
	}
}
