/*
 * Moves to the next level. Input is paused for all players, and the screen fades to black over 2.0
 * with level-out audio. Only when the fade ends does PreLoadLevel run and the next level load by
 * name and number.
 */
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.context.api;

public class NextLevelCmd : Command
{
    [Inject]
    public LoadLevelSignal loadLevel { get; set; }

    [Inject]
    public FadeSignal fadeOut { get; set; }

    [Inject]
    public ILevelMgr levelMgr { get; set; }

    [Inject(SInput.bPAUSE_ALL)]
    public ISettingWriter<bool> pauseInput { get; set; }

    [Inject]
    public ISoundMgr sndMgr { get; set; }

    public override void Execute()
    {
        pauseInput.val = true;

        fadeOut.Dispatch(
           new FadeStage[] {
                new FadeStage(Color.clear, Color.black, 2.0f, false, false, false, true)
            },
            OnFadeEnd,
            true);

        sndMgr.state = AudioState.LEVELOUT;
    }

    private void OnFadeEnd()
    {
        PreLoadLevel();

        loadLevel.Dispatch(levelMgr.nextLevel, levelMgr.nextLevelNum);
    }

    /// <summary>
    /// Hook for subclasses, run just before the load dispatch.
    /// </summary>
    protected virtual void PreLoadLevel()
    {
    }

    
}
