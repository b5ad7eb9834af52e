// Stand-in for ControlFreak2: the smooth mouse sensor that src names (through an alias, never used)
namespace ControlFreak2
{
    public class SmoothMouseSensor
    {
    }
}
