/*
 * Lets the corporation name one of four runner card types at the end of its turn, then pays it 2
 * credits when a card of that type is played or installed while the turn history has no matching
 * earlier record. The chosen option index goes through a fixed map to a CardType. That type is
 * stored on the source card under a local key scoped to the next corporation turn. Both payout
 * triggers read the stored value back through GetChosenTypeByAzmari. Before any choice is stored,
 * the lookup yields CardType.None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Kitara
{
    public class AzmariEdTechShapingtheFuture : CardRules
    {
        /// <summary>
        /// Keys are the CardTypeOptions values, so this map and the enum order must agree; choosing
        /// index 1 yields Hardware.
        /// </summary>
        private static Dictionary<int, CardType> _choiceMap = new Dictionary<int, CardType>
        {
            { (int)CardTypeOptions.Event, CardType.Event },
            { (int)CardTypeOptions.Hardware, CardType.Hardware },
            { (int)CardTypeOptions.Program, CardType.Program },
            { (int)CardTypeOptions.Resource, CardType.Resource }
        };

        /// <summary>
        /// The option labels shown to the corporation are these member names, so renaming a member
        /// changes the displayed text.
        /// </summary>
        public enum CardTypeOptions
        {
            Event,
            Hardware,
            Program,
            Resource
        }

        public override void OnInstantiate()
        {
            // EnabledOptions holds four entries to match the four enum names; adding a member to
            // the enum needs another entry here.
            AddTriggeredAbility(EventTrigger.OnCorpTurnEnd)
                .Optional()
                .Instruction()
                .Choice("AzmariEdTechShapingtheFutureChoice", data => new SelectSimpleOptionRequest
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 1,
                    Maximum = 1,
                    Options = Enum.GetNames(typeof(CardTypeOptions)).ToList(),
                    EnabledOptions = new List<bool> { true, true, true, true }
                })
                .ChoiceNotification(data => $"Azmari EdTech: {ExtractCardTypeFromChoice(data)} card type has been named.")
                .Effects(data => new StoreLocalDataEffect(data.SourceCard, "chosen_card_type", ExtractCardTypeFromChoice(data), RulesScope.NextCorpTurn));

            // Pays only when the played card's type equals the stored choice and the turn history
            // holds no event record.
            AddTriggeredAbility(EventTrigger.OnOtherPlayed)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Type == GetChosenTypeByAzmari(data))
                .TriggerCondition(data => data.GameState.TurnHistory.None<EventOpRecord>(eor => eor.EventOpCardInfo.Type == CardType.Event)) // Make sure there's no another event played
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2));

            // Pays only when the installed card has the chosen type and no install of that type is
            // already recorded this turn.
            AddTriggeredAbility(EventTrigger.OnOtherInstalled)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Type == GetChosenTypeByAzmari(data))
                .TriggerCondition(data => data.GameState.TurnHistory.None<InstallRecord>(ir => ir.InstalledCard.Info.Type == GetChosenTypeByAzmari(data)))
                .Instruction()
                .Effects(data => new GainCreditsEffect(PlayerSide.Corporation, 2));
        }

        private CardType ExtractCardTypeFromChoice(AbilityInvocationData data)
        {
            int chosenIndex = data.GetSimpleOptionChoice();
            // An index missing from the map gives CardType.None, which matches no played or
            // installed card.
            return _choiceMap.GetValueOrDefault(chosenIndex, CardType.None);
        }

        private CardType GetChosenTypeByAzmari(AbilityInvocationData data)
        {
            // With no stored choice, None is returned so both type checks fail.
            if (!data.SourceCard.HasLocalData("chosen_card_type"))
            {
                return CardType.None;
            }

            return data.SourceCard.RetrieveLocalData<CardType>("chosen_card_type");
        }
    }
}
