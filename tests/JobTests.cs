using System;
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

// The tests share PlayerPrefs and the static fields of the game's scripts: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The jobs of GameConfigs2015, each run through the scene as the example builds it and the messages its users send.
public class JobTests
{
    static readonly WebProxy server = new WebProxy(new GameServer().Address);
    readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        PlayerPrefs.DeleteAll();
        HttpClient.DefaultProxy = server;
        Console.SetOut(output);
    }

    [Fact]
    public void LaunchSeedsAbsentValuesMigratesOldSavesCountsLaunchesAndSignsInAgain()
    {
        PlayerPrefs.SetInt(GameEnums.Coins, 500);
        PlayerPrefs.SetInt("GivenLives", 2);
        PlayerPrefs.SetString(GameConfigs2015.PGS_KEY, "player");
        GameConfigs2015.ShowAchievementsOnSignIn = true;

        Program.BuildScene();
        Program.BuildScene();

        Assert.Equal("false", PlayerPrefs.GetString(gameConfigs.NoAdsDone));
        Assert.Equal(0, PlayerPrefs.GetInt(GameEnums.Distance, -1));
        Assert.Equal(500, PlayerPrefs.GetInt(GameEnums.Coins));
        Assert.Equal(3, PlayerPrefs.GetInt(GameEnums.Keys));
        Assert.Equal(1, PlayerPrefs.GetInt(GameEnums.missionsUnlocked));
        Assert.Equal(24f, PlayerPrefs.GetFloat("Limit"));
        Assert.Equal(1.1f, PlayerPrefs.GetFloat("Trainsimulator2k16CurrentVersion"));
        Assert.Equal(2, PlayerPrefs.GetInt("gameOpenCount"));
        Assert.Equal(2, PlayerPrefs.GetInt("fbloginandinvite"));
        Assert.False(GameConfigs2015.ShowAchievementsOnSignIn);
        Assert.Contains("Authentication failed", output.ToString());
    }
}
