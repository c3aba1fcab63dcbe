/*
 * A choice button that is either a hand or skip. For hand buttons, InitializeFromLayout swaps the
 * pictures for that hand's own sprites. A decided press is passed to the parent select panel as
 * either a hand choice or a skip.
 */
using System;
using UnityEngine;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;
using LandeLor.Net;


namespace LandeLor.Game.Dy
{
	public class LoginBonusSelectBtnParts : AnimButtonBaseEx
	{
		public enum PartsType
		{
			Illegal = 0,
			Janken,
			Skip,
		}

		[SerializeField]
		PartsType m_partsType = PartsType.Illegal;


		[SerializeField]
		LoginBonusSelect m_root = null;

		[SerializeField]
		JankenType m_jankenType = JankenType.Rock;

		public PartsType partsType { get { return m_partsType; } }
		public JankenType jankenType { get { return m_jankenType; } }

		public override bool InitializeFromLayout(
			Layout layout,
			TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);

			if (partsType == PartsType.Janken)
			{
				var imgList = GetComponentsInChildren<RawImageEx>(true);
				for (int i = 0; i < imgList.Length; i++)
				{
					var img = imgList[i];
					// Only images with _tc in their name are retextured; the nearest ancestor
					// named with on_ or off_ picks the lit or unlit sprite.
					if( !img.name.Contains("_tc") ) { continue; }

					LayoutUGUIUtility.SearchParentGameObject(img.transform, (trans) =>
					{
						if( trans.name.Contains("on_") )
						{
							// The hand value is written as two digits, so a value of 1 looks up
							// sel_btn_pict_on_01.
							var uv = uvMan.GetUVData(string.Format("sel_btn_pict_on_{0:D2}", (int)jankenType));
							img.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uv);
							return true;
						}
						else if( trans.name.Contains("off_") )
						{
							var uv = uvMan.GetUVData(string.Format("sel_btn_pict_off_{0:D2}", (int)jankenType));
							img.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uv);
							return true;
						}
						return false;
					});

				}
			}
			return true;
		}


		protected override void CallbackChangeState(State preState, State nextState)
		{
			base.CallbackChangeState(preState, nextState);

			// 本当はOffを禁止したいけど、アニメの遷移で強制的にOffになる場合があるっぽくて断念.
			if( (preState == State.Off) && (nextState == State.OffIdle) )
			{
				CallbackDecide();
			}
		}

		// 決定.
		void CallbackDecide()
		{
			// Buttons with no parent panel, or of the Illegal type, decide nothing.
			if (m_root == null) { return; }

			switch(m_partsType)
			{
				case PartsType.Janken:
					m_root.OnClick_Janken( jankenType );
					break;

				case PartsType.Skip:
					m_root.OnClick_Skip();
					break;
			}
		}
	}
}
