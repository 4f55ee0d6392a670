/*
 * Builds a play ability in which the Corporation picks a card type, the Runner's grip is revealed,
 * and X is the number of grip cards of that type. The Corporation may then pay X credits to put X
 * advancement counters on one advanceable card it picks, if it has at least X credits.
 */
using System.Linq;
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
    public class FocusGroup : CardRules
    {
        public override void OnInstantiate()
        {
            // Playable only when last turn's history records a successful run.
            AddPlayCondition(data => data.GameState.LastTurnHistory.SuccessfulRun());

            CardDefinitionUtilities.Instruction_OptionalEffects(
                AddPlayAbility().Instruction()
                .Choice("FocusGroupChoice", ChooseOption)
                .Effects(data => new RevealEffect(PlayerSide.Corporation, data.GameState.GetGripForRevealOrTrash())),
                PlayerSide.Corporation, "place_advancement", "Pay X to place advancement counters",
                data=>new RulesEffect[] { new LoseCreditsEffect(PlayerSide.Corporation, CountCardsOfChosenType(data)), new MoveCounterEffect(CountCardsOfChosenType(data), CounterType.Advancement, null, data.GetTarget()) },
                data => data.GameState.CorpCredits >= CountCardsOfChosenType(data)
            ).Targets_CorpPicksOneOf(data => data.GameState.GetAdvanceableCards());
        }

        SelectSimpleOptionRequest ChooseOption(AbilityInvocationData data)
        {
            // The option order must match the CardType array in CountCardsOfChosenType, because
            // the chosen index picks from that array.
            return new SelectSimpleOptionRequest(){ DecidingPlayer = PlayerSide.Corporation, Minimum = 1, Maximum = 1, Options = new List<string>{
                "Event", "Hardware", "Program", "Resource"
            }, EnabledOptions=new List<bool>{ true, true, true, true}};
        }

        internal static int CountCardsOfChosenType(AbilityInvocationData data)
        {
            // Minimum and Maximum of 1 leave exactly one index for Single. For example, "Program"
            // is index 2, so a grip with two programs gives 2.
            var chosenType = new CardType[]{
                CardType.Event, CardType.Hardware, CardType.Program, CardType.Resource
            }[data.GetTypedDecision<SelectSimpleOptionResponse>("FocusGroupChoice").ChosenIndices.Single()];
            return data.GameState.GetGripForRevealOrTrash().Count(c => c.Info.Type == chosenType);
        }
    }
}
