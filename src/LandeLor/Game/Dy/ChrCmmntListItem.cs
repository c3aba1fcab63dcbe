/*
 * Wraps a ComFriendItem prefab so it can sit in a cheer-comment friend list. Co_Restart loads the
 * prefab, switches it to the CheerComment use type, routes its cheer and apply clicks out through
 * onClickCheer and onClickApply, and parents it under m_attachFriendItem; Co_Clear frees it again.
 * Both bracket their work with AddRefreshCount and SubRefreshCount. userData and UpdateDisplay
 * pass through to the loaded item and do nothing, or return null, while none is loaded.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Game.Menu;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ChrCmmnt.
	/// キャラ挨拶の、お気に入り / フレンド / ゲスト リスト用の項目
	/// </summary>
	public class ChrCmmntListItem : UIObject
	{
#pragma warning disable 649
		//--------------------------------
		// Inspector
		//--------------------------------

		[SerializeField]
		private RectTransform m_attachFriendItem;
#pragma warning restore 649

		//--------------------------------
		//  プロパティ
		//--------------------------------

		private ComFriendItem m_friendItem;

		//--------------------------------
		//  ベース
		//--------------------------------

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			// 呼び出し順がおかしいとき用に
			base.InitializeFromLayout(layout, uvMan);

			// Binds the animation root that SetAppeared later drives, and starts it in the go_in
			// state.
			m_animInOutAbs = layout.FindViewByExId("root_menu_comment_select_common_friend_sel") as AbsoluteLayout;
			m_animInOutAbs.StartSiblingAnimGoStop("go_in", "go_in");

			return true;
		}

		//--------------------------------
		// 
		//--------------------------------
		public System.Action<int, string> onClickCheer { get; set; }
		public System.Action<int, string> onClickApply { get; set; }

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();	// Lock

			yield return StartCoroutine(Co_SeupFriendItem());

			SubRefreshCount();	// Unlock
		}

		/// <summary>
		/// 表示をクリア
		/// </summary>
		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();  // Lock

			if (null != m_friendItem)
			{
				// UI Asset 解放
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnFriendItem, m_friendItem.gameObject));
				// Clearing the reference makes userData and UpdateDisplay no-ops and lets a
				// repeated Co_Clear skip the free.
				m_friendItem = null;
			}

			SubRefreshCount();  // Unlock

			yield break;
		}

		private IEnumerator Co_SeupFriendItem()
		{
			// Without an attach point nothing is loaded, so m_friendItem stays null and every
			// pass-through member stays inert.
			if (null != m_attachFriendItem)
			{
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnFriendItem, delegate (GameObject loadObj)
				{
					m_friendItem = loadObj.GetComponent<ComFriendItem>();
				}, true));

				// These lines rely on the load callback having set m_friendItem by the time the
				// load coroutine finishes.
				m_friendItem.useType = ComFriendItem.UseType.CheerComment;
				m_friendItem.onClickCheer = OnClick_Cheer;
				m_friendItem.onClickApply = OnClick_Apply;

				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachFriendItem) as AbsoluteLayout;
				DyUtility.SetParent(m_attachFriendItem.transform, attachAbs, m_friendItem.transform, false);
			}
		}
		//--------------------------------
		// 表示
		//--------------------------------

		#region Set Static Params
		/// <summary>
		/// フレンドデータ
		/// </summary>
		public LandeLor.Game.Common.OtherUserData userData
		{
			get
			{
				if (null != m_friendItem)
				{
					return m_friendItem.userData;
				}
				return null;
			}
			set
			{
				if (null != m_friendItem)
				{
					// A value set before Co_Restart finishes is dropped, so userData has to be
					// assigned after loading.
					m_friendItem.userData = value;
				}
			}
		}
		#endregion Set Static Params

		/// <summary>
		/// 表示状態を更新する
		/// </summary>
		public void UpdateDisplay()
		{
			if (null != m_friendItem)
			{
				m_friendItem.UpdateDisplay();
			}
		}
		/// <summary>
		/// 出現状態
		/// </summary>
		public void SetAppeared(bool isAppeared)
		{
			if (m_animInOutAbs != null)
			{
				// Chooses between the st_in and st_wait animation states; nothing happens before
				// InitializeFromLayout has bound the root.
				if (isAppeared)
					m_animInOutAbs.StartSiblingAnimGoStop("st_in", "st_in");
				else
					m_animInOutAbs.StartSiblingAnimGoStop("st_wait", "st_wait");
			}
		}

		//--------------------------------
		// 操作
		//--------------------------------

		/// <summary>
		/// ユーザー指定
		/// </summary>
		public void OnClick_Apply(int userID, string nickname)
		{
			if (onClickApply != null) onClickApply(userID, nickname);
		}

		/// <summary>
		/// 挨拶
		/// </summary>
		public void OnClick_Cheer(int userID, string nickname)
		{
			if (onClickCheer != null) onClickCheer(userID, nickname);
		}
	}
}
