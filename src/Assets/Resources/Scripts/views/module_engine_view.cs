/*
 * Base view for engine modules: reports the engine module type, size 2, and an overridable sound
 * flag that starts on.
 */
using UnityEngine;
using FMODUnity;

public class ModuleEngine_View : Module_View {
    protected bool _soundEnabled = true;

    public override ModuleType moduleType { get { return ModuleType.ENGINE; } }
    public override int size { get { return 2; } }
    public virtual bool soundEnabled { get { return _soundEnabled; } set { _soundEnabled = value; } }
}
