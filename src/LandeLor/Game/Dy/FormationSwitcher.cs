/*
 * Hosts one of two formation menus on its own game object and relays every transition phase to it.
 * On start it looks for a FormationMode among the transition arguments, removes that entry, and
 * adds either a Formation or a Pvp.MemberSelect component, handing over the transition name and
 * the remaining arguments. Each phase coroutine then runs the hosted menu's public counterpart and
 * waits for it to finish. ExecuteEnd runs the menu's end phase, then destroys the component, so
 * the next start builds a fresh one. The mode field survives a back transition, so returning
 * without a mode argument reopens the same kind of menu.
 */
namespace LandeLor.Game.Dy
{
public class FormationSwitcher : TransitionRoot, LanbeTix.Gfx.ILayoutUGUIPaste
{
// ========================================
// MEMBER TYPE

public enum FormationMode 
{
	/// <summary>
	/// 通常のクエスト編成.
	/// </summary>
	Normal,

	/// <summary>
	/// PVPの編成.
	/// </summary>
	PvP,
};

// ========================================
// MEMBER VARIABLE

private FormationMode m_crntMode;
/// <summary>
/// The hosted menu. It is null before start and after end, which is why every phase checks it
/// first.
/// </summary>
private FormationBase m_crntMenu;
/// <summary>
/// A reusable buffer for rebuilding the argument array without the mode entry. It is cleared at the
/// start of each run.
/// </summary>
private System.Collections.Generic.List<object> m_tempArg = new System.Collections.Generic.List<object>();

public bool InitializeFromLayout(LanbeTix.Gfx.Layout layout, LanbeTix.Gfx.TexUVListManager uvMan)
{
	return true;
}

protected override System.Collections.IEnumerator ExecuteSetup()
{
	yield break;
}

protected override System.Collections.IEnumerator ExecuteStart()
{
	m_tempArg.Clear();
	// On a back transition the previous mode is kept unless the arguments supply a new one.
	if(IsBackTrans == false)
	{
		m_crntMode = FormationMode.Normal;
	}
	if(TransitionArgs != null)
	{
		bool is_find = false;
		System.Type type = typeof(FormationMode);
		// Only the first FormationMode entry is used. For example, the arguments {PvP, 7} set the
		// mode to PvP and leave {7}.
		for(int i = 0; i < TransitionArgs.Length; ++i)
		{
			if(TransitionArgs[i].GetType() ==  type)
			{
				m_crntMode = (FormationMode)TransitionArgs[i];
				is_find = true;
				// All the arguments are copied and then the one at index i is removed, so the
				// other entries keep their order.
				m_tempArg.AddRange(TransitionArgs);
				m_tempArg.RemoveAt(i);
				break;
			}
		}
		if(is_find == true)
		{
			// The array is replaced only when a mode was found, so the hosted menu never receives
			// the mode value itself.
			TransitionArgs = m_tempArg.ToArray();
		}
	}

	switch(m_crntMode)
	{
		case FormationMode.Normal:
		// Any unrecognised mode falls back to the normal quest formation.
		default:
		{
			m_crntMenu = this.gameObject.AddComponent<Formation>();
		} break;
		case FormationMode.PvP:
		{
			m_crntMenu = this.gameObject.AddComponent<Pvp.MemberSelect>();
		} break;
	}
	if(m_crntMenu != null)
	{
		m_crntMenu.transitionName = this.transitionName;
		m_crntMenu.SetTransitionArgs(this.TransitionArgs);
		m_crntMenu.Setup();
		// The menu's start coroutine runs only after its setup reports done. Until then this waits
		// one frame per loop.
		while(m_crntMenu.IsSetuped == false)
		{
			yield return null;
		}
		
		yield return this.StartCoroutine(m_crntMenu.PublicExecuteStart());
	}
}

protected override System.Collections.IEnumerator ExecuteEnd()
{
	if(m_crntMenu != null)
	{
		yield return this.StartCoroutine(m_crntMenu.PublicExecuteEnd());
		// The component is destroyed only after its end phase has finished. The field is then
		// cleared so later phases skip the removed menu.
		UnityEngine.Object.DestroyImmediate(m_crntMenu);
		m_crntMenu = null;
	}
}

/// <summary>
/// This and each phase below follow the same pattern: wait on the hosted menu's matching coroutine,
/// then log.
/// </summary>
protected override System.Collections.IEnumerator ExecutePreTransition()
{
	if(m_crntMenu != null)
	{
		yield return this.StartCoroutine(m_crntMenu.PublicExecutePreTransition());
		UnityEngine.Debug.Log("finish ExecutePreTransition()");
	}
}
protected override System.Collections.IEnumerator ExecutePostTransition()
{
	if(m_crntMenu != null)
	{
		yield return this.StartCoroutine(m_crntMenu.PublicExecutePostTransition());
		UnityEngine.Debug.Log("finish ExecutePostTransition()");
	}
}
protected override System.Collections.IEnumerator ExecuteEntryTransition()
{
	if(m_crntMenu != null)
	{
		yield return this.StartCoroutine(m_crntMenu.PublicExecuteEntryTransition());
		UnityEngine.Debug.Log("finish ExecuteEntryTransition()");
	}
}
protected override System.Collections.IEnumerator ExecuteExitTransition()
{
	if(m_crntMenu != null)
	{
		yield return this.StartCoroutine(m_crntMenu.PublicExecuteExitTransition());
		UnityEngine.Debug.Log("finish ExecuteExitTransition()");
	}
}
protected override System.Collections.IEnumerator ExecuteShowTransition()
{
	if(m_crntMenu != null)
	{
		yield return this.StartCoroutine(m_crntMenu.PublicExecuteShowTransition());
		UnityEngine.Debug.Log("finish ExecuteShowTransition()");
	}
}
protected override System.Collections.IEnumerator ExecuteHideTransition()
{
	if(m_crntMenu != null)
	{
		yield return this.StartCoroutine(m_crntMenu.PublicExecuteHideTransition());
		UnityEngine.Debug.Log("finish ExecuteHideTransition()");
	}
}
protected override System.Collections.IEnumerator ExecuteResumeTransition()
{
	if(m_crntMenu != null)
	{
		yield return this.StartCoroutine(m_crntMenu.PublicExecuteResumeTransition());
		UnityEngine.Debug.Log("finish ExecuteResumeTransition()");
	}
}
protected override System.Collections.IEnumerator ExecuteStopTransition()
{
	if(m_crntMenu != null)
	{
		yield return this.StartCoroutine(m_crntMenu.PublicExecuteStopTransition());
		UnityEngine.Debug.Log("finish ExecuteStopTransition()");
	}
}

/// <summary>
/// Forwards the pre-delete notice to the hosted menu, if one exists.
/// </summary>
public override void PreDelete()
{
	if(m_crntMenu != null)
	{
		m_crntMenu.PreDelete();
	}
}

}
}
