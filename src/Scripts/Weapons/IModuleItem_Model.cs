// Model contract of an item module.
public interface IModuleItem_Model : IModule_Model { }
