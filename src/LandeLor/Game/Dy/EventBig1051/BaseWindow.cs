using LanbeTix.Gfx;
using LandeLor;
using LandeLor.Net;
using LandeLor.Game;
using LandeLor.Game.Common;


namespace LandeLor.Game.Dy.EventBig1051
{
	/// <summary>
	/// Window counterpart of BaseMenu with the same click handlers. They do nothing unless a
	/// subclass overrides them.
	/// </summary>
	public class BaseWindow : WindowBase
	{
		/// <summary>
		/// 開催状態に遷移します
		/// </summary>
		public virtual void OnClick_Transition(BaseMenuBtnParts.CategoryType _cate)
		{
		}

		/// <summary>
		/// 説明ポップアップ表示
		/// </summary>
		public virtual void OnClick_Description(BaseMenuBtnParts.CategoryType _cate)
		{
		}

		/// <summary>
		/// エリア選択
		/// </summary>
		public virtual void OnClick_AreaSelect(int _areaIdx)
		{
		}

		/// <summary>
		/// 報酬受取
		/// </summary>
		public virtual void OnClick_Reward(int _areaIdx)
		{
		}

		/// <summary>
		/// 実行ボタン
		/// </summary>
		public virtual void OnClick_Execute(BaseMenuBtnParts.CategoryType _cate, int _index)
		{
		}
	}
}
