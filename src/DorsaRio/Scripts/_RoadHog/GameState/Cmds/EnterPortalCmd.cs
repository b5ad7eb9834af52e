/*
 * Ends a level through a portal. It finds the player mediator from the object that entered, stops
 * its interaction, ends the game state and shakes the view. It then fades clear to green to black,
 * holds, and dispatches the level win for that player.
 */
using UnityEngine;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class EnterPortalCmd : Command
{
    [Inject]
    public GameObject player { get; set; }

    [Inject]
    public FadeSignal fade { get; set; }

    [Inject]
    public WinLevelSignal winLevel { get; set; }

    [Inject]
    public FadeShakeSignal fadeShake { get; set; }

    [Inject]
    public GameEndingSignal gameEnding { get; set; }

    public override void Execute()
    {
        // The mediator is read from the object returned by RootMinusOne.
        IPlayer_Mediator playerMed = player.transform.RootMinusOne().gameObject.GetInterface<IPlayer_Mediator>();
        playerMed.isInteracting = false;

        gameEnding.Dispatch();
        fadeShake.Dispatch(playerMed, 1);
        fade.Dispatch(
            new FadeStage[] {
                new FadeStage(Color.clear, Color.green, 0.5f, false, true, false, false),                
               new FadeStage(Color.green, Color.black, 0.5f, false, true, false, false),
                new FadeStage(1.0f, false, true, false, false)
            },
            () => { winLevel.Dispatch(playerMed); }, 
            false);
    }
}
