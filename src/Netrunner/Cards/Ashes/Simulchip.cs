/*
 * Card rules for a hardware card. A static ability can add an extra cost to using the card:
 * trashing an installed program. A paid ability with a trash cost lets the runner install a
 * program from the heap for less.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Simulchip : CardRules
    {
        public override void OnInstantiate()
        {
            // The extra cost applies only when this card's own abilities are used, and only if no
            // program was trashed from the rig this turn. Otherwise null adds nothing.
            AddStaticAbility(card => new AddAdditionalCostState(pData => pData.CardToModify == pData.CardSource &&
                pData.GameState.TurnHistory.None<TrashRecord>(tr => tr.TrashedCard.IsProgram && tr.TrashedCard.LastZone == CardInstanceZoneType.Rig)
                ? new AdditionalCost("If no installed programs have been trashed this turn, you must trash 1 installed program as an additional cost to use this hardware.",
                SpendingType.Use,Costs.EffectCost.Trash(1, gs => gs.Rig.FindAll(c => c.IsProgram),
                    "Trash 1 installed program").AsCosts())
                : null));

            // Offers one discounted install per heap program (for example, 5 credits becomes 2),
            // plus a pass so the player can decline.
            AvailableAction[] SimulchipRTA(AbilityInvocationData data)
            {
                return data.GameState.Heap.Where(ci => ci.IsProgram)
                    .Select(ci =>
                        new AvailableAction()
                        {
                            Type = PlayerActionType.InstallRunner,
                            Card1 = ci,
                            CreditCostModifier = -3
                        })
                    .Append(new AvailableAction()
                    {
                        Type = PlayerActionType.PassPriority
                    }).ToArray();
            }
            
            AddPaidAbility(Costs.TRASH)
                .Description("Install 1 program from your heap, paying 3{credit} less.")
                .Instruction()
                .ResolutionTimeActions(data => SimulchipRTA(data));
        }
    }
}
