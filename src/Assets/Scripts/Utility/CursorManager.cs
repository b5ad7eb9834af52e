using UnityEngine;

// Shows and frees the mouse cursor for menus, or hides and locks it for play.
public static class CursorManager
{
    public static void SetActive(bool active)
    {
        Cursor.visible = active;
        Cursor.lockState = active ? CursorLockMode.None : CursorLockMode.Locked;
    }
}
