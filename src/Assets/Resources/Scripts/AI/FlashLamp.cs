using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Behave.Runtime;

public class FlashLamp : AgentAction, IActionClass
{
    // The flash light for this enemy
    public Light flashLight;

    // The renderer for the light to bounce
    public Renderer flashRenderer;

    // The material to write to
    public Material flashMaterial;

	// Have we started the charge loop?
	private bool startedChargeLoop = false;

    // The stats for the preflash and the end
    private float lampIntensity = 8f;
    private float lampEmission = 10000f;

    // Default intensity/emission values
    private float defaultIntensity = 1f;
    private float defaultEmission = 10f;

    // Current emission for logic
    private float currentEmission = 10f;

    // The time its takes for the lamp to charge for repeat flashes
    private float chargeTime = 4f;

    /// <summary>
    /// Allow this action to be forwarded
    /// </summary>
    /// Return TRUE to allow forwarding of this action, FALSE otherwise.
    /// <param name="sender"></param>

    public bool OnForward(Tree sender)
    {
        return (true);
    }


    /// <summary>
    /// Initialize the action to tick
    /// </summary>
    /// Use sender.ActiveParameter to access all action parameters
    /// <param name="sender"></param>
    public BehaveResult Init(Tree sender)
    {
        // Fetch the rendering interface if we don't have one
        if (flashLight == null)
        {
            flashLight = aiInterface.specialMesh.GetComponent<Light>();
        }

        // Fetch the renderer if we don't have one
        if (flashRenderer == null)
        {
            flashRenderer = aiInterface.specialMesh.GetComponent<Renderer>();
            flashMaterial = flashRenderer.material;
        }

        // Start the charge loop
		if (!startedChargeLoop)
		{
			startedChargeLoop = true;
			Coroutiner.StartCoroutine(ChargeLoop(), null);
		}

        return (BehaveResult.Success);
    }

    /// <summary>
    /// Render the action.
    /// </summary>
    /// Interface to the agent, blackboard and signaler should be used to implement the action exec function.
    /// </summary>
    /// <returns></returns>
    /// <c>Success</c> if successfully executed. <c>Failure</c> if failed.<c>Running</c> if still to be executed.<c>Cancel</c> to send cancel signal to the tree.
    public BehaveResult Tick(Tree sender)
    {
        // Flash now
        flashLight.intensity = lampIntensity;
        currentEmission = lampEmission;
        flashMaterial.SetFloat("_Emission", currentEmission);
        flashRenderer.material = flashMaterial;
        
        // And done
        return (BehaveResult.Success);
    }
    
    /// <summary>
    /// Reset the action. 
    /// </summary>
    /// This is used in non-reentrant behaviors to clean up data
    /// <param name="sender"></param>
    public void Reset(Tree sender)
    {
    }

    /// <summary>
    /// Runner to recharge the camera for the next flash
    /// </summary>
    IEnumerator ChargeLoop()
    {
        // Run until the agent is destructed
        while (!aiInterface.hasDestructed)
        {
            // Decrease intensity down to idle
            flashLight.intensity = Mathf.Max(defaultIntensity, flashLight.intensity - Time.deltaTime * (lampIntensity / chargeTime));
            currentEmission = Mathf.Max(defaultEmission, currentEmission - Time.deltaTime * (lampEmission / chargeTime));
            flashMaterial.SetFloat("_Emission", currentEmission);
            flashRenderer.material = flashMaterial;
            yield return null;
        }
    }
}
