using Xunit;

public class FlowTests
{
    [Fact]
    public void LoadingEndsOnTheHomeListsOfBothKinds()
    {
        var game = new Game(start: false);
        game.Player.Play(GameScene.Build());
        Assert.Contains("gradient top #78DC5A bottom #145A1E", game.Show("Loading(Clone)"));
        game.Do("wait 6");
        var home = game.Show("Home(Clone)");
        Assert.Contains("\"1. Tiki Taka\"", home);
        Assert.Contains("\"Best of the World 2017\"", home);
        game.Do("click HeaderBtn_2");
        Assert.Contains("\"Premier League 2016-17\"", game.Show("Content_2"));
    }
}
