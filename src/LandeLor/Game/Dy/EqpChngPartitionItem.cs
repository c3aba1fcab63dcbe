/*
 * Shows one section header in the equipment-change list, as either a character's closet or a
 * weapon category, chosen by mode. Co_Setup waits for the layout runtime, then loads the
 * friendship-item prefab, sets it up from the source item's own friendship item, and parents it
 * under the attach point. After that, callers set the data fields and call UpdateDisp.
 */
namespace LandeLor.Game.Dy
{
	public class EqpChngPartitionItem : UIObject
	{
		public enum Mode
		{
			CharacterCloset = 0,
			WeaponCategory,
		}
		/// <summary>
		/// When left unassigned, no friendship item is created and UpdateDisp skips that part.
		/// </summary>
		[UnityEngine.SerializeField] UnityEngine.RectTransform m_attachFriendship;
		[UnityEngine.SerializeField] CharacterIcon m_uiCharaIcon = null;
		[UnityEngine.SerializeField] WeaponCategoryIcon m_uiWeaponCatIcon = null;
		[UnityEngine.SerializeField] UnityEngine.UI.Text m_uiPartName = null;
		CmnCharaFriendshipItem m_friendshipItem;
		public Mode mode = Mode.CharacterCloset;
		public LandeLor.Game.Common.CharacterData characterData { get; set; }
		public LandeLor.Game.Common.CharacterData friendCharacterData { get; set; }
		public LandeLor.Game.Common.WeaponType weaponCategory;
		/// <summary>
		/// The layout must be ready before Co_SetupLove calls FindViewBase on it.
		/// </summary>
		protected override System.Collections.IEnumerator Co_Setup(UnityEngine.GameObject src)
		{
			EqpChngPartitionItem srcItem = null;
			if(src != null)
			{
				srcItem = src.GetComponent<EqpChngPartitionItem>();
			}
			while(this.layoutRuntime.IsReady == false)
			{
				yield return null;
			}
			yield return StartCoroutine(Co_SetupLove(srcItem));
		}
		private System.Collections.IEnumerator Co_SetupLove(EqpChngPartitionItem srcItem)
		{
			if(m_attachFriendship != null)
			{
				UnityEngine.GameObject myGo = null;
				// LoadPrefab hands back its result through the callback, so the coroutine checks
				// myGo each frame until it is set.
				GameManager.Instance.uiAssetManager.LoadPrefab(LandeLor.Game.Common.UIAssetManager.Type.CmnFriendshipItem,
					(UnityEngine.GameObject go) =>
					{
						myGo = go;
					}
				);
				while( myGo == null )
				{
					yield return null;
				}
				UnityEngine.GameObject srcGo = null;
				if( srcItem != null )
				{
					srcGo = srcItem.m_friendshipItem.gameObject;
				}
				m_friendshipItem = myGo.GetComponent<CmnCharaFriendshipItem>();
				// Setup gets the source's friendship object, or null, and finishes over later
				// frames. That is why the code waits on isReady before reparenting.
				m_friendshipItem.Setup(srcGo);
				while(m_friendshipItem.isReady == false)
				{
					yield return null;
				}
				LanbeTix.Gfx.AbsoluteLayout attachAbs = layoutRuntime.FindViewBase(m_attachFriendship) as LanbeTix.Gfx.AbsoluteLayout;
				DyUtility.SetParent(m_attachFriendship.transform, attachAbs, m_friendshipItem.transform, false);
			}
			yield break;
		}
		/// <summary>
		/// Returns -1 when characterData is unset, and UpdateDisp passes that value straight to
		/// SetCharacter.
		/// </summary>
		public int characterID
		{
			get
			{
				if( characterData != null )
				{
					return characterData.id;
				}
				return -1;
			}
		}
		public string partitionNameText
		{
			get
			{
				// CLOSET_TITLE is a format string that takes the full name as {0}. A missing bank,
				// or any other mode, gives an empty string.
				if(mode == Mode.CharacterCloset)
				{
					LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("day");
					if(msgBank != null)
					{
						LandeLor.Game.Common.CharacterDatabase cdb = LanbeTix.SingletonBehaviour<LandeLor.Game.Common.Database>.Instance.chara;
						return string.Format(msgBank.GetMessageByLabel("CLOSET_TITLE"), cdb.GetFullName(characterID));
					}
				}
				else if(mode == Mode.WeaponCategory)
				{
					LanbeTix.MessageBank msgBank = LanbeTix.Singleton<LanbeTix.MessageManager>.Instance.GetBank("item");
					if(msgBank != null)
					{
						// Pads to two digits, so weapon type 3 looks up WEAPON_CATEGORY_03.
						string msgLabel = string.Format("WEAPON_CATEGORY_{0:D2}", (int)weaponCategory);
						return msgBank.GetMessageByLabel( msgLabel );
					}
				}
				return string.Empty;
			}
		}
		public void UpdateDisp()
		{
			if(m_uiCharaIcon != null)
			{
				m_uiCharaIcon.SetEnable(mode == Mode.CharacterCloset);
				m_uiCharaIcon.SetCharacter(characterID);
			}
			if(m_uiWeaponCatIcon != null)
			{
				m_uiWeaponCatIcon.SetEnable(mode == Mode.WeaponCategory);
				m_uiWeaponCatIcon.SetCategory(weaponCategory);
			}
			if( m_uiPartName != null )
			{
				m_uiPartName.text = partitionNameText;
			}
			if(m_friendshipItem != null)
			{
				// Shown only when a friend character is set, and its data is pushed and refreshed
				// only while it is active.
				m_friendshipItem.gameObject.SetActive(this.friendCharacterData != null);
				if(m_friendshipItem.gameObject.activeSelf)
				{
					m_friendshipItem.characterData = this.characterData;
					m_friendshipItem.friendshipBaseCharacterData = this.friendCharacterData;
					m_friendshipItem.UpdateDisp();
				}
			}
		}
	}
}
