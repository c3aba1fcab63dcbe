/*
 * Board of the age confirmation window. On restart it fills its title, message and warning texts
 * from the common message bank. It forwards its buttons' age and close clicks to delegates that
 * ShopMCConfirmAge sets. If no delegate is set, a click does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LandeLor.Net;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// ショップ購入年齢確認 View:ShpMCCnfrmAge / Board:ShpMCCnfrmAgeView
	/// </summary>
	public class ShpMCCnfrmAgeView : UIObject
	{
		[SerializeField]
		private Text m_uiTitle;

		[SerializeField]
		private Text m_uiMessage;

		[SerializeField]
		private Text m_uiWarningMessage;

		/// <summary>
		/// 年齢選択ボタン押下時
		/// </summary>
		public Action<int> onClickAge
		{
			get;
			set;
		}

		/// <summary>
		/// 閉じるボタン押下で呼ばれるdelegate
		/// </summary>
		public Action onClickClose
		{
			get;set;
		}

		//-------------------------------------------------------------------------------------------------
		/// <summary>
		/// 初期化処理：レイアウト情報から初期化(必要に応じてoverrideすること)
		/// </summary>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);
			m_animInOutAbs = layout.FindViewByExId("root_shop_mc_age_list") as AbsoluteLayout;
			return true;
		}
		
		/// <summary>
		/// リスタート処理：Co_Opened中のみ動作可能
		/// </summary>
		public override IEnumerator Co_Restart()
		{
			// Finishes in one step: the refresh count is raised and lowered without yielding in
			// between.
			AddRefreshCount();

			// メッセージバンク
			MessageBank bank = Singleton<MessageManager>.Instance.GetBank("common");
			// When the bank is missing, the texts are not cleared and keep whatever they held
			// before.
			if (bank != null)
			{
				// タイトル
				if (m_uiTitle != null)
				{
					m_uiTitle.text = string.Empty;
					if (bank != null)
					{
						m_uiTitle.text = bank.GetMessageByLabel("age_confirm_title");
					}
				}

				// メッセージ
				if (m_uiMessage != null)
				{
					m_uiMessage.text = string.Empty;
					if (bank != null)
					{
						m_uiMessage.text = bank.GetMessageByLabel("age_confirm_message");
					}
				}

				// 警告メッセージ
				if (m_uiWarningMessage != null)
				{
					m_uiWarningMessage.text = string.Empty;
					if (bank != null)
					{
						m_uiWarningMessage.text = bank.GetMessageByLabel("age_confirm_warning");
					}
				}
			}

			SubRefreshCount();

			yield break;
		}
		
		/// <summary>
		/// 年齢選択がクリックされた
		/// </summary>
		public void OnClick_Age(int ageType)
		{
			if (onClickAge != null)
			{
				// The value is the age type passed in by the button part, forwarded unchanged.
				onClickAge((int)ageType);
			}
		}

		/// <summary>
		/// 閉じるがクリックされた
		/// </summary>
		public void OnClick_Close()
		{
			// Close clicks reach ShopMCConfirmAge.OnClick_Close through this delegate.
			if (onClickClose != null)
			{
				onClickClose();
			}
		}
	}
}
