/*
 * Stores and retrieves a GamePrefs object as a whole, through one setter and one getter.
 */
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.command.api;
using strange.extensions.command.impl;

public interface IGamePrefsDataService
{
    void SetPrefs (GamePrefs prefs);
    GamePrefs GetPrefs ();
}
