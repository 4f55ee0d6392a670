/*
 * Once per turn, for two credits, gives the Runner resolution-time actions to install one program
 * from the grip or pass priority.
 */
using Netrunner.Engine;
using System.Linq;
namespace Netrunner.Cards.Spin
{
    public class Savoirfaire : CardRules
    {
        public override void OnInstantiate()
        {
            CardDefinitionUtilities.OncePerTurn(AddPaidAbility(Costs.FromCredits(2)).Description("Install a program from your grip, paying the install cost.")).Instruction().ResolutionTimeActions(SavoirfaireRTA);

            // Builds one InstallRunner action per program in the grip list offered for play or
            // install, then appends PassPriority, so the Runner can always decline; with no
            // programs, PassPriority is the only option.
            AvailableAction[] SavoirfaireRTA(AbilityInvocationData data)
            {
                return data.GameState
                    .GetGripForPlayOrInstall()
                    .Where
                    (
                        ci => ci.IsProgram
                    )
                    .Select
                    (
                        ci => new AvailableAction
                        {
                            Type = PlayerActionType.InstallRunner,
                            Card1 = ci
                        }
                    )
                    .Append
                    (
                        new AvailableAction
                        {
                            Type = PlayerActionType.PassPriority
                        }
                    )
                    .ToArray();
            }
        }
    }
}
