using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Cards.SystemGateway
{
    /// <summary>
    /// Anoetic Void
    /// * Barrier Code Gate Character Sentry (Ash) {PointValues 3} {EmptyboxHack}
    /// Untranslated text from reference DB:  
    /// ? {credit} ?: +1 [Strength] for the remainder of the run, and trash 2 cards in The Corporation's HQ: End the run.
    /// To translate:
    /// When the Runner approaches this server, you may pay 2 credits and trash 2 cards in HQ. The Runner's run ends.
    /// </summary>
    public class AnoeticVoid : CardRules
    {
        public override void OnInstantiate()
        {
            // This cost is built once and shared by every firing. The cards are chosen from HQ as
            // it stands when the cost is paid.
            Costs.EffectCost trash2HandCost = Costs.EffectCost.Trash(
                2,
                effectCostData => effectCostData.GameState.HQ.Hand,
                "Trash 2 cards from HQ");

            // This is optional and fires only for approaches to this card's own server. The run
            // ends only if both the 2 credits and the two-card trash are paid.
            CardDefinitionUtilities.Instruction_EndTheRun(
                CardDefinitionUtilities.Instruction_NestedCost(
                    AddTriggeredAbility(EventTrigger.OnServerApproached)
                        .Optional()
                        .TriggerCondition(data => data.TriggerParameters.SubjectRun.CurrentTarget == data.SourceCard.Server),
                    data => new Costs()
                    {
                        Credits = 2,
                        EffectCosts = new List<Costs.EffectCost> { 
                            trash2HandCost
                        }
                    })
                .IfPaid());
        }
    }
}
