using System;
using System.IO;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

// The tests share PlayerPrefs and the static fields of the game's scripts: they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What GameConfigs2015 does, each part run through the scene as the example builds it and the messages its users send.
public class GameConfigs2015Tests
{
    /// <summary>
    /// Static, so one listener serves every test; the constructor points the proxy back at it after
    /// a test has replaced it.
    /// </summary>
    static readonly WebProxy server = new WebProxy(new GameServer().Address);
    readonly StringWriter output = new StringWriter();

    public GameConfigs2015Tests()
    {
        // Clearing first means the scene's Start finds no saved values and seeds its defaults, as
        // the first test checks.
        PlayerPrefs.DeleteAll();
        HttpClient.DefaultProxy = server;
        // Redirected before the build so that output written while the scene starts, such as the
        // image request, is counted too.
        Console.SetOut(output);
        Program.BuildScene();
    }

    static void Send(string method, string argument = "")
    {
        // Reaches the object that carries gameConfigs, GameConfigs2015 and PlusButtonsAPIExample;
        // the empty default matches a host line with no third word.
        Program.scene["GameConfigs2015"].SendMessage(method, argument);
    }

    int Count(string text)
    {
        // The number of pieces after splitting, minus one, is the number of non-overlapping
        // matches: "x a x" split at "x" gives three pieces, so 2.
        return output.ToString().Split(text).Length - 1;
    }

    [Fact]
    public void LaunchSeedsAbsentValuesMigratesOldSavesCountsLaunchesAndSignsInAgain()
    {
        // These defaults were seeded by the constructor's build; the -1 default proves that
        // Distance was really written as 0.
        Assert.Equal("false", PlayerPrefs.GetString(gameConfigs.NoAdsDone));
        Assert.Equal(0, PlayerPrefs.GetInt(GameEnums.Distance, -1));
        Assert.Equal(3, PlayerPrefs.GetInt(GameEnums.Keys));
        Assert.Equal(1, PlayerPrefs.GetInt(GameEnums.missionsUnlocked));
        Assert.Equal(10, PlayerPrefs.GetInt(GameEnums.Coins));
        PlayerPrefs.SetInt(GameEnums.Coins, 500);
        PlayerPrefs.SetInt("GivenLives", 2);
        PlayerPrefs.SetString(GameConfigs2015.PGS_KEY, "player");
        GameConfigs2015.ShowAchievementsOnSignIn = true;

        // On this second start the existing coins are kept, GivenLives being present leads to
        // Limit and the version key being written, and the saved PGS_KEY brings a sign-in, which
        // the stub fails, clearing the achievements flag.
        Program.BuildScene();

        Assert.Equal(500, PlayerPrefs.GetInt(GameEnums.Coins));
        Assert.Equal(24f, PlayerPrefs.GetFloat("Limit"));
        Assert.Equal(1.1f, PlayerPrefs.GetFloat("Trainsimulator2k16CurrentVersion"));
        Assert.False(GameConfigs2015.ShowAchievementsOnSignIn);
        Assert.Contains("Authentication failed", output.ToString());

        PlayerPrefs.DeleteKey("Limit");
        // On the third start Limit is not written again, and both launch counts reach 3, one per
        // build.
        Program.BuildScene();

        Assert.False(PlayerPrefs.HasKey("Limit"));
        Assert.Equal(3, PlayerPrefs.GetInt("gameOpenCount"));
        Assert.Equal(3, PlayerPrefs.GetInt("fbloginandinvite"));
    }

    [Fact]
    public void PlayGamesSignInStateFollowsThePluginsMessages()
    {
        // The plugin's messages land on GPGManager's static methods, whose events change
        // GameConfigs2015's sign-in state.
        GameObject gpg = Program.scene["GPGManager"];
        gpg.SendMessage("authenticationSucceeded", "player1");
        Assert.Equal("player1", PlayerPrefs.GetString(GameConfigs2015.PGS_KEY));
        Assert.True(GameConfigs2015.CSignIn);

        GameConfigs2015.ShowLeaderBoardsOnSignIn = true;
        gpg.SendMessage("authenticationFailed", "cancelled");
        Assert.False(GameConfigs2015.ShowLeaderBoardsOnSignIn);

        gpg.SendMessage("userSignedOut");
        Assert.False(PlayerPrefs.HasKey(GameConfigs2015.PGS_KEY));
        Assert.False(GameConfigs2015.CSignIn);
    }

    [Fact]
    public void ReferrerIsReportedOnce()
    {
        // "ab" brings no request; "abc_def" is split at the underscore into download_from=abc and
        // d_type=def, and the repeat is not sent once sentref is "yes".
        Send("myreferrer", "ab");
        Send("myreferrer", "abc_def");
        Send("myreferrer", "abc_def");

        // Through a proxy the server's request line carries the full address followed by a space
        // and the HTTP version, hence the trailing space.
        Assert.Equal(1, Count("GET http://referrals.example/gamedownload/download.php?download_from=abc&download_to=com.example.game&d_type=def "));
        Assert.Equal(1, Count("download.php"));
        Assert.Equal("yes", PlayerPrefs.GetString("sentref"));
    }

