using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Cards.Spin
{
    public class UnorthodoxPredictions : CardRules
    {
        public override void OnInstantiate()
        {
            // When you score Unorthodox Predictions, pick 1 ICE <br/> type: The Runner cannot break subroutines on ICE of that type until the end of the next Corp turn.
            AddTriggeredAbility(EventTrigger.OnScore).Instruction().Choice((data) => new SelectSimpleOptionRequest { DecidingPlayer = PlayerSide.Corporation, Minimum = 1, Maximum = 1, EnabledOptions = new List<bool> { true, true, true}, Options = new List<string> { "Sentry", "Code Gate", "Barrier" }})
                .Effects((data) =>
                         {
                             Subtype chosenType = new[] { Subtype.Sentry, Subtype.CodeGate, Subtype.Barrier }[data.GetSimpleOptionChoice(null)];
                             return new StateCreationEffect(new ProhibitSubroutineBreakState((pd) => pd.IceWithSubroutine.GetFinalSubtypes().Contains(chosenType)), RulesScope.NextCorpTurn);
                         });
        }
    }
}
