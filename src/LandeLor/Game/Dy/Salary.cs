/*
 * Root of the salary menu. A fresh entry waits for the character list request to finish and then
 * opens the salary direction menu. A back transition skips the request, because the balance is
 * already up to date, and only advances the menu transition progress.
 */
using UnityEngine;
using System.Collections;

using LanbeTix;
using LandeLor.Game.Common;
using LandeLor.Net;

namespace LandeLor.Game.Dy
{
	/// <summary>
	/// 給料の最初の基本クラス.
	/// </summary>
	public class Salary : TransitionRoot
	{
		/// <summary>
		/// 親メニューの開始遷移.
		/// </summary>
		/// <returns>The entry transition.</returns>
		protected override IEnumerator ExecuteEntryTransition()
		{
			if ( IsBackTrans )
			{
				//前の画面へ戻る時は、残金の更新がすでにされているので、再通信する必要はない
				DyScene.Instance.MenuTransitionProgressTime( false, false );
			}
			else
			{
				yield return StartCoroutine( LanbeTix.SingletonBehaviour<LandeLor.Net.NetController>.Instance.CoroutineRequest(
					new NetClosetGetCharacterList() ));

				// Runs only after the request coroutine has completed, so the next menu sees the
				// refreshed character list.
				DyScene.Instance.MenuTransition( Common.UIAssetManager.Type.SalaryDirection , false, null );
			}
		}

		/// <summary>
		/// 親メニューの終了遷移.
		/// </summary>
		/// <returns>The exit transition.</returns>
		protected override IEnumerator ExecuteExitTransition()
		{
			yield break;
		}
	}
}
