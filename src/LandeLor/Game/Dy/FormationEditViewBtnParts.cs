/*
 * Runs an owner handler when the button's inherited state machine moves from Off to OffIdle. The
 * serialized type chooses which handler on m_root is called. The five motion types pass indices 0
 * to 4, and a missing owner makes the decision do nothing.
 */
using LandeLor.Net;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// フォーメーションメニューのボタン.
	/// </summary>
	public class FormationEditViewBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// パーツタイプ.
		/// </summary>
		public enum PartsType
		{
			/// <summary>不正</summary>
			Illegal,
			/// <summary>スキン変更1.</summary>
			ChangeMotion1,
			/// <summary>スキン変更2.</summary>
			ChangeMotion2,
			/// <summary>スキン変更3.</summary>
			ChangeMotion3,
			/// <summary>スキン変更4.</summary>
			ChangeMotion4,
			/// <summary>スキン変更5.</summary>
			ChangeMotion5,
			/// <summary>チーム名変更.</summary>
			ChangeTeamName,
			/// <summary>背景の変更.</summary>
			ChangeBG,
			/// <summary>決定.</summary>
			Ok,
			/// <summary>キャンセル.</summary>
			Cancel,
		}

		[UnityEngine.SerializeField]
		PartsType m_partsType;						/// パーツタイプ.
		[UnityEngine.SerializeField]
		FormationEditView m_root;					/// オーナー.

		public PartsType partsType { get { return m_partsType; } }

		// 非アクティブ => 表示開始へ遷移.
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// The base handler runs first, so the decision happens after the inherited state work
			// for this transition.
			base.CallbackChangeState(preState, nextState);

			// 非アクティブ => 表示完了への遷移が決定対象
			if(preState == State.Off && nextState == State.OffIdle)
			{
				CallbackDecide();
			}
		}

		// 決定.
		void CallbackDecide()
		{
			if (m_root == null)
			{
				return;
			}
			
			// Illegal has no case, so a button left as Illegal is ignored here.
			switch (m_partsType)
			{
				case PartsType.ChangeMotion1:
				case PartsType.ChangeMotion2:
				case PartsType.ChangeMotion3:
				case PartsType.ChangeMotion4:
				case PartsType.ChangeMotion5:
					// Illegal is value 0, so ChangeMotion1 (1) gives index 0 and ChangeMotion5 (5)
					// gives index 4. Reordering or inserting enum members would shift these
					// indices.
					int index = (int)m_partsType - 1;
					m_root.OnClick_ChangeMotion(index);
					break;
				case PartsType.ChangeTeamName:
					m_root.OnClick_ChangeTeamName();
					break;
				case PartsType.ChangeBG:
					m_root.OnClick_ChangeBG();
					break;
				// Ok routes to OnClick_Close, not to a separate confirm handler.
				case PartsType.Ok:
					m_root.OnClick_Close();
					break;
				case PartsType.Cancel:
					m_root.OnClick_Cancel();
					break;
			}
		}
	}
}
