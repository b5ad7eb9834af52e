namespace TELDANEX.ComfortCalibrator
{
    // Starts the VR comfort-calibrator mode (main menu), with the same payload as the other mode starts.
    public class ComfortCalibratorStartSignal : ModeStartSignal { }
}
