/*
 * On score, places max(0, (tokens − 3) / 2) agenda counters, so 6 tokens give 1. Each counter adds
 * one agenda point to this card alone.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.Genesis
{
    public class ProjectBeale : CardRules
    {
	    public override void OnInstantiate()
	    {
			AddTriggeredAbility(EventTrigger.OnScore).Instruction().Effects(data => new PlaceAgendaCounterEffect(Math.Max(0, (data.TriggerParameters.OriginalCard.AdvancementTokens - 3) / 2)));
			AddStaticAbility(card => new ModifyAgendaPointState(data => data.CardSource == data.CardToModify ? data.CardSource.AgendaCounters : 0));
	    }
    }
}
