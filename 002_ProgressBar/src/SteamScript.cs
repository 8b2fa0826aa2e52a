/*
 * Runs Steam startup checks and then gives Photon the player's Steam name. It quits when Steam is
 * not initialized and, outside the editor, when Steamworks asks to relaunch the app or reports the
 * account does not own it.
 */
using UnityEngine;
using System.IO;

public class SteamScript : MonoBehaviour
{
	void Start()
	{
		if (!SteamManager.Initialized)
		{
			Debug.Log("SteamScript :: Start() - Steam Manager is not initialized");

			Application.Quit();
			return;
		}

		DeleteSteamAppID();

		if (!Application.isEditor)
		{
			if (Steamworks.SteamAPI.RestartAppIfNecessary((Steamworks.AppId_t)514990))
			{
				Debug.Log("RestartAppIfNecessary returned true. The app was started by double clicking the exe directly. This is bad.");

				Application.Quit();
				return;
			}

			if (!Steamworks.SteamApps.BIsSubscribedApp((Steamworks.AppId_t)514990))
			{
				Debug.Log("BIsSubscribed returned false. The user doesn't own the game. Bail out.");

				Application.Quit();
				return;
			}
		}

		string steamName = Steamworks.SteamFriends.GetPersonaName();
		// Names are cut to 15 characters: a 20-character name keeps its first 15.
		if (steamName.Length > 15)
        {
			steamName = steamName.Substring(0, 15);
		}
		PhotonNetwork.player.name = steamName;
		Debug.Log("SteamScript :: Start() - Steam name is: "+steamName+". Photon has it set now.");
	}

	/// <summary>
	/// Outside the editor, deletes steam_appid.txt from the working directory and requests a quit
	/// once it is gone; if the file remains, it logs an error and quits.
	/// </summary>
	void DeleteSteamAppID()
	{
		if (Application.isEditor)
		{
			return;
		}

		if (File.Exists("steam_appid.txt"))
		{
			try
			{
				File.Delete("steam_appid.txt");
				Application.Quit();
			}
			catch ( System.Exception e )
			{
				Debug.Log(e.Message);
			}

			if (File.Exists("steam_appid.txt"))
			{
				Debug.LogError("Cannot delete steam_appid.txt. Quitting...");
				Application.Quit();
			}
		}
	}
}
