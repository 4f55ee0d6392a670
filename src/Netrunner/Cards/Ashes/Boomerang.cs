/*
 * Defines an icebreaker that marks one piece of ice when installed and can be trashed to break
 * subroutines only while encountering that ice. Its break ability also sets up a delayed trigger
 * for the end of the run that can return a copy from the heap to the stack.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class Boomerang : CardRules
    {
        public override void OnInstantiate()
        {
            // The Runner picks from every piece of ice in the game, and the pick is stored under
            // the key "marked_ice", which the break ability reads back.
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddTriggeredAbility(new[] {EventTrigger.OnInstall}).Instruction(), data=>data.GameState.GetAllIce()).Effects(
                data => new StoreLocalDataEffect(data.SourceCard, "marked_ice",data.GetTarget(), RulesScope.None)
            );
            // Usable only when "marked_ice" is set and equals the ice currently being encountered.
            // It breaks up to 2 subroutines. The Run-scoped delayed trigger fires once, only if
            // the run succeeded, is optional, and shuffles a heap card found by the title
            // "Boomerang" into the stack.
            CardDefinitionUtilities.IcebreakingInstruction( CardDefinitionUtilities.IcebreakingConditions(AddPaidAbility(Costs.TRASH).Description("Break up to 2 subroutines. When this run ends, if it is successful, you may shuffle a copy of Boomerang from your heap into your stack.")).AbilityCondition(data => data.SourceCard.HasLocalData("marked_ice") && data.GameState.EncounteredIce == data.SourceCard.RetrieveLocalData<CardInstance>("marked_ice")).Tag(AbilityTag.Icebreaking), 2).Instruction().RegisterDelayedTrigger(RulesScope.Run, () => CreateDelayedTrigger(EventTrigger.OnRunEnded, TriggerPersistence.FireOnce).TriggerCondition(dtData=>dtData.TriggerParameters.SubjectRun.SuccessState == RunSuccessState.Successful).Optional().Instruction().Effects(dtData=>
                new ShuffleCardsIntoZoneEffect(dtData.GameState.Heap.Find(ci => ci.Info.Title == "Boomerang"), CardInstanceZoneType.Stack)));
        }
    }
}
