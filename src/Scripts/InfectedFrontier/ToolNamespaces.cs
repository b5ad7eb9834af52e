// Namespaces that GameContext and DamageZone import; the types they use live in the global namespace.
namespace TELDANEX.Behave { }
namespace Neko.FX { }
namespace Neko.Debugging { }
namespace CommandAutomator { }
