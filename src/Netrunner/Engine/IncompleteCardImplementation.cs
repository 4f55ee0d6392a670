/*
 * Attribute, allowed only on classes, that tags a class with a free-text reason string.
 */
using System;

namespace Netrunner.Engine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IncompleteCardImplementationAttribute : Attribute
    {
        public string Reason;

        public IncompleteCardImplementationAttribute(string reason)
        {
            Reason = reason;
        }
    }
}
