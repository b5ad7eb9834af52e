// Screen-shake channels; bit flags, CameraController ORs them into its audible-channel mask.
[System.Flags]
public enum ShakeType
{
    FIRE = 1, CHARGE = 2, DAMAGE = 4, EXPLODE = 8, BOOST = 16, WORLD = 32
}
