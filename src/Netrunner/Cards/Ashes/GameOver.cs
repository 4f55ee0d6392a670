using System.Linq;
using System.Collections.Generic;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Ashes
{
    /// <summary>
    /// Defines a card playable only after an agenda was stolen in the previous turn. The
    /// Corporation picks a card type, every rig card of that type is trashed, and then 1 bad
    /// publicity is taken. The Runner has a 3-credit paid interrupt that protects one of the cards
    /// targeted by this card's imminent trash.
    /// </summary>
    public class GameOver : CardRules
    {
        public override void OnInstantiate()
        {
            AddPlayCondition((data) => data.GameState.LastTurnHistory.Any<AgendaStolenRecord>());

            AddPlayAbility()
            .Instruction()
            .Choice("GameOverChoice", ChooseOption)
            .Effects(data => new TrashEffect(data.GameState.Rig.Where(
                c => c.Info.Type == GetTypes()[data.GetTypedDecision<SelectSimpleOptionResponse>("GameOverChoice").ChosenIndices.Single()]
            ).ToList(), true))
            .Instruction()
            .Effects(data=>{
                return new BadPublicityEffect(1);
            });

            // The interrupt is relevant only while an imminent TrashEffect comes from this card.
            AddPaidInterruptAbility(Costs.FromCredits(3))
            .ActivationPlayer(PlayerSide.Runner)
            .RelevanceCondition((data, effects)=>effects.Any(e=> e is TrashEffect && e.Source == data.SourceCard))
            .Instruction()
            .Choice("trash_targets_to_prevent", 
                data=>new ChooseCardsRequest(){
                    MinToChoose=1, MaxToChoose=1, DecidingPlayer=PlayerSide.Runner, 
                    OptionIds=((data.TimingEngine.GetImminentEffects().Where(e=> e is TrashEffect && e.Source == data.SourceCard).ToList().Single() as TrashEffect).mTargets.Select(ci=>ci.InstanceID).ToList())
                }
            )
            .Effects(data => new PreventTrashEffect(data.GetChosenCards("trash_targets_to_prevent")));
        }

        /// <summary>
        /// The option labels map by index onto GetTypes: 0 is Event, 1 is Hardware, 2 is Program
        /// and 3 is Resource.
        /// </summary>
        SelectSimpleOptionRequest ChooseOption(AbilityInvocationData data)
        {
            return new SelectSimpleOptionRequest(){ DecidingPlayer = PlayerSide.Corporation, Minimum = 1, Maximum = 1, Options = new List<string>{
                "Event", "Hardware", "Program", "Resource"
            }, EnabledOptions=new List<bool>{ true, true, true, true}};
        }

        private static CardType[] GetTypes()
        {
            return new CardType[]{
                CardType.Event, CardType.Hardware, CardType.Program, CardType.Resource
            };
        }
    }
}
