/*
 * Adds two static states. One makes the Runner count as tagged. The other prevents all meat damage
 * while letting every other damage type through.
 */
using Netrunner.Protocol;
using Newtonsoft.Json;
using Netrunner.Engine;

namespace Netrunner.Cards.SanSan
{
    public class Paparazzi : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new PaparazziTagState());
            AddStaticAbility(card => new PaparazziPreventionState());
        }

        public class PaparazziTagState : StateEffect
        {
            public override bool IsRunnerTagged()
            {
                return true;
            }

        }

        /// <summary>
        /// Returns true only for DamageType.Meat, so any other damage type is left unprevented.
        /// </summary>
        public class PaparazziPreventionState : StateEffect
        {
            public override bool PreventAllDamage(DamageType type)
            {
                return type == DamageType.Meat;
            }
        }
    }
}
