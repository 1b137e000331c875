// Stand-in for Steamworks.NET and its SteamManager: no Steam client runs here, so Steam never starts and no avatar is found.
using UnityEngine;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong id)
        {
            m_SteamID = id;
        }
    }

    public static class SteamFriends
    {
        /// <summary>
        /// Always 0 here, which Steamworks uses to mean the user has no avatar set.
        /// </summary>
        public static int GetMediumFriendAvatar(CSteamID steamIDFriend) => 0;
    }

    public static class SteamUtils
    {
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) => false;
    }
}

public class SteamManager : MonoBehaviour
{
    static SteamManager instance;

    public static bool Initialized { get; private set; }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        Initialized = false;
        Debug.Log("[Steamworks.NET] SteamAPI_Init() failed: no Steam client is running.");
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
