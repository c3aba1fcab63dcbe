/*
 * Base for the event result views: it holds the close callback and the skip flag that the windows
 * set, and OnClick_Close calls the callback only when one is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;
using LanbeTix;
using LanbeTix.Gfx;

namespace LandeLor.Game.Dy
{
	//------------------------------------------------------------------
	public abstract class IEvCmnResultWindowView : UIObject
	{
		//--------------------------------------------------------------
		// property
		public Action onClickClose { get; set; }
		public bool skipped;
		
		//--------------------------------------------------------------
		// methods
		public virtual void OnClick_Close()
		{
			if( onClickClose != null )
			{
				onClickClose();
			}
		}
	};
}
