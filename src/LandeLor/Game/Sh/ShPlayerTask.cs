/*
 * Defines the base class for per-player tasks and two timed effect tasks. ShPlayerTask stores its
 * player and its own LinkedListNode. It exposes virtual hooks for update, death, special skill,
 * form change and cut-scene events; these do nothing by default, and Update and UpdateIdle return
 * false. ShPlayerTask_Fx and ShPlayerTask_Paralyze start an effect along with a ShDemoTimer, end
 * the effect when the timer elapses, and end it at once when a special skill begins or a cut scene
 * exits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Game.Sh
{
//* class ShPlayerTask			*
//************************************************************

public abstract class ShPlayerTask
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	protected ShPlayerTask( ShPlayer player_ )
	{
		player		= player_;
	}

	public LinkedListNode< ShPlayerTask >	node				{	get; set;	}
	public ShPlayer							player				{	get; private set;	}

	public virtual void Clear()																{}
	public virtual bool Update()															{ return false; }
	public virtual bool UpdateIdle()														{ return false; }
	public virtual void Dead()																{}
	public virtual void UseSpSkill( ShPlayer usePlayer )									{}
	public virtual void BeginSpSkill()														{}
	public virtual void EndSpSkill()														{}
	public virtual void BeginFormChange()													{}
	public virtual void UpdateFormChange()													{}
	public virtual void EndFormChange()														{}
	public virtual void ExitCutScene()														{}
}


//************************************************************
//* class ShPlayerTask_Fx
//* エフェクトの貼り付け管理
//************************************************************
public class ShPlayerTask_Fx : ShPlayerTask_SpSkillFx
{
	// コンストラクタ
	public ShPlayerTask_Fx( ShPlayer player_ ) : base( player_ )
	{
		mTimer     = new ShDemoTimer();
	}

	public void Begin( ShFxObject prefab, float time )
	{
		mTimer.Begin( time );
		Begin( prefab );
	}

	public void End()
	{
		base.End();
	}

	public override bool Update()
	{
		// On the frame the timer runs out, the effect is ended and true is returned; until then,
		// the base effect update decides.
		if( mTimer.IsElapsed() == true )
		{
			End();
			return true;
		}

		return base.Update();
	}

	public override bool UpdateIdle()
	{
		if( mTimer.IsElapsed() == true )
		{
			End();
			return true;
		}
		return false;
	}

	public override void BeginSpSkill()
	{
		End();  // スキル開始時は強制的に消す
		// Forcing the timer to elapse means the next Update or UpdateIdle also sees it run out,
		// calls End again and returns true.
		mTimer.ForceElapsed( 0.0f );
	}

	public override void ExitCutScene()
	{
		End();  // カットシーン終了時は強制的に消す
		mTimer.ForceElapsed( 0.0f );
	}

	protected override Vector3 GetPosition()
	{
		var pos = player.currentPosition;
		// The effect is anchored one unit above the player's current position.
		pos += Vector3.up;
		return pos;
	}

	private ShDemoTimer	mTimer;
}

//************************************************************
//* class ShPlayerTask_Paralyze
//* プレイヤーのスキルを受けた際に麻痺状態になる敵のフィードバック用
//************************************************************
public class ShPlayerTask_Paralyze : ShPlayerTask_SpSkillFx
{
	// コンストラクタ
	//---------------------------------------------------------
	public ShPlayerTask_Paralyze( ShPlayer player_ ) : base( player_ )
	{
		mTimer     = new ShDemoTimer();
	}
	//---------------------------------------------------------
	
	public void Begin( float time )
	{
		mTimer.Begin( time );
		// The paralyze task always uses the fixed FxID.Player_Paralyze effect; its duration comes
		// from the caller.
		base.Begin( FxID.Player_Paralyze );
	}

	public void End()
	{
		base.End();
	}

	public override bool Update()
	{
		if( mTimer.IsElapsed() == true )
		{
			End();
			return true;
		}

		return base.Update();
	}

	public override bool UpdateIdle()
	{
		if( mTimer.IsElapsed() == true )
		{
			End();
			return true;
		}
		return false;
	}

	public override void BeginSpSkill()
	{
		End();  // スキル開始時は強制的に消す。
		mTimer.ForceElapsed( 0.0f );
	}

	public override void ExitCutScene()
	{
		End();  // カットシーン終了時は強制的に消す
		mTimer.ForceElapsed( 0.0f );
	}

	private ShDemoTimer mTimer;
}
}
