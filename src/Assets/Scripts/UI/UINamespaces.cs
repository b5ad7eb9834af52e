// Namespaces that GuiBase and GuiEndRunScreen import; the types they use live in the global namespace.
namespace HSMgr { }
namespace StrangeIoC.scripts { }
