/*
 * Constants: intro, entry and menu scene names, UI object names and a GUI scale factor.
 */
using UnityEngine;
using Xft;

public class XB1_TELDANEX : XB1_BaseManager
{
    public const string XB1_INTRO_SCENENAME = "XB1_MainIntro";
    public const string XB1_ENTRYPOINT_SCENENAME = "XB1_Main";

    public const string MAIN_MENU_SCENENAME = "MainMenu";

    public const string OPEN_USER_SELECTOR_BUTTON = "XB1_UserSelector";
    public const string USERNAME_TEXT_PREFABNAME = "XB1_UserNameText";

    public const float GUISCALE = 0.7474f;
}
