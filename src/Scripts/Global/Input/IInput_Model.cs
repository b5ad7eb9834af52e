// Model contract of the input view (bound to Input_Model).
public interface IInput_Model { }
