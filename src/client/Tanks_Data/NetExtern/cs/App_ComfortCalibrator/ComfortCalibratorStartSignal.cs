namespace TELDANEX.ComfortCalibrator
{
    // Starts the VR comfort-calibrator mode (main menu), with the same payload as the other mode starts.
    public class ComfortCalibratorStartSignal : ModeStartSignal { }

    public class ComfortCalibratorStartCmd : ModeStartCmd
    {
        protected override GameMode mode { get { return GameMode.COMFORT; } }

        // the calibrator neither saves nor touches the run's save
        protected override bool allowSaveWipe { get { return false; } }
    }
}
