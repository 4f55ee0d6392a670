/*
 * On encounter, the Corp picks one of four card types, which is stored on this ice for the
 * encounter. An optional trigger then watches for cards revealed by this ice's own subroutines. If
 * any revealed card matches the stored type, the Corp may trash one of them. IsChosenCardType
 * links the two by reading the stored type back. Both subroutines reveal the grip, so each can
 * fire the trigger.
 */
using Netrunner.Engine;
using Netrunner.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using static Netrunner.Engine.CardDefinitionUtilities;

namespace Netrunner.Cards.Ashes
{
    public class EngramFlush : CardRules
    {
        // When the Runner encounters this ice, the Corp chooses a card type. Whenever this ice's subroutines reveal cards of the chosen type, the Corp may trash 1 of them.
        // [Subroutine] Reveal the grip.
        // [Subroutine] Reveal the grip.
        public override void OnInstantiate()
        {
            // Minimum and Maximum of 1 force exactly one option to be picked.
            AddTriggeredAbility(EventTrigger.OnEncounter).Instruction().Choice("EngramFlushChoice", (data) =>
            {
                return new SelectSimpleOptionRequest()
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 1,
                    Maximum = 1,
                    Options = new List<string>(){ "Event", "Hardware", "Program", "Resource" },
                    EnabledOptions = new List<bool>() { true, true, true, true },
                };
            }).Effects(data =>
            {
                // The chosen index maps into an array in the same order as Options. For example,
                // picking "Program" gives index 2, which maps to CardType.Program. Single() relies
                // on exactly one index being returned.
                return new StoreLocalDataEffect(
                data.SourceCard,
                "chosen_card_type", new CardType[]{ CardType.Event, CardType.Hardware, CardType.Program, CardType.Resource }[data.GetTypedDecision<SelectSimpleOptionResponse>("EngramFlushChoice").ChosenIndices.Single()],
                RulesScope.Encounter);
            });
            // The trigger condition accepts only reveals whose effect came from this card through
            // a subroutine, so reveals from other sources are ignored.
            CardDefinitionUtilities.Targets_CorpPicksOneOf(AddTriggeredAbility(EventTrigger.OnCardsRevealed).Optional().TriggerCondition(
                data => data.TriggerParameters.EffectSource.Source == data.SourceCard && data.TriggerParameters.EffectSource.AbilitySource.Ability.AbilityType == AbilityType.Subroutine)
                .AbilityCondition((data) => data.TriggerParameters.SubjectCardList.Any(c => IsChosenCardType(data, c)))
                .Instruction(), (data) => data.TriggerParameters.SubjectCardList.Where(c => IsChosenCardType(data, c)).ToList())
                .Effects((data) =>
            {
                return new TrashEffect(data.GetTarget());
            });


            AddSubroutineAbility("Reveal the grip.").Instruction().Effects((data) =>
            {
                // The reveal runs on the Corp side, and its OnCardsRevealed event has this ice's
                // subroutine as its source, which the trigger above requires.
                return new RevealEffect(PlayerSide.Corporation, data.GameState.GetGripForRevealOrTrash());
            });
            AddSubroutineAbility("Reveal the grip.").Instruction().Effects((data) =>
            {
                return new RevealEffect(PlayerSide.Corporation, data.GameState.GetGripForRevealOrTrash());
            });
        }

        internal static bool IsChosenCardType(AbilityInvocationData data, CardInstance card)
        {
            // Without a stored choice, no revealed card counts as matching, so the trigger's
            // ability condition fails.
            if (!data.SourceCard.HasLocalData("chosen_card_type"))
            {
                return false;
            }
            CardType chosenCardType = data.SourceCard.RetrieveLocalData<CardType>("chosen_card_type");

            // Compares against the card's Info.Type.
            return card.Info.Type == chosenCardType;
        }
    }
}
