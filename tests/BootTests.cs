/*
 * Plays from the main menu into Level 1 by its buttons, checks the hero runs there, then walks him
 * out to the results screen.
 */
using Xunit;

[Collection("Engine")]
public class BootTests
{
    [Fact]
    public void MenuLeadsIntoTheFirstLevelAndItsResults()
    {
        Play.Start("Main Menu");
        string s = Play.Run("frames 30", "tap Play", "tap Story", "tap 1", "frames 30", "state");
        Assert.Contains("scene Level 1", s);
        Assert.Contains("Charlie Charlie_SM RUN", s);
        s = Play.Run("walk Exit", "frames 60", "screen");
        Assert.Contains("GUI_Results Continue", s);
    }
}
