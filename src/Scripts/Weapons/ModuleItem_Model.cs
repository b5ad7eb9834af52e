/*
 * Item model with no data of its own; Copy goes through the copy constructor so copies stay
 * ModuleItem_Model.
 */
using System;
using UnityEngine;

[Serializable]
public class ModuleItem_Model : Module_Model, IActor_Model, IModule_Model, IModuleItem_Model
{
    public ModuleItem_Model()
    {
    }

    protected ModuleItem_Model(ModuleItem_Model m)
        : base(m)
    {
    }

    public override IActor_Model Copy()
    {
        IActor_Model actor = new ModuleItem_Model(this);
        return actor;
    }
}
