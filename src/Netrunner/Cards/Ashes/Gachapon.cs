/*
 * Trashing this card runs three ordered instructions: move the top six stack cards to SetAside,
 * offer installs from them, then shuffle three chosen cards into the stack and remove the SetAside
 * cards from the game. The steps share GameState.SetAside, which each step reads when it runs.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Gachapon : CardRules
    {
        public override void OnInstantiate()
        {
            AddPaidAbility(Costs.TRASH)
                .Description(
                    "Set aside the top 6 cards of your stack. You may install 1 program or virtual resource from among the set aside cards, paying 2{credit} less. Shuffle 3 of the remaining cards into your stack, then remove the rest from the game.")
                .Instruction()
                .Effects(data => new MoveCardsEffect(data.GameState.StackTop(6), CardInstanceZoneType.SetAside))
                .Instruction()
                .ResolutionTimeActions(data => GachaponRTA(data))
                .Instruction()
                .Targets(data =>
                    new TargetDefinition()
                    {
                        ChoosingPlayer = PlayerSide.Runner,
                        Min = 3,
                        Max = 3,
                        ValidTargets = data.GameState.SetAside
                    })
                .Effects(data => 
                    new RulesEffect[]
                    {
                        new ShuffleCardsIntoZoneEffect(data.GetTargetList(), CardInstanceZoneType.Stack),
                        MoveCardsEffect.CreateRemoveFromGame(data.GameState.SetAside)
                    });
            
            // Builds the choices for the middle step: one InstallRunner action, with
            // CreditCostModifier -2, for each program or virtual resource in SetAside, plus
            // PassPriority to decline. For example, two eligible cards give three actions.
            AvailableAction[] GachaponRTA(AbilityInvocationData data)
            {
                return data.GameState.SetAside.Where(ci => ci.IsProgram || ci.IsVirtualResource)
                    .Select(ci =>
                        new AvailableAction()
                        {
                            Type = PlayerActionType.InstallRunner,
                            Card1 = ci,
                            CreditCostModifier = -2
                        })
                    .Append(new AvailableAction()
                    {
                        Type = PlayerActionType.PassPriority
                    }).ToArray();
            }
        }
    }
}
