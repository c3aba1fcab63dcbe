using UnityEngine;

namespace LandeLor.Game.Dy.Pvp
{
	/// <summary>
	/// マッチングリスト用ボタンパーツ.
	/// </summary>
	public class MtchngListItemBtnParts : AnimButtonBaseEx
	{
		/// <summary>
		/// パーツ種類.
		/// </summary>
		public enum PartsType
		{
			Illegal = 0,
			Select,			//!< 決定ボタン.
		}

		[SerializeField] private PartsType m_partsType;		//!< パーツ特有ID.
		[SerializeField] private MtchngListItem m_root;		//!< 親クラス.
		
		// -------------------------------------------------------.
		// プロパティ.
		
		/// <summary>
		/// パーツ特有ID.
		/// </summary>
		public PartsType partsType{ get{ return m_partsType; } }
		
		// -------------------------------------------------------.
		
		/// <summary>
		/// ステート切り替えのコールバック.
		/// </summary>
		protected override void CallbackChangeState(State preState, State nextState)
		{
			// An Off to OffIdle transition counts as a press.
			if(State.Off == preState && State.OffIdle == nextState)
			{
				CallbackDecide();
			}
		}
		
		/// <summary>
		/// 決定時.
		/// </summary>
		void CallbackDecide()
		{
			// 変更先.
			if(null == m_root){ return; }
			
			// それぞれの動き.
			switch(m_partsType)
			{
			// Only Select is forwarded. Illegal and other values do nothing, and nothing happens
			// without m_root.
			case PartsType.Select:
				m_root.OnClick_Select();
				break;
			}
		}
	}
}
