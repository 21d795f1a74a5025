using System.Linq;
using UnityEngine;
using Xunit;

// The data-driven model, saves and the store: the pieces every screen rests on.
public class FirstBuildTests
{
	[Fact]
	public void DataFilesLoadAndANewPlayerGetsItsSkillsAndSlots()
	{
		Play.Start("SaveLoadScene");
		Assert.Equal(3, SharedData.characterSettings.Count);
		Assert.Equal(SharedData.zoneCount, SharedData.levelSettingsList.Count);
		Assert.All(SharedData.levelSettingsList, levels => Assert.NotEmpty(levels));
		Assert.Equal(GameUnitType.Weapon, GameUnitConstant.sharedInstance.getGameUnitDef(1000010).type);

		Player player = new Player(CareerIndex.Hammer);
		Assert.Equal(Player.slotCount, player.equipedGameUnits.Count);
		Assert.Equal(player.getSkillIndexWithId("Zap0"), player.equipedSkillIndexes[0]);
		Assert.Contains(player.availableSkills, s => s.id == "Heal0");
		Assert.Equal(SharedData.zoneCount, player.zoneStatusList.Count);
	}

	[Fact]
	public void APlayerSavedIsReadBackAfterARestart()
	{
		string data = Play.Start("SaveLoadScene");
		Player player = new Player(CareerIndex.Sword);
		SharedData.newPlayer(player, 1);
		player.money = 1234;
		player.availableSkills[0].amount = 2;
		SharedData.savePlayer(player);

		Play.Start("SaveLoadScene", false, data);
		Player back = SharedData.loadPlayer(1);
		Assert.NotSame(player, back);
		Assert.Equal(CareerIndex.Sword, back.career);
		Assert.Equal(1234, back.money);
		Assert.Equal(2, back.availableSkills[0].amount);
		Assert.Null(SharedData.loadPlayer(0));
	}

	[Fact]
	public void AnUnpaidPurchaseCreditsNothingAndAPaidOneCreditsGP()
	{
		string data = Play.Start("SaveLoadScene");
		int before = GlobalStatus.sharedInstance.cash;
		bool failed = false;
		System.Action onFail = () => failed = true;
		PurchaseController.OnPurchaseFail += onFail;
		try {
			GetGPPanel.Show();
			Play.Do("wait 1; tap gp 1; wait 1");
			Assert.True(failed);
			Assert.Equal(before, GlobalStatus.sharedInstance.cash);

			AppStore.answerPaid = true;
			Play.Do("tap gp 2; wait 1");
		} finally {
			AppStore.answerPaid = false;
			PurchaseController.OnPurchaseFail -= onFail;
		}
		Play.Expect("[store] purchase 1: unpaid");
		Assert.Equal(before + 550, GlobalStatus.sharedInstance.cash);
		int credited = GlobalStatus.sharedInstance.cash;
		Play.Start("SaveLoadScene", false, data);
		Assert.Equal(credited, GlobalStatus.sharedInstance.cash);
	}
}
