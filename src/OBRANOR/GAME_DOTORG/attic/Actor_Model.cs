/*
 * Holds an actor's name and player id, and neither is written to JSON; Copy carries over only the
 * name.
 */
using Newtonsoft.Json;

public class Actor_Model : IActor_Model
{
	public Actor_Model ()
	{
	}
	
	protected Actor_Model(Actor_Model m)
	{
		this.name = m.name;
	}
	
	[JsonIgnore]
	public virtual PlayerID playerID{get;set;}
	
	[JsonIgnore]
	public string name {get;set;}

	public virtual IActor_Model Copy ()
	{
		return new Actor_Model(this);
	}
}
