// Model contract of a mob chassis (bound to AIChassis_Model).
public interface IAIChassis_Model : IChassis_Model { }
