/*
 * The play ability offers resolution-time install actions, built by a local function, for program
 * or hardware cards available from the grip.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Core
{
    public class Modded : CardRules
    {
        public override void OnInstantiate()
        {
            // Each eligible card gets an install action with a credit cost modifier of -3. Pass is
            // appended last so the Runner can decline. With no eligible card, pass is the only
            // action.
            AvailableAction[] ModdedRTA(AbilityInvocationData data)
            {
                return data.GameState.GetGripForPlayOrInstall()
                    .Where(ci => ci.IsProgramOrHardware)
                        .Select(ci => new AvailableAction()
                                      {
                                          Type = PlayerActionType.InstallRunner,
                                          Card1 = ci,
                                          CreditCostModifier = -3
                                      })
                    .Append(new AvailableAction() { Type = PlayerActionType.PassPriority })
                    .ToArray();
            }

            AddPlayAbility().Instruction()
                            .ResolutionTimeActions(ModdedRTA, "Install a program or piece of hardware");
        }
    }
}
