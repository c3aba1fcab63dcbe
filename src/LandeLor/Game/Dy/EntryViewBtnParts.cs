/*
 * A button part that shows one of two caption images, depending on whether its value is
 * registered, and reports presses to its owning EntryView. InitializeFromLayout builds the two UV
 * rectangles from the texture UV list for the mail-address and issue-password types.
 * SetButtonMessage later picks one of those rectangles. When the button's state moves from Off to
 * OffIdle, CallbackDecide calls the EntryView handler that matches the part type.
 */
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy {
	/// <summary>
	/// エントリーボタンクラス
	/// </summary>
	public class EntryViewBtnParts : AnimButtonBaseEx {
		//---------------------------------------------------------------------------
		public enum PartsType {
			/// <summary>
			/// Default value. A part left at Illegal gets no UV rects, so SetButtonMessage does
			/// nothing for it and a press calls no handler.
			/// </summary>
			Illegal,
			EntryMailAddress,	// メール登録ボタン
			IssuePassword,		// パスワード発行ボタン
		}
		/// <summary>
		/// The values double as indexes into m_uvRects.
		/// </summary>
		public enum StateType {
			NonRegistration,	// 未登録
			Registered,			// 登録済み
		}

		//---------------------------------------------------------------------------
		#region Members
		[SerializeField]	PartsType	m_partsType = PartsType.Illegal;
		[SerializeField]	EntryView	m_root = null;			// 呼び出し主
		[SerializeField]	RawImageEx	m_uiMessage = null;		// メッセージ画像
		/// <summary>
		/// Indexed by StateType. Stays null for part types other than the two button kinds.
		/// </summary>
		private Rect[]		m_uvRects = null;					// UV情報
		#endregion // Members

		#region Properties
		//---------------------------------------------------------------------------
		public PartsType partsType { get { return m_partsType; } }
		#endregion

		#region Methods
		//---------------------------------------------------------------------------
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			if (partsType == PartsType.EntryMailAddress || partsType == PartsType.IssuePassword) {
				var fmt = string.Empty;
				if (partsType == PartsType.EntryMailAddress) {
					fmt = "entry_btn_txt_a_{0:D2}";
				} else {
					fmt = "entry_btn_txt_b_{0:D2}";
				}
				// The spare capacity leaves room for the formatted number. {0:D2} pads the number
				// to two digits, so 1 becomes 01.
				var buff = new System.Text.StringBuilder(fmt.Length + 8);
				// One slot per StateType name, which makes two.
				m_uvRects = new Rect[System.Enum.GetNames(typeof(StateType)).Length];
				if (partsType == PartsType.EntryMailAddress) {
					buff.Clear();
					buff.AppendFormat(fmt, 1);
					var uvData = uvMan.GetUVData(buff.ToString());
					m_uvRects[(int)StateType.NonRegistration] = LayoutUGUIUtility.MakeUnityUVRect(uvData);

					buff.Clear();
					buff.AppendFormat(fmt, 2);
					uvData = uvMan.GetUVData(buff.ToString());
					m_uvRects[(int)StateType.Registered] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				} else {
					// The issue-password button uses the reverse mapping: image 02 when not
					// registered and 01 when registered. The mail button above uses 01 for not
					// registered and 02 for registered.
					buff.Clear();
					buff.AppendFormat(fmt, 2);
					var uvData = uvMan.GetUVData(buff.ToString());
					m_uvRects[(int)StateType.NonRegistration] = LayoutUGUIUtility.MakeUnityUVRect(uvData);

					buff.Clear();
					buff.AppendFormat(fmt, 1);
					uvData = uvMan.GetUVData(buff.ToString());
					m_uvRects[(int)StateType.Registered] = LayoutUGUIUtility.MakeUnityUVRect(uvData);
				}
			}
			return true;
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// ボタンのメッセージ設定
		/// </summary>
		/// <param name="isRegistered"> 登録済みフラグ </param>
		public void SetButtonMessage(bool isRegistered) {
			// Returns without change before initialization, or for a part with no message image or
			// no rects.
			if (null == m_uiMessage) return;
			if (null == m_uvRects) return;
			m_uiMessage.uvRect = (isRegistered) ? m_uvRects[(int)StateType.Registered] : m_uvRects[(int)StateType.NonRegistration];
		}

		//---------------------------------------------------------------------------
		/// <summary>
		/// 状態遷移時のコールバック
		/// </summary>
		/// <param name="preState"> 変更前の状態 </param>
		/// <param name="nextState"> 変更後の状態 </param>
		protected override void CallbackChangeState(State preState, State nextState) {
			base.CallbackChangeState(preState, nextState);
			// Only the Off to OffIdle change counts as a decision, so a press fires its handler
			// once, when this transition happens.
			if (preState == State.Off && nextState == State.OffIdle) {
				CallbackDecide();
			}
		}
		//---------------------------------------------------------------------------
		private void CallbackDecide() {
			// With no owner the press is ignored. A part type that matches no case also does
			// nothing.
			if(null == m_root) return;
			switch (m_partsType) {
				case PartsType.EntryMailAddress:
					m_root.OnClick_EntryMailAddress();
					break;
				case PartsType.IssuePassword:
					m_root.OnClick_IssuePassword();
					break;
			}
		}

		#endregion
	}
}
