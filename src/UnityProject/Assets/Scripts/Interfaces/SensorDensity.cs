// Ray pattern of IAIInterface.PollProximitySensor.
public enum SensorDensity
{
    ALL, OMNI, FRONT = OMNI, BACK, FRONT_HORIZONTAL, FORWARD_ONLY, DOWN_ONLY
}
