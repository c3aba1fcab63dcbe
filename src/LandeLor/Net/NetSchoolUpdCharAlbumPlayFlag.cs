using LanbeTix;

namespace LandeLor.Net
{
	/// <summary>
	/// キャラクターアルバム再生フラグ変更
	/// </summary>
	public class NetSchoolUpdCharAlbumPlayFlag : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetSchoolUpdCharAlbumPlayFlag()
			: this(-1)
		{
			// Repeats the -1 already set through this(-1), so removing it changes nothing.
			this.reqCharacterID = -1;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_charaID">キャラクターID</param>
		public NetSchoolUpdCharAlbumPlayFlag(int _charaID)
			: base("school/updCharAlbumPlayFlag")
		{
			this.reqCharacterID = _charaID;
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
			this.AddParam(this.reqCharacterID);
			base.DoRequest();
		}
	}
}
