/*
 * Checks single rules by scripting both sides through MatchDriver.Act on unshuffled decks, so list
 * order fixes which cards are drawn. Each test builds a deck from an identity and named cards,
 * then drives clicks, runs, rezzes and scores. It asserts credits, clicks, hand and pile sizes,
 * and scores. Act passes priority and answers every other request with the driver's defaults, so
 * hand-size discards and the turns in between happen without the test naming them.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Xunit;

namespace Netrunner.Tests
{
    public class EngineRulesTests
    {
        const string Weyland = "Weyland Consortium: Built to Last";
        const string Zahya = "Zahya Sadeghi: Versatile Smuggler";

        /// <summary>
        /// Zahya decks get 20 Sure Gamble and Weyland decks get 20 Hedge Fund after the named
        /// cards; any other identity gets no filler. For example, Deck(Weyland, "Palisade") is the
        /// identity, then Palisade, then 20 Hedge Fund.
        /// </summary>
        static List<string> Deck(string identity, params string[] cards)
        {
            var deck = new List<string>() { identity };
            deck.AddRange(cards);
            deck.AddRange(Enumerable.Repeat("Sure Gamble", 20).Where(_ => identity == Zahya));
            deck.AddRange(Enumerable.Repeat("Hedge Fund", 20).Where(_ => identity == Weyland));
            return deck;
        }

        // Neither deck is shuffled: the first cards listed are the ones drawn.
        static MatchDriver Start(List<string> corp, List<string> runner)
        {
            // MatchDriver takes the runner deck before the corp deck, the reverse of this method's
            // parameter order. A null deck becomes that side's plain filler deck.
            var driver = new MatchDriver(5, runner ?? Deck(Zahya), corp ?? Deck(Weyland));
            driver.Session.StartGame(false);
            return driver;
        }

        static int Clicks(MatchDriver driver, PlayerSide side)
        {
            return driver.State.GetRemainingClicks(side);
        }

        [Fact]
        public void TurnsAlternateWithClicksDrawsAndDiscardToHandSize()
        {
            var driver = Start(null, null);
            // The first corp click already shows the opening counts: 6 cards in HQ, 6 credits, and
            // 2 of the corp's clicks left.
            driver.Act(PlayerActionType.ClickForCredit);
            Assert.Equal(1, driver.State.TurnNumber);
            Assert.Equal(6, driver.State.HQ.Hand.Count);
            Assert.Equal(6, driver.State.CorpCredits);
            Assert.Equal(2, Clicks(driver, PlayerSide.Corporation));

            driver.Act(PlayerActionType.ClickToDraw);
            Assert.Equal(7, driver.State.HQ.Hand.Count);
            // This is the corp's third click. The next Act ends the corp turn and answers the
            // discard from 7 cards down to 5 through Choose, which puts 2 cards in Archives.
            driver.Act(PlayerActionType.ClickForCredit);

            driver.Act(PlayerActionType.ClickForCredit);
            Assert.Equal(2, driver.State.TurnNumber);
            // One runner click leaves 3, so the runner has four per turn.
            Assert.Equal(3, Clicks(driver, PlayerSide.Runner));
            Assert.Equal(6, driver.State.RunnerCredits);
            Assert.Equal(5, driver.State.HQ.Hand.Count);
            Assert.Equal(2, driver.State.Archives.Discard.Count);
            // Three more clicks finish the runner's four, bringing runner credits to 9. The next
            // click for credit is the corp's on turn 3, after its draw takes HQ from 5 to 6 cards.
            for (int i = 0; i < 3; i++)
            {
                driver.Act(PlayerActionType.ClickForCredit);
            }
            driver.Act(PlayerActionType.ClickForCredit);
            Assert.Equal(3, driver.State.TurnNumber);
            Assert.Equal(9, driver.State.RunnerCredits);
            Assert.Equal(6, driver.State.HQ.Hand.Count);
        }
    
        [Fact]
        public void RunsAccessHQAndRnDAndRezzedIceEndsTheRun()
        {
            // The opening five cards and the first draw take everything before Above the Law,
            // which leaves Above the Law on top of R&D for the second run.
            var driver = Start(Deck(Weyland, "Offworld Office", "Offworld Office", "Offworld Office", "Orbital Superiority", "Orbital Superiority", "Palisade", "Above the Law"), null);
            var rnd = driver.State.RnD;
            driver.Act(PlayerActionType.InstallCorp, "Palisade", a => a.ServerId == rnd.InstanceID);
            driver.Act(PlayerActionType.ClickForCredit);
            // Installing plus two clicks for credit ends the corp's turn, so the runs below use
            // the runner's clicks.
            driver.Act(PlayerActionType.ClickForCredit);

            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            driver.Act(PlayerActionType.StealAccessedCard);
            Assert.Single(driver.State.RunnerScorePile);
            Assert.Equal(4, driver.State.HQ.Hand.Count);

            // Palisade is still unrezzed and Act passes the corp's chance to rez it, so the runner
            // reaches the top card of R&D.
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == rnd.InstanceID);
            driver.Act(PlayerActionType.StealAccessedCard);
            Assert.Equal("Above the Law", driver.State.RunnerScorePile[1].Info.Title);
            Assert.Equal(4, driver.State.RunnerScore);

            driver.Act(PlayerActionType.Run, null, a => a.ServerId == rnd.InstanceID);
            // This time Act takes the Rez offered to the corp and the run ends. The following
            // click for credit is then the runner's next click, and the score pile stays at 2.
            driver.Act(PlayerActionType.Rez, "Palisade");
            driver.Act(PlayerActionType.ClickForCredit);
            Assert.Equal(2, driver.State.RunnerScorePile.Count);
            Assert.Contains("Run is ended by Palisade", driver.Log);
        }
    
        [Fact]
        public void AdvancedAgendaIsScoredAndSevenStolenPointsWin()
        {
            var driver = Start(Deck(Weyland, "Superconducting Hub"), null);
            // ServerId -1 picks the install offer that creates a remote server; the next line
            // expects exactly one remote to exist.
            driver.Act(PlayerActionType.InstallCorp, "Superconducting Hub", a => a.ServerId == -1);
            var hub = driver.State.RemoteServers.Single().Root.Single();
            driver.Act(PlayerActionType.Advance);
            driver.Act(PlayerActionType.Advance);
            Assert.Equal(5, driver.State.CorpCredits);
            Assert.Null(driver.Offered(PlayerActionType.Score));
            // These four clicks are the runner's whole turn, so the third advancement comes on the
            // corp's next turn, and Score follows it.
            for (int i = 0; i < 4; i++)
            {
                driver.Act(PlayerActionType.ClickForCredit);
            }
            driver.Act(PlayerActionType.Advance);
            driver.Act(PlayerActionType.Score);
            Assert.Equal(hub.Info, driver.State.CorpScorePile.Single().Info);
            Assert.Equal(1, driver.State.CorpScore);

            // The six agendas fill the opening hand and the first draw. The corp spends its three
            // clicks on credits, then four HQ runs each steal one agenda and end the match on
            // agenda points.
            var agendas = Enumerable.Repeat("Offworld Office", 3).Concat(Enumerable.Repeat("Orbital Superiority", 3)).ToArray();
            driver = Start(Deck(Weyland, agendas), null);
            for (int i = 0; i < 3; i++)
            {
                driver.Act(PlayerActionType.ClickForCredit);
            }
            for (int i = 0; i < 4; i++)
            {
                driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
                driver.Act(PlayerActionType.StealAccessedCard);
            }
            Assert.True(driver.Ended);
            Assert.Equal(PlayerSide.Runner, driver.Session.TimingEngine.GetMatchWinner());
            Assert.Equal(MatchEndReason.RunnerWinViaAgendaPoints, driver.Session.TimingEngine.GetMatchEndReason());
        }

        [Fact]
        public void RunnerPaysToTrashAccessedAssetButNotOperations()
        {
            var driver = Start(Deck(Weyland, "Regolith Mining License", "Hedge Fund"), null);
            driver.Act(PlayerActionType.InstallCorp, "Regolith Mining License", a => a.ServerId == -1);
            var remote = driver.State.RemoteServers.Single();
            driver.Act(PlayerActionType.ClickForCredit);
            driver.Act(PlayerActionType.ClickForCredit);

            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            // HQ now holds only Hedge Fund operations, so the accessed card offers no trash action
            // and is returned instead.
            Assert.Null(driver.Offered(PlayerActionType.BasicAccessTrash));
            driver.Act(PlayerActionType.ReturnAccessedCard);

            driver.Act(PlayerActionType.Run, null, a => a.ServerId == remote.InstanceID);
            // The installed asset can be trashed by paying, which leaves the runner 2 credits.
            driver.Act(PlayerActionType.BasicAccessTrash);
            Assert.Equal("Regolith Mining License", driver.State.Archives.Discard.Last().Info.Title);
            Assert.Empty(remote.Root);
            Assert.Equal(2, driver.State.RunnerCredits);
        }

        [Fact]
        public void CostsArePaidForIceInstallsRezzesAndOperations()
        {
            var driver = Start(Deck(Weyland, "Palisade", "Tithe", "Hedge Fund"), null);
            var hq = driver.State.HQ;
            driver.Act(PlayerActionType.PlayEventOrOp, "Hedge Fund");
            // Playing Hedge Fund takes the corp to 9 credits.
            Assert.Equal(9, driver.State.CorpCredits);
            driver.Act(PlayerActionType.InstallCorp, "Palisade", a => a.ServerId == hq.InstanceID);
            driver.Act(PlayerActionType.InstallCorp, "Tithe", a => a.ServerId == hq.InstanceID);
            // The two ice installs on HQ cost 1 credit together.
            Assert.Equal(8, driver.State.CorpCredits);

            driver.Act(PlayerActionType.Run, null, a => a.ServerId == hq.InstanceID);
            // Act picks the Rez offer for Tithe, the last-installed ice, and rezzing costs 1
            // credit. The asserts then expect the last ice in hq.Ice rezzed and the first one
            // still unrezzed.
            driver.Act(PlayerActionType.Rez, "Tithe");
            Assert.Equal(7, driver.State.CorpCredits);
            Assert.Equal(CardState.Rezzed, hq.Ice.Last().CardState);
            Assert.Equal(CardState.Unrezzed, hq.Ice.First().CardState);
        }
    }
}
