using System.Collections.Generic;

public interface IGPlayerTransformsWriter
{
    Dictionary<PlayerID,TransformReader> val {get;set;} // I: IDamager, IDamageable
}
