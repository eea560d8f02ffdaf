using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootCreatesAProfileAndEntersTheStartScreen()
    {
        Boot();
        Assert.True(Profile.loaded);
        Assert.Equal(MenuMainScript.MenuState.Start, Singleton<MenuMainScript>.Instance.menuState);
        Assert.True(System.IO.File.Exists(OBRIFEN.PlayerProfilerManager.GetPath("default")));
    }
}
