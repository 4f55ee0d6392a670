/*
 * When a server is approached, lets the Corp turn a face-down ice in Archives face up and then
 * resolve one of its subroutines. Both instructions read the same card through data.GetTarget(),
 * so the choice made in the first step is reused for the subroutine choice.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.MidnightSun
{
    public class NanisivikGrid : CardRules
    {
        public override void OnInstantiate()
        {
            // The ability is offered only if some face-down ice in Archives has subroutines, but
            // the target list admits any face-down ice. For a target with no subroutines, the
            // second instruction's condition skips the subroutine step.
            AddTriggeredAbility(EventTrigger.OnServerApproached).Optional()
                .AbilityCondition(data =>
                    data.GameState.Archives.Discard.Any(ci => ci.IsIce && ci.CardState == CardState.FaceDown &&
                                                              ci.GetFinalSubroutines().Any()))
                .Instruction()
                .Targets_CorpPicksOneOf(data =>
                    data.GameState.Archives.Discard.Where(ci => ci.IsIce && ci.CardState == CardState.FaceDown))
                .Effects(data => new TurnFaceUpEffect(data.GetTarget()))
                .Instruction()
                .InstructionCondition(data => data.GetTarget().GetFinalSubroutines().Any())
                .Choice(data => new SelectSubroutinesRequest
                {
                    DecidingPlayer = PlayerSide.Corporation,
                    Minimum = 1,
                    Maximum = 1,
                    Cards = new List<int> { data.GetTarget().InstanceID },
                    OptionsPerCard = new List<List<int>>
                    {
                        Enumerable.Range(0, data.GetTarget().GetFinalSubroutines().Count).ToList()
                    }
                })
                .Effects(data =>
                {
                    // Minimum and Maximum are both 1, so Single() reads exactly one index. That
                    // index runs from 0 to the subroutine count minus 1, for example 0 to 2 for an
                    // ice with three subroutines.
                    int chosenIndex = data.GetTypedDecision<SelectSubroutinesResponse>().ChosenIndices.Single();
                    return new ResolveSubroutineEffect(data.GetTarget().GetFinalSubroutines()[chosenIndex], data.GetTarget());
                });
        }
    }
}
