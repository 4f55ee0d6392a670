/*
 * Interrupts pending bad publicity whose actual amount is above zero with a trace 3 that can
 * prevent all of that bad publicity.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Spin
{
    public class BroadcastSquare : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_Trace(AddTriggeredInterruptAbility().RelevanceCondition((data, effects) => effects.Any((e) => e is BadPublicityEffect be && be.mActualAmount > 0)), 3, (data) => new PreventAllBadPublicityEffect());
        }
    }
}
