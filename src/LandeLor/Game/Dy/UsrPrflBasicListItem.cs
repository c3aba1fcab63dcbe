/*
 * Shows the player's own profile block and relays its buttons. UpdateDisp reads the current user
 * from the Database singleton and fills in the level, ID, nickname and comment, the title image
 * and name, and the class image and name. It hides an image whenever its ID is not positive.
 * Button parts listed in m_btnParts call back into the matching OnClick_ method here, which
 * forwards to whichever Action the owner assigned. Co_Clear releases both loaded images.
 */
namespace LandeLor.Game.Dy {
	public class UsrPrflBasicListItem : UIObject {
		//----------------------------
		// シリアライズメンバ
		//----------------------------
		[UnityEngine.SerializeField]
		UnityEngine.UI.Text m_uiLevel;
		[UnityEngine.SerializeField]
		UnityEngine.UI.Text m_uiID;
		[UnityEngine.SerializeField]
		UnityEngine.UI.Text m_uiName;
		[UnityEngine.SerializeField]
		UnityEngine.UI.Text m_uiComment;
		[UnityEngine.SerializeField]
		private LoadImageIcon m_uiTitleImage;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_uiTitleName;
		[UnityEngine.SerializeField]
		private LoadImageIcon m_uiClassImage;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_uiClassName;

		/// <summary>
		/// These are the button parts under this item; UpdateDisp walks them to disable and hide
		/// the ones of type Record.
		/// </summary>
		[UnityEngine.SerializeField]
		System.Collections.Generic.List<UsrPrflBasicListItemBtnParts> m_btnParts;
		//=================================================
		// パブリック
		//=================================================
#region CallBacks
		public System.Action onClickEditName { get; set; }
		/// <summary>
		/// These Actions are assigned by the owner; a null one makes the matching OnClick_ method
		/// do nothing.
		/// </summary>
		public System.Action onClickEditComment { get; set; }
		public System.Action onClickRecord { get; set; }
		public System.Action onClickTitle { get; set; }
		public System.Action onClickClass { get; set; }
#endregion CallBacks
		public override bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			return true;
		}
		public override System.Collections.IEnumerator Co_Clear() {
			AddRefreshCount();
			// 称号画像の解除
			if (m_uiTitleImage != null) {
				m_uiTitleImage.RemoveImage();
			}
			// クラス画像の解除
			if (null != m_uiClassImage) {
				m_uiClassImage.RemoveImage();
			}
			SubRefreshCount();
			yield break;
		}

		//表示内容を更新する
		public void UpdateDisp() {

			LandeLor.Game.Common.UserData data = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.user;

			if (m_uiLevel != null) {
				m_uiLevel.text = data.level.ToString();
			}
			if (m_uiName != null) {
				m_uiName.text = data.nickname;
			}

			if(m_uiComment != null) {
				m_uiComment.text = data.comment;
			}

			if (m_uiID != null) {
				m_uiID.text = data.customerID.ToString();
			}

			// 称号
			if (m_uiTitleImage != null) {
				// An ID of 0 or less removes any image loaded earlier and hides the icon, so a
				// cleared title does not leave the old image showing.
				if (0 < data.titleID) {
					m_uiTitleImage.isVisible = true;
					m_uiTitleImage.SetTitleImage(data.titleID, LandeLor.Game.Common.TextureLoader.PachType.L);
				} else {
					m_uiTitleImage.RemoveImage();
					m_uiTitleImage.isVisible = false;
				}
			}
			if (m_uiTitleName != null) {
				string titleName = string.Empty;
				// The name is looked up only when the title ID is positive and the item message
				// bank is loaded; otherwise the text is set to empty.
				if (0 < data.titleID) {
					if (LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.IsExistBank("item")) {
						titleName = DyUtility.GetItemName(data.titleID);
					}
				}
				m_uiTitleName.text = titleName;
			}

			// クラス
			if (null != m_uiClassImage) {
				if (0 < data.classID) {
					m_uiClassImage.isVisible = true;
					m_uiClassImage.SetPvpClassImage(data.classID, LandeLor.Game.Common.TextureLoader.PachType.L);
				} else {
					m_uiClassImage.RemoveImage();
					m_uiClassImage.isVisible = false;
				}
			}
			// Unlike the title, the class name is taken as stored in the user data, with no ID
			// check.
			if (null != m_uiClassName) {
				// クラス名
				m_uiClassName.text = data.className;
			}

			if(m_btnParts != null) {
				// 出撃履歴
				// 未使用のため非表示に
				for (int i = 0; i < m_btnParts.Count; ++i) {
					// This is applied on every UpdateDisp call, and parts are matched by type
					// rather than by list position.
					if (m_btnParts[i].partsType == UsrPrflBasicListItemBtnParts.PartsType.Record) {
						m_btnParts[i].enabled = false;
						m_btnParts[i].SetVisible(false);
					}
				}
			}
		}

		// プロフィール名称編集ボタン
		public void OnClick_EditName() {
			if (onClickEditName != null) {
				onClickEditName();
			}
		}
		// プロフィールコメント編集ボタン
		public void OnClick_EditComment() {
			if (onClickEditComment != null) {
				onClickEditComment();
			}
		}
		// 出撃履歴ボタン
		//	未使用
		public void OnClick_Record() {
			if (onClickRecord != null) {
				onClickRecord();
			}
		}
		// 称号選択ボタン
		public void OnClick_Title() {
			if (onClickTitle != null) {
				onClickTitle();
			}
		}

		// クラス選択ボタン
		public void OnClick_Class() {
			if (onClickClass != null) {
				onClickClass();
			}
		}
	}
}