    [Fact]
    public void ReferrerThatFailedToSendIsSentAgainLater()
    {
        // Port 0 cannot be reached, so the send fails and sentref keeps the referrer itself
        // instead of "yes".
        HttpClient.DefaultProxy = new WebProxy("http://localhost:0");
        Send("myreferrer", "abcd");
        Assert.Equal("abcd", PlayerPrefs.GetString("sentref"));

        HttpClient.DefaultProxy = server;
        // Once the server is back, the stored "abcd" is sent although the new argument is empty;
        // having no underscore, it gets no d_type.
        Program.BuildScene();
        Send("myreferrer", "");

        Assert.Equal(1, Count("GET http://referrals.example/gamedownload/download.php?download_from=abcd&download_to=com.example.game "));
        Assert.Equal("yes", PlayerPrefs.GetString("sentref"));
    }

    [Fact]
    public void PromoCodeAddsCoinsOnce()
    {
        GameConfigs2015.PromoCodeActivated = false;
        Send("onPromoCode", "yes");
        Send("onPromoCode", "yes");

        // 10 seeded coins plus 45000 from the one accepted code; PromoCodeActivated is reset first
        // because static fields outlive each test.
        Assert.Equal(45010, PlayerPrefs.GetInt(GameEnums.Coins));
        Assert.True(GameConfigs2015.PromoCodeActivated);
        Assert.Equal(1, Count("showToast(Successfully Promo Code activated..!)"));
        Assert.Equal(1, Count("showToast(Promo Code already used..!)"));
    }

    [Fact]
    public void SecretPromoCodesUnlockLevelsRaiseTheTesterEventOrAddCoins()
    {
        bool tester = false;
        GameConfigs2015.TesterEventIm += iam => tester = iam;

        Send("onPromoCode", "bribevia3_20");
        Send("onPromoCode", "testertimuz");
        Send("onPromoCode", "timuzcoins393");

        // Each secret code does its work yet still shows the invalid-code toast, hence three
        // toasts; coins are 10 plus 100000.
        Assert.Equal(20, PlayerPrefs.GetInt(GameEnums.missionsUnlocked));
        Assert.True(tester);
        Assert.Equal(100010, PlayerPrefs.GetInt(GameEnums.Coins));
        Assert.Equal(3, Count("showToast(Promo Code Invalid..!)"));
    }

    [Fact]
    public void EmailIsSentUnlessThePlayerSaysNo()
    {
        Send("OnEmail", "player@mail.example");
        Send("OnEmail", "no");

        Assert.Equal(1, Count("emailid.php"));
        Assert.Contains("GET http://mail-host.example/apps/emailid.php?emailid=player@mail.example&gameno=1 ", output.ToString());
    }

    [Fact]
    public void RatingIsSavedWhenTheAnswerIsYes()
    {
        Send("OnRateClicked", "no");
        Assert.False(PlayerPrefs.HasKey("rated"));
        Send("OnRateClicked", "yes");
        Assert.Equal("true", PlayerPrefs.GetString("rated"));
    }

    [Fact]
    public void ShareSendsTheStoreLinkNameAndDescription()
    {
        Send("share");
        Send("fbdone");

        // The link is the store page of gamePackageID, followed by gameName and description joined
        // by a newline.
        Assert.Contains("nativeshare(https://play.google.com/store/apps/details?id=com.example.game, Example Game\nAn example game.)", output.ToString());
        Assert.Contains("showToast(Successfully Shared!)", output.ToString());
    }

    [Fact]
    public void MoreGamesOpensThePublishersStorePage()
    {
        Send("moreGames");
        Assert.Contains("OpenURL market://search?q=pub:", output.ToString());
    }

    [Fact]
    public void ConfigFillsCrossPromotion()
    {
        // These values come from the gameconfigs resource loaded at Start; FreeCashCoins is read
        // at the same index as its game in FreeCashGames, and the racing image is fetched once
        // during the build.
        Assert.Equal("market://details?id=com.example.freegame", GameConfigs2015.DownLoadFreegameData);
        Assert.NotNull(GameConfigs2015.FreeDownloaadGamePic);
        Assert.Equal("http://images.example/moregames/racing.jpg", GameConfigs2015.allMoregamesImgData[0]);
        Assert.Equal("market://details?id=com.example.puzzle", GameConfigs2015.allMoregamesLinkData[1]);
        Assert.True(GameConfigs2015.MoreGameImages.ContainsKey("http://images.example/moregames/puzzle.jpg"));
        Assert.Equal(1, Count("GET http://images.example/moregames/racing.jpg "));
        Assert.Equal(500, GameConfigs2015.FreeCashCoins[GameConfigs2015.FreeCashGames.IndexOf("com.example.runner")]);
        Assert.Equal("Enjoying the game? Rate it!", GameConfigs2015.Rate_text);
        Assert.Equal(100, GameConfigs2015.Rate_Coins);
        Assert.Contains(9, GameConfigs2015.RateLevels_ex);
        Assert.Equal("Share the game with your friends!", GameConfigs2015.Share_text);
        Assert.Equal(200, GameConfigs2015.Share_Coins);
        Assert.Contains(8, GameConfigs2015.ShareLevels_ex);
    }

