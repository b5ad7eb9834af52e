// Stand-in for TrackIRUnity: the TrackIR client, with no head tracker attached
using System;

namespace TrackIRUnity
{
    public class TrackIRClient
    {
        public struct LPTRACKIRDATA
        {
            public ushort wPFrameSignature;
            public float fNPRoll;
            public float fNPPitch;
            public float fNPYaw;
            public float fNPX;
            public float fNPY;
            public float fNPZ;
        }

        bool _initialised;

        public void TrackIR_Enhanced_Init()
        {
            _initialised = true;
        }

        public void TrackIR_Shutdown()
        {
            _initialised = false;
        }

        // No tracker is attached, so there is no data to test: the caller takes the device as absent.
        public void client_TestTrackIRData()
        {
            throw new InvalidOperationException(_initialised ? "No TrackIR device found" : "TrackIR is not initialised");
        }

        // Without a tracker the pose stays at rest and the frame signature never moves on.
        public LPTRACKIRDATA client_HandleTrackIRData()
        {
            return new LPTRACKIRDATA();
        }
    }
}
