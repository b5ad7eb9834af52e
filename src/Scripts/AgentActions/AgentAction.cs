/*
 * Base class giving each tree action its agent's AI interface and shared blackboard.
 */
using SelmeVio.Services.AI;
using SelmeVio.Services.AI.Base;

public class AgentAction
{
	public IAIInterface aiInterface;
    public Blackboard blackboard;
}
