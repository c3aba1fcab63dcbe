/*
 * Reads the system record from a packed database byte range and publishes its URL fields as static
 * settings on NetController. LoadDatabase walks the bytes from fileInfo.offset to fileInfo.end,
 * with each record's Make advancing the shared read pointer, and then copies the URLs from the
 * record it kept.
 */
using UnityEngine;

namespace LandeLor.Game.Common
{
	/// <summary>
	/// system.gdb読み込み情報
	/// </summary>
	public class SystemDatabase : ScriptableObject
	{
		/// <summary>
		/// データベース
		/// </summary>
		public DbSystem systemData;

		/// <summary>
		/// データベース読み込み
		/// </summary>
		/// <param name="bytes">バイトデータ</param>
		/// <param name="fileInfo">ファイル情報</param>
		public void LoadDatabase(byte[] bytes, DbPackFileInfo fileInfo)
		{
			// A null fileInfo returns before anything is read or assigned.
			if (fileInfo == null) return;

			// Each pass creates a new DbSystem, so when the range holds several records only the
			// last one stays in systemData and supplies the URLs below.
			int pntr = fileInfo.offset;
			while (pntr < fileInfo.end)
			{
				this.systemData = new DbSystem();
				this.systemData.Make(bytes, ref pntr);
			}

			//URLをセット
			LandeLor.Net.NetController.applicationURL = this.systemData.GooglePlayURL;
			LandeLor.Net.NetController.officialURL = this.systemData.OfficialURL;
			LandeLor.Net.NetController.twitterURL = this.systemData.TwitterURL;
			LandeLor.Net.NetController.privacyPolicyURL = this.systemData.PrivacyPolicyURL;
			LandeLor.Net.NetController.specifiedURL = this.systemData.SpecifiedURL;
			LandeLor.Net.NetController.settlementURL = this.systemData.SettlementURL;
			LandeLor.Net.NetController.termsURL = this.systemData.TermsURL;
			LandeLor.Net.NetController.contactURL = this.systemData.ContactURL;
			LandeLor.Net.NetController.useGuideURL = this.systemData.GuidelineURL;
			LandeLor.Net.NetController.galleryURL = this.systemData.GalleryURL;
			LandeLor.Net.NetController.reviewURL = this.systemData.ReviewURL;
			LandeLor.Net.NetController.infomationURL = this.systemData.InformationURL;
			LandeLor.Net.NetController.infomationFromTitleURL = this.systemData.InformationTitleURL;
			LandeLor.Net.NetController.gachaURL = this.systemData.GachaURL;
			LandeLor.Net.NetController.creditURL = this.systemData.CreditURL;
			LandeLor.Net.NetController.helpURL = this.systemData.HelpURL;
			LandeLor.Net.NetController.studentItemURL = this.systemData.StudentItemURL;
		}
	}
}
