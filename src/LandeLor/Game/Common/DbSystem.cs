/*
 * Holds one record of 22 strings read in a fixed order from a byte buffer; most of them are named
 * as links. Make is the only code that fills all of them at once. Every property is a plain
 * get/set pair over its private field, so values can also be replaced one by one afterwards. The
 * private fields carry SerializeField, so Unity stores them along with the serializable class.
 */
using UnityEngine;
namespace LandeLor.Game.Common
{
	[System.Serializable]
	public class DbSystem
	{
		/// <summary>
		/// Until Make or a setter runs on a new instance, this and every other string property
		/// returns null, the default for an unset string field.
		/// </summary>
		public string GooglePlayURL
		{
			get
			{
				return this.m_GooglePlayURL;
			}
			set
			{
				this.m_GooglePlayURL = value;
			}
		}
		public string AppStoreURL
		{
			get
			{
				return this.m_AppStoreURL;
			}
			set
			{
				this.m_AppStoreURL = value;
			}
		}
		public string OfficialURL
		{
			get
			{
				return this.m_OfficialURL;
			}
			set
			{
				this.m_OfficialURL = value;
			}
		}
		public string TwitterURL
		{
			get
			{
				return this.m_TwitterURL;
			}
			set
			{
				this.m_TwitterURL = value;
			}
		}
		public string InformationURL
		{
			get
			{
				return this.m_InformationURL;
			}
			set
			{
				this.m_InformationURL = value;
			}
		}
		public string PrivacyPolicyURL
		{
			get
			{
				return this.m_PrivacyPolicyURL;
			}
			set
			{
				this.m_PrivacyPolicyURL = value;
			}
		}
		public string SpecifiedURL
		{
			get
			{
				return this.m_SpecifiedURL;
			}
			set
			{
				this.m_SpecifiedURL = value;
			}
		}
		public string SettlementURL
		{
			get
			{
				return this.m_SettlementURL;
			}
			set
			{
				this.m_SettlementURL = value;
			}
		}
		public string TermsURL
		{
			get
			{
				return this.m_TermsURL;
			}
			set
			{
				this.m_TermsURL = value;
			}
		}
		public string ContactURL
		{
			get
			{
				return this.m_ContactURL;
			}
			set
			{
				this.m_ContactURL = value;
			}
		}
		public string GachaURL
		{
			get
			{
				return this.m_GachaURL;
			}
			set
			{
				this.m_GachaURL = value;
			}
		}
		public string CreditURL
		{
			get
			{
				return this.m_CreditURL;
			}
			set
			{
				this.m_CreditURL = value;
			}
		}
		public string HelpURL
		{
			get
			{
				return this.m_HelpURL;
			}
			set
			{
				this.m_HelpURL = value;
			}
		}
		public string InformationTitleURL
		{
			get
			{
				return this.m_InformationTitleURL;
			}
			set
			{
				this.m_InformationTitleURL = value;
			}
		}
		public string StudentItemURL
		{
			get
			{
				return this.m_StudentItemURL;
			}
			set
			{
				this.m_StudentItemURL = value;
			}
		}
		public string BigEventManualURL
		{
			get
			{
				return this.m_BigEventManualURL;
			}
			set
			{
				this.m_BigEventManualURL = value;
			}
		}
		/// <summary>
		/// This property and BigEventRewardRank are read and stored exactly like the link fields;
		/// the code treats them no differently.
		/// </summary>
		public string BigEventRewardPoint
		{
			get
			{
				return this.m_BigEventRewardPoint;
			}
			set
			{
				this.m_BigEventRewardPoint = value;
			}
		}
		public string BigEventRewardRank
		{
			get
			{
				return this.m_BigEventRewardRank;
			}
			set
			{
				this.m_BigEventRewardRank = value;
			}
		}
		public string GuidelineURL
		{
			get
			{
				return this.m_GuidelineURL;
			}
			set
			{
				this.m_GuidelineURL = value;
			}
		}
		public string GalleryURL
		{
			get
			{
				return this.m_GalleryURL;
			}
			set
			{
				this.m_GalleryURL = value;
			}
		}
		public string ReviewURL
		{
			get
			{
				return this.m_ReviewURL;
			}
			set
			{
				this.m_ReviewURL = value;
			}
		}
		public string BigEventExchangeURL
		{
			get
			{
				return this.m_BigEventExchangeURL;
			}
			set
			{
				this.m_BigEventExchangeURL = value;
			}
		}
		/// <summary>
		/// Reads the 22 strings one after another through a single cursor passed by ref, in the
		/// order the data holds them. Inserting, removing or reordering a line shifts every later
		/// field onto the wrong value. Any change here must follow the layout of the source bytes
		/// exactly.
		/// </summary>
		public void Make(byte[] bytes, ref int current)
		{
			// This is the first string in the record and nothing is skipped before it, so current
			// must already point at the start of this record.
			this.m_GooglePlayURL = DbLoader.GetString(bytes, ref current);
			this.m_AppStoreURL = DbLoader.GetString(bytes, ref current);
			this.m_OfficialURL = DbLoader.GetString(bytes, ref current);
			this.m_TwitterURL = DbLoader.GetString(bytes, ref current);
			this.m_InformationURL = DbLoader.GetString(bytes, ref current);
			this.m_PrivacyPolicyURL = DbLoader.GetString(bytes, ref current);
			this.m_SpecifiedURL = DbLoader.GetString(bytes, ref current);
			this.m_SettlementURL = DbLoader.GetString(bytes, ref current);
			this.m_TermsURL = DbLoader.GetString(bytes, ref current);
			this.m_ContactURL = DbLoader.GetString(bytes, ref current);
			this.m_GachaURL = DbLoader.GetString(bytes, ref current);
			this.m_CreditURL = DbLoader.GetString(bytes, ref current);
			this.m_HelpURL = DbLoader.GetString(bytes, ref current);
			this.m_InformationTitleURL = DbLoader.GetString(bytes, ref current);
			this.m_StudentItemURL = DbLoader.GetString(bytes, ref current);
			this.m_BigEventManualURL = DbLoader.GetString(bytes, ref current);
			this.m_BigEventRewardPoint = DbLoader.GetString(bytes, ref current);
			this.m_BigEventRewardRank = DbLoader.GetString(bytes, ref current);
			this.m_GuidelineURL = DbLoader.GetString(bytes, ref current);
			this.m_GalleryURL = DbLoader.GetString(bytes, ref current);
			this.m_ReviewURL = DbLoader.GetString(bytes, ref current);
			// This is the last read. Because current is passed by ref, the caller sees on return
			// whatever position DbLoader.GetString left it at.
			this.m_BigEventExchangeURL = DbLoader.GetString(bytes, ref current);
		}
		/// <summary>
		/// The order of these field declarations does not affect loading; only the call order in
		/// Make does.
		/// </summary>
		[SerializeField]
		private string m_GooglePlayURL;
		[SerializeField]
		private string m_AppStoreURL;
		[SerializeField]
		private string m_OfficialURL;
		[SerializeField]
		private string m_TwitterURL;
		[SerializeField]
		private string m_InformationURL;
		[SerializeField]
		private string m_PrivacyPolicyURL;
		[SerializeField]
		private string m_SpecifiedURL;
		[SerializeField]
		private string m_SettlementURL;
		[SerializeField]
		private string m_TermsURL;
		[SerializeField]
		private string m_ContactURL;
		[SerializeField]
		private string m_GachaURL;
		[SerializeField]
		private string m_CreditURL;
		[SerializeField]
		private string m_HelpURL;
		[SerializeField]
		private string m_InformationTitleURL;
		[SerializeField]
		private string m_StudentItemURL;
		[SerializeField]
		private string m_BigEventManualURL;
		[SerializeField]
		private string m_BigEventRewardPoint;
		[SerializeField]
		private string m_BigEventRewardRank;
		[SerializeField]
		private string m_GuidelineURL;
		[SerializeField]
		private string m_GalleryURL;
		[SerializeField]
		private string m_ReviewURL;
		[SerializeField]
		private string m_BigEventExchangeURL;
	}
}
