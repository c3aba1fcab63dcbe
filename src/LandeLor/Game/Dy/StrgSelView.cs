/*
 * Presents the strategy selection screen. StrgSelViewBtnParts buttons call its OnClick methods,
 * which raise the onClickFormation, onClickEnhanceWeapon and onClickEnhanceCostume actions that
 * StrategySelect assigns. InitializeFromLayout binds the animation root, Co_Restart disables the
 * target image, and Rebuild marks the view as refreshing only for its synchronous run.
 */
namespace LandeLor.Game.Dy
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	using LandeLor.Game.Common;
	using LanbeTix.Gfx;

	public class StrgSelView : UIObject
	{
		[SerializeField]
		RawImageEx m_targetImage;

		//3Dメニューボタン配列.
		[SerializeField]
		List<StrgSelViewBtnParts> m_btnPartsList;

		//.配置用ターゲット数配列.
		[SerializeField]
		List<Transform> m_attachNewMark;

		//モデルビューのカメラ.
		private Camera m_modelCamera;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
		{
			base.InitializeFromLayout(layout, uvMan);


			m_animInOutAbs = layout.FindViewByExId("root_1_strategy_chara") as AbsoluteLayout;

			return true;
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
		
		//. ボタン押下時.
		public System.Action onClickFormation { get; set; }
		public System.Action onClickEnhanceWeapon { get; set; }
		public System.Action onClickEnhanceCostume { get; set; }

		//. リスタート.
		public override IEnumerator Co_Restart()
		{
			//. Restartした時にRebuildが処理し終わるまで入力をブロックする.
			AddRefreshCount();

			//. 念のためRestart開始時には無効にしておく.(Rebuildで現在のRTからハンドラー呼出ししてコードを統一する).
			if(m_targetImage != null)
			{
				m_targetImage.enabled = false;
			}

			SubRefreshCount();
			yield break;
		}

		//. 3Dオブジェクトロード中にシーン遷移してもアップデートＨｐが呼ばれ続けており、Dontdestroyonloadで破棄されずにUI上に3Dモデルが表示される.
		public void ForceKillLoadModelTask()
		{
		}

		private IEnumerator Co_SetupRenderingData()
		{
			yield break;
		}

		public void Rebuild()
		{
			StartCoroutine(Co_Rebuild());
		}

		public IEnumerator Co_Rebuild()
		{
			// The flag is set and cleared in one synchronous step, since the coroutine never
			// yields before it ends.
			isRefreshing_ = true;

			isRefreshing_ = false;
			yield break;
		}

		//. レンダリングするモデルを更新する.
		IEnumerator Co_RefreshModel()
		{
			yield break;
		}

		//. 3D空間ボタン育成.
		public void OnClick_Formation()
		{
			// Each OnClick method does nothing when no listener is assigned.
			if(onClickFormation != null)
			{
				onClickFormation();
			}
		}

		//. 強化.
		public void OnClick_EnhanceWeapon()
		{
			if(onClickEnhanceWeapon != null)
			{
				onClickEnhanceWeapon();
			}
		}

		//. 衣装変更.
		public void OnClick_EnhanceCostume()
		{
			if(onClickEnhanceCostume != null)
			{
				onClickEnhanceCostume();
			}
		}

	}
}
