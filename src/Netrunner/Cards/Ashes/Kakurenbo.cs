/*
 * Defines a card that lets the Corporation trash any number of HQ cards and turns every card in
 * Archives facedown. It then offers to install one root-capable Archives card into a remote
 * server, puts 2 advancement counters on that card if one was installed, and finally moves itself
 * to the Corporation's exile zone. AdditionalCost_Triple adds the play's extra cost.
 */
using System.Linq;
using System.Collections.Generic;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Kakurenbo : CardRules
    {
        public override void OnInstantiate()
        {
            AdditionalCost_Triple();

            // A minimum of 0 and a maximum equal to the HQ size allow trashing anything from no
            // cards to the whole hand.
            AddPlayAbility().Instruction()
            .Targets(data=>
                new TargetDefinition(){ 
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 0, Max = data.GameState.HQ.Hand.Count,
                    ValidTargets = data.GameState.HQ.Hand.ToList()
                }
            )
            .Effects(data=>new TrashEffect(data.GetTargetList(), true))
            .Instruction()
            .Effects(data=>new TurnFaceDownEffect(data.GameState.Archives.Discard.ToList()))
            .Instruction()
            .ResolutionTimeActions(GenerateKakurenboRtas)
            .Instruction()
            .Effects(data=>{
                // There will be at most one record, since you can only press one choice at a time.
                var installRecords = data.ResolutionHistory.OfType<InstallRecord>();
                Asserts.True(installRecords.Count <= 1);
                // If the Corporation passed, there is no install record, and returning null
                // produces no effect.
                if(installRecords.Count > 0)
                {
                    // The 2 advancement counters go to the card recorded as installed during this
                    // resolution.
                    return new MoveCounterEffect(2, CounterType.Advancement, null, installRecords.First().InstalledCard);
                }
                return null;
            })
            .Instruction()
            .Effects(data=>new MoveCardsEffect(data.SourceCard, CardInstanceZoneType.CorpExile, false));
        }

        /// <summary>
        /// Builds install options from the Archives discard pile, limited to root-capable cards,
        /// with central servers prohibited. A pass action is appended so installing stays optional.
        /// </summary>
        AvailableAction[] GenerateKakurenboRtas(AbilityInvocationData data)
        {
            return data.GameState.Archives.Discard
                        .Where(c => c.CanBeInRoot)
                        .Select(ci => new AvailableAction(){ Type = PlayerActionType.InstallCorp, Card1 = ci, ProhibitedServers = new List<Server>(){
                            data.GameState.RnD, data.GameState.HQ, data.GameState.Archives
                        }})
                        .Append(new AvailableAction(){ Type = PlayerActionType.PassPriority }).ToArray();
        }
    }
}
