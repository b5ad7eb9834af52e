/// <summary>
/// A pickups panel set up with a player mediator and a chassis model.
/// </summary>
public interface IGuiPickups : IGuiBase
{
	void SetupChassis (IPlayer_Mediator chassis, IChassis_Model chassisModel);
}
