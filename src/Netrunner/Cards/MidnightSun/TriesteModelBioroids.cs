/*
 * When this card is rezzed, the Corp picks a rezzed bioroid ice, which is stored in this card's
 * local data. Subroutines on that exact ice instance can't be broken.
 */
using System;
using System.Linq;
using Netrunner.Engine;

namespace Netrunner.Cards.MidnightSun
{
	public class TriesteModelBioroids : CardRules
	{
		public override void OnInstantiate()
		{
			AddTriggeredAbility(EventTrigger.OnRez).Instruction().Targets_CorpPicksOneOf(data => data.GameState.GetAllIce().Where(c => c.IsRezzed && c.GetFinalSubtypes().Contains(Subtype.Bioroid))).Effects(data => new StoreLocalDataEffect(data.SourceCard, "chosen_bioroid", data.GetTarget(), RulesScope.None));
			// The HasLocalData check means nothing is prohibited until a choice has been stored.
			AddStaticAbility(card => new ProhibitSubroutineBreakState(pData => pData.CardSource.HasLocalData("chosen_bioroid") &&
				ReferenceEquals(pData.IceWithSubroutine, pData.CardSource.RetrieveLocalData<CardInstance>("chosen_bioroid"))));
		}
	}
}
