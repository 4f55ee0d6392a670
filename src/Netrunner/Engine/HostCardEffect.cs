/*
 * Attaches one or more cards to a host card. Each card may first be moved to the back of the
 * non-installed hosted zone. It is then detached from any previous host, added to the new host's
 * children and, when a state is given, set to that state. State effects are marked dirty once,
 * after all cards are hosted, so they are recomputed.
 */
using System.Collections.Generic;

namespace Netrunner.Engine
{
    public class HostCardEffect : RulesEffect
    {
        public HostCardEffect( CardInstance hostedCard, CardInstance hostCard, bool stayInZone, CardState hostedState = CardState.None ) : this( new List<CardInstance> { hostedCard }, hostCard, stayInZone, hostedState )
        {
        }

        public HostCardEffect( List<CardInstance> hostedCards, CardInstance hostCard, bool stayInZone, CardState hostedState = CardState.None )
        {
            mHostedCards = hostedCards;
            mHostCard = hostCard;
            mStayInZone = stayInZone;
            mHostedState = hostedState;
        }

        public override void OnActivate()
        {
            foreach (var card in mHostedCards)
            {
                if ( !mStayInZone )
                {
                    mGameSession.RulesInterface.MoveCardInstanceToZoneBack( card.InstanceID, CardInstanceZoneType.NonInstalledHosted );
                }

                // Detaching first keeps a card from being listed as a child of two hosts.
                card.HostParent?.HostChildren?.Remove( card );

                mHostCard.HostChildren.Add( card );
                card.HostParent = mHostCard;

                if ( mHostedState != CardState.None )
                {
                    card.SetCardState( mHostedState );
                }
            }

            mGameSession.GameState.MarkStateEffectDirty();
        }

        private List<CardInstance> mHostedCards;
        private CardInstance mHostCard;
        private bool mStayInZone;
        private CardState mHostedState;
    }
}
