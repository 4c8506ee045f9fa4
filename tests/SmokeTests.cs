using UnityEngine;
using Xunit;
public class SmokeTests : GameTest {
	[Fact] public void Campaign() {
		TankController tc = StartCampaign();
		Assert.Equal(GameController.GameState.InGame, GameController.state);
		Assert.True(Get<InputController>("Player M1").enabled);
		NoErrors();
	}
}
