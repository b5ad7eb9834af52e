// View contract of a chassis (implemented by Chassis_View).
public interface IChassis_View : IActor_View { }
