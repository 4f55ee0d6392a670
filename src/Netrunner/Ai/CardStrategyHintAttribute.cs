/*
 * A repeatable method attribute that tags a hint method with a card title and the side it applies
 * to.
 */
using System;

namespace Netrunner.Ai
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CardStrategyHintAttribute : Attribute
    {
        public string CardTitle;
        public For PlayerAffected;
    }
}
