/*
 * Playable only while the Runner is tagged. The Corp trashes one resource it picks from the
 * Runner's rig, then may install one card from Archives ignoring all costs and rez it. The choice
 * handler stores whether the Corp passed and which card the action named. Goto then jumps either
 * to "end" or to the "rez" instruction, which reads the stored card back.
 */
using Netrunner.Engine;
using System;
using System.Linq;


namespace Netrunner.Cards.MidnightSun;

public class TrustOperation : CardRules
{
    public override void OnInstantiate()
    {
        AddPlayCondition(data => data.GameState.IsRunnerTagged());
        CardDefinitionUtilities.Targets_CorpPicksOneOf(
            AddPlayAbility().Instruction(),
            data => data.GameState.Rig.Where(c => c.Info.Type == CardType.Resource)
        ).Effects(
            data => new TrashEffect(data.GetTarget())
        ).Instruction().ResolutionTimeActions(TrustOperationRTA)
        .OnRta((data, actionTaken) =>
        {
            data.Store("done", actionTaken.Type == PlayerActionType.PassPriority);
            // This is stored even on a pass, but it is not read then, because resolution goes to
            // "end" instead of "rez".
            data.Store("installed_card", actionTaken.Card1);
        }).Goto(data => data.Retrieve<bool>("done") ? "end" : "rez")
        .Instruction().Label("rez").Effects(
            data => new[] { new RezEffect(data.Retrieve<CardInstance>("installed_card")) }
        );
    }


    private AvailableAction[] TrustOperationRTA(AbilityInvocationData data)
    {
        // One install action per Archives card plus a pass, so with empty Archives the only choice
        // is to pass.
        return data.GameState.Archives.Discard.Select(ci => 
            new AvailableAction
            {
                Type = PlayerActionType.InstallCorp,
                Card1 = ci,
                IgnoreAllCosts = true
            }).Append(new AvailableAction() { Type = PlayerActionType.PassPriority }).ToArray();
    }
}
