using UnityEngine;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 編成画面のボタン操作
	/// </summary>
	public class FrmViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// 部品タイプ
		/// </summary>
		public enum PartsType
		{
			/// <summary>
			/// Unity stores this enum by its integer value, so reordering or inserting members
			/// changes what buttons already set up in scenes do. Illegal is 0, the default, and has
			/// no case, so an unset button does nothing.
			/// </summary>
			Illegal,            //不正
			Auto,               //自動編成
			Decide,             //決定
			CureTeam,           //編成キュアン
			TeamLeftArrow,      //編成左矢印
			TeamRightArrow,     //編成右矢印
			CharaLeftArrow,     //キャラ左矢印
			CharaRightArrow,    //キャラ右矢印
			Home,               //ホーム
			Back,               //戻る
			CloseStatus,        //CloseStatus
			TeamEdit,           //編集画面
			TeamRelease,        //解放
        }

		/// <summary>
		/// 部品タイプ
		/// </summary>
		[SerializeField]
		private PartsType m_partsType;

		/// <summary>
		/// ルート操作クラス
		/// </summary>
		[SerializeField]
		FrmView m_root = null;

		/// <summary>
		/// 部品タイプ取得
		/// </summary>
		public PartsType partsType { get { return this.m_partsType; } }

		#region Method

		/// <summary>
		/// 状態遷移イベント
		/// </summary>
		/// <param name="preState"></param>
		/// <param name="nextState"></param>
		protected override void CallbackChangeState(AnimButtonBaseEx.State preState, AnimButtonBaseEx.State nextState)
		{
			// 親のチェック
			base.CallbackChangeState(preState, nextState);

			// The decide action fires only on the step from Off to OffIdle, after the base class
			// has handled the change, so other transitions never reach the root.
			if (preState == AnimButtonBaseEx.State.Off && nextState == AnimButtonBaseEx.State.OffIdle)
			{
				//決定イベント(選択中でクリック直後)
				this.CallbackDecide();
			}
		}

		/// <summary>
		/// 決定コールバック呼び出し
		/// </summary>
		void CallbackDecide()
		{
			// With no root assigned, a click does nothing.
			if (this.m_root == null)
				return;

			switch (this.m_partsType)
			{
				//自動編成
				case PartsType.Auto:
					this.m_root.OnClick_Auto();
					break;

				//決定
				case PartsType.Decide:
					this.m_root.OnClick_Decide();
					break;

				//編成キュアン
				case PartsType.CureTeam:
					this.m_root.OnClick_CureTeam();
					break;

				//編成左矢印
				case PartsType.TeamLeftArrow:
					this.m_root.OnClick_TeamLeftArrow();
					break;

				//編成右矢印
				case PartsType.TeamRightArrow:
					this.m_root.OnClick_TeamRightArrow();
					break;

				//キャラ左矢印
				case PartsType.CharaLeftArrow:
					this.m_root.OnClick_CharaLeftArrow();
					break;

				//キャラ右矢印
				case PartsType.CharaRightArrow:
					this.m_root.OnClick_CharaRightArrow();
					break;

				//ホーム
				case PartsType.Home:
					this.m_root.OnClick_Home();
					break;

				//戻る
				case PartsType.Back:
					this.m_root.OnClick_Back();
					break;

				//CloseStatus
				case PartsType.CloseStatus:
					// This type calls nothing on the root.
					break;

				//編集画面
				case PartsType.TeamEdit:
					this.m_root.OnClick_TeamEdit();
					break;

				//解放
				case PartsType.TeamRelease:
					this.m_root.OnClick_TeamRelease();
					break;
			}
		}

		#endregion
	}
}
