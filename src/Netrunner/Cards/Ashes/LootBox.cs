using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class LootBox : CardRules
    {
        // [Subroutine] End the run unless the Runner pays 2 [Credits].
        // [Subroutine] Reveal the top 3 cards of the stack. Add 1 of those cards to the grip and gain credits equal to its install or play cost. The Runner shuffles the stack. Trash this ice. 
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.Instruction_EndTheRun(CardDefinitionUtilities.Instruction_NestedCreditCost(AddSubroutineAbility("End the run unless the Runner pays 2{credit}."), PlayerSide.Runner, 2).IfNotPaid());

            // StackTop(3) is read twice. Nothing moves between the reveal and the pick, so both
            // see the same three cards.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddSubroutineAbility("Reveal the top 3 cards of the stack. Add 1 of those cards to the grip and gain credits equal to its install or play cost. The Runner shuffles the stack. Trash this ice.")
                    .Instruction().Effects((data) =>
                    {
                        return new RevealEffect(PlayerSide.Corporation, data.GameState.StackTop(3));
                    }).Instruction(), (data) => Enumerable.ToList(data.GameState.StackTop(3))).Effects(
                        (data) =>
                        {
                            // Credits equal the chosen card's Info.Cost and go to the side named
                            // here.
                            return new RulesEffect[]{
                                new MoveCardsEffect(data.GetTarget(), CardInstanceZoneType.Grip),
                                new GainCreditsEffect(PlayerSide.Corporation, data.GetTarget().Info.Cost)
                                };
                        }
                    ).Instruction().Effects((data) =>
                    {
                        // The stack is shuffled only after the move, and this ice is trashed last.
                        return new ShuffleEffect(CardInstanceZoneType.Stack);
                    }).Instruction().Effects(data =>
                    {
                        return new TrashEffect(data.SourceCard);
                    });
        }
    }
}
