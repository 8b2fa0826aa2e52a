// Stand-in for Steamworks.NET (Steam, a sign-in and store service): the client API as a running, signed-in
// Steam client would answer it here, with callbacks queued and delivered by SteamAPI.RunCallbacks. The game
// is not owned here: SteamApps.BIsSubscribedApp answers false, and only the tests can change that.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace Steamworks
{
    public static class SteamAPI
    {
        static readonly List<Action> s_Queue = new List<Action>();
        internal static readonly List<object> s_Callbacks = new List<object>();

        // This client started the game itself, so no restart through Steam is needed.
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return false; }

        public static void RunCallbacks()
        {
            var due = s_Queue.ToList();
            s_Queue.Clear();
            foreach (var deliver in due) deliver();
        }

        internal static void Post<T>(T data)
        {
            s_Queue.Add(() =>
            {
                foreach (var c in s_Callbacks.OfType<Callback<T>>().ToList()) c.m_Func(data);
            });
        }

        internal static void Reset()
        {
            s_Queue.Clear();
            s_Callbacks.Clear();
            SteamApps.s_Owned = false;
            SteamUserStats.Reset();
            SteamInventory.Reset();
            SteamManager.s_Instance = null;
            SteamManager.s_ClientDown = false;
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        internal readonly DispatchDelegate m_Func;

        Callback(DispatchDelegate func) { m_Func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var c = new Callback<T>(func);
            SteamAPI.s_Callbacks.Add(c);
            return c;
        }
    }

    public static class SteamApps
    {
        // Nothing was bought here; only the tests may set this.
        internal static bool s_Owned;

        public static bool BIsSubscribedApp(AppId_t appID) { return s_Owned; }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return Environment.UserName; }
    }

    public static class SteamUtils
    {
        // The SDK's example app id: the stand-in client is not told the game's own.
        internal static AppId_t s_AppId = new AppId_t(480);

        public static AppId_t GetAppID() { return s_AppId; }
    }

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultInvalidParam = 8,
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public static explicit operator AppId_t(uint value) { return new AppId_t(value); }
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID) { m_GameID = nAppID.m_AppId; }

        public static explicit operator ulong(CGameID that) { return that.m_GameID; }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }
}
