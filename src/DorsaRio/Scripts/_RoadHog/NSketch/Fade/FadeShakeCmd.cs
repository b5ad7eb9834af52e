/*
 * Waits the injected delay in seconds inside a coroutine, then calls the fade-out effect on the
 * camera controller found under the player.
 */
using UnityEngine;
using System.Collections;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class FadeShakeCmd : Command
{
    [Inject]
    public IPlayer_Mediator player { get; set; }

    [Inject]
    public float delay { get; set; }

    public override void Execute()
    {
        // Execute returns at once, and the fade runs only after the delay.
        Coroutiner.StartCoroutine(Delay());
    }

    private IEnumerator Delay()
    {
        yield return new WaitForSeconds(delay);

        player.gameObject.GetInterfaceInChildren<ICameraController>(true).FadeOutFX();                      
    }
}
