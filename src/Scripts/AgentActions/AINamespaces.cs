// Namespaces that the AI actions import; all the types they use live in the global namespace.
namespace SelmeVio.Services.AI.Base { }
namespace SelmeVio.ZedUtils { }
