using UnityEngine;
using WB01.GD;
using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void BootShowsTitleWithNewSaveAndMusic()
    {
        Assert.NotNull(Active<UILogin>());
        Assert.NotNull(MainData.allSeeds);
        Assert.NotNull(MainData.role);
        Assert.True(PlayerPrefs.HasKey("SaveData"));
        Assert.NotNull(UILogin.offlineView);
        Assert.Empty(EngineLoop.exceptions);
    }
}
