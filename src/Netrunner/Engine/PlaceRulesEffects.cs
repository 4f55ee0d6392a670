/*
 * Counter effects for the effect's own card or a given card, a loaded flag, and a purge that
 * clears every virus counter in the game. The agenda, power and virus placers add the amount to
 * Source, rewrite the effect's Text for display and log a token record in the turn history.
 * PlaceVirusCountersOnCardEffect only adds to its destination and logs nothing.
 */
namespace Netrunner.Engine
{
    public class PlaceAgendaCounterEffect : RulesEffect
    {
        private int mAmount;

        public PlaceAgendaCounterEffect(int amount)
        {
            this.mAmount = amount;
        }

        public override void OnActivate()
        {
            Source.AgendaCounters += mAmount;
            // Pluralizes only when the amount exceeds one, so 1 gives "1 advancement counter
            // placed on ..." and 2 gives "2 advancement counters placed on ...".
            Text = ($"{mAmount} advancement counter" + ((mAmount > 1) ? "s " : " ") + $"placed on {Source.GetAnonymizedName()}");
            mGameSession.GameState.TurnHistory.AddTokenRecord(CounterType.Agenda, Source, null, this);
        }
    }

    public class PlacePowerCounterEffect : RulesEffect
    {
        private int mAmount;

        public PlacePowerCounterEffect(int amount)
        {
            this.mAmount = amount;
        }

        public override void OnActivate()
        {
            Source.PowerCounters += mAmount;
            Text = ($"{mAmount} power counter" + ((mAmount > 1) ? "s " : " ") + $"placed on {Source.GetAnonymizedName()}");
            mGameSession.GameState.TurnHistory.AddTokenRecord(CounterType.Power, Source, null, this);
        }
    }

    public class PlaceVirusCounterEffect : RulesEffect
    {
        private int mAmount;

        public PlaceVirusCounterEffect(int amount)
        {
            mAmount = amount;
        }

        public override void OnActivate()
        {
            Source.VirusCounters += mAmount;
            Text = ($"{ mAmount} virus counter" + ((mAmount > 1) ? "s " : " ") + $"placed on {Source.GetAnonymizedName()}");
            mGameSession.GameState.TurnHistory.AddTokenRecord(CounterType.Virus, Source, null, this);
        }
    }

    public class PurgeVirusCountersEffect : RulesEffect
    {
        public override void OnActivate()
        {
            foreach(CardInstance instance in mGameSession.GameState.AllCardInstances)
            {
                if (instance.VirusCounters !=  0)
                {
                    // Removal goes through the rules interface for the card's full count rather
                    // than setting the field to zero directly.
                    mGameSession.RulesInterface.RemoveVirusCounter(instance, instance.VirusCounters);
                }
            }
            // The purge trigger fires once, after every card has been cleared.
            mGameSession.TimingEngine.FireTrigger(EventTrigger.OnPurgeVirus);
        }
    }

    public class BecomeLoadedEffect : RulesEffect
    {
        public override void OnActivate()
        {
            Source.Loaded = true;
        }
    }

    public class PlaceVirusCountersOnCardEffect : RulesEffect
    {
        private int mAmount;
        private CardInstance mDestination;
        public PlaceVirusCountersOnCardEffect(int amount, CardInstance destination)
        {
            mAmount = amount;
            mDestination = destination;
        }

        public override void OnActivate()
        {
            mDestination.VirusCounters += mAmount;
        }
    }
}
