/*
 * Ice that makes the Runner lose one click when it is rezzed during a run on its server. Its first
 * subroutine makes the Runner lose one credit per rezzed installed harmonic card. Its second
 * subroutine ends the run unless the Runner pays one click.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
    public class Pulse : CardRules
    {
        public override void OnInstantiate()
        {
            AddTriggeredAbility(EventTrigger.OnRez)
                .TriggerCondition(data => (data.GameState.CurrentServer == data.SourceCard.Server))
                .Instruction().Effects(data => new LoseClicksEffect(PlayerSide.Runner, 1));
            // Counts any rezzed installed Corporation card with the harmonic subtype. Example:
            // three such cards make the Runner lose 3 credits.
            AddSubroutineAbility("Not in NRDB yet").Instruction().Effects(data => new LoseCreditsEffect(PlayerSide.Runner, data.GameState.GetInstalledCorpCards().Where(c => c.GetFinalSubtypes().Contains(Subtype.Harmonic) && c.CardState == CardState.Rezzed).Count()));
            CardDefinitionUtilities.Instructions_NestedNegateCost_Effect(AddSubroutineAbility("Not in NRDB yet").Description("End the run unless the runner spends click."), PlayerSide.Runner,
                (data) => Costs.ONE_CLICK, (data) => new EndTheRunEffect());
        }
    }
}
