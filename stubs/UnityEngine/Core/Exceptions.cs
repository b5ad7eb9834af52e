// Stand-in for UnityEngine: the engine's exception types
using System;

namespace UnityEngine
{
    public class UnityException : SystemException
    {
        /// <summary>
        /// Unlike Unity, offers no parameterless or inner-exception constructor.
        /// </summary>
        public UnityException(string message) : base(message) { }
    }

    public class MissingComponentException : SystemException
    {
        public MissingComponentException(string message) : base(message) { }
    }

    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class UnassignedReferenceException : SystemException
    {
        public UnassignedReferenceException(string message) : base(message) { }
    }
}
