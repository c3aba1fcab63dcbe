using System;
using System.Collections.Generic;
using LandeLor.Game;
using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using UnityEngine.UI;
using Xunit;

namespace LandeLor.Tests.Menus
{
	/// <summary>
	/// Item list: the footer's ITEM button opens the list of the items (user/getItemList) and then the materials
	/// (user/getVersionupMaterialList) the user owns; items the server hides and used-up ones are left out.
	/// </summary>
	public class ItemListTests : MenuTest
	{
		/// <summary>Opens the item list as the footer's ITEM button does.</summary>
		ItmLstView OpenItems()
		{
			// The footer's buttons are pressed only once Home has settled.
			Login();
			DyScene.Instance.CommonMenu.OnClick_PlayableButton((int)CommonMenu.ePlayableButton.ITEM);
			return WaitScreen<ItemList>(UIAssetManager.Type.ItemList).GetComponent<ItmLstView>();
		}

		[Fact]
		public void ItemButtonListsTheShownItemsThenTheMaterials()
		{
			// A ticket, a hidden exchange item (flag 1) and jewels (kept in the status, not in the list); a material and a used-up one.
			m_server.On("user/getItemList", r => new object[] { new object[]
			{
				new object[] { 3000001L, 2L, 0L }, new object[] { 5000001L, 1L, 1L }, new object[] { 2000000L, 50L, 0L },
			} });
			m_server.On("user/getVersionupMaterialList", r => new object[] { new object[] { new object[] { 7000001L, 4L }, new object[] { 7000002L, 0L } } });
			ItmLstView view = OpenItems();

			Assert.Equal("user/getItemList,user/getVersionupMaterialList", Since());
			// Of five rows only the ticket and material 7000001 count: the hidden item (flag 1),
			// the jewels and the zero-count material are left out.
			Assert.Equal(2, view.totalItemCount);
			// Items come before materials.
			Assert.Equal(new[] { 3000001, 7000001 }, Ids(view, "m_itemDataList", "m_matDataList"));
			// The jewel row's count, 50, goes to the user's status.
			Assert.Equal(50, Database.Instance.user.jewel);
			Assert.False(Value<Text>(view, "m_uiEmptyMessage").enabled);
			AssertNoErrors();
		}

		[Fact]
		public void NothingToShowShowsTheEmptyMessage()
		{
			// Only a hidden item and no materials: nothing is left to show.
			m_server.On("user/getItemList", r => new object[] { new object[] { new object[] { 5000001L, 1L, 1L } } });
			m_server.On("user/getVersionupMaterialList", r => new object[] { new object[0] });
			ItmLstView view = OpenItems();

			Assert.Equal(0, view.totalItemCount);
			Assert.True(Value<Text>(view, "m_uiEmptyMessage").enabled);
			AssertNoErrors();
		}

		/// <summary>The ids of the view's item lists, in order.</summary>
		static int[] Ids(ItmLstView view, params string[] lists)
		{
			List<int> ids = new List<int>();
			foreach (string list in lists)
			{
				// Ids are collected list by list, in the order the names are given.
				Value<List<ItemOwnData>>(view, list).ForEach(d => ids.Add(d.id));
			}
			return ids.ToArray();
		}
	}
}
