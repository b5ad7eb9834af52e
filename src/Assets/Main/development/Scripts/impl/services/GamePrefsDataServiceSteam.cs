/*
 * When Steam is running, sets the default game language from the Steam client's language by
 * mapping Steam's language names onto the game's Language values. Otherwise the prefs are left
 * untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;

public class GamePrefsDataServiceSteam:GamePrefsDataServiceExt 
{
	/// <summary>
	/// Keys are Steam language codes. Only french, german and russian map to their own Language,
	/// and every other listed code maps to EN.
	/// </summary>
	private Dictionary<string,Language> _steamLanguages = new Dictionary<string,Language>
	{
		{"brazilian",Language.EN},
		{"bulgarian",Language.EN},
		{"czech",Language.EN},
		{"danish",Language.EN},
		{"dutch",Language.EN},
		{"english",Language.EN},
		{"finnish",Language.EN},
		{"french",Language.FR},
		{"german",Language.DE},
		{"greek",Language.EN},
		{"hungarian",Language.EN},
		{"italian",Language.EN},
		{"japanese",Language.EN},
		{"koreana",Language.EN},
		{"norwegian",Language.EN},
		{"polish",Language.EN},
		{"portuguese",Language.EN},
		{"romanian",Language.EN},
		{"russian",Language.RU},
		{"schinese",Language.EN},
		{"spanish",Language.EN},
		{"swedish",Language.EN},
		{"tchinese",Language.EN},
		{"thai",Language.EN},
		{"turkish",Language.EN},
		{"ukrainian",Language.EN}
	};

	#region implementation

	protected override void SetDefaultLanguage(GamePrefs prefs)
	{
		if(SteamManager.Initialized)
		{
			SteamUser.GetSteamID();

			Language steamLanguage;
			// A code that is missing from the table also gives EN.
			if(_steamLanguages.TryGetValue(SteamApps.GetCurrentGameLanguage(),out steamLanguage))
			{
				prefs.language = steamLanguage;
			}
			else
			{
				prefs.language = Language.EN;
			}
		}
	}
	
	#endregion 
}
