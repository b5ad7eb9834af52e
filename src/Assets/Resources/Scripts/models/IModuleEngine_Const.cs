// Module part of the engine model contract (IModuleEngine_Model).
public interface IModuleEngine_Const : IModule_Model { }
