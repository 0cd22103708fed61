// Stand-in for the Play Games plugin, a sign-in service that is not rebuilt here. Its native side reports by
// message to the GPGManager object; Play Games Services are not on this machine, so authenticate fails.
using System;
using UnityEngine;

namespace Prime31
{
    public class GPGManager : MonoBehaviour
    {
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;
        public static event Action userSignedOutEvent;

        public static void authenticationSucceeded(string playerId)
        {
            if (authenticationSucceededEvent != null)
                authenticationSucceededEvent(playerId);
        }

        public static void authenticationFailed(string error)
        {
            if (authenticationFailedEvent != null)
                authenticationFailedEvent(error);
        }

        public static void userSignedOut()
        {
            if (userSignedOutEvent != null)
                userSignedOutEvent();
        }
    }

    public static class PlayGameServices
    {
        public static void authenticate()
        {
            GPGManager.authenticationFailed("Play Games Services are not on this machine");
        }
    }

    public class GPGSnapshot
    {
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(obj);
        }
    }
}
