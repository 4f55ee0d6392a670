/*
 * Gives a program an icebreaking ability paid by trashing it. The Runner picks one subroutine
 * index of the encountered ice to keep, and each other subroutine not already broken gets a
 * BreakSubroutineEffect.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
 
namespace Netrunner.Cards.HonorAndProfit
{
    public class GrapplingHook : CardRules
    {
        public override void OnInstantiate()
        {
            // "[trash], choose one of the encountered ice's subroutines to leave unbroken: Break all other
            // subroutines."
            AddPaidAbility(Costs.TRASH)
                .Description("Break all but one subroutine.")
                .Tag(AbilityTag.Icebreaking)
                .IcebreakingConditions()
                .Instruction()
                .Choice("Subroutine", data => new SelectSubroutinesRequest()
                {
                    DecidingPlayer = PlayerSide.Runner,
                    Minimum = 1, Maximum = 1, // one to leave unbroken
                    Cards = new List<int> { data.GameState.EncounteredIce.InstanceID },
                    OptionsPerCard = new List<List<int>> { Enumerable.Range(0, data.GameState.EncounteredIce.GetFinalSubroutines().Count).ToList() }
                })
                .Effects(data =>
                {
                    var effects = new List<RulesEffect>();

                    // The count comes from GetFinalSubroutines, the same list whose indices 0 to
                    // Count-1 were offered in the choice, so the chosen index lines up with the
                    // loop.
                    int iceSubroutineCount = data.GameState.EncounteredIce.GetFinalSubroutines().Count;
                    // Indexed by subroutine position. Skipping entries already marked broken keeps
                    // a second break from being issued for the same subroutine.
                    var alreadyBrokenSubroutines = data.TimingEngine.GetBrokenSubroutines();
                    int subroutineToLeaveUnbroken = data.GetTypedDecision<SelectSubroutinesResponse>("Subroutine")
                        .ChosenIndices[0];

                    for (int i = 0; i < iceSubroutineCount; i++)
                    {
                        // Example: with four subroutines, index 1 already broken and index 2
                        // chosen, the loop breaks 0 and 3.
                        if (!alreadyBrokenSubroutines[i] && i != subroutineToLeaveUnbroken)
                        {
                            effects.Add(new BreakSubroutineEffect(i));
                        }
                    }

                    return effects.ToArray();
                });
        }
    }
}
