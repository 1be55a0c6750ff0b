using Xunit;

public class JobTests
{
    [Fact]
    public void BootShowsTheMainMenuWithSavedProgress()
    {
        using var game = new GameSession();
        string screen = game.Screen();
        Assert.Contains("TapToPlay: Tap to play", screen);
        Assert.Contains("[ATMOSPHERE MENU LOOP", screen);
    }
}
