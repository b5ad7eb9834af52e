/*
 * Two fixed instances serve the end-of-frame and fixed-update waits, while each WaitForSeconds is
 * made on the first request for its duration and reused after that.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TELDANEX
{
    // Cached yield instructions, so coroutines do not allocate one per frame.
    public static class Wait
    {
        public static readonly WaitForEndOfFrame eof = new WaitForEndOfFrame();
        public static readonly WaitForFixedUpdate fu = new WaitForFixedUpdate();
        private static readonly Dictionary<float, WaitForSeconds> _seconds = new Dictionary<float, WaitForSeconds>();

        public static WaitForSeconds GetWaitForSeconds(float seconds)
        {
            WaitForSeconds w;
            // Durations match on exact float equality, so 0.5f and 0.5001f get separate entries,
            // and entries are never removed.
            if (!_seconds.TryGetValue(seconds, out w))
            {
                w = new WaitForSeconds(seconds);
                _seconds.Add(seconds, w);
            }
            return w;
        }
    }
}
