/*
 * Moves cards to a target zone, or into a Corp server when installing. Factory methods cover
 * stealing, scoring, forfeiting and removing from the game. Initialization creates a fresh card
 * instance, with new ids, for each card not already in the target zone. Activation pairs each
 * moving card with the next of those instances in order and hands both to the rules interface for
 * the move and its side effects. Cards already in the target zone move as themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
    public class MoveCardsEffect : RulesEffect
    {
        public static MoveCardsEffect CreateSteal( CardInstance card )
        {
            return new MoveCardsEffect( card, CardInstanceZoneType.RunnerScorePile, CardMoveType.Steal );
        }
        public static MoveCardsEffect CreateScore( CardInstance card )
        {
            return new MoveCardsEffect( card, CardInstanceZoneType.CorpScorePile, CardMoveType.Score );
        }

        public static MoveCardsEffect CreateForfeitAgenda( CardInstance card )
        {
            return new MoveCardsEffect( card, CardInstanceZoneType.CorpExile, CardMoveType.Forfeit );
        }


        public static MoveCardsEffect CreateRemoveFromGame( CardInstance card )
        {
            var zone = ( card.Info.Side == PlayerSide.Corporation ) ?
                        CardInstanceZoneType.CorpExile :
                        CardInstanceZoneType.RunnerExile;
            return new MoveCardsEffect( card, zone, CardMoveType.None );
        }

        public static MoveCardsEffect CreateRemoveFromGame( List<CardInstance> cards )
        {
            if ( cards.Any() )
            {
                // Every card must map to the same exile zone; Single throws if the list mixes Corp
                // and Runner cards.
                var zone = cards.Select( c => { return ( c.Info.Side == PlayerSide.Corporation ) ?
                                                        CardInstanceZoneType.CorpExile :
                                                        CardInstanceZoneType.RunnerExile; } )
                                                .Distinct()
                                                .Single();
                return new MoveCardsEffect( cards, zone, CardMoveType.None );
            }

            // An empty list gives null, so callers must check before queuing the effect.
            return null;
        }

        public MoveCardsEffect( CardInstance card, CardInstanceZoneType targetZone, CardMoveType moveType, bool moveToFront = false )
        {
            CardsToMove = new List<CardInstance>() { card };
            TargetZone = targetZone;
            mMoveToFront = moveToFront;
            MoveType = moveType;
        }

        public MoveCardsEffect( List<CardInstance> cards, CardInstanceZoneType targetZone, CardMoveType moveType, bool moveToFront = false )
        {
            // Copies the list so later changes to the caller's list do not alter what is moved.
            CardsToMove = cards.ToList();
            TargetZone = targetZone;
            mMoveToFront = moveToFront;
            MoveType = moveType;
        }

        // when you don't know if you're moving agendas to archives (forfeit) or scored
        public MoveCardsEffect( List<CardInstance> cards, CardInstanceZoneType target, bool moveToFront = false )
        {
            // MoveType is left at its default value in this constructor and the one below.
            CardsToMove = cards.ToList();
            TargetZone = target;
            mMoveToFront = moveToFront;
        }

        public MoveCardsEffect( CardInstance card, CardInstanceZoneType target, bool moveToFront = false )
        {
            CardsToMove = new List<CardInstance>() { card };
            TargetZone = target;
            mMoveToFront = moveToFront;
        }

        public MoveCardsEffect( CardInstance card, Server target )
        {
            CardsToMove = new List<CardInstance>() { card };
            // Installs into the given server, and never moves to the front.
            TargetZone = CardInstanceZoneType.CorpInstalled;
            DestinationServer = target;
        }

        protected override void OnInitialize()
        {
            foreach (var card in CardsToMove)
            {
                // This zone test must give the same result at activation, or the pairing of cards
                // with new instances shifts. For example, if a card already in the target zone
                // leaves it first, activation asks for one more instance than was created.
                if (card.Zone != TargetZone)
                {
                    var newInstance = new CardInstance(card.Info, mGameSession.TimingEngine, mGameSession.GameState, mGameSession.GameState.GetNextId(), mGameSession.GameState.GetNextCardIndex());
                    CardsInNewZone.Add(newInstance);
                }
            }
        }

        public List<CardInstance> CardsInNewZone = new List<CardInstance>();

        public override void OnActivate()
        {
            var cardsToMove = CardsToMove.ToList();
            var cardsToEnter = CardsInNewZone.ToList();
            // Both lists are reversed together, so each card stays paired with the instance
            // created for it.
            if (mMoveToFront)
            {
                cardsToMove.Reverse();
                cardsToEnter.Reverse();
            }
            int nextNewInstance = 0;
            for (int i = 0; i < cardsToMove.Count; ++i)
            {
                var card = cardsToMove[i];
                // Example: for cards A, B and C where only B is already in the target zone, A
                // takes new instance 0, B moves as itself and C takes new instance 1.
                var cardToEnter = (card.Zone == TargetZone) ? card : cardsToEnter[nextNewInstance++];

                // Move cards with side effects (triggers, rearrange deck zone after moving something out, etc)
                mGameSession.RulesInterface.MoveCardWithSideEffects( card, cardToEnter, TargetZone, MoveType, DestinationServer, 0, null, mMoveToFront, this );
            }
        }

        protected override void PostConvert( RulesEffect converted, ConversionContext context )
        {
            // Remaps the cards and the destination server for the converted copy; the other fields
            // are not touched here.
            var convertedMCE = (MoveCardsEffect)converted;
            convertedMCE.CardsToMove = context.GetCardInstanceList( CardsToMove );
            convertedMCE.DestinationServer = context.GetServer<Server>( DestinationServer );
        }

        public List<CardInstance> CardsToMove;
        public CardInstanceZoneType TargetZone;
        public CardMoveType MoveType;
        public Server DestinationServer;
        private bool mMoveToFront;
    }
}
