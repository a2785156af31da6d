using UnityEngine;
using Xunit;

// Each scene the example builds starts without an error.
public class SceneTests
{
	[Theory]
	[InlineData("deathmatch")]
	[InlineData("teamdeathmatch")]
	[InlineData("capturetheflag")]
	[InlineData("hostagerescue")]
	[InlineData("zombieinfection")]
	[InlineData("survival")]
	public void LevelStartsForEachMode(string mode)
	{
		Scenes.Start(mode);
		Host.Run(1f);
		Assert.Empty(Host.Exceptions);
		Assert.Equal(Scenes.Level, Application.loadedLevelName);
		Assert.Equal(mode == "survival" ? LevelState.None : LevelState.WarmUp, LevelManager.instance.levelState);
		Assert.NotNull(FPSPlayer.me);
	}

	[Fact]
	public void CustomizeShowsItsButtonsAndThePlayerName()
	{
		Scenes.Start(Scenes.Customize);
		PlayerPrefs.SetString("PlayerName", "Ann");
		Host.LoadScene(Scenes.Customize);
		Host.Step();
		Assert.Empty(Host.Exceptions);
		Assert.True(Host.Drew("BACK"));
		Assert.True(Host.Drew("BUY"));
		Assert.True(Host.Drew("Ann"));
	}
}
