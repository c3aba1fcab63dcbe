using System.Collections.Generic;
using System.Linq;
using LandeLor.Game.Common;
using LanbeTix;

namespace LandeLor.Net
{
	/// <summary>
	/// 出席コメントデータ
	/// </summary>
	public class NetAttendanceCommentData
	{
		/// <summary>
		/// 経過時間
		/// </summary>
		public long elapsedTime;

		/// <summary>
		/// コメントID
		/// </summary>
		public int commentID = -1;
	}

	/// <summary>
	/// アルバムデータ
	/// </summary>
	public class NetAlbumData
	{
		/// <summary>
		/// イベントID
		/// </summary>
		public int eventID = -1;

		/// <summary>
		/// 新規フラグ
		/// </summary>
		public bool isNew;

		/// <summary>
		/// アルバム種別
		/// </summary>
		public Mode mode;

		/// <summary>
		/// アルバム種別
		/// </summary>
		public enum Mode
		{
			InCharacter = 0,
			Friend = 1,
			Entry = 2,		// 入学エピソード
		}
	}

	/// <summary>
	/// 自主トレーニングデータ
	/// </summary>
	public class NetVoluntarilyTrainingData
	{
		/// <summary>
		/// キャラクターID
		/// </summary>
		public int characterID = -1;

		/// <summary>
		/// サポートキャラクターID
		/// </summary>
		public int supportCharacterID = -1;

		/// <summary>
		/// トレーニングID
		/// </summary>
		public int trainingID = -1;
	}

	/// <summary>
	/// アルバム取得
	/// </summary>
	public class NetSchoolGetAlbum : NetBase
	{
		public NetSchoolGetAlbum()
			: base("school/getAlbum")
		{
		}

		/// <summary>
		/// アルバムリスト
		/// </summary>
		public List<NetAlbumData> retAlbumList
		{
			get;
			private set;
		}

		protected override bool AnalyzeResult()
		{
			base.AnalyzeResult();
			// With only the common response, retAlbumList stays null.
			if (this.onlyCommonResponse) { return true; }

			// The root holds two arrays: index 0 is character albums, index 1 is friend-event
			// albums.
			var root = this.NextResultArray();
			// キャラクターアルバム情報
			var characterAlbum = this.GetArrayElement(root, 0);
			// 友達イベントアルバム情報
			var friendAlbum = this.GetArrayElement(root, 1);

			// Capacity is the combined count, since both kinds go into one list, character entries
			// first.
			this.retAlbumList = new List<NetAlbumData>(characterAlbum.Count + friendAlbum.Count);
			this.AnalyzeAlbum(NetAlbumData.Mode.InCharacter, characterAlbum);
			this.AnalyzeAlbum(NetAlbumData.Mode.Friend, friendAlbum);

			return true;
		}

		/// <summary>
		/// アルバム解析
		/// </summary>
		/// <param name="mode">アルバム種別</param>
		/// <param name="dic">アルバム情報</param>
		private void AnalyzeAlbum(NetAlbumData.Mode mode, Dictionary<object, object> dic)
		{
			// Each entry is [eventID, badge]; the mode comes from the caller, so Entry is never
			// produced here.
			for (int i = 0; i < dic.Count; ++i)
			{
				var currentResult = this.GetArrayElement(dic, i);
				var data = new NetAlbumData();
				data.mode = mode;
				data.eventID = (int)this.GetElementValue<long>(currentResult, 0);
				var badge = (int)this.GetElementValue<long>(currentResult, 1);
				// A badge of 0 marks the album as new; any other value, including a negative one,
				// marks it as seen.
				if (badge == 0)
				{
					data.isNew = true;
				}
				else
				{
					data.isNew = false;
				}
				this.retAlbumList.Add(data);
			}
		}
	}
}
