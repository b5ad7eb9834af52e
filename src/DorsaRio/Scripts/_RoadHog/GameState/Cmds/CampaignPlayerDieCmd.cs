/*
 * Handles a campaign player's death. It ends the game state, shakes and fades the screen, switches
 * audio to the death state and notifies the player manager. After the fade it closes the level and
 * the run as a loss, then shows the end screen with the kill data.
 */
using UnityEngine;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class CampaignPlayerDieCmd : Command
{
    [Inject]
    public IPlayer_Mediator player { get; set; }

    [Inject]
    public DamageEvent killData { get; set; }

    [Inject]
    public FadeSignal fadeOut { get; set; }

    [Inject]
    public ILevelMgr levelMgr { get; set; }

    [Inject]
    public IStatsMgr statsMgr { get; set; }

    [Inject]
    public ISoundMgr soundMgr { get; set; }

    [Inject]
    public IUnlockMgr unlockMgr { get; set; }

    [Inject]
    public FadeShakeSignal fadeShake { get; set; }

    [Inject]
    public IPlayerManager plyrMgr { get; set; }

    [Inject]
    public GameEndingSignal gameEnding { get; set; }

    public override void Execute()
    {
        gameEnding.Dispatch();

        fadeShake.Dispatch(player, 2.0f);

        // Three stages: clear to white over 2.0, a 1.0 pause, then white to black over 2.0.
        fadeOut.Dispatch(
            new FadeStage[] {
                new FadeStage(Color.clear, Color.white, 2.0f, false, true, true, false),
                new FadeStage(1.0f, false, true, true, false),
                new FadeStage(Color.white, Color.black, 2.0f, false, true, true, false),
            },
            OnFadeEnd,
            true);

        soundMgr.state = AudioState.DEATH;
        plyrMgr.OnDie();

    }

    private void OnFadeEnd()
    {        
        statsMgr.OnLevelEnd(false);
        statsMgr.OnRunEnd(EndGameMode.LOSS);
             
        player.ShowEndLevelScreen(EndGameMode.LOSS, null, killData);
    }


}
