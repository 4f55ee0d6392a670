/*
 * Runs an optional on-score loop: the top three R&D cards are stored under "revealed_cards" and
 * shown to the Corporation. The Corporation may then repeatedly pick one of those ICE to install
 * at no cost, and each pick is then rezzed. When the Corporation passes, any of the stored three
 * still in R&D are trashed.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class AcceleratedBetaTest : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnScore).Optional().Instruction().OnBegin(data => { data.Store("revealed_cards", data.GameState.RnDTop(3)); })
                .Effects(data => { return new LookAtCardEffect(data.GameState.RnDTop(3), PlayerSide.Corporation, false); })
                .Instruction().Label("rtas").ResolutionTimeActions(AcceleratedBetaTestRTA).OnRta((data, aa) =>
                    {
                        // A pass sets "done" and routes to "trash_remainder"; any other action
                        // goes to "rez" and then back to "rtas", so the offer repeats.
                        data.Store("done", aa.Type == PlayerActionType.PassPriority);
                        data.Store("card_to_rez", aa.Card1);
                    }).Goto(data => { return data.Retrieve<bool>("done") ? "trash_remainder" : "rez"; }).Instruction().Label("rez").Effects(data => { return new RezEffect(data.Retrieve<CardInstance>("card_to_rez")); })
                .Goto(_ => { return "rtas"; }).Instruction().Label("trash_remainder")
                .Effects(data =>
                {
                    return data.Retrieve<List<CardInstance>>("revealed_cards").Where(a => a.Zone == CardInstanceZoneType.RnD).Select(a => new TrashEffect(a, false)).ToArray();
                });

            AvailableAction[] AcceleratedBetaTestRTA(AbilityInvocationData data)
            {
                // The R&D zone filter drops ICE installed in earlier passes, and the pass option
                // that is always appended lets the loop end.
                return data.Retrieve<List<CardInstance>>("revealed_cards").Where(ci => ci.Info.Type == CardType.ICE && ci.Zone == CardInstanceZoneType.RnD).Select(ci => new AvailableAction {Type = PlayerActionType.InstallCorp, Card1 = ci, IgnoreAllCosts = true})
                    .Append(new AvailableAction {Type = PlayerActionType.PassPriority}).ToArray();
            }
        }
    }
}
