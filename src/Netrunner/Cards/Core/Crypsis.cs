/*
 * Adds the standard break ability, an encounter-scoped pump, and a one-click ability placing a
 * virus counter on itself. After another encounter in which it broke a subroutine, the Runner must
 * choose between trashing it and removing a virus counter.
 */
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Crypsis : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1);
            StandardPumpAbility(1, 1, RulesScope.Encounter);
            AddPaidAbility(Costs.ONE_CLICK).Description("Place 1 virus counter on Crypsis.").Instruction().Effects(data => { return new PlaceVirusCounterEffect(1); });
            CardDefinitionUtilities.TriggerCondition_BrokeSubThisEncounter(AddTriggeredAbility(EventTrigger.OnOtherEncounterEnded)).Instruction().Choice(data =>
            {
                return new Protocol.SelectSimpleOptionRequest
                {
                    DecidingPlayer = PlayerSide.Runner,
                    Minimum = 1,
                    Maximum = 1,
                    EnabledOptions = new List<bool> {true, data.GameState.GetHostedVirusCounters(data.SourceCard) > 0},
                    Options = new List<string> {"Trash", "Remove Virus Counter"}
                };
            }).Effects(data =>
            {
                // Index 0 is "Trash". With two options and exactly one pick, any other index is 1,
                // which places -1 virus counters and so removes one.
                if (data.GetSimpleOptionChoice() != 0)
                    return new PlaceVirusCountersOnCardEffect(-1, data.SourceCard);
                return new TrashEffect(data.SourceCard);
            });
        }
    }
}
