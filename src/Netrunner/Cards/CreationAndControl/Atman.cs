/*
 * Defines an icebreaker whose strength comes from power counters. Its optional install trigger
 * asks for X credits and moves X power counters onto the card from no source card (null). A static
 * ability then adds those counters to the card's strength. Its paid breaking ability works only on
 * ice whose final strength equals its own.
 */
using static Netrunner.Engine.CardDefinitionUtilities;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner
{
    namespace Cards.CreationAndControl
    {
        public class Atman : CardRules
        {
            public override void OnInstantiate()
            {
                CardDefinitionUtilities.Instructions_NestedCost_Effect(
                    AddTriggeredAbility(new EventTrigger[] { EventTrigger.OnInstall })
                        .Optional(),
                    (data) => new Costs()
                    {
                        XCredits = (ctx) => true
                    },
                    (data) => new MoveCounterEffect(data.X, CounterType.Power, null, data.SourceCard));
                StaticAbility_ModifyOwnStrength((pData) => pData.CardSource.PowerCounters);
                // Each use costs 1 credit. With 3 power counters and no other strength modifiers,
                // the condition lets it break only strength-3 ice.
                CardDefinitionUtilities.IcebreakingInstruction(CardDefinitionUtilities.Interface(CardDefinitionUtilities.IcebreakingConditions(AddPaidAbility(Costs.FromCredits(1))
                    .Description("Break ice subroutine on a piece of ice that has strength equal to Atman's strength.")
                    .Tag(AbilityTag.Icebreaking))), 1)
                    .AutoBreak(1)
                    .AbilityCondition((data) => data.GameState.EncounteredIce.GetFinalStrength() == data.SourceCard.GetFinalStrength());
            }
        }
    }
}
