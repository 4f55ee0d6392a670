/*
 * Once per turn, optionally does 4 meat damage when the Runner spends credits during a run on this
 * card's server. At least one spent source must have a type other than None. All four
 * TriggerConditions must hold.
 */
using Netrunner.Engine;
using System;
using System.Linq;
using Netrunner.Protocol;

namespace Netrunner.Cards.VantagePoint
{
    public class ShackletonGrid : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.OncePerTurn(AddTriggeredAbility(new[] { EventTrigger.OnCreditsSpent }).Optional())
                .TriggerCondition(data => data.TriggerParameters.Player == PlayerSide.Runner)
                .TriggerCondition(data => data.GameState.RunState != RunState.None)
                .TriggerCondition(data => data.GameState.CurrentServer == data.SourceCard.Server)
                .TriggerCondition(data => data.TriggerParameters.CreditSourcesSpent.Any(source => source.Type != CreditSourceType.None))
                .Instruction().Effects(data => new DamageEffect(4, DamageType.Meat));
        }
    }
}
