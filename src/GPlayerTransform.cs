/*
 * Holds a dictionary from player ID to a read-only transform view, exposed through reader and
 * writer interfaces.
 */
using System.Collections.Generic;

public class GPlayerTransform : IGPlayerTransforms, IGPlayerTransformsWriter
{
    private Dictionary<PlayerID, TransformReader> _val = new Dictionary<PlayerID, TransformReader>();
    public Dictionary<PlayerID, TransformReader> val
    {
        get { return _val; }
        set { _val = value; }
    }
}
