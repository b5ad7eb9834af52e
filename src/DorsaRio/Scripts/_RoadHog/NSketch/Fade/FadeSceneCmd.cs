/*
 * Runs a sequence of fade stages on every live camera fade in lock step. Each camera tracks its
 * own stage. A camera that finishes waits until all the others reach its stage, then all start the
 * next stage together. The command stays retained until the sequence ends, when the end callback
 * runs and the command is released.
 */
using UnityEngine;
using System.Collections.Generic;

using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.dispatcher.eventdispatcher.api;

public class FadeSceneCmd : Command
{
    [Inject]
    public FadeStage[] sequence { get; set; }

    [Inject]
    public FadeEndCallback onEndFade { get; set; }

    [Inject]
    public bool realtime { get; set; }

    private class CamFadeData
    {
        public int currentStage = 0;
        public bool done = false;
    }

    private Dictionary<CameraFade, CamFadeData> camStages = 
        new Dictionary<CameraFade, CamFadeData>();

    public override void Execute()
    {
        foreach(CameraFade c in CameraFade.all)
        {
            if(c != null)
            {
                camStages.Add(c, new CamFadeData());
                // sequence must hold at least one stage whenever a camera exists, since stage 0 is
                // read directly.
                c.Fade(sequence[0], OnFadeStageEnd, realtime);
            }
        }

        Retain();
    }

    private void OnFadeStageEnd(CameraFade c)
    {        
        CamFadeData data = camStages[c];
        data.currentStage++;
        if(data.currentStage >= sequence.Length)
        {
            data.done = true;
        }

        // check for every cam all the same
        bool playerComplete = true;
        foreach(KeyValuePair<CameraFade, CamFadeData> kv in camStages)
        {
            if(kv.Value.currentStage < data.currentStage)
            {
                // Some camera is still behind, so wait for its own stage-end call.
                return;
            }
            if(!kv.Value.done)
            {
                playerComplete = false;
            }
        }

        if(playerComplete)
        {
            onEndFade();

            Release();
        }
        else
        {
            // progress all the cams to whatever the latest stage is
            int latestStage = data.currentStage;          
            // This camera is not done here, so latestStage is a valid index. Callback stages run
            // at once without fading; if the sequence ends on callbacks, the fade finishes here.
            while(sequence[latestStage].callback != null)
            {
                sequence[latestStage].callback();
                latestStage++;
                if(latestStage >= sequence.Length)
                {
                    onEndFade();
                    Release();
                    return;
                }
            }

            foreach(KeyValuePair<CameraFade, CamFadeData> kv in camStages)
            {
                kv.Value.currentStage = latestStage;
                kv.Key.Fade(sequence[latestStage], OnFadeStageEnd, realtime);
            }
        }
    }

    
}
