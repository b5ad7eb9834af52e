/*
 * Declares the engine model interface, combining engine constants with actor model, and a
 * serializable engine model whose Copy builds a new instance through the copy constructor.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

public interface IModuleEngine_Model : IModuleEngine_Const, IActor_Model {}

[Serializable]
public class ModuleEngine_Model : Module_Model {
    public ModuleEngine_Model() : base()
    {
    }

    protected ModuleEngine_Model(ModuleEngine_Model m) : base(m)
    {
    }

    public override IActor_Model Copy()
    {
        return (new ModuleEngine_Model(this));
    }
}
