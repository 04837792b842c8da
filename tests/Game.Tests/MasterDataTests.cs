/*
 * Checks the master data that the game loads at boot against values fixed in the files. Each test
 * boots its own Game and disposes it afterwards. The first test reads cage, diary, quest and level
 * entries through DataManager. The second boots under a comma-decimal culture and checks that
 * decimals still parse the same. The third boots from a copied resources folder with one master
 * removed and follows the error through to its dialog and mail.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/** The masters in src/Assets/Resources/MasterData, as the game's own DataManager loads them at start. */
public class MasterDataTests : IDisposable
{
	private readonly Game game = new Game();

	public void Dispose()
	{
		game.Dispose();
	}

	[Fact]
	public void TheLookUpsThatTheJobsUseAnswerFromTheFiles()
	{
		game.Boot();
		DataManager dataManager = game.dataManager;

		CageInfo cage = dataManager.GetCageInfo(1);
		// Cage 1 has floorSize 8, treeSize 4 and itemSlotSize 3, and its position info must report
		// the same floor and tree counts.
		Assert.Equal(new[] { 8, 4, 3 }, new[] { cage.floorSize, cage.treeSize, cage.itemSlotSize });
		Assert.Equal(cage.floorSize, cage.GetOyajiPositionInfo().GetFloorPositionNum());
		Assert.Equal(cage.treeSize, cage.GetOyajiPositionInfo().GetTreePositionNum());
		// Position 5 lies in the floor line made of positions 4 to 7.
		Assert.Equal(new[] { 4, 5, 6, 7 }, cage.GetOyajiPositionInfo().GetSameLineFloorPositionList(5).ToArray());

		Assert.Equal(new[] { 0, 43, 1 }, dataManager.GetDiaryIndexTable());
		Assert.Equal(new[] { 1, 43 }, dataManager.GetDiaryPriorityTable());
		// 43 sits at position 1 of the index table {0, 43, 1}, so its diary index is 1.
		Assert.Equal(1, dataManager.GetDiaryIndex(43));

		QuestInfo quest = dataManager.GetQuestInfo(21);
		Assert.Equal(new[] { QuestInfo.Trigger.Type.QUEST_ID, QuestInfo.Trigger.Type.TUTORIAL_ID }, Array.ConvertAll(quest.GetTriggers(), t => t.type));
		// The first trigger of quest 21 is of type QUEST_ID and points to quest 20.
		Assert.Equal(20, quest.GetTriggers()[0].GetVal(QuestInfo.Trigger.VAL_INDEX_QUEST_ID));
		Assert.Equal(new[] { QuestInfo.Reward.TYPE_UNLOCK_STONE, QuestInfo.Reward.TYPE_GET_STONE }, Array.ConvertAll(quest.GetRewards(), r => r.type));

		LevelInfo level = dataManager.GetLevelInfo(1);
		Assert.Equal(120, level.exp2Next);
		Assert.Equal(1, level.GetBonusList(LevelInfo.Bonus.TYPE_UNLOCK_CAGE)[0].val);
	}

	[Fact]
	public void OnADeviceThatWritesDecimalsWithACommaTheDecimalsOfTheFilesReadTheSame()
	{
		CultureInfo original = CultureInfo.CurrentCulture;
		// The culture is changed only around Boot and restored in finally, so other tests never
		// run under it. A parse that followed de-DE would take the point as a group separator and
		// read 1.2 as 12.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			game.Boot();
		} finally {
			CultureInfo.CurrentCulture = original;
		}
		DataManager dataManager = game.dataManager;

		Assert.Equal(1.2f, dataManager.GetDrinkInfo(1).lifeTimeCoefficient);
		Assert.Equal(0.1f, dataManager.GetDrinkInfo(1).GetRareRate(2));
		Assert.Equal(0.8f, dataManager.GetOyajiInfo(0).shadowScaleX);
		Assert.Equal(1.5f, dataManager.GetOyajiInfo(0).GetMotionSpeedTable()[4]);
	}

	[Fact]
	public void AMissingMasterShowsUpAsAnErrorWithTheErrorDialogsMail()
	{
		// The process id keeps the copied folder apart from copies made by test runs in other
		// processes.
		string resources = Path.Combine(Path.GetTempPath(), "oyaji-resources-" + Environment.ProcessId);
		CopyFolder(Engine.resourcesPath, resources);
		File.Delete(Path.Combine(resources, "MasterData", "DropBonusMaster.xml"));
		string original = Engine.resourcesPath;
		Engine.resourcesPath = resources;
		try {
			game.Boot();
			// Without DropBonusMaster.xml the boot logs an error coming from DataManager.Awake.
			Assert.Contains(game.log, line => line.StartsWith("[error]") && line.Contains("DataManager.Awake"));

			Assert.True(game.TapWhenReady("ErrorDialog/buttonParent/buttonPrefab(Clone)", 300));
			string mail = game.Lines("[app] OpenURL mailto:")[0];
			// The mailto URL is escaped, so it is unescaped before "Proc():" is searched for.
			Assert.Contains("Proc():", Uri.UnescapeDataString(mail));
		} finally {
			// Restored in finally so a failing assertion cannot leave later tests reading the
			// deleted copy.
			Engine.resourcesPath = original;
			Directory.Delete(resources, true);
		}
	}

	private static void CopyFolder(string from, string to)
	{
		foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
			// Keeps each file's path relative to the source, so the MasterData subfolder is
			// rebuilt under the target.
			string target = Path.Combine(to, Path.GetRelativePath(from, file));
			Directory.CreateDirectory(Path.GetDirectoryName(target));
			File.Copy(file, target, true);
		}
	}
}
