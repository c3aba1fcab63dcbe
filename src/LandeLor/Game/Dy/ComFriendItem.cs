/*
 * Shows one other user's nickname, level, comment and last login, plus a small character card and
 * a row of button parts whose visibility depends on useType. Co_Restart loads the card into the
 * attach frame the first time, clears the selection and calls UpdateDisplay; Co_Clear frees the
 * card and drops userData, so one instance can be refilled and reused. UpdateDisplay passes
 * userData and eventID on to the card, enables one of the two view roots according to viewType,
 * and shows each button part only when IsVisibleButton allows it. Presses arrive through the
 * OnClick_ methods, which pass the user ID, and except for Select the nickname, to whichever
 * callback the owner has set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 共通フレンドアイテム。フレンド (他ユーザー) 1人の情報と、用途に応じたボタンを表示する。
	/// </summary>
	/// <remarks>
	/// フレンドリスト・パートナー選択・応援コメント・リザルトの申請ポップアップなどに貼り付けて使う。
	/// ボタンは ComFriendBtnParts が種類に応じて OnClick_XXX を呼ぶ。
	/// </remarks>
	public class ComFriendItem : UIObject
	{
		#region Enum

		/// <summary>
		/// 使用用途
		/// </summary>
		public enum UseType
		{
			/// <summary>
			/// Each use type picks which button parts IsVisibleButton shows; CheerComment also
			/// makes UpdateDisplay show the user's cheer comment instead of the profile comment.
			/// </summary>
			FriendList,			// フレンドリスト
			ApplyingList,		// 申請中リスト
			ApproveWaitingList,	// 承認待ちリスト
			SearchList,			// 検索結果リスト
			CheerComment,		// 応援コメント
			ResultApply,		// リザルトのフレンド申請
			PartnerList,		// パートナー選択リスト
		}

		/// <summary>
		/// 表示用途
		/// </summary>
		public enum ViewType
		{
			/// <summary>
			/// UpdateDisplay enables the view root matching this value and disables the other one.
			/// </summary>
			Comment,			// コメント表示
			Parameter,			// パラメーター表示
		}

		#endregion

		#region Field & Property

		/// <summary>
		/// キャラアイテムのアタッチ枠
		/// </summary>
		[SerializeField] private RectTransform m_attachCharaItem = null;

		/// <summary>
		/// ニックネーム
		/// </summary>
		[SerializeField] private Text m_uiNickname = null;

		/// <summary>
		/// ユーザーレベル
		/// </summary>
		[SerializeField] private ManualNumberDigit m_uiUserLv = null;

		/// <summary>
		/// コメント
		/// </summary>
		[SerializeField] private Text m_uiComment = null;

		/// <summary>
		/// 最終ログイン
		/// </summary>
		[SerializeField] private Text m_uiLastLogin = null;

		/// <summary>
		/// コメント表示のルート
		/// </summary>
		[SerializeField] private RectTransform m_rootComment = null;

		/// <summary>
		/// パラメーター表示のルート
		/// </summary>
		[SerializeField] private RectTransform m_rootParameter = null;

		/// <summary>
		/// ボタン
		/// </summary>
		[SerializeField] private List<ComFriendBtnParts> m_btnParts = new List<ComFriendBtnParts>();

		/// <summary>
		/// The card is loaded only while this is null and is freed in Co_Clear, so repeated
		/// restarts reuse the same card.
		/// </summary>
		private CmnCharaListItem m_charaItem = null;
		private ViewBase m_commentView = null;
		private ViewBase m_parameterView = null;
		/// <summary>
		/// Kept so that UpdateDisplay can apply the Select button state again after it recomputes
		/// button visibility.
		/// </summary>
		private bool m_isSelect = false;

		/// <summary>
		/// 使用用途
		/// </summary>
		public UseType useType { get; set; }

		/// <summary>
		/// 表示用途
		/// </summary>
		public ViewType viewType { get; set; }

		/// <summary>
		/// イベントID (イベントのパートナー選択などで指定)
		/// </summary>
		public int eventID { get; set; }

		/// <summary>
		/// 表示するユーザー
		/// </summary>
		public OtherUserData userData { get; set; }

		/// <summary>
		/// ユーザーID
		/// </summary>
		public int userID
		{
			// -1 when no user is set, and that is the value the callbacks receive if a button is
			// pressed on an empty item.
			get { return (userData != null) ? userData.userID : -1; }
		}

		/// <summary>
		/// ニックネーム
		/// </summary>
		public string nickname
		{
			get { return (userData != null) ? userData.nickname : string.Empty; }
		}

		// ボタン押下
		public Action<int> onClickSelect { get; set; }
		/// <summary>
		/// Every callback is null-checked before it is invoked, so an owner only sets the ones its
		/// use type needs.
		/// </summary>
		public Action<int, string> onClickApply { get; set; }
		public Action<int, string> onClickApprove { get; set; }
		public Action<int, string> onClickRefuse { get; set; }
		public Action<int, string> onClickDrop { get; set; }
		public Action<int, string> onClickCheer { get; set; }
		public Action<int, string> onClickDelete { get; set; }
		public Action<int, string> onClickTeam { get; set; }

		#endregion

		#region Implement_UIObject

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			if (m_rootComment != null)
			{
				// Views are looked up once here; after that UpdateDisplay only switches them on or
				// off.
				m_commentView = layoutRuntime.FindViewBase(m_rootComment);
			}
			if (m_rootParameter != null)
			{
				m_parameterView = layoutRuntime.FindViewBase(m_rootParameter);
			}

			return true;
		}

		public override IEnumerator Co_Restart()
		{
			AddRefreshCount();

			if (m_attachCharaItem != null && m_charaItem == null)
			{
				// The lambda assigns m_charaItem before the coroutine finishes, which the next
				// lines depend on when they dereference it.
				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnCharaListItemS, (loadObj) =>
				{
					m_charaItem = loadObj.GetComponent<CmnCharaListItem>();
				}, true));

				// Touch on the card itself is turned off; only this item's button parts take
				// input.
				m_charaItem.useType = CmnCharaListItem.UseType.Friend;
				m_charaItem.SetEnableTouch(false);

				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachCharaItem) as AbsoluteLayout;
				DyUtility.SetParent(m_attachCharaItem.transform, attachAbs, m_charaItem.transform, false);
			}

			// Every restart starts unselected, so a reused item does not keep an earlier
			// selection.
			m_isSelect = false;
			UpdateDisplay();

			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_charaItem != null)
			{
				// Freed under the same asset type it was loaded with.
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnCharaListItemS, m_charaItem.gameObject));
				m_charaItem = null;
			}
			// With userData cleared, userID reads -1 and nickname reads empty until a new user is
			// assigned.
			userData = null;

			SubRefreshCount();
		}

		#endregion

		#region Methods

		/// <summary>
		/// 用途ごとに出すボタンか
		/// </summary>
		private bool IsVisibleButton(ComFriendBtnParts.PartsType _type)
		{
			// Example: FriendList shows only Drop and Team, ApplyingList only Delete; a use type
			// not listed here shows no buttons.
			switch (useType)
			{
				case UseType.FriendList:
					return _type == ComFriendBtnParts.PartsType.Drop || _type == ComFriendBtnParts.PartsType.Team;
				case UseType.ApplyingList:
					return _type == ComFriendBtnParts.PartsType.Delete;
				case UseType.ApproveWaitingList:
					return _type == ComFriendBtnParts.PartsType.Approve || _type == ComFriendBtnParts.PartsType.Refuse;
				case UseType.SearchList:
				case UseType.ResultApply:
					return _type == ComFriendBtnParts.PartsType.Apply;
				// Cheer is always shown here, while Apply appears only when userData exists and
				// isFriend is false.
				case UseType.CheerComment:
					// フレンドでなければ申請もできる
					return _type == ComFriendBtnParts.PartsType.Cheer
						|| (_type == ComFriendBtnParts.PartsType.Apply && userData != null && userData.isFriend == false);
				case UseType.PartnerList:
					return _type == ComFriendBtnParts.PartsType.Select;
			}
			return false;
		}

		/// <summary>
		/// 表示更新
		/// </summary>
		public void UpdateDisplay()
		{
			if (m_uiNickname != null)
			{
				m_uiNickname.text = nickname;
			}

			if (m_uiUserLv != null)
			{
				// A missing user shows level 0.
				m_uiUserLv.SetNumber((userData != null) ? userData.userLv : 0, false);
			}

			if (m_uiComment != null)
			{
				string comment = string.Empty;
				if (userData != null)
				{
					comment = (useType == UseType.CheerComment) ? userData.cheerComment : userData.comment;
				}
				m_uiComment.text = comment;
			}

			if (m_uiLastLogin != null)
			{
				// Only a positive timestamp gets an "ago" text; zero or a missing user leaves the
				// field empty.
				m_uiLastLogin.text = (userData != null && 0 < userData.latestLoginDate) ? DyUtility.GetAgoTimeText(userData.latestLoginDate) : string.Empty;
			}

			if (m_commentView != null)
			{
				m_commentView.enabled = (viewType == ViewType.Comment);
			}
			if (m_parameterView != null)
			{
				m_parameterView.enabled = (viewType == ViewType.Parameter);
			}

			if (m_charaItem != null)
			{
				m_charaItem.userData = userData;
				m_charaItem.eventID = eventID;
				m_charaItem.UpdateDisplay();
			}

			// Visibility is recomputed on every call, so changing useType takes effect at the next
			// UpdateDisplay.
			for (int i = 0; i < m_btnParts.Count; i++)
			{
				m_btnParts[i].SetVisible(IsVisibleButton(m_btnParts[i].partsType));
			}
			// Re-applies the stored selection after visibility has been reset.
			SetSelect(m_isSelect);
		}

		/// <summary>
		/// 操作できるかどうか
		/// </summary>
		public void SetEnableTouch(bool _isEnable)
		{
			for (int i = 0; i < m_btnParts.Count; i++)
			{
				m_btnParts[i].SetEnableTouch(_isEnable);
			}
		}

		/// <summary>
		/// 選択状態
		/// </summary>
		public void SetSelect(bool _isSelect)
		{
			// Only parts of type Select react: Select() when selected, ForceOffIdle() when not;
			// other parts are left unchanged.
			m_isSelect = _isSelect;
			for (int i = 0; i < m_btnParts.Count; i++)
			{
				if (m_btnParts[i].partsType != ComFriendBtnParts.PartsType.Select)
				{
					continue;
				}
				if (_isSelect)
				{
					m_btnParts[i].Select();
				}
				else
				{
					m_btnParts[i].ForceOffIdle();
				}
			}
		}

		#endregion

		#region CallBackFunctions

		/// <summary>
		/// Select passes only the user ID; the other handlers also pass the nickname.
		/// </summary>
		public void OnClick_Select()
		{
			if (onClickSelect != null)
			{
				onClickSelect(userID);
			}
		}

		public void OnClick_Apply()
		{
			if (onClickApply != null)
			{
				onClickApply(userID, nickname);
			}
		}

		public void OnClick_Approve()
		{
			if (onClickApprove != null)
			{
				onClickApprove(userID, nickname);
			}
		}

		public void OnClick_Refuse()
		{
			if (onClickRefuse != null)
			{
				onClickRefuse(userID, nickname);
			}
		}

		public void OnClick_Drop()
		{
			if (onClickDrop != null)
			{
				onClickDrop(userID, nickname);
			}
		}

		public void OnClick_Cheer()
		{
			if (onClickCheer != null)
			{
				onClickCheer(userID, nickname);
			}
		}

		public void OnClick_Delete()
		{
			if (onClickDelete != null)
			{
				onClickDelete(userID, nickname);
			}
		}

		public void OnClick_Team()
		{
			if (onClickTeam != null)
			{
				onClickTeam(userID, nickname);
			}
		}

		#endregion
	}
}
