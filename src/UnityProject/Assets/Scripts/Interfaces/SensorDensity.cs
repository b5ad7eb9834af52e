// Ray pattern of IAIInterface.PollProximitySensor.
public enum SensorDensity
{
    ALL, OMNI, FRONT, BACK, FRONT_HORIZONTAL, FORWARD_ONLY, DOWN_ONLY
}
