using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SplashLeadsToTheMainMenuWithMusic()
    {
        Host.LoadScene("First");
        Host.Step();
        Assert.Equal("First", Host.ActiveScene);
        StartToMenu();
        Assert.Contains("[playButton]", Screen);
        Assert.True(MusicManager.IsMenuMusicPlaying);
    }
}
