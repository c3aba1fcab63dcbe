/*
 * Shows one character entry in the selection list. The owning view fills CharaId, CharaName,
 * IsEnable and the two task names, then calls UpdateDisplay, which pushes them onto the icon, the
 * name text, the task images and the enabled or disabled animation. Setting CharaId also writes
 * the ID onto the child button as its index, so a tap reports the character ID rather than a list
 * position. Co_Restart and Co_Clear raise the refresh counter while they run, so callers that poll
 * it wait until they finish.
 */
namespace LandeLor.Game.Dy.EventCommon {
	using System.Collections;
	using LandeLor.Game.Common;
	using LanbeTix.Gfx;
	using UnityEngine.UI;
	using UnityEngine;

	/// <summary>
	/// 1キャラ分の要素表示.
	/// </summary>
	public class EvCmnCharaSelectItem : UIObject
	{
		/// <summary>
		/// 画像:キャラ.
		/// </summary>
		[SerializeField]
		LoadImageIcon m_imgChara;

		/// <summary>
		/// パーツ.
		/// </summary>
		[SerializeField]
		EvCmnCharaSelectBtnParts m_btnParts;

		/// <summary>
		/// テキスト:キャラ名.
		/// </summary>
		[SerializeField]
		Text m_txtName;

		/// <summary>
		/// 画像:タスク1.
		/// </summary>
		[SerializeField]
		RawImageEx m_imgTask1;

		/// <summary>
		/// 画像:タスク2.
		/// </summary>
		[SerializeField]
		RawImageEx m_imgTask2;

		/// <summary> キャラID.</summary>
		int m_chara_id;
		/// <summary>キャラID.</summary>
		public int CharaId
		{
			get{return m_chara_id;}
			set
			{
				// The button index is kept equal to the character ID. This lets
				// EvCmnCharaSelectWindow.OnClick_Execute store the tapped value directly as its
				// selection. m_btnParts must be assigned before this setter runs.
				m_chara_id = value;
				m_btnParts.BtnIndex = value;
			}
		}
		/// <summary>キャラ名.</summary>
		public string CharaName { get; set; }
		/// <summary>有効判定.</summary>
		public bool IsEnable { get; set; }
		/// <summary>タスク1.</summary>
		public string Task1Name = null;
		/// <summary>タスク2.</summary>
		public string Task2Name = null;

		/// <summary>
		/// レイアウトデータから初期化.
		/// </summary>
		/// <param name="layout">レイアウトデータ.</param>
		/// <param name="uvMan">UVセット.</param>
		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan) {
			base.InitializeFromLayout(layout, uvMan);
			// The animation root is found by its layout ID. UpdateDisplay checks it for null,
			// while Co_Restart calls it directly.
			this.m_animInOutAbs = layout.FindViewByExId("root_chara_select_chara") as AbsoluteLayout;
			return true;
		}

		/// <summary>
		/// 更新開始.
		/// </summary>
		public override IEnumerator Co_Restart() {
			this.AddRefreshCount();
			this.m_animInOutAbs.StartSiblingAnimDefault();
			yield return null;
			// Waits frame by frame until the default sibling animation stops playing, then parks
			// every animation on the name "2".
			while (this.m_animInOutAbs.IsPlaying()) {
				yield return null;
			}
			this.m_animInOutAbs.StartAllAnimGoStop("2", "2");
			yield return null;
			this.SubRefreshCount();
		}

		/// <summary>
		/// クリア.
		/// </summary>
		public override IEnumerator Co_Clear() {
			this.AddRefreshCount();
			if (this.m_imgChara != null) {
				this.m_imgChara.RemoveImage();
			}
			this.SubRefreshCount();
			yield break;
		}

		/// <summary>
		/// 表示更新.
		/// </summary>
		public void UpdateDisplay() {
			if (m_animInOutAbs != null) {
				// Enabled entries start and stop on animation "1", disabled ones on "2". The same
				// name is passed for both arguments.
				string animName = this.IsEnable ? "1" : "2";
				m_animInOutAbs.StartAllAnimGoStop(animName, animName);
			}
			if (null != m_imgChara) {
				m_imgChara.SetCharacterImage(TextureLoader.CharaPackType.Icon, this.CharaId);
			}
			if (null != m_txtName) {
				m_txtName.text = this.CharaName;
			}
			
			if (null != m_imgTask1) {
				// A null task name hides its image. A non-null name shows the image, and if the UV
				// manager knows that name, crops the texture to the matching rectangle. An unknown
				// name leaves the previous uvRect in place.
				if (this.Task1Name == null) {
					m_imgTask1.enabled = false;
				} else {
					m_imgTask1.enabled = true;
					TexUVData uvdata = this.layoutRuntime.UvMan.GetUVData(this.Task1Name);
					if (uvdata != null) {
						m_imgTask1.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvdata);
					}
				}
			}
			if (null != m_imgTask2) {
				if (this.Task2Name == null) {
					m_imgTask2.enabled = false;
				} else {
					m_imgTask2.enabled = true;
					TexUVData uvdata = this.layoutRuntime.UvMan.GetUVData(this.Task2Name);
					if (uvdata != null) {
						m_imgTask2.uvRect = LayoutUGUIUtility.MakeUnityUVRect(uvdata);
					}
				}
			}
		}
	}

}
