using System.Collections.Generic;
using FMOD.Studio;

// Keeps the FMOD event instances an object creates, so that it can stop and release them all when it goes.
public class EventInstanceStorage
{
    readonly List<EventInstance> _instances = new List<EventInstance>();

    public EventInstance CreateInstance(string path)
    {
        EventInstance e = Sound.CreateInstance(path);
        if (e != null) _instances.Add(e);
        return e;
    }

    public void Cleanup()
    {
        foreach (EventInstance e in _instances)
        {
            e.stop(STOP_MODE.IMMEDIATE);
            e.release();
        }
        _instances.Clear();
    }
}
