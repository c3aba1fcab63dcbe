/*
 * Transition root for the enhancement menus. On a back transition it deletes the select, confirm
 * and result menus and returns to the previous transition. Otherwise it resets the enhance type
 * and event in the shared data, lets TransitionArgs override them, and opens EnhanceSelect. Exit
 * does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class Enhance : TransitionRoot
	{
		/// <summary>
		/// 強化メニュー共通の一時データ
		/// </summary>
		public EnhTempDatabase tempDatabase
		{
			get { return SingletonBehaviour<Database>.Instance.school.enhTempDatabase; }
		}

		protected override IEnumerator ExecuteEntryTransition()
		{
			if (IsBackTrans)
			{
				TransitionManager.Delete(LandeLor.Game.Common.UIAssetManager.Type.EnhanceSelect);
				TransitionManager.Delete(LandeLor.Game.Common.UIAssetManager.Type.EnhanceConfirm);
				TransitionManager.Delete(LandeLor.Game.Common.UIAssetManager.Type.EnhanceResult);

				DyScene.Instance.PrevTransition(true);

				yield break;
			}

			SchoolDatabase sdb = SingletonBehaviour<Database>.Instance.school;
			// Defaults are reset on every forward entry, so values from an earlier visit do not
			// carry over when no arguments are given.
			sdb.enhTempDatabase.enhanceType = EnhSelView.UseType.Costume;
			sdb.enhTempDatabase.eventID = 0;

			if (TransitionArgs != null)
			{
				// Each argument is unboxed as int before conversion, so it must be a boxed int or
				// the cast throws.
				if (0 < TransitionArgs.Length) sdb.enhTempDatabase.enhanceType = (EnhSelView.UseType)(int)TransitionArgs[0];
				if (1 < TransitionArgs.Length) sdb.enhTempDatabase.eventID = (int)TransitionArgs[1];
			}

			DyScene.Instance.MenuTransition(UIAssetManager.Type.EnhanceSelect,
				false,
				new object[] { true });
			yield break;
		}

		protected override IEnumerator ExecuteExitTransition()
		{
			yield break;
		}
	}
}
