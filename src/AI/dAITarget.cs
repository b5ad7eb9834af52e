using UnityEngine;

namespace Fusion
{
    // Gives an AI action the position it currently aims for, or null when it has no target.
    public delegate Vector3? dAITarget();
}