    [Fact]
    public void InstalledGameEarnsFreeLives()
    {
        Environment.SetEnvironmentVariable("INSTALLED_PACKAGES", "com.example.racing");
        int claimed = 0;
        GameConfigs2015.ClaimedSuccessEvent += () => claimed++;
        GameConfigs2015.currenGame = "com.example.racing";

        // newGamePic is nulled between the two calls, so the later assert shows that
        // refreshNewGameData fills it again.
        GameConfigs2015.downLoadNewGame();
        GameConfigs2015.newGamePic = null;
        GameConfigs2015.refreshNewGameData();

        Assert.Contains("OpenURL market://details?id=com.example.racing&referrer=TrainSim2016_2lives", output.ToString());
        Assert.NotNull(GameConfigs2015.newGamePic);
        // Claiming an installed game returns true, records it in Cdone, raises ClaimedSuccessEvent
        // once and shows the lives toast.
        Assert.True(GameConfigs2015.cliamNow());
        Assert.Equal("com.example.racing", PlayerPrefs.GetString("Cdone"));
        Assert.Equal(1, claimed);
        Assert.Contains("showToast(Congrats! You have earned 2 FREE Lives!)", output.ToString());
    }

    [Fact]
    public void GameNotInstalledSendsThePlayerToTheStoreAgain()
    {
        Environment.SetEnvironmentVariable("INSTALLED_PACKAGES", null);
        // CClaiming names the game being claimed; with nothing installed the claim fails and its
        // store page opens again.
        PlayerPrefs.SetString("CClaiming", "com.example.racing");

        Assert.False(GameConfigs2015.cliamNow());
        Assert.Contains("showToast(Install Game to claim Lives.)", output.ToString());
        Assert.Contains("OpenURL market://details?id=com.example.racing&referrer=TrainSim2016_2lives", output.ToString());
    }

    [Fact]
    public void FreeCashPopupOpensTheStoreOnYesAndClosesOtherwise()
    {
        int raised = 0;
        GameConfigs2015.DownloadFreeCashGame += () => raised++;
        PlayerPrefs.SetInt("CurrentFreeCashGame", GameConfigs2015.FreeCashGames.IndexOf("com.example.runner"));
        GameConfigs2015.IsFreeCashPopupOpened = true;
        Send("OnPopupClicked", "yes");
        // The second yes raises nothing and opens no store page, as the counts of 1 show; a later
        // "no" closes the popup without raising.
        Send("OnPopupClicked", "yes");

        Assert.Equal("com.example.runner", PlayerPrefs.GetString("IsGameInstalling"));
        Assert.Equal(1, raised);
        Assert.Equal(1, Count("OpenURL market://details?id=com.example.runner"));

        GameConfigs2015.IsFreeCashPopupOpened = true;
        Send("OnPopupClicked", "no");
        Assert.False(GameConfigs2015.IsFreeCashPopupOpened);
        Assert.Equal(1, raised);
    }

    [Fact]
    public void MenuPageShowsGooglePlusButtonsAndRefreshesTheClaimPicture()
    {
        // The menu message makes and hides the Google+ buttons through PlusButtonsAPIExample and
        // takes currenGame from CClaiming.
        PlayerPrefs.SetString("CClaiming", "com.example.puzzle");
        GameConfigs2015.newGamePic = null;
        Send("onMenuPageAdEvent");

        Assert.Contains("Google+ buttons created", output.ToString());
        Assert.Contains("Google+ buttons hidden", output.ToString());
        Assert.Equal("com.example.puzzle", GameConfigs2015.currenGame);
        Assert.NotNull(GameConfigs2015.newGamePic);
    }

    [Fact]
    public void GameEventsReachTheirListeners()
    {
        int raised = 0;
        // The different weights tell the events apart: 1 from SetSkipLevel plus 10 from setting
        // ShouldUpdateXML gives 11.
        GameConfigs2015.CheckSkipLevelEvent += () => raised++;
        GameConfigs2015.UpdateXMLEvent += () => raised += 10;

        GameConfigs2015.SetSkipLevel();
        GameConfigs2015.ShouldUpdateXML = true;

        Assert.Equal(11, raised);
    }
}
