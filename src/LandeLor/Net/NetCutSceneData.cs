namespace LandeLor.Net
{
	/// <summary>再生できるカットシーンの１件</summary>
	public class NetCutSceneData
	{
		/** カットシーン種別（CutSceneType） */
		public int cutSceneType;

		/** カットシーンID */
		public int cutSceneID;

		/** 未確認 */
		public bool isNew;
	}
}
