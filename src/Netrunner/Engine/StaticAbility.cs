using System;

namespace Netrunner.Engine
{
    /// <summary>
    /// A constant ability of a card.  Its state effect is spawned on the card instance and counts while the card is
    /// active (or always, if AlwaysActive) and OnlyActiveIfFunc, if set, holds.
    /// </summary>
    public class StaticAbility
    {
        /// <summary>
        /// Called with the card instance the ability belongs to; the state effect it returns is
        /// what the card applies while the ability counts.
        /// </summary>
        public Func<CardInstance, StateEffect> StateEffectGenerator;

        public bool AlwaysActive = false;
        /// <summary>
        /// Null adds no condition. When set, the ability counts only while this returns true for
        /// the card.
        /// </summary>
        public Func<CardInstance, bool> OnlyActiveIfFunc = null;

        /// A persistent effect stays in effect until the end of the run after its card is trashed
        public bool IsPersistent = false;

        /// <summary>
        /// Returns this so setup calls chain, as in .OnlyActiveIf(f).Persistent().
        /// </summary>
        public StaticAbility OnlyActiveIf(Func<CardInstance, bool> onlyActiveIfFunc)
        {
            OnlyActiveIfFunc = onlyActiveIfFunc;
            return this;
        }

        public StaticAbility Persistent()
        {
            IsPersistent = true;
            return this;
        }
    }
}
