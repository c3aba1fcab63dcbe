/*
 * One entry in a training selection list, showing the training's image, level, cost, skill name
 * and a NEW mark. Co_Restart loads the NEW mark prefab into its attach point and draws; the owner
 * sets trainingData and dispMode and calls UpdateDisplay to redraw. A tap reaches OnClick_Training
 * through the button part and is forwarded with the training ID, while Select and Restore drive
 * the button's selected look from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LanbeTix;
using LanbeTix.Gfx;
using UnityEngine;
using UnityEngine.UI;
using LandeLor.Game.Common;

namespace LandeLor.Game.Dy
{
	public class TrnTrainingItem : UIObject
	{
		public System.Action<Int32> onClickTraining { get; set; }

		[SerializeField] private RectTransform m_attachNew;
		[SerializeField] private LoadImageIcon m_uiImage;
		[SerializeField] private Text m_uiLevel;
		[SerializeField] private ManualNumberDigit m_uiCost;
		[SerializeField] private Text m_uiSkillName;

		[SerializeField] private TrnTrainingItemBtnParts m_buttonParts;	// ビュータップ.

		CmnNewItem m_uiNew;
		AbsoluteLayout m_animSwitchAbs;
		TrnConst.TrainingDispMode m_dispMode;

		public override bool InitializeFromLayout(Layout layout, TexUVListManager uvMan)
 		{
			base.InitializeFromLayout(layout, uvMan);

			// Assigns the in/out animation view, a field that is not declared in this class and so
			// comes from UIObject.
			m_animInOutAbs = layout.FindViewByExId("root_training_select_list_sclobj_list") as AbsoluteLayout;
			m_animSwitchAbs = layout.FindViewByExId("swtbl_training_select_list_skill") as AbsoluteLayout;

			return true;
		}

		public override IEnumerator Co_Restart()
 		{
			AddRefreshCount();

			yield return StartCoroutine(Co_SetupNew());

			UpdateDisplay();
			
			SubRefreshCount();
		}

		public override IEnumerator Co_Clear()
		{
			AddRefreshCount();

			if (m_uiNew != null)
			{
				yield return StartCoroutine(Co_FreePrefab(UIAssetManager.Type.CmnNewItem, m_uiNew.gameObject));
				m_uiNew = null;
			}

			// Requires m_uiImage to be assigned; the loaded texture is released on every clear.
			m_uiImage.RemoveImage();

			SubRefreshCount();
		}

 		IEnumerator Co_SetupNew()
 		{
 			if (m_attachNew != null)
 			{
 				yield return StartCoroutine(Co_LoadUIObjectPref(UIAssetManager.Type.CmnNewItem, 
					(loadObj) =>
 					{
						m_uiNew = loadObj.GetComponent<CmnNewItem>();
 					}, true));

				AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachNew) as AbsoluteLayout;
 				// The NEW mark is parented under the attach point's AbsoluteLayout; the yield
 				// above makes sure m_uiNew is set by then.
 				DyUtility.SetParent(m_attachNew, attachAbs, m_uiNew.transform, false);
			}
		}

		public Net.NetTrainingData trainingData { get; set; }
		public TrnConst.TrainingDispMode dispMode
		{
			get
			{
				return m_dispMode;
			}
			set
			{
				m_dispMode = value;
			}
		}
		/// <summary>
		/// These getters fall back to -1, false, an empty string or 0 when trainingData is null.
		/// </summary>
		public int trainingID
		{
			get
			{
				return (trainingData == null) ? -1 : trainingData.id;
			}
		}
		public bool isNew
		{
			get
			{
				return (trainingData == null) ? false : trainingData.isNew;
			}
		}
		public string levelText
		{
			get
			{
				return (trainingData == null) ? string.Empty : trainingData.level.ToString();
			}
		}
		public Int32 cost
		{
			get
			{
				return (trainingData == null) ? 0 : trainingData.trainingCost;
			}
		}
		public string skillName
		{
			get
			{
				return (trainingData == null) ? string.Empty : trainingData.skillName;
			}
		}

		public void SetEnableTouch(bool isEnable)
		{
			if (m_buttonParts != null)
			{
				m_buttonParts.SetEnableTouch(isEnable);
			}
		}
		public void Select()
		{
			if (m_buttonParts == null) { return; }

			m_buttonParts.Select();
		}
		public void Restore()
		{
			if (m_buttonParts == null) { return; }

			// Restore returns the button to idle and clears its selected flag through the part's
			// ForceOffIdle.
			m_buttonParts.ForceOffIdle();
		}

		public void UpdateDisplay()
		{
 			if (m_uiImage != null)
			{
				// A trainingID of -1 hides the image and skips loading a texture.
				m_uiImage.isVisible = (trainingID != -1);
				if (m_uiImage.isVisible)
				{
					m_uiImage.SetImage(TextureLoader.TextureType.Training, trainingID);
				}
			}

			if (m_uiLevel != null)
			{
				m_uiLevel.text = levelText;
			}

			if (m_uiCost != null)
			{
				m_uiCost.SetNumber(cost, false);
			}

			if (m_uiSkillName != null)
			{
				m_uiSkillName.text = skillName;
			}

			if (m_uiNew != null)
			{
				m_uiNew.SetEnable(isNew);
			}

			if (m_animSwitchAbs != null)
			{
				// The display mode's enum value is used directly as the sibling animation index,
				// so the enum's order must match the switch table's frames.
				int index = (int)dispMode;
				m_animSwitchAbs.StartSiblingAnimGoStop(index, index);
			}
		}

		public void OnClick_Training()
		{
			if (onClickTraining != null)
			{
				onClickTraining(trainingID);
			}
		}
	}
}
