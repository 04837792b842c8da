/*
 * Drives the point shop from the laboratory: the product list from the server, the purchase call
 * to the billing plugin and the crediting of points. Every test boots through OpenLaboratory or
 * OpenPointShop. JavaPlugins flags choose how the Java side answers. Dispose resets the billing
 * flag, since it is static and would carry into later tests. The last test restarts between the
 * purchase and its verification, and checks that the pending transaction is credited exactly once
 * on the next purchase attempt.
 */
using System;
using UnityEngine;
using Xunit;

/** Buying points: Laboratory POINT, the shop list from the server, Google Play billing through PurchaseManager. */
public class PurchaseTests : IDisposable
{
	private const string POINT_BUTTON = "Layers/Layer6/PointButton(Clone)";
	/// <summary>
	/// Product buttons sit under this page as itemParents[index]; DIALOG is the confirmation opened
	/// by a tap on one.
	/// </summary>
	private const string PAGE = "Layers/Layer9/ItemScroller(Clone)/target/PointPage(Clone)/";
	private const string DIALOG = "Layers/Layer4/SystemDialog(Clone)/";

	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
		// billingSupported is static, so a test that turns it off would otherwise leave it off for
		// the tests after it.
		JavaPlugins.billingSupported = true;
	}

	private void OpenLaboratory(bool fresh = true)
	{
		game.BootToMain(fresh);
		Assert.True(game.TapWhenReady(game.MenuButton("doctorMenu/laboratoryButton")));
		Assert.True(game.WaitForScene<LaboratoryMenuScene>());
		Assert.True(game.WaitForState("MAIN"));
	}

	private void OpenPointShop(bool fresh = true)
	{
		OpenLaboratory(fresh);
		Assert.True(game.TapWhenReady(POINT_BUTTON));
		Assert.True(game.WaitForScene<PointShopScene>());
		Assert.True(game.WaitForState("MAIN"));
	}

	/** Taps the product and the Buy button of the confirmation. */
	private void Buy(int index)
	{
		Assert.True(game.TapWhenReady(PAGE + "itemParents[" + index + "]/buttonPrefab(Clone)/buttonObject"));
		Assert.True(game.TapWhenReady(DIALOG + "button2Parent/BuyButton(Clone)"));
	}

	[Fact]
	public void ThePointShopListsTheServersProductsWithTheirPointsAndPrices()
	{
		OpenPointShop();

		// The shop asks the server for its list exactly once.
		Assert.Single(game.Lines("[server] 104010"));
		// Products 0, 1 and 2 give 100, 500 and 1200 points.
		int[] points = { 100, 500, 1200 };
		for (int i = 0; i < points.Length; i++) {
			PointPageButton button = GameObject.Find(PAGE + "itemParents[" + i + "]/buttonPrefab(Clone)").GetComponent<PointPageButton>();
			Assert.Equal(points[i], button.point.currentNumber);
			Assert.Equal(Utils.GetPurchaseManager().GetProductInfo(i).price, button.price.currentNumber);
		}
		// A fourth slot exists but shows a locked button.
		Assert.NotNull(GameObject.Find(PAGE + "itemParents[3]/lockedButtonPrefab(Clone)"));
	}

	[Fact]
	public void APurchaseIsAnsweredUnpaidAndThePointsStayTheSame()
	{
		OpenPointShop();
		int point = game.dataManager.gameData.point;

		Buy(0);
		Assert.True(game.WaitForState("MAIN"));

		// The purchase goes to the billing plugin with PurchaseManager as the receiver and the
		// 100-point product id.
		Assert.Contains("[android] jp.co.lanvivia.oyaji.BillingPlugin.purchaseProduct(\"PurchaseManager\", \"jp.co.lanvivia.oyaji.point100\")", game.log);
		Assert.Contains("[sound] play SE_BACK", game.log);
		Assert.Equal(point, game.dataManager.gameData.point);
		// The unpaid answer leaves no transaction waiting.
		Assert.False(Utils.GetPurchaseManager().HasRemainTransaction());
	}

	[Fact]
	public void PointsBeyondTheCapAreRefusedWithItsMessage()
	{
		OpenPointShop();
		// With 999950 points, product 0 would bring the total to 1000050, so the purchase is
		// refused before the plugin is called.
		game.dataManager.gameData.point = 999950;

		Buy(0);

		Assert.True(game.WaitForState("MAX_POINT_MESSAGE"));
		Assert.Empty(game.Lines("[android] jp.co.lanvivia.oyaji.BillingPlugin.purchaseProduct"));
	}

	[Fact]
	public void ADeviceThatCannotPurchaseGetsItsMessage()
	{
		// Set before the boot, so the shop is never opened and its list never requested.
		JavaPlugins.billingSupported = false;
		OpenLaboratory();

		Assert.True(game.TapWhenReady(POINT_BUTTON));

		Assert.True(game.WaitForState("CANT_PURCHASE_MESSAGE"));
		Assert.Empty(game.Lines("[server] 104010"));
	}

	[Fact]
	public void APaidPurchaseIsCreditedOnceAndSavedAndAPendingOneIsVerifiedAfterARestart()
	{
		OpenPointShop();
		// The answer is set after the shop is open, and set again after the next OpenPointShop.
		JavaPlugins.AnswerPurchasesAsPaid();
		int point = game.dataManager.gameData.point;

		Buy(1);
		Assert.True(game.WaitForState("MAIN"));
		// Product 1 adds 500, and the reboot after it shows the total was saved.
		Assert.Equal(point + 500, game.dataManager.gameData.point);
		game.Boot(fresh: false);
		Assert.Equal(point + 500, game.dataManager.gameData.point);

		// the app ends between the purchase and its verification
		OpenPointShop(fresh: false);
		JavaPlugins.AnswerPurchasesAsPaid();
		game.log.Clear();
		Buy(2);
		// Waiting only until verifyReceipt is logged and then rebooting ends the app before the
		// 1200 points are credited.
		Assert.True(game.WaitFor(() => game.log.Exists(line => line.Contains("BillingPlugin.verifyReceipt"))));
		OpenPointShop(fresh: false);
		Assert.Equal(point + 500, game.dataManager.gameData.point);
		// The unverified purchase survives the restart as a remaining transaction.
		Assert.True(Utils.GetPurchaseManager().HasRemainTransaction());

		Assert.True(game.TapWhenReady(PAGE + "itemParents[0]/buttonPrefab(Clone)/buttonObject"));
		// With a transaction still waiting, the tap on product 0 is answered with a Yes dialog
		// instead of Buy, and it credits the pending 1200 rather than product 0's 100.
		Assert.True(game.TapWhenReady(DIALOG + "button2Parent/YesButton(Clone)"));
		Assert.True(game.WaitForState("MAIN"));
		Assert.Equal(point + 500 + 1200, game.dataManager.gameData.point);
		Assert.False(Utils.GetPurchaseManager().HasRemainTransaction());
		game.Boot(fresh: false);
		Assert.Equal(point + 500 + 1200, game.dataManager.gameData.point);
	}
}
