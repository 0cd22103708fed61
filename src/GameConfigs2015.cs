/*
 * Keeps one instance alive across scenes that sets default saved player values on first run,
 * tracks Google Play Games sign-in, and answers public single-string handlers (referrer, promo
 * code, email, rating, popups) by updating PlayerPrefs and sending HTTP requests. Awake stores the
 * instance in mee, and the static methods that start coroutines through mee need it to have run
 * first. setMoreGames reads gameConfigs.mee.xmlDoc to fill static URL arrays, reward lists and
 * rate/share settings, and starts image downloads. refreshNewGameData, downLoadNewGame and
 * cliamNow pass one promoted package through the CClaiming key, from image load to store visit to
 * reward. Other classes learn of results through the static events and fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using Prime31;

public class GameConfigs2015 : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; static methods use it to start coroutines and Invoke, so calling them before
    /// Awake throws a NullReferenceException.
    /// </summary>
    public static GameConfigs2015 mee;
    /// <summary>
    /// PlayerPrefs key that holds the sign-in parameter while signed in; whether it exists decides
    /// if Awake re-authenticates.
    /// </summary>
    public const string PGS_KEY = "PGSSignedIn";
    public static bool isAIActivated = false;
    public static bool isFullMsgCame = false;
    public static bool ShowLeaderBoardsOnSignIn = false;
    public static bool ShowAchievementsOnSignIn = false;
    public static bool IsFreeCashPopupOpened = false;
    public static bool ShowSavedGamessOnSignIn = false;

    /// <summary>
    /// Parallel to FreeCashCoins: index i of each list describes the same game, so both must always
    /// be appended together.
    /// </summary>
    public static List<string> FreeCashGames = new List<string>();
    public static List<int> FreeCashCoins = new List<int>();

    /// <summary>
    /// Mirrors the last authentication result, set only through PlayerSigned.
    /// </summary>
    public static bool CSignIn = false;
    void OnEnable()
    {
    }

    void OnDisable()
    {
    }


    void Start()
    {
        // Runs only when GivenLives exists but neither Limit nor the version key does. It then
        // writes both keys once, and after that the condition is false on every later start.
        if(PlayerPrefs.HasKey("GivenLives") && !PlayerPrefs.HasKey("Limit") && !PlayerPrefs.HasKey("Trainsimulator2k16CurrentVersion"))
        {
            PlayerPrefs.SetFloat("Limit",24f);
            PlayerPrefs.SetFloat("Trainsimulator2k16CurrentVersion",1.1f);
        }

        // Each default below is written only when its key is missing, so saved progress is never
        // overwritten. A fresh install starts with 0 distance, 10 coins, 3 keys and 1 unlocked
        // mission.
        if (!PlayerPrefs.HasKey(gameConfigs.NoAdsDone))
        {
            PlayerPrefs.SetString(gameConfigs.NoAdsDone, "false");
        }

        if (!PlayerPrefs.HasKey(GameEnums.Distance))
        {
            PlayerPrefs.SetInt(GameEnums.Distance, 0);
        }

        if (!PlayerPrefs.HasKey(GameEnums.Coins))
        {
            PlayerPrefs.SetInt(GameEnums.Coins,10);
        }
        if (!PlayerPrefs.HasKey(GameEnums.Keys))
        {
            PlayerPrefs.SetInt(GameEnums.Keys, 3);
        }
        if (!PlayerPrefs.HasKey(GameEnums.missionsUnlocked))
        {
            PlayerPrefs.SetInt(GameEnums.missionsUnlocked, 1);
        }


        // Counts every Start, with the first run storing 1.
        PlayerPrefs.SetInt("gameOpenCount", PlayerPrefs.GetInt("gameOpenCount", 0) + 1);
        // Ends up equal to the number of starts: 1 on the first, then incremented by one each
        // time.
        if (!PlayerPrefs.HasKey("fbloginandinvite"))
            PlayerPrefs.SetInt("fbloginandinvite", 1);
        else
            PlayerPrefs.SetInt("fbloginandinvite", PlayerPrefs.GetInt("fbloginandinvite", 1) + 1);
        // Reset on each start so a share reward flag from a previous session does not carry over.
        IsShareCoins = false;
    }



    void Awake()
    {
        mee = this;
        // Keeps this object alive across scene loads, so mee and the event subscriptions below
        // stay valid.
        DontDestroyOnLoad(gameObject);

        // Listen to all GPG events
        GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
        GPGManager.userSignedOutEvent += userSignedOutEvent;
        GPGManager.authenticationFailedEvent += HandleauthenticationFailedEvent;


        // We can't count on person still been logged in
        if (PlayerPrefs.HasKey(PGS_KEY))
            PlayGameServices.authenticate();
    }

    /// <summary>
    /// A failed sign-in drops any pending request to open achievements or leaderboards once signed
    /// in.
    /// </summary>
    void HandleauthenticationFailedEvent(string obj)
    {
        Debug.Log("Zoltek Authentication failed because of : " + obj);
        ShowAchievementsOnSignIn = false;
        ShowLeaderBoardsOnSignIn = false;
    }

    /// <summary>
    /// Raises CheckSkipLevelEvent only when it has subscribers. Raising an event with none would
    /// throw.
    /// </summary>
    public static void SetSkipLevel()
    {
        if (CheckSkipLevelEvent != null)
        {
            CheckSkipLevelEvent();
        }
    }

    /// <summary>
    /// Saving the parameter under PGS_KEY makes the next Awake authenticate again automatically.
    /// </summary>
    void authenticationSucceededEvent(string param)
    {
        Debug.Log("Unity authenticationSucceededEvent1 " + param);

        PlayerPrefs.SetString(PGS_KEY, param);
        PlayerSigned(true);

    }

    public void PlayerSigned(bool signedIn)
    {
        CSignIn = signedIn;
    }

    /// <summary>
    /// Deleting the key stops Awake from authenticating again on the next launch.
    /// </summary>
    void userSignedOutEvent()
    {
        PlayerPrefs.DeleteKey(PGS_KEY);
        PlayerSigned(false);
    }
    /// <summary>
    /// The share counts as done only when no error text is given, whether the value is null or
    /// empty.
    /// </summary>
    void finishedSharingEvent(string errorOrNull)
    {
        if (errorOrNull == string.Empty || errorOrNull == null)
        {
            PlayerPrefs.SetInt("gplussharedone", 1);
        }
    }

    public static void moreGames()
    {
        Application.OpenURL("market://search?q=pub:Dratavex Games");
    }
    public static void share()
    {
        // Builds the store details page link for this game's package and passes it, with the game
        // name and description joined by a newline, to a static method on an Android Java class.
        string Link = "https://play.google.com/store/apps/details?id=" + gameConfigs.gamePackageID;
        using (AndroidJavaClass jnc = new AndroidJavaClass("com.bribevia.moregames.webViewClass"))
            jnc.CallStatic("nativeshare", Link, gameConfigs.mee.gameName + "\n" + gameConfigs.mee.description);
    }
    public void OnRateClicked(string clicked)
    {
        // Only the exact, case-sensitive answer "yes" marks the game as rated. Any other answer
        // leaves the flag unchanged.
        if (string.Equals(clicked, "yes"))
        {
            PlayerPrefs.SetString("rated", "true");


        }


    }
    public void fbdone()
    {
        gameConfigs.mee.jarToast("Successfully Shared!");
    }











    /// <summary>
    /// The setter ignores the assigned value: assigning either true or false raises UpdateXMLEvent
    /// if anyone listens.
    /// </summary>
    public static bool ShouldUpdateXML
    {
        set
        {
            if (UpdateXMLEvent != null)
            {
                UpdateXMLEvent();
            }
        }
    }

    public static bool PromoCodeActivated = false;
    public delegate void ClaimedSuccess();
    public static event ClaimedSuccess ClaimedSuccessEvent;
    public delegate void UpdateXML();
    public static event UpdateXML UpdateXMLEvent;
    public delegate void UpdateLangXML();
    public static event UpdateXML UpdateLangXMLEvent;
    public delegate void CheckSkipLevel();
    public static event UpdateXML CheckSkipLevelEvent;
    public delegate void TesterIam(bool iam);
    public static event TesterIam TesterEventIm;

    public static event UpdateXML DownloadFreeCashGame;
    public static string myrefff = string.Empty;
    /// <summary>
    /// Guards against overlapping referrer uploads. referrerstore clears it when its request
    /// finishes.
    /// </summary>
    bool processingRef = false;



    /// <summary>
    /// The sentref key holds one of three things: nothing (no referrer yet), the referrer string
    /// (upload pending or failed), or "yes" (uploaded). A new referrer longer than 2 characters is
    /// stored there before upload. Otherwise, a pending value longer than 3 characters is retried.
    /// If neither applies, the guard is released at once.
    /// </summary>
    public void myreferrer(string myref)
    {
        if (processingRef) return;
        processingRef = true;
        if (PlayerPrefs.GetString("sentref", "no") != "yes" && myref.Length > 2)
        {
            print("Zoltek unity got referrer GC2015 =" + myref);
            // Send to server
            myrefff = myref;
            PlayerPrefs.SetString("sentref", myref);
            StartCoroutine(referrerstore(myref));

        }

        else
        {
            // Trace: a first call with "abc_1" stores "abc_1" and uploads it. If the upload fails,
            // sentref still holds "abc_1", so a later call with a short or empty referrer lands
            // here and retries it.
            if (PlayerPrefs.GetString("sentref", "no") != "yes" && PlayerPrefs.GetString("sentref").Length > 3)
            {
                print("Zoltek referrer GC2015 failed last time trying now..=" + PlayerPrefs.GetString("sentref"));
                StartCoroutine(referrerstore(PlayerPrefs.GetString("sentref")));

            }
            else
                processingRef = false;
        }
    }
    public void onPromoCode(string code)
    {
        Debug.Log("promo applied="+code );
        // "yes" grants 45000 coins once, guarded by IsPromocodeUsed. Any other code shows the
        // invalid toast and still goes on to the separate checks below.
        if (code == "yes")
        {
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("IsPromocodeUsed", string.Empty)))
            {
                PlayerPrefs.SetString("IsPromocodeUsed", "Used");
                gameConfigs.mee.jarToast("Successfully Promo Code activated..!");
                PlayerPrefs.SetInt(GameEnums.Coins, PlayerPrefs.GetInt(GameEnums.Coins) + 45000);

                PromoCodeActivated = true;
            }
            else
            {
                gameConfigs.mee.jarToast("Promo Code already used..!");
            }
        }
        else
        {
            gameConfigs.mee.jarToast("Promo Code Invalid..!");
        }

        if (code == "bribevia335" )
        {
            PlayerPrefs.SetInt("UnloackedLevelsCount",35);

        }
        if (code == "testertimuz" )
        {
            if (TesterEventIm != null)
                TesterEventIm(true);

        }

        if (code == "bribevia315")
        {
            PlayerPrefs.SetInt("UnloackedLevelsCount", 15);

        }
        if (code == "timuzcoins393")
        {
                PlayerPrefs.SetInt(GameEnums.Coins, PlayerPrefs.GetInt(GameEnums.Coins) + 100000);

        }
        // Contains matches the prefix anywhere, but Substring(10) assumes the 10-character prefix
        // is at the start. For example, the prefix followed by "7" sets missionsUnlocked to 7.
        // Non-numeric text after the prefix makes int.Parse throw.
        if (code.Contains("bribevia3_"))
        {
            PlayerPrefs.SetInt(GameEnums.missionsUnlocked, int.Parse(code.Substring(10,code.Length-10)));

        }

    }

    public void OnEmail(string email)
    {
        // "no" means the user declined; any other value is sent.
        if (email != "no")
        {
            print("Zoltek got email and sending =" + email);
            // Send to server
            StartCoroutine(storeEmail(email));
        }

        else
        {
            print("Zoltek user email not giving..");
        }
    }


    IEnumerator storeEmail(string email)
    {
        // For a value containing ".xml", only the text before the first dot is sent.
        if (email.Contains(".xml"))
            email = email.Split('.')[0];
        WWW www = new WWW("http://mail-host.example/apps/emailid.php?emailid=" + email + "&gameno=" + gameConfigs.mee.gameXML_ID);
        yield return www;
        if (www.error == null)
        {
            print("Zoltek stored email to server..");

        }
    }
    IEnumerator referrerstore(string referrer)
    {

        string url;
        // A referrer with an underscore is split into a source (before the first "_") and a
        // download type (after it). For example, "abc_2" sends source abc and type 2, and anything
        // after a second underscore is dropped.
        if (referrer.Contains("_"))
        {
            url= "http://referrals.example/gamedownload/download.php?download_from=" + referrer.Split('_')[0] + "&download_to=" + gameConfigs.gamePackageID + "&d_type=" + referrer.Split('_')[1];
        }
        else
        {
            url= "http://referrals.example/gamedownload/download.php?download_from=" + referrer + "&download_to=" + gameConfigs.gamePackageID;
        }
        WWW www = new WWW(url);
        yield return www;
        // Released before checking the result, so a failed upload can be retried by the next
        // myreferrer call.
        processingRef = false;
        if (www.error == null)
        {
            print("Zoltek stored referrer to server..");
            // "yes" marks success and ends all future retries in myreferrer.
            PlayerPrefs.SetString("sentref", "yes");

        }
        else
        {
            print("Zoltek Error at referrer to server.." + www.error);
        }
    }




    public void onMenuPageAdEvent()
    {
            // Any exception while creating the buttons is swallowed, so refreshNewGameData below
            // still runs.
            try
            {
                if (PlusButtonsAPIExample.mee)
                {
                    Debug.LogWarning("Creating Button GPlus");
                    PlusButtonsAPIExample.mee.CreatePlusButtons();
                    PlusButtonsAPIExample.mee.HideButtons();
                }
            }
            catch (System.Exception)
            {
            }
            refreshNewGameData();
    }
    public void onLevelCompletePageAdEvent()
    {

    }
    public void onLevelFailPageAdEvent()
    {
    }
    public void onIngamePageEvent()
    {


    }
    public void onOthersPageAdEvent()
    {

    }



    public void OnNoAdsMessageOkay(string message)
    {

    }
    public static Texture newGamePic;
    public static List<int> RateLevels_ex = new List<int>();
    public static List<int> ShareLevels_ex = new List<int>();
    public static int Rate_Coins;
    public static string Rate_text;
    public static string Share_text;
    public static int Share_Coins;
    public static bool IsShareCoins;
    public static string currenGame = "";
    public static string[] allMoregamesImgData;
    public static string[] allMoregamesLinkData;

    public static Dictionary<string, Texture> MoreGameImages = new Dictionary<string, Texture>();
    static string MoreGamesPngLocation = "";

    public static string FBShare_text;
    public static int FBShare_Coins;
    public static string DownLoadFreegameData;
    public static string DownLoadFreegameImg;
    public static Texture FreeDownloaadGamePic;
    /// <summary>
    /// Takes the third dot-separated segment of a package ID. For example, "com.studio.racer" gives
    /// MoreGamesPngLocation + "racer.jpg". An ID with fewer than two dots throws an
    /// IndexOutOfRangeException.
    /// </summary>
    public static string getPngUrl(string str)
    {
        return MoreGamesPngLocation + str.Split('.')[2]+".jpg";

    }
    public static string getLinkToUrl(string str)
    {

        return "market://details?id=" + str;
    }
    /// <summary>
    /// Clears the shown promoted game first. It reloads the image only when a claim is pending, so
    /// with no pending claim newGamePic stays null.
    /// </summary>
    public static void refreshNewGameData()
    {

        newGamePic = null;
        currenGame = string.Empty;

        if (PlayerPrefs.GetString("CClaiming", string.Empty) != string.Empty)
        {
            currenGame = PlayerPrefs.GetString("CClaiming");
            string url = getPngUrl(PlayerPrefs.GetString("CClaiming"));
            print("--- image load link 111:::" + url);

            mee.StartCoroutine(loadImage(url));
        }

    }

    /// <summary>
    /// Appends "_" plus the game to the newgames list, so an empty list becomes "_id1" and then
    /// "_id1_id2". It then opens that game's store page with a referrer tag.
    /// </summary>
    public static void downLoadNewGame()
    {
        PlayerPrefs.SetString("CClaiming", currenGame);
        string claimstr = PlayerPrefs.GetString("newgames", string.Empty) + "_" + currenGame;
        PlayerPrefs.SetString("newgames", claimstr);

        gameConfigs.mee.jarToast("Come back and Claim after installed the game");


        Application.OpenURL("market://details?id="+  PlayerPrefs.GetString("CClaiming")+ "&referrer=TrainSim2016_2lives");

    }

    /// <summary>
    /// The reward is granted only when the pending package is actually installed. Moving it to
    /// Cdone and clearing CClaiming prevents a second claim. Listeners of ClaimedSuccessEvent are
    /// expected to apply the reward.
    /// </summary>
    public static bool cliamNow()
    {
        currenGame =  PlayerPrefs.GetString("CClaiming", string.Empty);
        if (currenGame != string.Empty && gameConfigs.isGameInstalled(currenGame))
        {
            PlayerPrefs.SetString("Cdone", PlayerPrefs.GetString("CClaiming", string.Empty));
            PlayerPrefs.SetString("CClaiming", string.Empty);
            if (ClaimedSuccessEvent != null)
            {
                ClaimedSuccessEvent();
            }
            gameConfigs.mee.jarToast("Congrats! You have earned 2 FREE Lives!");

            currenGame = string.Empty;
            refreshNewGameData();
            return true;
        }
        else
        {
            gameConfigs.mee.jarToast("Install Game to claim Lives.");
            // Invoke finds the method by name string, so renaming trythis silently breaks the
            // one-second delayed store reopen.
            mee.Invoke("trythis", 1);
            return false;
        }
    }

    void trythis()
    {
        Application.OpenURL("market://details?id=" + PlayerPrefs.GetString("CClaiming") + "&referrer=TrainSim2016_2lives");

    }

    /// <summary>
    /// On failure, newGamePic stays at whatever it held before, which is null after
    /// refreshNewGameData.
    /// </summary>
    public static IEnumerator loadImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null)
        {
            newGamePic = www.texture;
        }
        else
        {
            Debug.Log("Zoltek no Image Loaded.." + www.error);
        }
    }

    /// <summary>
    /// Images are keyed by their URL, so duplicate URLs keep only the first texture downloaded.
    /// </summary>
    public static IEnumerator loadMgImage(int index)
    {
        WWW www = new WWW(allMoregamesImgData[index]);

        yield return www;
        if (www != null && www.error == null)
        {
            Texture mgImage = www.texture;
            if (!MoreGameImages.ContainsKey(allMoregamesImgData[index]))
            {
                MoreGameImages.Add(allMoregamesImgData[index], mgImage);
            }
        }
    }

    public static IEnumerator DownloadGameImage()
    {
        WWW www = new WWW(DownLoadFreegameImg);
        yield return www;
        if (www != null && www.error == null)
        {
            FreeDownloaadGamePic = www.texture;

        }
    }

    void loadSnapshotSucceededEvent(GPGSnapshot snapshot)
    {
        Debug.Log("Zoltek5 loadSnapshotSucceededEvent");
        Utils.logObject(snapshot);
    }


    void loadSnapshotFailedEvent(string error)
    {
        Debug.Log("Zoltek5 loadSnapshotFailedEvent: " + error);
    }


    void saveSnapshotSucceededEvent()
    {
        Debug.Log("Zoltek5  saveSnapshotSucceededEvent");
    }


    void saveSnapshotFailedEvent(string error)
    {
        Debug.Log("Zoltek5 saveSnapshotFailedEvent: " + error);
    }

    /// <summary>
    /// XmlNodeList's indexer returns null when nothing matches, so the DownLoadFreegame and
    /// moregamepngs sections are optional. ratepopup and sharepopup are dereferenced without a
    /// check, so both must exist. Lists are appended rather than cleared, so each call adds to the
    /// ones already filled.
    /// </summary>
    public void setMoreGames()
    {
        Debug.Log("Free DownLoad:=" + gameConfigs.mee.xmlDoc.SelectNodes("gameconfigs/DownLoadFreegame")[0]);
        if (gameConfigs.mee.xmlDoc.SelectNodes("gameconfigs/DownLoadFreegame")[0] != null)
        {
            DownLoadFreegameImg = gameConfigs.mee.xmlDoc.SelectNodes("gameconfigs/DownLoadFreegame")[0].Attributes.GetNamedItem("FreegameImg").Value;
            DownLoadFreegameData = gameConfigs.mee.xmlDoc.SelectNodes("gameconfigs/DownLoadFreegame")[0].Attributes.GetNamedItem("FreegameLink").Value;
            mee.StartCoroutine(DownloadGameImage());
        }
        if (gameConfigs.mee.xmlDoc.SelectNodes("gameconfigs/moregamepngs")[0] != null)
        {
            MoreGamesPngLocation = gameConfigs.mee.xmlDoc.SelectNodes("gameconfigs/moregamepngs")[0].Attributes.GetNamedItem("FolderLocation").Value;

            int noOfApps = gameConfigs.mee.xmlDoc.SelectNodes("gameconfigs/moregame").Count;
            allMoregamesImgData = new string[noOfApps];
            allMoregamesLinkData = new string[noOfApps];

            for (int i = 0; i < noOfApps; i++)
            {
                XmlNode game = gameConfigs.mee.xmlDoc.SelectNodes("gameconfigs/moregame")[i];

                string pgname = game.Attributes.GetNamedItem("packageID").Value;
                // A game with a non-empty downloadcoins value goes only to the free-cash lists,
                // and its slots in allMoregamesImgData and allMoregamesLinkData stay null. Every
                // other game gets an image URL, a store link and an image download.
                if (game.Attributes.GetNamedItem("downloadcoins") != null && game.Attributes.GetNamedItem("downloadcoins").Value != string.Empty)
                {
                    FreeCashGames.Add(pgname);
                    FreeCashCoins.Add(int.Parse(game.Attributes.GetNamedItem("downloadcoins").Value));
                }
                else
                {
                    allMoregamesImgData[i] = getPngUrl(pgname);
                    allMoregamesLinkData[i] = getLinkToUrl(pgname);
                    mee.StartCoroutine(loadMgImage(i));
                }
            }
        }

        XmlNode rate=gameConfigs.mee.xmlDoc.SelectNodes("gameconfigs/ratepopup")[0];
        XmlNode share=gameConfigs.mee.xmlDoc.SelectNodes("gameconfigs/sharepopup")[0];

        Rate_text=rate.Attributes.GetNamedItem("ratemsg").Value;
        Rate_Coins= int.Parse(rate.Attributes.GetNamedItem("ratecoins").Value);
        string li =rate.Attributes.GetNamedItem ("levelNums").Value;
        string[] levels = new string[1];
        // levelNums "3_7_12" gives levels 3, 7 and 12, while "5" gives just 5. Every part must be
        // an integer, or int.Parse throws.
        if(li.Contains("_")){
            levels=li.Split('_');
        }else{
            levels[0] = li;
        }

        if (levels.Length != 0) {
            for (int i=0; i<levels.Length; i++) {
                RateLevels_ex.Add (int.Parse (levels [i]));
            }
        }

        Share_text = share.Attributes.GetNamedItem("sharemsg").Value;
        Share_Coins = int.Parse(share.Attributes.GetNamedItem("sharecoins").Value);

        // Parsed the same way as the rate levels, with underscore-separated integers.
        string lis = share.Attributes.GetNamedItem("levelNums").Value;
        string[] slevels = new string[1];
        if (lis.Contains("_"))
        {
            slevels = lis.Split('_');
        }
        else
            slevels[0] = lis;
        if (slevels.Length != 0)
        {
            for (int i = 0; i < slevels.Length; i++)
            {
                ShareLevels_ex.Add(int.Parse(slevels[i]));
            }
        }
        print("Share_Coins " + Share_Coins);
    }

    public void OnPopupClicked(string answer)
    {
        if (answer == "yes")
        {

            // Acts only when the free-cash popup was the one opened. CurrentFreeCashGame must be a
            // valid index into FreeCashGames. The chosen package is saved under IsGameInstalling
            // before the store page opens.
            if (IsFreeCashPopupOpened)
            {
                IsFreeCashPopupOpened = false;

                PlayerPrefs.SetString("IsGameInstalling", FreeCashGames[PlayerPrefs.GetInt("CurrentFreeCashGame")]);
                if (DownloadFreeCashGame != null)
                    DownloadFreeCashGame();
                Application.OpenURL(getLinkToUrl(PlayerPrefs.GetString("IsGameInstalling")));
            }
        }
        else
        {
            IsFreeCashPopupOpened = false;
        }
    }
}
