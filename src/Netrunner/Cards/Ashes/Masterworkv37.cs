/*
 * Gives 1 memory and draws 1 card when hardware is installed while TurnHistory has no hardware
 * InstallRecord. At run start, it optionally offers to install hardware from the grip.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Ashes
{
    public class Masterworkv37 : CardRules
    {
        public override void OnInstantiate()
        {
            AddStaticAbility(card => new MemoryModifierState(1));

            AddTriggeredAbility(EventTrigger.OnOtherInstalled)
                .TriggerCondition(data => data.TriggerParameters.SubjectCard.Info.Type == CardType.Hardware 
                                          && data.GameState.TurnHistory.None<InstallRecord>(ir => ir.InstalledCard.Info.Type == CardType.Hardware))
                .Instruction()
                .Effects(data => new DrawCardsEffect(PlayerSide.Runner, 1));

            // This instruction adds no Effects; its outcome is the action the runner picks from
            // Masterworkv37RTA.
            AddTriggeredAbility(EventTrigger.OnRunBegin)
                .Instruction()
                .Optional()
                .ResolutionTimeActions(data => Masterworkv37RTA(data));
            
            // Offers one InstallRunner action per hardware card from GetGripForPlayOrInstall, each
            // with CreditCostModifier 1, plus PassPriority. With no hardware available, passing is
            // the only choice.
            AvailableAction[] Masterworkv37RTA(AbilityInvocationData data)
            {
                return data.GameState.GetGripForPlayOrInstall().Where(ci => ci.Info.Type == CardType.Hardware)
                    .Select(ci =>
                        new AvailableAction()
                        {
                            Type = PlayerActionType.InstallRunner,
                            Card1 = ci,
                            CreditCostModifier = 1
                        })
                    .Append(new AvailableAction()
                    {
                        Type = PlayerActionType.PassPriority
                    }).ToArray();
            }
        }
    }
}
