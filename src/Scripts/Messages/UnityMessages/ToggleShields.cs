/*
 * Action that raises or lowers the shield shell on the agent's special mesh, looking the component
 * up once and caching it.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.Services.AI.Base;
using UnityEngine;
using Tree = Behave.Runtime.Tree;


public class ToggleShields : AgentAction, IActionClass
{
    EnemyShieldShell shield;

    public ToggleShields()
    {

    }

    public bool OnForward(Tree sender)
    {
        return true;
    }

    public BehaveResult Init(Tree sender)
    {
        // The lookup runs in Init only while nothing is cached; without a special mesh or shell
        // the action still succeeds and Tick does nothing.
        if (shield == null && aiInterface.specialMesh != null)
        {
            shield = aiInterface.specialMesh.GetComponent<EnemyShieldShell>();
        }
        return BehaveResult.Success;
    }

    public BehaveResult Tick(Tree sender)
    {

        // Only a float parameter of exactly 1 raises the shield; any other value, such as 0 or
        // 0.5, lowers it.
        if (shield != null) { shield.ToggleShield(sender.ActiveFloatParameter == 1f); }

        return BehaveResult.Success;
    }

    public void Reset(Tree sender)
    {

    }

}
