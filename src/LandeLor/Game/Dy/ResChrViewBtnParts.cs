/*
 * Drives a result-screen button that is either an execute button, whose action can switch among
 * four types, or a home button. InitializeFromLayout builds an execute part's table of UV rects,
 * one per ExecuteType, which SetExecuteType uses to swap the image. When the button's state goes
 * from Off to OffIdle, the press is forwarded by part type to the owning ResChrView.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// リザルトキャラビューボタンパーツ
	/// </summary>
	public class ResChrViewBtnParts : AnimButtonBaseEx
	{
		#region Define
		/// <summary>
		/// 実行ボタンの表示種類
		/// </summary>
		public enum ExecuteType
		{
			NextQuest = 0,		//	次のクエスト
			RestartQuest,		//	もう一度挑戦する
			ContinueSearch,		//	探索を続ける
			CompleteSearch,		//	探索を終える
		}

		/// <summary>
		/// ボタンパーツの種類
		/// </summary>
		public enum PartsType
		{
			Illegal = 0,	//	不正
			Execute,		//	実行ボタン
			Home,			//	ホームに戻るボタン
		}
		#endregion

		#region Serialize
		/// <summary>
		/// ボタンパーツの種類
		/// </summary>
		[SerializeField]
		private PartsType	m_partsType;
		public	PartsType	partsType
		{
			get{
				return m_partsType;
			}
		}

		/// <summary>
		/// 実行ボタンパーツの表示種類
		/// </summary>
		[SerializeField]
		private ExecuteType	m_execType;
		public ExecuteType	execType
		{
			get{
				return m_execType;
			}
		}

		/// <summary>
		/// 実行ボタンパーツのインデックス
		/// </summary>
		[SerializeField]
		private int	m_execIndex;
		public int	execIndex
		{
			get{
				return m_execIndex;
			}
		}

		/// <summary>
		/// ルートオブジェクト
		/// </summary>
		[SerializeField]
		private ResChrView	m_root;
		#endregion

		#region Member

		/// <summary>
		/// 表示を管理しているイメージオブジェクト
		/// </summary>
		[SerializeField]
		private LanbeTix.Gfx.RawImageEx	m_image;
		#endregion

		#region Public method.

		/// <summary>
		/// イメージUV一覧
		/// </summary>
		private Rect[]					m_imageUVs;


		/// <summary>
		/// 初期化
		/// </summary>
		public override bool InitializeFromLayout( LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan )
		{
			base.InitializeFromLayout( layout, uvMan );

			// Only execute parts get a UV table; home parts keep it null, which SetExecuteType
			// checks.
			if( m_partsType == PartsType.Execute ){
				string[]	imageNames	= new[]{
					"btn_decide2",
					"btn_decide4",
					"btn_decide5",
					"btn_decide6",
				};
				// The table is indexed by ExecuteType value and the names are read at the same
				// indices, so imageNames needs one entry per ExecuteType, in enum order.
				m_imageUVs		= new Rect[ Utility.EnumCount<ExecuteType>() ];
				for( int i = 0; i < m_imageUVs.Length; i++ ){
					LanbeTix.Gfx.TexUVData	uvData	= uvMan.GetUVData( imageNames[ i ] );
					m_imageUVs[ i ]		= LanbeTix.Gfx.LayoutUGUIUtility.MakeUnityUVRect( uvData );
				}
			}

			return true;
		}
		#endregion
		#region Protected method.

		/// <summary>
		/// ステートの変更された際の通知
		/// </summary>
		/// <param name="preState">変更前の状態</param>
		/// <param name="nextState">変更後の状態</param>
		protected override void	CallbackChangeState( State preState, State nextState )
		{
			// Only the Off to OffIdle transition counts as a decided press; every other state
			// change is ignored.
			if( preState == State.Off && nextState == State.OffIdle ){
				CallbackDecide();
			}
		}

		#endregion
		#region Private method.

		/// <summary>
		/// 決定された
		/// </summary>
		private void CallbackDecide()
		{
			if( m_root == null ){
				return;
			}

			// Illegal parts do nothing, and neither does any press when no root is set.
			switch( m_partsType ){
			case PartsType.Execute:
				m_root.OnClick_Execute( m_execType );
				break;
			case PartsType.Home:
				m_root.OnClick_Home();
				break;
			}
		}

		/// <summary>
		/// 実行ボタンの表示種類を変更
		/// </summary>
		/// <param name="_type">新しい表示種類</param>
		public void SetExecuteType( ExecuteType _type )
		{
			// The stored type is what CallbackDecide later reports, so it changes even when no
			// image can be updated.
			m_execType		= _type;
			if( m_image != null && m_imageUVs != null ){
				m_image.uvRect	= m_imageUVs[ ( int )m_execType ];
			}
		}
		#endregion
	}
}
