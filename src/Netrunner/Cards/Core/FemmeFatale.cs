/*
 * On install, the Runner picks any ICE, which is stored in this card's local data as "marked_ice".
 * When that ICE is encountered, the Runner may pay credits equal to its current final subroutine
 * count to bypass it; for example, three subroutines cost 3.
 */
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class FemmeFatale : CardRules
    {
        public override void OnInstantiate()
        {
            StandardIcebreakingAbility(1, 1, Subtype.Sentry);
            StandardPumpAbility(2, 1);
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddTriggeredAbility(EventTrigger.OnInstall).Instruction(), data => { return data.GameState.GetAllIce(); }).Effects(data => { return new StoreLocalDataEffect(data.SourceCard, "marked_ice", data.GetTarget()); });
            // The HasLocalData check keeps the condition false until an ICE has been marked.
            CardDefinitionUtilities.Instructions_NestedCost_Effect(
                AddTriggeredAbility(EventTrigger.OnOtherEncountered).Optional().TriggerCondition(data => { return data.SourceCard.HasLocalData("marked_ice") && data.TriggerParameters.SubjectCard == data.SourceCard.RetrieveLocalData<CardInstance>("marked_ice"); }),
                data => { return new Costs {Credits = data.GameState.EncounteredIce.GetFinalSubroutines().Count}; }, data => { return new BypassEffect(); });
        }
    }
}
