// Stand-in for FMOD's Unity integration (FMODUnity): RuntimeManager, RuntimeUtils, StudioEventEmitter, EventRef
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(GameObject go)
        {
            Transform t = go.transform;
            FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
            attributes.position = t.position;
            attributes.forward = t.forward;
            attributes.up = t.up;
            return attributes;
        }

        internal static FMOD.ATTRIBUTES_3D To3DAttributes(Vector3 position)
        {
            FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
            attributes.position = position;
            attributes.forward = Vector3.forward;
            attributes.up = Vector3.up;
            return attributes;
        }
    }

    // The Studio system: one description per event path, instances made from it.
    public static class RuntimeManager
    {
        private static readonly Dictionary<string, EventDescription> _descriptions = new Dictionary<string, EventDescription>();

        public static EventInstance CreateInstance(string path)
        {
            EventDescription description;
            // Any path, even one that no loaded bank defines, gets a new cached description here,
            // whereas FMOD's RuntimeManager throws EventNotFoundException for an event it cannot
            // find.
            if (!_descriptions.TryGetValue(path, out description))
            {
                description = new EventDescription();
                _descriptions.Add(path, description);
            }
            return new EventInstance(description);
        }

        // Fire and forget: started, placed and released at once.
        public static void PlayOneShot(string path, Vector3 position)
        {
            EventInstance instance = CreateInstance(path);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(position));
            instance.start();
            instance.release();
        }
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        public string Event = "";

        private EventInstance _instance;
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public void Play()
        {
            if (string.IsNullOrEmpty(Event)) return;
            if (_instance == null)
            {
                _instance = RuntimeManager.CreateInstance(Event);
            }
            foreach (KeyValuePair<string, float> parameter in _parameters)
            {
                SetInstanceParameter(parameter.Key, parameter.Value);
            }
            _instance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
            _instance.start();
        }

        public void Stop()
        {
            if (_instance != null)
            {
                _instance.stop(STOP_MODE.ALLOWFADEOUT);
            }
        }

        public bool IsPlaying()
        {
            if (_instance == null) return false;
            PLAYBACK_STATE state;
            _instance.getPlaybackState(out state);
            return state != PLAYBACK_STATE.STOPPED;
        }

        public void SetParameter(string name, float value)
        {
            _parameters[name] = value;
            if (_instance != null)
            {
                SetInstanceParameter(name, value);
            }
        }

        private void SetInstanceParameter(string name, float value)
        {
            ParameterInstance parameter;
            if (_instance.getParameter(name, out parameter) == FMOD.RESULT.OK)
            {
                parameter.setValue(value);
            }
        }

        // A playing emitter follows its object.
        private void Update()
        {
            if (IsPlaying())
            {
                _instance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
            }
        }

        private void OnDestroy()
        {
            if (_instance != null)
            {
                _instance.stop(STOP_MODE.IMMEDIATE);
                _instance.release();
                _instance = null;
            }
        }
    }
}
