using Netrunner.Engine;

namespace Netrunner.Cards.SystemGateway
{
    /// <summary>
    /// Maneagarm Skunkworks
    /// * Code Gate Character {PointValues 2}
    /// Untranslated text from reference DB:  
    /// ? [credit]: Pay 5[credit] or use 2 card abilities on The Runner's cards to continue this run.
    /// To translate:
    /// When The Runner approaches this server, they must pay 5[credit] or use 2 card abilities on cards in their Rig or remain approached.
    /// </summary>
    public class ManegarmSkunkworks : CardRules
    {
        public override void OnInstantiate()
        {
            // This fires only on approaches to this server. The Runner may use 5 credits or 2
            // clicks; if neither is used, the run ends.
            CardDefinitionUtilities.Instruction_EndTheRun(
                AddTriggeredAbility(EventTrigger.OnServerApproached)
                    .AbilityCondition(data => data.TriggerParameters.SubjectRun.CurrentTarget == data.SourceCard.Server)
                    .Instruction()
                    .NestedCost(data => new NestedCost() { CostOptions = new Costs[] { Costs.FromCredits(5), new Costs() { Clicks = 2 } }, Side = PlayerSide.Runner, SpendingType = SpendingType.Use })
                    .IfNotPaid());
        }
    }
}
