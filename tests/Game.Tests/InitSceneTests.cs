/*
 * Boots the game on an empty or a reused data folder and checks the first-start work of InitScene
 * through the log. This covers resource downloads, whose saved files must match their MD5 entries,
 * the user-id request, and the ad and billing setup calls. It also covers the retry dialogs shown
 * when the server fails or answers badly. Dispose restarts the shared server, because several
 * tests stop it or change its resource path.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

/** The first start through InitScene: resources checked and downloaded, user id, KPI, ads and billing. */
public class InitSceneTests : IDisposable
{
	private const string YES_BUTTON = "Layers/Layer9/SystemDialog(Clone)/button2Parent/YesButton(Clone)";
	private const string NO_BUTTON = "Layers/Layer9/SystemDialog(Clone)/button1Parent/NoButton(Clone)";

	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
		// Stop then Start brings the static server back for the next test, including when this one
		// left it stopped.
		Game.server.Stop();
		Game.server.Start();
	}

	[Fact]
	public void AFirstStartDownloadsTheFilesWithTheGaugeGetsAUserIdAndGoesToTheTitle()
	{
		game.Boot();
		// The download gauge must appear within the first ten frames of a fresh start.
		Assert.True(game.WaitFor(() => UnityEngine.Object.FindObjectOfType(typeof(DownloadGage)) != null, 10));
		Assert.True(game.WaitForScene<TitleScene>(600));

		// A fresh start requests 32 files. The third word of each log line is the file name, and
		// the saved file must hash to the MD5 listed for it.
		Assert.Equal(32, game.Lines("[server] 102010").Count);
		foreach (string line in game.Lines("[server] 102010")) {
			string file = line.Split(' ')[2];
			Assert.Equal(game.dataManager.GetMD5Info(file).md5, Utils.CalcMD5(Utils.LoadLocalFile(file)));
		}
		string userId = game.dataManager.gameData.userId;
		Assert.NotEqual(string.Empty, userId);
		Assert.Single(game.Lines("[server] 106010 " + userId));
		Assert.Contains("[android] currentActivity.initAd()", game.log);
		Assert.Contains("[android] currentActivity.setBannerAdVisivliry(True)", game.log);
		Assert.Single(game.Lines("[android] jp.co.lanvivia.oyaji.BillingPlugin.setUp"));
	}

	[Fact]
	public void ASecondStartFindsTheFilesAndTheIdAndGoesStraightOn()
	{
		game.Boot();
		Assert.True(game.WaitForScene<TitleScene>(600));
		string userId = game.dataManager.gameData.userId;
		game.log.Clear();

		// Second start on the same folder: within 30 frames it makes no 102 download and no 105010
		// request, keeps the same id and sends 106010 once.
		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>(30));
		Assert.Empty(game.Lines("[server] 102"));
		Assert.Empty(game.Lines("[server] 105010"));
		Assert.Equal(userId, game.dataManager.gameData.userId);
		Assert.Single(game.Lines("[server] 106010 " + userId));
	}

	[Fact]
	public void ACorruptedFileIsDeletedAndFetchedAgain()
	{
		game.Boot();
		Assert.True(game.WaitForScene<TitleScene>(600));
		// Overwriting one resource breaks its MD5, so the next start requests only that file, with
		// 102011.
		File.WriteAllText(Path.Combine(Game.dataPath, "bg_title.img"), "broken");
		game.log.Clear();

		game.Boot(fresh: false);
		Assert.True(game.WaitForScene<TitleScene>(100));
		Assert.Single(game.Lines("[server] 102"));
		Assert.StartsWith("[server] 102011 bg_title.img -> 202011", game.Lines("[server] 102")[0]);
		Assert.Equal(game.dataManager.GetMD5Info("bg_title.img").md5, Utils.CalcMD5(Utils.LoadLocalFile("bg_title.img")));
	}

	[Fact]
	public void WithTheServerDownYesRetriesAndNoQuits()
	{
		// With the server stopped, the start asks to retry. Yes leads through DOWNLOAD_RESOURCE to
		// a second confirmation, and after the server restarts, Yes completes the start.
		Game.server.Stop();
		game.Boot();
		Assert.True(game.TapWhenReady(YES_BUTTON, 200));
		Assert.True(game.WaitForState("DOWNLOAD_RESOURCE", 200));
		Assert.True(game.WaitForState("DOWNLOAD_RETRY_CONFIRM_2", 200));
		Game.server.Start();
		Assert.True(game.TapWhenReady(YES_BUTTON, 200));
		Assert.True(game.WaitForScene<TitleScene>(600));

		Game.server.Stop();
		game.Boot();
		// Answering No to the retry dialog requests the app to quit.
		Assert.True(game.TapWhenReady(NO_BUTTON, 200));
		Assert.True(Engine.quitRequested);
	}

	[Theory]
	[InlineData("server error")]
	[InlineData("maintenance")]
	[InlineData("answer ending early")]
	public void AnAnswerThatIsNotTheFileGivesTheRetryDialogAndSavesNothing(string answer)
	{
		string server = null;
		HttpListener shortAnswer = null;
		// There are three ways to spoil the download: point the resource path at the temp folder,
		// set maintenance messages, or send requests to a separate listener that cuts its answer
		// short.
		if (answer == "server error") {
			Game.server.resourcesPath = Path.GetTempPath();
		} else if (answer == "maintenance") {
			Game.server.maintenanceMessages = new[] { "ただいまメンテナンス中じゃ" };
		} else {
			shortAnswer = AnswerEndingEarly(out server);
		}
		try {
			game.Boot(server: server);
			Assert.True(game.WaitForState("DOWNLOAD_RETRY_CONFIRM_2", 200));
			// ExitAd_1 must not exist, because a failed answer leaves nothing saved.
			Assert.False(Utils.IsExistLocalFile("ExitAd_1"));
			if (answer == "maintenance") {
				Assert.Equal(Game.server.maintenanceMessages, Utils.GetNetworkManager().GetMessages());
			}
		} finally {
			// The finally restores the resource folder and stops the extra listener whatever the
			// asserts did. Game.Dispose clears the maintenance messages.
			Game.server.resourcesPath = Path.Combine(AppContext.BaseDirectory, "ServerResources");
			if (shortAnswer != null) {
				shortAnswer.Stop();
			}
		}
	}

	/** A server that answers every request with the response start and a resource tag, then stops. */
	private static HttpListener AnswerEndingEarly(out string address)
	{
		// The port number comes from a GameServer made with port 0. The listener then binds that
		// number on loopback.
		int port = new GameServer(0).port;
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		// A background thread answers each request with the fixed body until the listener stops.
		// GetContext then throws HttpListenerException and the thread returns.
		new Thread(() => {
			while (listener.IsListening) {
				try {
					HttpListenerContext context = listener.GetContext();
					byte[] body = { 0, 3, 0x0d, 0x40, 0, 3, 0x15, 0x1a, 0, 0, 0x10 };
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				} catch (HttpListenerException) {
					return;
				}
			}
		}).Start();
		address = "127.0.0.1:" + port;
		return listener;
	}
}
