using System;
using Xunit;

/** CodeScene: a product code typed on the software keyboard and sent to the server (103010). */
public class CodeSceneTests : IDisposable
{
	private const string CODE_INPUT = "Layers/Layer8/CodeInput(Clone)/buttonObject";
	private const string SEND_BUTTON = "Layers/Layer8/SendButton(Clone)";
	private const string DIALOG = "Layers/Layer4/SystemDialog(Clone)";
	private const string CLOSE_BUTTON = DIALOG + "/button2Parent/CloseButton(Clone)";

	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
	}

	private GameData gameData {
		get { return game.dataManager.gameData; }
	}

	private void OpenCodeScene()
	{
		game.BootToMain();
		Assert.True(game.TapWhenReady(game.MenuButton("otherMenu/codeButton")));
		Assert.True(game.WaitForScene<CodeScene>());
		Assert.True(game.WaitForState("MAIN"));
	}

	/** Types the code (null: leaves the field as it is) and sends it; waits for the dialog that answers. */
	private void Send(string code, string state)
	{
		// A null code skips the input field, so the test reaches the empty-code check without
		// typing anything.
		if (code != null) {
			Assert.True(game.TapWhenReady(CODE_INPUT));
			Assert.True(game.player.Type(code));
		}
		Assert.True(game.TapWhenReady(SEND_BUTTON));
		Assert.True(game.WaitForState(state));
	}

	private void Close()
	{
		Assert.True(game.TapWhenReady(CLOSE_BUTTON));
		Assert.True(game.WaitForState("MAIN"));
	}

	[Fact]
	public void EachBonusOfAnAcceptedCodeIsGivenAndSaved()
	{
		OpenCodeScene();
		// Points start at 10 so each bonus shows as a sum: 10 + 1000 = 1010.
		gameData.point = 10;

		// 6: points
		Send("1001", "GET_SOMETHING_MESSAGE");
		Assert.Equal(1010, gameData.point);
		Assert.Equal(new[] { "【1000DP】", "をプレゼントじゃ！" }, game.Texts(DIALOG));
		Close();

		// 0: a cage kit, new in the kit shop
		Send("1005", "GET_SOMETHING_MESSAGE");
		Assert.Equal(GameData.KIT_STATE_NEW, gameData.GetCageKitState(1));
		Assert.Equal(StringConst.PRODUCT_CODE_UNLOCK_CAGE, game.Texts(DIALOG));
		Close();

		// 6 and 8 in one code: points, then a stone in stock, one dialog each
		Send("0000192667140713", "GET_SOMETHING_MESSAGE");
		Assert.Equal(1510, gameData.point);
		Assert.True(game.TapWhenReady(CLOSE_BUTTON));
		Assert.True(game.WaitForState("GET_SOMETHING_MESSAGE_FINAL"));
		Assert.True(game.WaitForState("GET_SOMETHING_MESSAGE"));
		Assert.Equal(1, gameData.GetStoneStockNum(0));
		Assert.Equal(new[] { "【" + game.dataManager.GetStoneInfo(0).name + "】", "をプレゼントじゃ！" }, game.Texts(DIALOG));
		Close();

		// Four dialogs were shown, one for each bonus (1 + 1 + 2), and each begins with its own
		// GET_SOMETHING_MESSAGE_INIT.
		Assert.Equal(4, game.Lines("[state] CodeScene GET_SOMETHING_MESSAGE_INIT").Count);
		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>());
		Assert.Equal(1510, gameData.point);
		Assert.Equal(GameData.KIT_STATE_NEW, gameData.GetCageKitState(1));
		Assert.Equal(1, gameData.GetStoneStockNum(0));
	}

	[Fact]
	public void AnEmptyOrAWrongCodeIsRefusedWithAMessage()
	{
		OpenCodeScene();
		int point = gameData.point;

		Send(null, "ERROR_MESSAGE");
		Assert.Equal(StringConst.CODE_LENGTH_ZERO_MESSAGE, game.Texts(DIALOG));
		// The empty code is refused on the device, so no 103010 request reaches the server.
		Assert.Empty(game.Lines("[server] 103010"));
		Close();

		Send("9999", "ERROR_MESSAGE");
		Assert.Single(game.Lines("[server] 103010 9999 -> 203010 refused"));
		Assert.Equal(new[] { "このコードは", "つかえないのじゃ" }, game.Texts(DIALOG));
		Close();
		Assert.Equal(point, gameData.point);
	}

	[Fact]
	public void DuringMaintenanceTheServersMessageIsShown()
	{
		OpenCodeScene();
		int point = gameData.point;
		string[] messages = { "ただいまメンテナンス中です", "しばらくお待ちください" };
		// The server is static and shared. Game.Dispose clears maintenanceMessages after the test.
		Game.server.maintenanceMessages = messages;

		Send("1001", "MAINTENANCE_MESSAGE");
		Assert.Equal(messages, game.Texts(DIALOG));
		Close();
		// Points are unchanged, because the maintenance answer gives no bonus.
		Assert.Equal(point, gameData.point);
	}
}
