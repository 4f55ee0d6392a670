/*
 * An icebreaker for sentries whose own abilities cost 1 less once the Runner has trashed a card
 * from the rig this turn.
 */
using System.Linq;
using Netrunner.Engine;

namespace Netrunner
{
    namespace Cards.Liberation
    {
        //Boitatá(Liberation 014)
        public class Boitata : CardRules
        {
            public override void OnInstantiate()
            {
                // Applies only to this card's abilities, and only if a Runner-attributed trash
                // record whose card was last in the rig is in the turn history; otherwise the
                // change is 0.
                AddStaticAbility(card => new ModifyAbilityCostState(pd =>
                    (pd.CardSource == pd.CardWithAbilityToModify && pd.GameState.TurnHistory.Any<TrashRecord>(tr => tr.IsAttributedToPlayer(PlayerSide.Runner) && tr.TrashedCard.LastZone == CardInstanceZoneType.Rig)) ? -1 : 0
                ));

                // Both standard abilities below feel the -1 discount when it applies.
                StandardIcebreakingAbility(2, 2, Subtype.Sentry);
                StandardPumpAbility(3, 3, RulesScope.Encounter);
            }
        }
    }
}
