/*
 * Exposes a read-only collection of IBlueprint for anything craftable.
 */
using System.Collections.ObjectModel;

public interface ICraftable {
	
	ReadOnlyCollection<IBlueprint> blueprints {get;}

}
