/*
 * When a run succeeds, this registers an optional replacement for the breach. The replacement lets
 * the Runner take a chosen number of the card's hosted credits. The card is loaded with 8 credits
 * on install and trashes itself when they run out.
 */
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Core
{
    public class BankJob : CardRules
    {
        public override void OnInstantiate()
        {
            LoadCredits(EventTrigger.OnInstall, 8);
            WhenCreditsEmpty_Trash();
            AddTriggeredAbility(EventTrigger.OnSuccessfulRun)
                .Instruction_RegisterBreachReplacement(BreachReplacementGenerator);
        }

        /// <summary>
        /// Passed as a method group to the successful-run trigger. The choice ranges from 1 up to
        /// the credits currently on the card, so 5 hosted credits allow taking 1 to 5.
        /// </summary>
        Ability BreachReplacementGenerator()
        {
            return CreateBreachReplacementTrigger().Optional()
                .Instruction()
                .Choice(data => new NumericDecisionRequest
                {
                    DecidingPlayer = PlayerSide.Runner,
                    Minimum = 1,
                    Maximum = data.SourceCard.Credits
                })
                .Effects(data => new TakeCreditsFromCardEffect(PlayerSide.Runner,
                    data.GetTypedDecision<NumericDecisionResponse>().Value, data.SourceCard));
        }
    }
}
