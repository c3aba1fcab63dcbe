using System;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using Xunit;

namespace LandeLor.Tests.Menus
{
	/// <summary>
	/// Student list / profile and equipment change: the footer's STUDENT button opens the Student root, which hands over
	/// to the girls' list; from there the profile and the equipment change for the selected girl.
	/// </summary>
	public class StudentTests : MenuTest
	{
		public StudentTests()
		{
			ServeCharacters(1, 2);
			ServeNoCrystals();
			m_server.On("closet/getEquipEffectList", r => new object[] { new object[0] });
			// The weapons: data 1001 equipped by girl 2, 1002 free, 1003 equipped by girl 1 (equip state 1).
			m_server.On("closet/getCharacterEquip", r => new object[] { 1L, 16L, 3L, 0L, 2L, new object[0], new object[]
			{
				new object[] { 1001L, 100001L, 0L, 0L, 1L, 2L, 2L, 0L, 0L },
				new object[] { 1002L, 100001L, 0L, 0L, 0L, -1L, -1L, 0L, 0L },
				new object[] { 1003L, 100001L, 0L, 0L, 1L, 1L, 1L, 0L, 0L },
			} });
			m_server.On("closet/changeCharacterEquip", r => new object[0]);
		}

		[Fact]
		public void StudentButtonListsTheGirlsWithTheHighestLevelSelected()
		{
			StudentCharacterSelect list = OpenStudentList();

			// The list is sorted by level, highest first (the school's default sort): girl 2 (level 20) leads.
			Assert.Equal("closet/getCharacterList,closet/getCharacterConditionList", Since());
			// Girl 2 (level 20) is selected over girl 1 (level 10).
			Assert.Equal(2, list.GetComponent<StdChrSelView>().selectedCharacterID);
			// The Student root keeps the same selection as the list.
			Assert.Equal(2, ((Student)TransitionManager.Get(UIAssetManager.Type.Student)).selectedCharacterID);
			AssertNoErrors();
		}

		[Fact]
		public void ProfileShowsTheSelectedGirlAndClosesBackToTheList()
		{
			StudentCharacterSelect list = OpenStudentList();
			list.OnClick_Select(1);
			// Marks after the selection, so Since holds only what the profile sends.
			Mark();

			list.OnClick_Profile();
			Profile profile = WaitScreen<Profile>(UIAssetManager.Type.Profile);

			// The profile reloads the girls, then asks for the crystals of girl 1, the selected
			// one.
			Assert.Equal("closet/getCharacterList,closet/getCharacterCrystals", Since());
			Assert.Equal(new long[] { 1 }, Params("closet/getCharacterCrystals"));
			profile.OnClick_Close();
			WaitScreen<StudentCharacterSelect>(UIAssetManager.Type.StudentCharacterSelect);
			AssertNoErrors();
		}

		[Fact]
		public void CrystalsSetIntoTheSlotsAreSentOnLeaving()
		{
			// 3 crystal slots, 2 skill slots (the next at level 20: a locked row), two crystals.
			m_server.On("closet/getCharacterCrystals", r => new object[] { 3L, 2L, 0L, 3L, 20L, 2L, new object[]
			{
				new object[] { 11L, 0L, 0L, 0L, 1L, 100L, 100L, 100L, 100L, 0L, 1L },
				new object[] { 12L, 0L, 0L, 0L, 1L, 100L, 100L, 100L, 100L, 0L, 1L },
			} });
			m_server.On("closet/changeCharacterCrystals", r => new object[0]);
			StudentCharacterSelect list = OpenStudentList();
			System.IO.StringWriter output = new System.IO.StringWriter();
			// The device turns a wait in seconds into engine frames, at least one, e.g. "wait 2"
			// runs 2 / frameTime frames.
			LandeLor.Start.Device device = new LandeLor.Start.Device(output, seconds => UnityEngine.Engine.Run(Math.Max(1, (int)(seconds / UnityEngine.Engine.frameTime))));

			list.OnClick_Crystal();
			WaitScreen<CrystalChange>(UIAssetManager.Type.CrystalChange);
			device.Command("screen");
			// The screen dump has a skill row (CryChngSkillItem) at index 3.
			Assert.Contains("#3 (CryChngSkillItem)", output.ToString());
			device.Command("press OnClick_Auto");
			// Waits until a window is up or the sort-list popup has finished its transition.
			RunUntil(() => WindowManager.Instance.currentWindow != null || TransitionRoot.crnt.childMenus.Exists(m => m is CmnSortListPopupMenu && !m.IsExecTransition), 30f, "the auto setting");
			device.Command("press OnClick_Key Auto 2");
			device.Command("press OnClick_OK");
			device.Command("wait 2");
			// The crystals are sent only on leaving, so nothing is checked before Back.
			device.Command("press OnClick_Back");
			RunUntil(() => m_server.requests.Exists(r => r.action == "closet/changeCharacterCrystals"), 30f, "the crystals sent");

			// Girl 2's slots 0 and 1 hold crystals 11 and 12.
			object[] sent = m_server.requests.Find(r => r.action == "closet/changeCharacterCrystals").parameters;
			// Girl 2, the one selected by default.
			Assert.Equal(2L, Convert.ToInt64(sent[0]));
			// Both crystals are sent.
			Assert.Equal(2, ((object[])sent[2]).Length);
			AssertNoErrors();
		}

		/// <summary>Opens the equipment change for the selected girl (2) from the list.</summary>
		EquipChange OpenEquip()
		{
			StudentCharacterSelect list = OpenStudentList();
			Mark();
			list.OnClick_Equip();
			EquipChange equip = WaitScreen<EquipChange>(UIAssetManager.Type.EquipChange);
			// Opening the change asks for the equip effects before the equipment.
			Assert.Equal("closet/getEquipEffectList,closet/getCharacterEquip", Since());
			// Marks again, so the tests see only what the change sends.
			Mark();
			return equip;
		}

		[Fact]
		public void EquippingAFreeWeaponSendsTheChange()
		{
			EquipChange equip = OpenEquip();

			equip.OnClick_Equip(DyConst.EquipmentType.Weapon, 1002);
			equip.OnClick_EquipmentDecide();
			// Any request after the mark means the change has gone out.
			RunUntil(() => Since() != "", 10f, "the change");

			// Girl 2, weapon, data 1002, 0 = equip (the protocol counts the other way round).
			Assert.Equal(new long[] { 2, (long)Net.NetClosetData.TargetType.Weapon, 1002, 0 }, Params("closet/changeCharacterEquip"));
			AssertNoErrors();
		}

		[Fact]
		public void TakingAnotherGirlsWeaponAsksFirstThenReloadsTheGirls()
		{
			EquipChange equip = OpenEquip();

			equip.OnClick_Equip(DyConst.EquipmentType.Weapon, 1003);
			equip.OnClick_EquipmentDecide();
			// Button 1 of the confirmation accepts the switch; without it nothing is sent.
			Press(1, "the switch confirmation");
			// The weapon leaves girl 1, so the girls are reloaded after the change.
			RunUntil(() => Since() == "closet/changeCharacterEquip,closet/getCharacterList", 10f, "the change and the girls' reload");

			Assert.Equal(new long[] { 2, (long)Net.NetClosetData.TargetType.Weapon, 1003, 0 }, Params("closet/changeCharacterEquip"));
			AssertNoErrors();
		}
	}
}
