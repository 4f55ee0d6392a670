/*
 * Defines a Corp operation whose variable cost X is a number of tags to remove, and X must equal
 * the agenda points of some agenda in the Runner's score pile. The Corp then targets one matching
 * scored agenda and is offered its install. If an install was recorded and the Runner is still
 * tagged, the installed card gets one advancement counter.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Elevation;

public class IPEnforcement : CardRules
{
    public override void OnInstantiate()
    {
        // A candidate X is legal only if the Runner has at least X tags and some scored agenda is
        // worth exactly X; with 3 tags and scored agendas worth 2 and 5, only X = 2 passes.
        XCostFunc = ctx =>
            ctx.CandidateX <= ctx.GameState.Tags && ctx.GameState.RunnerScorePile.Any(c => c.Info.AgendaPoints == ctx.CandidateX);
        AddAdditionalCost("As an additional cost to play this operation, remove X tags.",
            SpendingType.Play,
            new Costs
            {
                EffectCosts = new List<Costs.EffectCost>
                {
                    new()
                    {
                        // Only checks that some scored agenda is worth no more than the current
                        // tags; the exact-match check on X lives in XCostFunc.
                        CanBePaidFunc = ctx => ctx.GameState.RunnerScorePile.Any(c => c.Info.AgendaPoints <= ctx.GameState.Tags),
                        EffectsFunc = (ctx, cards) => new List<RulesEffect>
                        {
                            new RemoveTagEffect(ctx.TimingEngine.X)
                        }
                    }
                }
            });
        // When X is 0 the target filter accepts any scored agenda worth at most the current tags;
        // otherwise the points must equal X.
        AddPlayAbility()
            .Instruction()
                .Targets(data => new TargetDefinition()
                {
                    ChoosingPlayer = PlayerSide.Corporation,
                    Min = 1,
                    Max = 1,
                    ValidTargets = data.GameState.RunnerScorePile.Where(c =>
                        data.X == 0 ? c.Info.AgendaPoints <= data.GameState.Tags : c.Info.AgendaPoints == data.X).ToList()
                })
                .ResolutionTimeActions(data => new[] {new AvailableAction()
                {
                    // Offered as a resolution-time action, so the install goes through the normal
                    // install flow; the next instruction reads the resulting InstallRecord.
                    Type = PlayerActionType.InstallCorp,
                    Card1 = data.GetTarget()
                }})
            .Instruction()
                .InstructionCondition(data => data.ResolutionHistory.Any<InstallRecord>())
                .Effects(data => data.GameState.IsRunnerTagged() ? new MoveCounterEffect(1, CounterType.Advancement, null,
                    data.ResolutionHistory.OfType<InstallRecord>().Single().InstalledCard) : null);
    }
}
