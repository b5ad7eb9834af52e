/// <summary>
/// Chassis_Model subtype that adds no state of its own; it only implements IAIChassis_Model.
/// </summary>
public class AIChassis_Model : Chassis_Model, IAIChassis_Model
{
    //	Constructor
    public AIChassis_Model() { }
    //	Copy constructor
    protected AIChassis_Model( AIChassis_Model m ) : base( m ) { }
    /// <summary>
    /// Copying through this constructor keeps the copy an AIChassis_Model rather than a plain
    /// Chassis_Model.
    /// </summary>
    public override IActor_Model Copy() { return new AIChassis_Model( this ); }
}
