/*
 * Handles a menu, given a MenuLayout and the Menu passed as self.
 */
using strange.extensions.signal.impl;

public interface IMenu
{
    void HandleMenu (MenuLayout layout, Menu self);
}
