using System.Collections.Generic;

namespace Netrunner.Engine
{
    /// <summary>
    /// Looks at each imminent rules effect and may modify it, or add effects of its own through newEffects
    /// </summary>
    public class ReplacementEffect
    {
        public enum ReplacementResult
        {
            NoChange,
            ModifyOriginal,
        }

        /// <summary>
        /// NoChange leaves the effect as it was. Because newEffects is an out parameter, every
        /// implementation must assign it, even when it returns NoChange.
        /// </summary>
        public delegate ReplacementResult ReplacementDelegate(ReplacementEffect thisEffect, RulesEffect effect, out List<RulesEffect> newEffects);

        public ReplacementDelegate EffectReplacementFunc;

        public Ability SourceAbility;
        public CardInstance SourceCard;
    }
}
