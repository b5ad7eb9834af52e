using strange.extensions.signal.impl;

// Frame tick of Input_View, carried to Input_Mediator.
public struct UpdateTime
{
    public float dT;
    public float time;
    public float uTime;
}

public class UpdateSignal : Signal<UpdateTime> { }
