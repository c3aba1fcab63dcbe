using LanbeTix;
namespace LandeLor.Net
{
	/// <summary>
	/// イベントアルバム再生フラグ変更
	/// </summary>
	public class NetSchoolUpdEventAlbumPlayFlag : NetBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public NetSchoolUpdEventAlbumPlayFlag()
			: this(-1)
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="_eventID">イベントID</param>
		public NetSchoolUpdEventAlbumPlayFlag(int _eventID)
			: base("school/updEventAlbumPlayFlag")
		{
			this.reqEventID = _eventID;
		}

		/// <summary>
		/// イベントID
		/// </summary>
		public int reqEventID
		{
			get;
			set;
		}

		/// <summary>
		/// リクエスト
		/// </summary>
		protected override void DoRequest()
		{
			// The parameterless constructor sends -1 unless reqEventID is set before the request.
			this.AddParam(this.reqEventID);
			base.DoRequest();
		}
	}
}
