using LanbeTix;

namespace LandeLor.Net
{
	/// <summary>
	/// 入学再生フラグ変更
	/// </summary>
	public class NetSchoolUpdAdmissionPlayFlag : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="characterID">キャラクターID</param>
		public NetSchoolUpdAdmissionPlayFlag(int characterID)
			: base("school/updAdmissionPlayFlag")
		{
			this.reqCharacterID = characterID;
		}

		/// <summary>
		/// キャラクターID
		/// </summary>
		public int reqCharacterID
		{
			get;
			set;
		}

		/// <summary>
		/// リクエスト
		/// </summary>
		protected override void DoRequest()
		{
			// The only parameter. No AnalyzeResult override reads a response body.
			this.AddParam(this.reqCharacterID);
			base.DoRequest();
		}
	}
}
