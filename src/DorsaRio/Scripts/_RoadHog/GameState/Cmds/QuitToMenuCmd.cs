/*
 * Returns to the menu. It ends the game state and fades to black with level-out audio. It then
 * runs the shared quit logic, clears the levels and loads an empty level name with number -1.
 */
using UnityEngine;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class QuitToMenuCmd : QuitCmdBase
{
    [Inject]
    public LoadLevelSignal loadLevel { get; set; }

    [Inject]
    public FadeSignal fadeOut { get; set; }

    [Inject]
    public ILevelMgr levelMgr { get; set; }

    [Inject]
    public ISoundMgr _sndMgr { get; set; }

    [Inject]
    public GameEndingSignal _gameEnding { get; set; }
    
    public override void Execute()
    {
        _gameEnding.Dispatch();

        fadeOut.Dispatch(
        new FadeStage[] {
                new FadeStage(Color.clear, Color.black, 2.0f, false, false, false, true)
            },
           OnFadeEnd,
            true);

        _sndMgr.state = AudioState.LEVELOUT;
    }

    private void OnFadeEnd()
    {
        // back to menu
        base.Execute();
        // Clearing comes after base.Execute, which reads the current level for its forfeit check.
        levelMgr.Clear();
        loadLevel.Dispatch(string.Empty, -1);
    }
}
