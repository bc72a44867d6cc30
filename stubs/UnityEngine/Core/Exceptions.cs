// Stand-in for UnityEngine's exceptions (not Unity).
using System;

namespace UnityEngine
{
    /// <summary>
    /// These derive from Exception, not from SystemException as Unity's do, so a catch of
    /// SystemException misses them.
    /// </summary>
    public class UnityException : Exception
    {
        public UnityException() { }

        public UnityException(string message) : base(message) { }

        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MissingComponentException : Exception
    {
        public MissingComponentException() { }

        public MissingComponentException(string message) : base(message) { }

        public MissingComponentException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException() { }

        public MissingReferenceException(string message) : base(message) { }

        public MissingReferenceException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class UnassignedReferenceException : Exception
    {
        public UnassignedReferenceException() { }

        public UnassignedReferenceException(string message) : base(message) { }

        public UnassignedReferenceException(string message, Exception innerException) : base(message, innerException) { }
    }
}
