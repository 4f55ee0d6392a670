/*
 * Marker attribute carrying no data, allowed only on classes.
 */
using System;

namespace Netrunner.Engine
{
    [AttributeUsage(AttributeTargets.Class)]
    public class NotImplementedAttribute : Attribute
    {
    }
}
