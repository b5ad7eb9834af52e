// Stand-in for Behave runtime: results, agent and action-class interfaces, and the ticking behaviour tree
using System.Collections.Generic;

namespace Behave.Runtime
{
    public enum BehaveResult
    {
        Running,
        Success,
        Failure,
        NoResult
    }

    // Handles the actions that have no forward of their own.
    public interface IAgent
    {
        BehaveResult Tick(Tree sender);
        void Reset(Tree sender);
    }

    // A forwarded action: Init when the action is entered, Tick until it stops running, then Reset.
    public interface IActionClass
    {
        bool OnForward(Tree sender);
        BehaveResult Init(Tree sender);
        BehaveResult Tick(Tree sender);
        void Reset(Tree sender);
    }

    public class Tree
    {
        private readonly IAgent _agent;
        private readonly Node _root;
        private readonly Dictionary<int, IActionClass> _forwards = new Dictionary<int, IActionClass>();

        public int[] SupportedActions { get; private set; }
        public int ActiveID { get; private set; }
        public string ActiveStringParameter { get; private set; }
        public float ActiveFloatParameter { get; private set; }
        public int ActiveContext { get; private set; }

        internal Tree(IAgent agent, Node root)
        {
            _agent = agent;
            _root = root;
            HashSet<int> ids = new HashSet<int>();
            root.CollectActions(ids);
            SupportedActions = new int[ids.Count];
            ids.CopyTo(SupportedActions);
            ActiveStringParameter = "";
        }

        // The handler takes the action if it accepts the forward; otherwise the agent keeps it.
        public void SetForwards(int id, IActionClass handler)
        {
            if (handler != null && handler.OnForward(this))
            {
                _forwards[id] = handler;
            }
            else
            {
                _forwards.Remove(id);
            }
        }

        public BehaveResult Tick()
        {
            return _root.Tick(this);
        }

        public void Reset()
        {
            _root.Reset(this);
        }

        internal void Activate(ActionNode node)
        {
            ActiveID = node.id;
            ActiveStringParameter = node.stringParameter;
            ActiveFloatParameter = node.floatParameter;
            ActiveContext = node.context;
        }

        internal BehaveResult TickAction(ActionNode node, bool entering)
        {
            Activate(node);
            IActionClass handler;
            if (!_forwards.TryGetValue(node.id, out handler))
            {
                return _agent.Tick(this);
            }
            if (entering && handler.Init(this) == BehaveResult.Failure)
            {
                return BehaveResult.Failure;
            }
            return handler.Tick(this);
        }

        internal void ResetAction(ActionNode node)
        {
            Activate(node);
            IActionClass handler;
            if (_forwards.TryGetValue(node.id, out handler))
            {
                handler.Reset(this);
            }
            else
            {
                _agent.Reset(this);
            }
        }
    }

    internal abstract class Node
    {
        public abstract BehaveResult Tick(Tree tree);
        public abstract void Reset(Tree tree);
        public abstract void CollectActions(HashSet<int> ids);
    }

    internal class ActionNode : Node
    {
        public readonly int id;
        public readonly string stringParameter;
        public readonly float floatParameter;
        public readonly int context;
        private bool _running;

        public ActionNode(int id, string stringParameter, float floatParameter, int context)
        {
            this.id = id;
            this.stringParameter = stringParameter ?? "";
            this.floatParameter = floatParameter;
            this.context = context;
        }

        // NoResult keeps the action active like Running: it is ticked again on the next tree tick.
        public override BehaveResult Tick(Tree tree)
        {
            BehaveResult result = tree.TickAction(this, !_running);
            if (result == BehaveResult.Running || result == BehaveResult.NoResult)
            {
                _running = true;
                return BehaveResult.Running;
            }
            _running = false;
            tree.ResetAction(this);
            return result;
        }

        public override void Reset(Tree tree)
        {
            if (_running)
            {
                _running = false;
                tree.ResetAction(this);
            }
        }

        public override void CollectActions(HashSet<int> ids)
        {
            ids.Add(id);
        }
    }

    // A sequence stops at the first failing child, a selector at the first succeeding one.
    internal class CompositeNode : Node
    {
        private readonly bool _sequence;
        private readonly Node[] _children;
        private int _current;

        public CompositeNode(bool sequence, Node[] children)
        {
            _sequence = sequence;
            _children = children;
        }

        public override BehaveResult Tick(Tree tree)
        {
            BehaveResult stop = _sequence ? BehaveResult.Failure : BehaveResult.Success;
            for (int i = _current; i < _children.Length; i++)
            {
                BehaveResult result = _children[i].Tick(tree);
                if (result == BehaveResult.Running)
                {
                    _current = i;
                    return result;
                }
                if (result == stop)
                {
                    _current = 0;
                    return result;
                }
            }
            _current = 0;
            return _sequence ? BehaveResult.Success : BehaveResult.Failure;
        }

        public override void Reset(Tree tree)
        {
            foreach (Node child in _children)
            {
                child.Reset(tree);
            }
            _current = 0;
        }

        public override void CollectActions(HashSet<int> ids)
        {
            foreach (Node child in _children)
            {
                child.CollectActions(ids);
            }
        }
    }
}
