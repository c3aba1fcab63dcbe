/*
 * Touch callback contract that receives a UITouchManager.State, a TouchInfo and a list of
 * GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;
using LanbeTix;

namespace LandeLor.Game.Common
{
    public interface IUITouchListener
    {
		void CallbackTouch(UITouchManager.State _state, TouchInfo _touchInfo, List<GameObject> _results);
    }
}
