/*
 * Action that finds a scene object by the name in its string parameter and winds down its effects:
 * particle emission rate set to zero, an EnemyPortal loop stopped and an EnemyShieldShell lowered.
 * A missing object is ignored, and the action succeeds in every case.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.Services.AI.Base;
using UnityEngine;
using SelmeVio.ZedUtils;
using Tree = Behave.Runtime.Tree;

public class StopParticles : AgentAction, IActionClass
{

    public StopParticles()
    {

    }

    public bool OnForward(Tree sender)
    {
        return true;
    }

    public BehaveResult Init(Tree sender)
    {
        return BehaveResult.Success;
    }

    public BehaveResult Tick(Tree sender)
    {
        GameObject particleCreator = GO.Find( sender.ActiveStringParameter);
        if( particleCreator != null)
        {
            // The found object must carry a ParticleSystem; the emission module is a struct
            // handle, so setting rate on the local copy still changes the particle system.
            var em = particleCreator.GetComponent<ParticleSystem>().emission;
            em.rate = 0f;
            // Portal and shield are optional and each is acted on only when present; the shield is
            // searched on the object and its children.
            var enemyPortal = particleCreator.GetComponent<EnemyPortal>();

            if( enemyPortal != null)
            {
                enemyPortal.StopLoop();
            }
            var shell = particleCreator.GetComponentInChildren<EnemyShieldShell>();
            if( shell != null)
            {
                shell.ToggleShield(false);
            }
        }
        return BehaveResult.Success;
    }

    public void Reset(Tree sender)
    {

    }

}
