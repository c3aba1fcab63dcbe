/*
 * Shows the entry screen's message, instructions, mail address, code and password texts, and
 * passes clicks from its button parts on to whatever handlers are subscribed. Co_Restart clears
 * every text, then fills the message and instructions from the "day" message bank. Refresh stores
 * the three values, waits one frame, and then writes them to the labels, using bank messages in
 * place of an empty address or password. After writing, each EntryViewBtnParts in m_btnParts is
 * told whether its own value is filled, so it can switch its caption image. The buttons call back
 * into OnClick_EntryMailAddress and OnClick_IssuePassword, which raise the two events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
	/// <summary>
	/// メニュー表示クラス
	/// </summary>
	public class EntryView : UIObject {
		//===========================================================================
		#region Members
		//---------------------------------------------------------------------------
		[SerializeField] private Text m_uiMessage = null;
		[SerializeField] private Text m_uiInstructions = null;
		[SerializeField] private Text m_uiMailAddress = null;
		[SerializeField] private Text m_uiCode = null;
		[SerializeField] private Text m_uiPassword = null;
		/// <summary>
		/// Buttons updated at the end of Co_Refresh. Only the mail-address and issue-password types
		/// get a caption change; any other type is left as it is.
		/// </summary>
		[SerializeField] private List<EntryViewBtnParts> m_btnParts = null;

		private string m_mailAddress = string.Empty;
		private string m_code = string.Empty;
		private string m_password = string.Empty;

		/// <summary>
		/// True from the first line of Co_Refresh until it has finished writing, so callers can
		/// poll isRefreshing to wait out the one-frame delay.
		/// </summary>
		private bool m_isRefreshing = false;
		#endregion

		#region Events
		//---------------------------------------------------------------------------
		public System.Action	onClickEntryMailAddress { get; set; }
		public System.Action	onClickIssuePassword { get; set; }
		#endregion // Events

		#region Properties
		//---------------------------------------------------------------------------
		public string mailAddress { get { return m_mailAddress; } }
		public string code { get { return m_code; } }
		public string password { get { return m_password; } }

		public bool isRefreshing { get { return m_isRefreshing; } }
		#endregion

		#region Methods
		//---------------------------------------------------------------------------

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			// Finds the root list layout by its ex-id and starts its sibling animation named
			// st_wait.
			m_animInOutAbs = layout.FindViewByExId("root_menu_entry_list") as AbsoluteLayout;
			m_animInOutAbs.StartSiblingAnimGoStop("st_wait");
			return true;
		}

		//---------------------------------------------------------------------------
		public override IEnumerator Co_Restart() {
			// AddRefreshCount and SubRefreshCount bracket the reset. The texts are cleared first,
			// so if the bank is missing the labels stay empty instead of showing old values.
			AddRefreshCount();
			m_uiMessage.text = string.Empty;
			m_uiInstructions.text = string.Empty;
			m_uiMailAddress.text = string.Empty;
			m_uiCode.text = string.Empty;
			m_uiPassword.text = string.Empty;

			var bank = Singleton<MessageManager>.Instance.GetBank("day");
			if (bank != null) {
				m_uiMessage.text = bank.GetMessageByLabel("ENTRY_MESSAGE", 0);
				m_uiInstructions.text = bank.GetMessageByLabel("ENTRY_INSTRUCTIONS", 0);
			}
			SubRefreshCount();
			yield break;
		}

		//---------------------------------------------------------------------------
		public void Refresh(string _mailAddr, string _code, string _password) {
			// StartCoroutine runs Co_Refresh up to its first yield at once, so isRefreshing is
			// already true and the new values are already stored when this returns.
			StartCoroutine(Co_Refresh(_mailAddr, _code, _password));
		}
		//---------------------------------------------------------------------------
		private IEnumerator Co_Refresh(string _mailAddr, string _code, string _password) {
			m_isRefreshing = true;
			m_mailAddress = _mailAddr;
			m_code = _code;
			m_password = _password;
			var bank = Singleton<MessageManager>.Instance.GetBank("day");

			// The labels update one frame after the fields, so for that frame the properties
			// return the new values while the labels still show the old ones.
			yield return null;
			m_uiCode.text = m_code;

			// A non-empty address is shown as it is; an empty one shows the bank's
			// ENTRY_NON_MAIL_ADDRESS text. The password uses the same rule with
			// ENTRY_NON_PASSWORD.
			if (0 < m_mailAddress.Length) {
				m_uiMailAddress.text = m_mailAddress;
			} else {
				m_uiMailAddress.text = bank.GetMessageByLabel("ENTRY_NON_MAIL_ADDRESS", 0);
			}
			if (0 < m_password.Length) {
				m_uiPassword.text = m_password;
			} else {
				m_uiPassword.text = bank.GetMessageByLabel("ENTRY_NON_PASSWORD", 0);
			}

			// Each button gets true when its own value is non-empty. For example, an address of
			// length 5 and an empty password give the mail button its registered caption and the
			// password button its unregistered one.
			for (var i = 0; i < m_btnParts.Count; ++i) {
				var btn = m_btnParts[i];
				if (btn.partsType == EntryViewBtnParts.PartsType.EntryMailAddress) {	// メール登録ボタン
					btn.SetButtonMessage(0 < m_mailAddress.Length);
				} else if (btn.partsType == EntryViewBtnParts.PartsType.IssuePassword) {	// パスワード発行ボタン
					btn.SetButtonMessage(0 < m_password.Length);
				}
			}
			m_isRefreshing = false;
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// メール登録ボタン
		/// </summary>
		public void OnClick_EntryMailAddress() {
			// Does nothing when no handler is set; the same holds for OnClick_IssuePassword.
			if (null != onClickEntryMailAddress) onClickEntryMailAddress();
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// パスワード発行ボタン
		/// </summary>
		public void OnClick_IssuePassword() {
			if (null != onClickIssuePassword) onClickIssuePassword();
		}

		#endregion
	}
}
