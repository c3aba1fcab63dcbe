/*
 * Tests that LayoutUGUIRuntime turns a tab-indented layout, a UV list and animation data into uGUI
 * objects and plays a view animation. Prefab.overrides supply the three serialized assets only
 * while the Popup prefab is created. They are removed in finally, so other tests get the prefab's
 * own data. The test waits for IsReady, checks the built children, then plays labelled frames on
 * the panel found by its exid.
 */
using LanbeTix.Gfx;
using LandeLor.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LandeLor.Tests.Data
{
	/// <summary>The layout system: layout, UV list and animation data made into uGUI objects by LayoutUGUIRuntime.</summary>
	public class LayoutTests : GameTest
	{
		/// <summary>
		/// Tab depth gives nesting: icon, title and panel are children of root, and bg is a child
		/// of panel, which is why it is found as "panel/bg".
		/// </summary>
		const string LAYOUT =
			"abs root\n" +
			"\timg icon uv=icon x=10 y=20 w=64 h=64\n" +
			"\ttext title text=\"Hello LandeLor\" size=20\n" +
			"\tabs panel exid=sw_panel x=100 y=5\n" +
			"\t\timg bg uv=bg w=128 h=128\n";
		const string UV_LIST = "texture atlas 256 256\nicon 0 0 64 64\nbg 64 0 128 128\n";
		/// <summary>
		/// View sw_panel has 21 frames, with label go_in at frame 0 and st_in at frame 20. Its mx
		/// key goes from 0 at frame 0 to 50 at frame 10.
		/// </summary>
		const string ANIMATION = "view sw_panel 21\nlabel go_in 0\nlabel st_in 20\nkey 0 mx=0 ca=0\nkey 10 mx=50 ca=1\n";

		[Fact]
		public void LayoutBecomesUguiObjectsAndPlaysItsAnimation()
		{
			Prefab.overrides["LayoutUGUIRuntime.m_layoutData"] = owner => new TextAsset(LAYOUT);
			Prefab.overrides["LayoutUGUIRuntime.m_uvListData"] = owner => new[] { new TextAsset(UV_LIST) };
			Prefab.overrides["LayoutUGUIRuntime.m_animData"] = owner => new[] { new TextAsset(ANIMATION) };
			LayoutUGUIRuntime runtime;
			try
			{
				runtime = Prefab.Create<LayoutUGUIRuntime>("Popup");
			}
			finally
			{
				Prefab.overrides.Remove("LayoutUGUIRuntime.m_layoutData");
				Prefab.overrides.Remove("LayoutUGUIRuntime.m_uvListData");
				Prefab.overrides.Remove("LayoutUGUIRuntime.m_animData");
			}
			RunUntil(() => runtime.IsReady, 10f, "the layout");

			RectTransform icon = (RectTransform)runtime.transform.Find("icon");
			// Layout y counts downward, so y=20 becomes an anchored y of -20.
			Assert.Equal(new Vector2(10f, -20f), icon.anchoredPosition);
			Assert.Equal(new Vector2(64f, 64f), icon.sizeDelta);
			Assert.NotNull(icon.GetComponent<RawImage>());
			Assert.Equal("Hello LandeLor", runtime.transform.Find("title").GetComponent<Text>().text);
			Assert.NotNull(runtime.transform.Find("panel/bg").GetComponent<RawImage>());

			ViewBase panel = runtime.Layout.FindViewByExId("sw_panel");
			panel.StartAnimGoStop("go_in", "st_in");
			RunUntil(() => !panel.IsPlaying(), 10f, "the animation");
			Engine.Tick();
			RectTransform panelRect = runtime.FindRectTransform(panel);
			// The panel's layout x=100 plus the final mx=50 gives 150, and its y=5 maps to -5.
			Assert.Equal(new Vector2(150f, -5f), panelRect.anchoredPosition);
		}
	}
}
