// Why IInventory.onUpdateItems fired.
public enum UpdateItemMode
{
    NONE, ADD, REMOVE, USE, NEXT, PREV
}
