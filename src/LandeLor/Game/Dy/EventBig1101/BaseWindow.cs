using LandeLor.Game.Common;

namespace LandeLor.Game.Dy.EventBig1101
{
	/// <summary>
	/// The default handlers do nothing, so a window only reacts to the buttons it overrides.
	/// </summary>
	public class BaseWindow : WindowBase
	{
		//-----------------------------------
		//  ボタンイベント
		//-----------------------------------
		/// <summary>
		/// 画面遷移ボタン押し
		/// </summary>
		public virtual void OnClick_Transition( BaseMenuBtnParts.CategoryType _cate ){}
		/// <summary>
		/// 装飾ボタン押し
		/// </summary>
		public virtual void OnClick_Description( BaseMenuBtnParts.CategoryType _cate ){}
		/// <summary>
		/// 場所選択押し
		/// </summary>
		public virtual void OnClick_AreaSelect( int _areaIdx ){}
		/// <summary>
		/// 報酬取得押し
		/// </summary>
		public virtual void OnClick_Reward( int _areaIdx ){}
		/// <summary>
		/// 実行選択ボタン押し
		/// </summary>
		public virtual void OnClick_Execute( BaseMenuBtnParts.CategoryType _cate, int _index ){}
	}
}
