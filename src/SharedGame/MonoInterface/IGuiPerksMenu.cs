/*
 * A perks screen set up with a player plus choice, perk and nanite counts.
 */
using UnityEngine;

public interface IGuiPerksMenu : IGuiBase
{
    void SetupChassis (IPlayer_Mediator chassis);
    void Setup (int choices, int perks = -1, int nanites = -1, bool closeOnDone = true);
    void ApplyPerk (IPerk p);
    void OnMenuSwitched (bool menuOpen);
}
