/*
 * Defines the kinds of game-history entries, each a subclass of HistoricalRecord that stores the
 * cards, effects, servers or runs involved in one event. When a record is converted through a
 * ConversionContext, each subclass's PostConvert override receives the new record and repoints its
 * object references to the matching objects that the context supplies. The enum, int and bool
 * fields are not assigned in any PostConvert, so only the reference fields are remapped here.
 */
using System;
using System.Collections.Generic;

namespace Netrunner.Engine
{
    public class TrashRecord : HistoricalRecord
    {
        public CardInstance TrashedCard;
        public AbilityActivation AbilityActivationSource;
        public TrashReason Reason;
        public RulesEffect SourceEffect;

        /// <summary>
        /// Uses null-conditional access, so a record with no SourceEffect yields false for any
        /// non-null side instead of throwing.
        /// </summary>
        public bool IsAttributedToPlayer(PlayerSide side)
        {
            return SourceEffect?.Instigator == side;
        }

        /// <summary>
        /// The cast assumes converted is a TrashRecord; passing any other record type throws
        /// InvalidCastException. The three references are looked up independently, so the trashed
        /// card, the activation and the effect each map to their counterpart in the context.
        /// </summary>
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            TrashRecord convertedTr = (TrashRecord)converted;
            convertedTr.TrashedCard = context.GetCardInstance(TrashedCard);
            convertedTr.AbilityActivationSource = context.GetAbilityActivation(AbilityActivationSource);
            convertedTr.SourceEffect = context.GetRulesEffect(SourceEffect);
        }
    }
    public class AbilityUsedRecord : HistoricalRecord
    {
        public CardInstance Card;
        public Ability AbilityUsed;
        public bool CardWasInstalled;
        public Run ActiveRunWhenUsed;

        /// <summary>
        /// Only Card and the active run are remapped here; the run is fetched through the generic
        /// state-machine lookup typed as Run.
        /// </summary>
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            AbilityUsedRecord convertedAu = (AbilityUsedRecord)converted;
            convertedAu.Card = context.GetCardInstance(Card);
            convertedAu.ActiveRunWhenUsed = context.GetRulesStateMachine<Run>(ActiveRunWhenUsed);
        }
    }
    public class CardAccessedRecord : HistoricalRecord
    {
        public CardInstance CardAccessed;
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            CardAccessedRecord convertedCa = (CardAccessedRecord)converted;
            convertedCa.CardAccessed = context.GetCardInstance(CardAccessed);
        }
    }

    public class BreachRecord : HistoricalRecord
    {
        public Server BreachedServer;
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            BreachRecord convertedBr = (BreachRecord)converted;
            // The server is fetched through the generic lookup typed as Server, so the converted
            // record keeps the base server type.
            convertedBr.BreachedServer = context.GetServer<Server>(BreachedServer);
        }
    }

    public class CardMovedRecord : HistoricalRecord
    {
        public CardInstance OriginalCard;
        public CardInstance NewCardInZone;
        public CardInstanceZoneType SourceZone;
        public CardInstanceZoneType DestinationZone;
        public RulesEffect SourceEffect;

        /// <summary>
        /// A move records two card instances, the card before the move and the one now in the
        /// destination zone, and each is mapped on its own so both stay distinct after conversion.
        /// </summary>
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            CardMovedRecord cmrConverted = (CardMovedRecord)converted;
            cmrConverted.OriginalCard = context.GetCardInstance(OriginalCard);
            cmrConverted.NewCardInZone = context.GetCardInstance(NewCardInZone);
            cmrConverted.SourceEffect = context.GetRulesEffect(SourceEffect);
        }
    }

    public class LoseCreditsRecord : HistoricalRecord
    {
        public PlayerSide Player;
        public int AmountLost;
        public RulesEffect SourceEffect;
        /// <summary>
        /// Player and AmountLost are not touched here; only the effect reference is remapped.
        /// </summary>
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            LoseCreditsRecord lcrConverted = (LoseCreditsRecord)converted;
            lcrConverted.SourceEffect = context.GetRulesEffect(SourceEffect);
        }
    }

    public class GainCreditsRecord : HistoricalRecord
    {
        public PlayerSide Player;
        public int AmountGained;
        public RulesEffect SourceEffect;
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            GainCreditsRecord gcrConverted = (GainCreditsRecord)converted;
            gcrConverted.SourceEffect = context.GetRulesEffect(SourceEffect);
        }
    }

    public class ExposeRecord : HistoricalRecord
    {
        public List<CardInstance> ExposedCards;
        public RulesEffect SourceEffect;
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ExposeRecord recordConverted = (ExposeRecord)converted;
            // The whole list is replaced with the one the context returns rather than editing the
            // existing list entry by entry.
            recordConverted.ExposedCards = context.GetCardInstanceList(ExposedCards);
            recordConverted.SourceEffect = context.GetRulesEffect(SourceEffect);
        }
    }

    public class SpendCreditsRecord : HistoricalRecord
    {
        public int NumCredits;
        public CardInstance Source;
        public PlayerSide Side;
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            SpendCreditsRecord scrConverted = (SpendCreditsRecord)converted;
            // Only the card source needs mapping; NumCredits and Side are plain values.
            scrConverted.Source = context.GetCardInstance(Source);
        }
    }

    public class ActionTakenRecord : HistoricalRecord
    {
        public AvailableAction ActionTaken;
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            ActionTakenRecord convertedAtr = (ActionTakenRecord)converted;
            // The action converts itself with the context rather than being looked up, and a null
            // ActionTaken stays null instead of throwing.
            convertedAtr.ActionTaken = ActionTaken?.Convert(context);
        }
    }

    /// <summary>
    /// Carries no fields and no PostConvert override, so it only marks in the history that an
    /// action ended.
    /// </summary>
    public class ActionFinishedRecord : HistoricalRecord
    {

    }

    public class CardsRevealedRecord : HistoricalRecord
    {
        public RulesEffect SourceEffect;
        public List<CardInstance> RevealedCards;
        public PlayerSide Instigator;
        /// <summary>
        /// Instigator is a plain value and is not remapped, unlike the effect and the list of
        /// revealed cards.
        /// </summary>
        protected override void PostConvert(HistoricalRecord converted, ConversionContext context)
        {
            CardsRevealedRecord recordConverted = (CardsRevealedRecord)converted;
            recordConverted.SourceEffect = context.GetRulesEffect(SourceEffect);
            recordConverted.RevealedCards = context.GetCardInstanceList(RevealedCards);
        }
    }
}
