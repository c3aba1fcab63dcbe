/*
 * Base view for the event's stage lists that forwards area and reward clicks, by area index, to
 * handlers a menu assigns; while a handler is unassigned its clicks are ignored.
 */
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Dy.EventBig1021
{
	public abstract class BaseStgView : UIObject 
	{
		protected BaseStgView()
		{
		}

		public System.Action<int> onClickArea {
			get; set;
		}

		public System.Action<int> onClickReward {
			get; set;
		}

		public void OnClick_Area(int _areaIdx)
		{
			if( null != onClickArea ) { onClickArea(_areaIdx);}
		}

		public void OnClick_Reward(int _areaIdx)
		{
			if( null != onClickReward ) { onClickReward(_areaIdx);}
		}
	}
}
