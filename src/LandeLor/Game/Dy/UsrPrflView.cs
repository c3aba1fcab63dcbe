/*
 * Shows the user profile screen as a UIObject. Co_Restart loads one basic list item prefab into
 * the scroll support, places it and wires its click callbacks to this view's callback properties.
 * Co_Clear frees that item. Show and hide run the item's appear and leave transitions and wait for
 * them to end. Refresh, show and hide use m_basicItem directly, so they depend on Co_Restart
 * having loaded it.
 */
namespace LandeLor.Game.Dy
{
	public class UsrPrflView : UIObject
	{
		[UnityEngine.SerializeField]
		private LanbeTix.Gfx.LayoutUGUIScrollSupport m_scrollSP;

		private UsrPrflBasicListItem m_basicItem;

		private bool m_isRefresh;

		public System.Action onClickEditName
		{
			get;
			set;
		}

		public System.Action onClickEditComment
		{
			get;
			set;
		}

		public System.Action onClickRecord
		{
			get;
			set;
		}

		public System.Action onClickTitle
		{
			get;
			set;
		}

		public System.Action onClickClass
		{
			get;
			set;
		}

		/// <summary>
		/// Base setup runs first; the profile back view then becomes the inherited in/out animation
		/// target.
		/// </summary>
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = (layout.FindViewByExId("root_1_menu_profile_user_back") as LanbeTix.Gfx.AbsoluteLayout);
			return true;
		}

		/// <summary>
		/// Only resets the scroll area to zero content; the item is not loaded here.
		/// </summary>
		protected override System.Collections.IEnumerator Co_Setup(UnityEngine.GameObject src)
		{
			m_scrollSP.Initialize();
			UnityEngine.Vector2 contentSize = UnityEngine.Vector2.zero;
			UnityEngine.Vector2 offset = UnityEngine.Vector2.zero;
			m_scrollSP.ContentSize = contentSize;
			yield break;
		}

		/// <summary>
		/// The refresh counter brackets the load and layout. The item is placed at offset zero, and
		/// the content width comes from its size.
		/// </summary>
		public override System.Collections.IEnumerator Co_Restart()
		{
			AddRefreshCount();
			m_scrollSP.Initialize();
			yield return base.StartCoroutine(Co_SetupBasic());
			UnityEngine.Vector2 contentSize = UnityEngine.Vector2.zero;
			UnityEngine.Vector2 offset = UnityEngine.Vector2.zero;
			AddScroll(m_basicItem, ref offset, ref contentSize);
			m_scrollSP.ContentSize = contentSize;
			SubRefreshCount();
		}

		/// <summary>
		/// Does nothing but adjust the counter when no item was loaded; otherwise frees the prefab
		/// and drops the reference so a later restart can load it again.
		/// </summary>
		public override System.Collections.IEnumerator Co_Clear()
		{
			AddRefreshCount();
			if (m_basicItem != null)
			{
				yield return base.StartCoroutine(Co_FreePrefab(LandeLor.Game.Common.UIAssetManager.Type.UsrPrflBasicListItem, m_basicItem.gameObject));
				m_basicItem = null;
			}
			SubRefreshCount();
		}

		/// <summary>
		/// The load callback stores the component, and the callbacks are wired after the load
		/// completes.
		/// </summary>
		private System.Collections.IEnumerator Co_SetupBasic()
		{
			System.Action<UnityEngine.GameObject> onLoad = delegate(UnityEngine.GameObject loadObj)
			{
				m_basicItem = loadObj.GetComponent<UsrPrflBasicListItem>();
			};
			yield return base.StartCoroutine(Co_LoadUIObjectPref(LandeLor.Game.Common.UIAssetManager.Type.UsrPrflBasicListItem, onLoad, true));
			m_basicItem.onClickEditName = OnClick_EditName;
			m_basicItem.onClickEditComment = OnClick_EditComment;
			m_basicItem.onClickRecord = OnClick_Record;
			m_basicItem.onClickTitle = OnClick_Title;
			m_basicItem.onClickClass = OnClick_Class;
		}

		/// <summary>
		/// Places the view with its centre at offset plus half its size, moves offset down by its
		/// height and widens contentSize.x to the widest view; contentSize.y is not changed. With
		/// offset (0,0) and size (600,300), the view is placed at (300,150), offset.y becomes 300
		/// and the width 600.
		/// </summary>
		public void AddScroll(UIObject obj, ref UnityEngine.Vector2 offset, ref UnityEngine.Vector2 contentSize)
		{
			m_scrollSP.AddView(obj.gameObject, offset.x + obj.size.x * 0.5f, offset.y + obj.size.y * 0.5f);
			offset.y += obj.size.y;
			if (contentSize.x < obj.size.x)
			{
				contentSize.x = obj.size.x;
			}
		}

		public bool isRefresh
		{
			get
			{
				return m_isRefresh;
			}
		}

		public void Refresh()
		{
			StartCoroutine(Co_Refresh());
		}

		/// <summary>
		/// Has no yield before finishing, so Unity runs it completely inside StartCoroutine and
		/// isRefresh is true only while UpdateDisp runs.
		/// </summary>
		private System.Collections.IEnumerator Co_Refresh()
		{
			m_isRefresh = true;
			m_basicItem.UpdateDisp();
			m_isRefresh = false;
			yield break;
		}

		/// <summary>
		/// Checks the item's transition flag once per frame and releases the transition count only
		/// after it clears.
		/// </summary>
		protected override System.Collections.IEnumerator Co_AppearSub()
		{
			AddTransitionCount();
			m_basicItem.AppearMain();
			while (m_basicItem.isPlayTransition)
			{
				yield return null;
			}
			SubTransitionCount();
		}

		protected override System.Collections.IEnumerator Co_LeaveSub()
		{
			AddTransitionCount();
			m_basicItem.LeaveMain();
			while (m_basicItem.isPlayTransition)
			{
				yield return null;
			}
			SubTransitionCount();
		}

		protected override System.Collections.IEnumerator Co_Show()
		{
			yield return base.StartCoroutine(Co_AppearSub());
		}

		protected override System.Collections.IEnumerator Co_Hide()
		{
			yield return base.StartCoroutine(Co_LeaveSub());
		}

		/// <summary>
		/// Each handler forwards the item's click to the matching callback, and nothing happens
		/// when that callback is unset.
		/// </summary>
		public void OnClick_EditName()
		{
			if (onClickEditName != null)
			{
				onClickEditName();
			}
		}

		public void OnClick_EditComment()
		{
			if (onClickEditComment != null)
			{
				onClickEditComment();
			}
		}

		public void OnClick_Record()
		{
			if (onClickRecord != null)
			{
				onClickRecord();
			}
		}

		public void OnClick_Title()
		{
			if (onClickTitle != null)
			{
				onClickTitle();
			}
		}

		public void OnClick_Class()
		{
			if (onClickClass != null)
			{
				onClickClass();
			}
		}
	}
}
