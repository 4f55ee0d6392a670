/*
 * Hosts a program or hardware card from the grip with power counters equal to its install cost.
 * Counters then come off one at a time: 1 credit each, plus one removal at each Runner turn start.
 * A static trigger watches the hosted cards. Once any of them reaches zero counters, it offers a
 * cost-free install of that card and trashes the card if the Runner declines.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Genesis
{
    public class PersonalWorkshop : CardRules
    {
        public override void OnInstantiate()
        {
            // Targets come from the grip's program and hardware cards. The chosen card is hosted
            // first and then given counters; for example, a card costing 3 gets 3 power counters.
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPaidAbility(Costs.ONE_CLICK)
                .Description("Host a program or piece of hardware from your grip on Personal Workshop and " +
                             "place power counters on it equal to its install cost.")
                .Instruction(),
                data => data.GameState.GetGripForRevealOrTrash().FindAll(ci => ci.IsProgramOrHardware))
                .Effects(
                    data =>
                        new RulesEffect[]
                        {
                            new HostCardEffect(
                                data.GetTarget(),
                                data.SourceCard,
                                false,
                                CardState.None
                            ),
                            new MoveCounterEffect(
                                amount: data.GetTarget().Info.Cost,
                                type: CounterType.Power,
                                source: null,
                                destinationCard: data.GetTarget()
                            ),
                        }
                );
            // Both this paid ability and the turn-start trigger below pick from the hosted cards
            // and move one power counter off the chosen card, with no destination card.
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddPaidAbility(Costs.FromCredits(1))
                .Description("Remove 1 power counter from a hosted card.")
                .Instruction(),
                data=> data.SourceCard.HostChildren
                )
                .Effects(data=>new MoveCounterEffect(
                    amount: 1,
                    type: CounterType.Power,
                    source: data.GetTarget(),
                    destinationCard: null
                    ));
            CardDefinitionUtilities.Targets_RunnerPicksOneOf(AddTriggeredAbility(EventTrigger.OnRunnerTurnBegin)
                .Instruction(),
                data=> data.SourceCard.HostChildren
            )
                .Effects(data=>new MoveCounterEffect(
                    amount: 1,
                    type: CounterType.Power,
                    source: data.GetTarget(),
                    destinationCard: null
                ));
            
            // A null chosen action means the install was declined. That is stored under
            // "trash_card", and the Goto then takes the "trash" label rather than "end".
            AddStaticTrigger()
                .TriggerCondition(data=>data.SourceCard.HostChildren.Any(child => child.PowerCounters == 0))
                .Instruction()
                .ResolutionTimeActions(data => new[]
                {
                    new AvailableAction
                    {
                        // Card1 and the trashed card use the same zero-counter predicate with
                        // First(), so both refer to the first hosted card that has no counters
                        // left.
                        Type = PlayerActionType.InstallRunner,
                        Card1 = data.SourceCard.HostChildren.First(child=>child.PowerCounters == 0),
                        IgnoreAllCosts = true
                    }
                })
                .OnRta((data,aa)=>data.Store("trash_card",aa == null))
                .Goto(data=>data.Retrieve<bool>("trash_card")?"trash":"end")
                .Instruction()
                .Label("trash")
                .Effects(
                    data => new TrashEffect(data.SourceCard.HostChildren.First(child=>child.PowerCounters == 0), false)
                );
        }
    }
}
