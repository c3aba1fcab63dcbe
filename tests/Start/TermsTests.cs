using LandeLor.Game.Common;
using LandeLor.Game.Dy;
using UnityEngine;
using Xunit;

namespace LandeLor.Tests.Start
{
	/// <summary>Terms pages (TermsList): the terms of use open in the browser, the purchase information in its window.</summary>
	public class TermsTests : HomeTest
	{
		[Fact]
		public void TermsPagesOpenTheTermsAndThePurchaseInformation()
		{
			OpenHome();
			TrmsLstView view = OpenFromHome<TermsList>(UIAssetManager.Type.TermsList).GetComponent<TrmsLstView>();

			view.OnClick_UserPolicy();
			// The terms open in the browser, so the opened URL is the only thing left to check.
			Assert.Equal("https://example.test/terms", Application.lastOpenedURL);

			view.OnClick_Purchase();
			RunUntil(() => TransitionManager.Get(UIAssetManager.Type.TermsInfoWindow) is TermsInfoWindow window && window.IsVisible && !window.IsExecTransition, 30f, "the purchase information");
			// The purchase information opens as a child in the current screen's history, not as a
			// screen of its own.
			Assert.Equal(UIAssetManager.Type.TermsInfoWindow, TransitionRoot.crnt.GetChildHistoryCrnt());
			AssertNoErrors();
		}
	}
}
