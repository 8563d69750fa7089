/*
 * Exception subclass that adds no members; both constructors pass their arguments straight to
 * System.Exception.
 */
using System;

namespace TellaDor.PlayMaker
{
    public class FsmStateActionException: Exception
    {
        public FsmStateActionException(string message) : base(message)
        {
        }

        public FsmStateActionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
