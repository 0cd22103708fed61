// The host's part: starts the stand-in game server, builds the scene, sends it Start, then delivers each line
// "ObjectName MethodName [argument]" of standard input as Unity's UnitySendMessage does, until the input ends.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Prime31;

public static class Program
{
    public static readonly Dictionary<string, GameObject> scene = new Dictionary<string, GameObject>();

    public static void Main()
    {
        HttpClient.DefaultProxy = new WebProxy(new GameServer().Address);
        BuildScene();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] message = line.Trim().Split(' ', 3);
            if (message.Length < 2)
                continue;
            try
            {
                scene[message[0]].SendMessage(message[1], message.Length > 2 ? message[2] : "");
            }
            catch (Exception e)
            {
                Debug.LogWarning((e.InnerException ?? e).ToString());
            }
        }
    }

    public static void BuildScene()
    {
        GameObject game = new GameObject("GameConfigs2015");
        game.AddComponent<gameConfigs>();
        game.AddComponent<GameConfigs2015>();
        game.AddComponent<PlusButtonsAPIExample>();
        GameObject gpg = new GameObject("GPGManager");
        gpg.AddComponent<GPGManager>();
        scene[game.name] = game;
        scene[gpg.name] = gpg;
        game.SendMessage("Start");
    }
}
