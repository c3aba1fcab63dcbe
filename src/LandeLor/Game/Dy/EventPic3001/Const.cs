namespace LandeLor.Game.Dy.EventPic3001 {

	/// <summary>
	/// イベント用定数.
	/// </summary>
	public class Const {

		/// <summary>
		/// イベント用メッセージファイル名.
		/// </summary>
		public const string EV_MSG_BANK_NAME = "pic_event_3001";
	}
}
