/*
 * An operation with the AdditionalCost_Double cost. It lets the Corp install up to two cards from
 * HQ into remote servers, then puts 2 advancement counters on each. It also bars scoring or
 * rezzing those cards for the rest of the turn. A stored "charges_left" counter drives the "rtas"
 * loop. The later steps find the installed cards by reading InstallRecord entries from the
 * resolution history.
 */
using Netrunner.Engine;
using System.Collections.Generic;
using System.Linq;


namespace Netrunner.Cards.MidnightSun;

public class Mitosis : CardRules
{
    public override void OnInstantiate()
    {
        AdditionalCost_Double();
        AddPlayAbility()
            .Instruction().OnBegin(data => data.Store("charges_left", 2))
            .Instruction().Label("rtas").ResolutionTimeActions(MitosisRTA)
                .OnRta((data, aa) =>
                {
                    // Every action spends a charge, passing included. Starting from 2, one install
                    // leaves 1 and the loop repeats, and a second install leaves 0 and sets done.
                    var charges = data.Retrieve<int>("charges_left") - 1;
                    data.Store("charges_left", charges);
                    data.Store("done", aa.Type == PlayerActionType.PassPriority || charges == 0);
                })
                .Goto(data => data.Retrieve<bool>("done") ? "" : "rtas")
            .Instruction().Effects(data =>
            {
                var re = new List<RulesEffect>();
                // Each install made in the loop gets 2 advancement counters. If no card was
                // installed, the array is empty and nothing is added.
                foreach (InstallRecord ir in data.ResolutionHistory.OfType<InstallRecord>())
                {
                    re.Add(new MoveCounterEffect(2, CounterType.Advancement, null, ir.InstalledCard));
                }
                return re.ToArray();
            })
            .Instruction().Effects(
                data =>
                {
                    var re = new List<RulesEffect>();
                    foreach (InstallRecord ir in data.ResolutionHistory.OfType<InstallRecord>()) 
                    {
                        // Each pair of states matches only this one installed card, and both last
                        // for the current turn.
                        var cardToNotScoreOrRez = ir.InstalledCard;
                        re.Add(new StateCreationEffect(
                            new CannotScoreAgendasState(
                                pData => pData.CardToScore == cardToNotScoreOrRez), RulesScope.Turn));
                        re.Add(new StateCreationEffect(
                            new ProhibitRezState(
                                pData => pData.CardToRez == cardToNotScoreOrRez), RulesScope.Turn));
                    }
                    return re.ToArray();
                });
    }

    /// <summary>
    /// Offers one install action per card in HQ, plus a pass. With an empty hand, passing is the
    /// only choice.
    /// </summary>
    private AvailableAction[] MitosisRTA(AbilityInvocationData data)
    {
        var list = data.GameState.HQ.Hand
            .Select(c => new AvailableAction
            {
                Type = PlayerActionType.InstallCorp,
                Card1 = c,
                Server = new RemoteServer(null, -1)
            })
            .ToList();
        list.Add(new AvailableAction { Type = PlayerActionType.PassPriority });
        return list.ToArray();
    }
}
