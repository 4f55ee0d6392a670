/*
 * Defines an event that draws 2 cards and gains 4 credits, with an extra cost of trashing one
 * installed program.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class SpecWork : CardRules
    {
        public override void OnInstantiate()
        {
            // Candidates are the rig cards whose type is Program.
            AddAdditionalCost("As an additional cost to play this event, trash 1 installed program.", SpendingType.Play, Costs.EffectCost.Trash(1, gs=>gs.Rig.FindAll(c=>c.Info.Type == CardType.Program), "Trash 1 installed program").AsCosts());
            // Draw 2 is listed before gain 4 in the effect array.
            AddPlayAbility().Instruction().Effects(data => new RulesEffect[]{new DrawCardsEffect(PlayerSide.Runner, 2), new GainCreditsEffect(PlayerSide.Runner, 4)});
        }
    }
}
