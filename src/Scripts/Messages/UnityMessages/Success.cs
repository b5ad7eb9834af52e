/*
 * Placeholder action with no side effects that returns Success from both Init and Tick, so its
 * tree node always passes.
 */
using Behave.Runtime;
using SelmeVio.Services.AI;
using SelmeVio.ZedUtils;

public class Success : AgentAction, IActionClass
{

	public Success ()
	{

	}

    public bool OnForward(Tree sender)
    {
        return true;
    }

    public BehaveResult Init(Tree sender)
    {
        return BehaveResult.Success;
    }

    public BehaveResult Tick(Tree sender)
    {
        return BehaveResult.Success;
    }

    public void Reset(Tree sender)
    {
        
    }

}
