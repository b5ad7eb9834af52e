/*
 * A stats screen set up for either a level or a run; both setups default closeOnDone to true.
 */
using UnityEngine;
using UnityEngine.Assertions.Must;


public interface IGuiInGameStats : IGuiBase
{
    void SetupLevelStats (IPlayer_Mediator player, bool closeOnDone = true, bool won = false);
    void SetupRunStats (IPlayer_Mediator player, EndGameMode mode, bool closeOnDone = true, DamageEvent killData =  null);

}
