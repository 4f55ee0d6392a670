/*
 * Sets up an ice where, on each encounter, the Corp names one of four Runner card types, stored as
 * encounter-scoped local data. Three subroutines each deal 1 preventable net damage. A separate
 * trigger reads the stored type whenever another card is trashed. It deals 1 more net damage if
 * one of Saisentan's own subroutines trashed that card and its type matches the choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
    public class Saisentan : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnEncounter).Instruction().Choice("SaisentanChoice",
                       data => new SelectSimpleOptionRequest
                       {
                           DecidingPlayer = PlayerSide.Corporation,
                           Minimum = 1,
                           Maximum = 1,
                           Options = new List<String> { "Event", "Hardware", "Program", "Resource" },
                           EnabledOptions = new List<Boolean> { true, true, true, true },
                       }
                   ).Effects(data =>
                   {
                       // The order here must match the option strings above, since the chosen
                       // index maps straight into this array; for example, choosing "Program"
                       // gives index 2 and CardType.Program.
                       var options = new[] { CardType.Event, CardType.Hardware, CardType.Program, CardType.Resource };
                       return new StoreLocalDataEffect(data.SourceCard, "chosen_card_type", options[data.GetTypedDecision<SelectSimpleOptionResponse>("SaisentanChoice").ChosenIndices.Single()], RulesScope.Encounter);
                   }
                );

            Subroutine_Damage(1, DamageType.Net, preventable: true);
            Subroutine_Damage(1, DamageType.Net, preventable: true);
            Subroutine_Damage(1, DamageType.Net, preventable: true);

            // The HasLocalData check comes before RetrieveLocalData, so a trash with no stored
            // choice fails the condition instead of reading a missing value.
            CardDefinitionUtilities.Instruction_Damage(AddTriggeredAbility(EventTrigger.OnOtherTrashed)
                .TriggerCondition(data => (data.TriggerParameters.EffectSource != null && data.TriggerParameters.EffectSource.Source == data.SourceCard &&
                                          data.TriggerParameters.EffectSource.AbilitySource.Ability.AbilityType == AbilityType.Subroutine) &&
                                          data.SourceCard.HasLocalData("chosen_card_type") && data.TriggerParameters.SubjectCard.Info.Type == data.SourceCard.RetrieveLocalData<CardType>("chosen_card_type")), 1,
                        DamageType.Net, preventable: true);
        }

    }

}
