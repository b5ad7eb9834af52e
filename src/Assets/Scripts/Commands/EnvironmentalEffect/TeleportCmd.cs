/*
 * Teleports a player to a target room through a chain of callbacks. Execute opens the teleport
 * map, the map camera moves to the room, and then confirm or cancel input is enabled. On confirm,
 * a fade sequence is dispatched; an action stage in its middle moves the player into the room, and
 * its last stage runs the cleanup. On cancel, the map closes and the same cleanup runs without
 * moving the player. The command is retained for the whole chain and released on either path.
 */
using System;

using UnityEngine;

using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.signal.impl;

using strange.extensions.injector.api;

/// <summary>
/// The payload fills the injected player, targetRoom and endCallback, in that order.
/// </summary>
public class TeleportSignal : Signal<IPlayer_Mediator, Room, Action> {}

public class TeleportCmd : Command
{
    [Inject]
    public IPlayer_Mediator player { get; set; }

    [Inject]
    public Room targetRoom { get; set; }

    [Inject]
    public Action endCallback { get; set; }

    [Inject]
    public FadeSignal fade { get; set; }

    static FadeEndCallback tl;

    public override void Execute()
    {
        // Retain keeps the command alive after Execute returns, because the work continues in
        // callbacks. Both the confirm and the cancel path end with Release.
        Retain();
        player.OpenTeleportMap(OnMapReady);
    }

    void OnMapReady(MapCam mc)
    {
        mc.MoveTo(targetRoom.transform.position, OnMapMoved);
    }

    void OnMapMoved(MapCam mc)
    {
        mc.EnableTeleportInput(OnTeleportConfirm, OnTeleportCancel);
    }

    void OnTeleportConfirm()
    {
        player.OnTeleport();

        // Both colours share rgb (0, 1, 1) and (0.2, 1, 1). start has alpha 0, and end takes the
        // default alpha of 1, so the first stage goes from transparent to opaque in 0.35 s and the
        // fourth goes back in 2 s.
        Color start = new Color(0, 1, 1, 0);
        Color end = new Color(0.2f, 1, 1);

        fade.Dispatch(
            new FadeStage[]
            {
                new FadeStage(
                    start: start,
                    end: end,
                    time: 0.35f,
                    render: false,
                    audio: true,
                    block: true,
                    final: false),
                new FadeStage(
                    color: Color.clear,
                    render: false,
                    audio: false,
                    block: true,
                    final: false),
                new FadeStage(action: () =>
                {
                    // This action stage sits between the opaque stages and the 2-second fade back.
                    // The player is placed at the room's teleport target, takes the room's
                    // rotation, enters the room and closes the map.
                    player.transform.position = targetRoom.GetTeleportTarget();
                    player.transform.rotation = targetRoom.transform.rotation;
                    player.EnterRoom(targetRoom);
                    player.CloseTeleportMap();
                }),
                new FadeStage(
                    start: end,
                    end: start,
                    time: 2f,
                    render: false,
                    audio: true,
                    block: false,
                    final: false),
                new FadeStage(action: () =>
                {
                    // Release comes last, after the end callback and PostTeleport, because it ends
                    // the command's retained lifetime.
                    endCallback.Invoke();
                    player.PostTeleport();
                    Release();
                })
            },
            new FadeEndCallback(() => { }),
            false);
    }

    void OnTeleportCancel()
    {
        // This does the same cleanup as the confirm path's final stage, without moving the player.
        // Here PostTeleport runs before endCallback.
        player.CloseTeleportMap();
        player.PostTeleport();
        endCallback.Invoke();
        Release();
    }
}
