// Namespaces that SplashFade, RebindingMenu and ComfortCalibratorContext import; the types they use live elsewhere.
namespace TELDANEX.Map { }
namespace Behave.Runtime.StrangeIoC.API { }
