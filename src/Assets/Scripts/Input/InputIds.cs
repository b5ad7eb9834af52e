/// <summary>
/// Integer ID for each game action: UI navigation first, then movement, rotation, boost, firing,
/// switching, items, map and inventory. Every field name here also appears as a string field in
/// InputNames.
/// </summary>
public struct InputIds {
    public int DEV_MENU;
    public int MENU;
    public int UI_X;
    public int UI_Y;
    public int UI_CONFIRM;
    public int UI_CANCEL;
    public int UI_NEXTPAGE;
    public int UI_PREVPAGE;

    public int MOVE_X;
    public int MOVE_Y;
    public int MOVE_Z;
    public int PITCH;
    public int PITCH_M;
    public int YAW;
    public int YAW_M;
    public int ROLL;
    public int SWAP_ROLL;
    public int SWAP_VERT;
    public int BOOST;
    public int FIRE_1;
    public int FIRE_2;
    public int SWITCH_1;
    public int SWITCH_2;
    public int FIREMODE_1;
    public int NEXTITEM;
    public int PREVITEM;
    public int MAP;
    public int INVENTORY;
    public int USE;
    public int ITEM;
    public int INV_DROP;
}
