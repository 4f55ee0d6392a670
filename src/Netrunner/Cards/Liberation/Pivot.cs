/*
 * Requires a double additional cost to play. The first play ability searches the deck for one
 * operation or agenda, reveals it and adds it to hand. A second play ability, gated by Threat at
 * level 3, offers resolution-time actions built by PivotThreatRTA from the cards in HQ.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Liberation
{
    public class Pivot : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Double();

            CardDefinitionUtilities
               .Instruction_RevealAndAddSearchedCardToHand(
                    CardDefinitionUtilities.Instruction_SearchDeckForOneCard(AddPlayAbility(),
                                                                             (data, card) => card.Info.Type == CardType.Operation
                                                                                           || card.Info.Type == CardType.Agenda));

            CardDefinitionUtilities.Threat(AddPlayAbility(), 3)
                                   .Instruction()
                                   .ResolutionTimeActions(PivotThreatRTA);
        }

        /// <summary>
        /// Builds the choices from HQ: each operation can be played, and each card flagged
        /// CorpInstallable can be installed. A pass is always appended last so the Corporation can
        /// decline. A card that meets both tests yields two actions, and an empty hand yields only
        /// the pass.
        /// </summary>
        private AvailableAction[] PivotThreatRTA(AbilityInvocationData data)
        {
            var results = new List<AvailableAction>();
            foreach (var card in data.GameState.HQ.Hand)
            {
                if (card.Info.Type == CardType.Operation)
                {
                    results.Add(new AvailableAction
                    {
                        Type = PlayerActionType.PlayEventOrOp,
                        Card1 = card
                    });
                }

                if (card.CorpInstallable)
                {
                    results.Add(new AvailableAction
                    {
                        Type = PlayerActionType.InstallCorp,
                        Card1 = card
                    });
                }
            }

            results.Add(new AvailableAction
            {
                Type = PlayerActionType.PassPriority,
            });
            return results.ToArray();
        }
    }
}
