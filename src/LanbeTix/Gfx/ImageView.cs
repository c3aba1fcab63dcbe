namespace LanbeTix.Gfx
{
	/// <summary>
	/// テクスチャアトラスの 1 矩形を表示するビュー (uGUI では RawImageEx)
	/// </summary>
	public class ImageView : ViewBase
	{
		/// <summary>表示する UV の名前</summary>
		public string UVName { get; set; }

		/// <summary>表示する UV (Layout.SettingTexture で UVName から引く)</summary>
		public TexUVData UVData { get; set; }

		/// <summary>今表示する UV</summary>
		public virtual TexUVData CurrentUVData
		{
			get { return UVData; }
		}
	}
}
