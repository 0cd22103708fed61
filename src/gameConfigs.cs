/*
 * Holds the game's identity strings and the parsed gameconfigs XML, and wraps two static calls
 * into the Android plugin class: a toast and an installed-package check. Awake publishes the
 * instance in mee as soon as the component is added, before any Start is sent.
 */
using UnityEngine;
using System.Xml;

public class gameConfigs : MonoBehaviour
{
    public static gameConfigs mee;
    public const string NoAdsDone = "NoAdsDone";
    public static string gamePackageID = "com.example.game";
    public string gameName = "Example Game";
    public string description = "An example game.";
    public string gameXML_ID = "1";
    public XmlDocument xmlDoc;

    void Awake()
    {
        mee = this;
    }

    void Start()
    {
        xmlDoc = new XmlDocument();
        // Needs a gameconfigs resource beside the program, and fills xmlDoc before setMoreGames
        // runs.
        xmlDoc.LoadXml((Resources.Load("gameconfigs") as TextAsset).text);
        GameConfigs2015.mee.setMoreGames();
    }

    public void jarToast(string msg)
    {
        using (AndroidJavaClass jnc = new AndroidJavaClass("com.bribevia.moregames.webViewClass"))
            jnc.CallStatic("showToast", msg);
    }

    public static bool isGameInstalled(string packageID)
    {
        using (AndroidJavaClass jnc = new AndroidJavaClass("com.bribevia.moregames.webViewClass"))
            return jnc.CallStatic<bool>("isAppInstalled", packageID);
    }
}
