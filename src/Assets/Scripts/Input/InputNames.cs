/// <summary>
/// String name per game action, grouped as UI, movement, rotation, boost, weapons, then switching,
/// items, map, headlights and inventory. It has every field of InputIds plus three more:
/// UI_NEXTFIELD, HEADLIGHTS and INV_EQUIP.
/// </summary>
public struct InputNames {
    public string DEV_MENU;
    public string MENU;
    public string UI_X;
    public string UI_Y;
    public string UI_CONFIRM;
    public string UI_CANCEL;
    public string UI_NEXTPAGE;
    public string UI_PREVPAGE;
    public string UI_NEXTFIELD;

    public string MOVE_X;
    public string MOVE_Y;
    public string MOVE_Z;

    public string PITCH;
    public string PITCH_M;
    public string YAW;
    public string YAW_M;
    public string ROLL;
    public string SWAP_ROLL;
    public string SWAP_VERT;

    public string BOOST;

    public string FIRE_1;
    public string FIRE_2;

    public string SWITCH_1;
    public string SWITCH_2;
    public string FIREMODE_1;
    public string NEXTITEM;
    public string PREVITEM;
    public string MAP;
    public string HEADLIGHTS;
    public string INVENTORY;
    public string USE;
    public string ITEM;
    public string INV_DROP;
    public string INV_EQUIP;
}
