/*
 * Exercises card behaviour end to end: each test builds a corp and a runner deck, starts a
 * MatchDriver session, feeds it a scripted sequence of player actions, and then checks credits,
 * counters, tags, zones or log lines. The deck helpers place the chosen cards right after the
 * identity in the list and pad with twenty filler cards. Clicks spends clicks so play moves on to
 * the other side, Installed finds the live copy of a card, and IsAbility picks an offered Activate
 * action by card title and ability tag.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using Xunit;

namespace Netrunner.Tests
{
    public class OlderSetCardTests
    {
        /// <summary>
        /// The deck list is the identity, then the requested cards in the order given, then twenty
        /// Hedge Fund; with no arguments it holds only the identity and the filler.
        /// </summary>
        static List<string> Corp(params string[] cards)
        {
            return new[] { "Weyland Consortium: Built to Last" }.Concat(cards).Concat(Enumerable.Repeat("Hedge Fund", 20)).ToList();
        }

        static List<string> Runner(params string[] cards)
        {
            return new[] { "Zahya Sadeghi: Versatile Smuggler" }.Concat(cards).Concat(Enumerable.Repeat("Sure Gamble", 20)).ToList();
        }

        /// <summary>
        /// A null deck falls back to the default deck from Corp() or Runner(); the constructor
        /// takes the runner deck before the corp deck.
        /// </summary>
        static MatchDriver Start(List<string> corp, List<string> runner)
        {
            var driver = new MatchDriver(5, runner ?? Runner(), corp ?? Corp());
            driver.Session.StartGame(false);
            return driver;
        }

        /// <summary>
        /// Each iteration is one ClickForCredit action, so count is the number of clicks spent; the
        /// tests use it to use up the rest of a turn.
        /// </summary>
        static void Clicks(MatchDriver driver, int count)
        {
            for (int i = 0; i < count; i++)
            {
                driver.Act(PlayerActionType.ClickForCredit);
            }
        }

        /// <summary>
        /// Takes the last matching instance whose NewVersion is null, so a superseded copy is
        /// skipped and the newest live one wins; LINQ Last throws InvalidOperationException when
        /// nothing matches.
        /// </summary>
        static CardInstance Installed(MatchDriver driver, string title)
        {
            return driver.State.AllCardInstances.Last(c => c.Info.Title == title && c.NewVersion == null);
        }

        /// <summary>
        /// If the card lookup yields null, the title comparison is false and &amp;&amp; stops
        /// before GetFinalPaidAbilities is called; otherwise the action must name an ability of
        /// that card carrying the tag.
        /// </summary>
        static bool IsAbility(MatchDriver driver, AvailableActionModel action, string title, AbilityTag tag)
        {
            var card = driver.Card(action.Card1Id);
            return card?.Info.Title == title && card.GetFinalPaidAbilities().Any(a => a.AbilityId == action.AbilityId && a.Tags.Contains(tag));
        }

        [Fact]
        public void IceSubroutinesResolveOnEncounter()
        {
            // The corp spends its turn installing the ice on HQ, the runner runs HQ, and the corp
            // rezzes the ice when offered; the log line and the click count then show the
            // subroutine ended the run.
            var driver = Start(Corp("Enigma"), null);
            driver.Act(PlayerActionType.InstallCorp, "Enigma", a => a.ServerId == driver.State.HQ.InstanceID);
            Clicks(driver, 2);
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            driver.Act(PlayerActionType.Rez, "Enigma");
            driver.Act(PlayerActionType.ClickForCredit);
            Assert.Contains("Run is ended by Enigma", driver.Log);
            Assert.Equal(1, driver.State.GetRemainingClicks(PlayerSide.Runner));
        }

        [Fact]
        public void BreakerPumpsAndBreaksABarrier()
        {
            var driver = Start(Corp("Wall of Static"), Runner("Corroder"));
            driver.Act(PlayerActionType.InstallCorp, "Wall of Static", a => a.ServerId == driver.State.HQ.InstanceID);
            Clicks(driver, 2);
            driver.Act(PlayerActionType.InstallRunner, "Corroder");
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            driver.Act(PlayerActionType.Rez, "Wall of Static");
            var corroder = Installed(driver, "Corroder");
            // Accepts a Corroder pump action only while an AutoPump action is also offered, and
            // one pump is expected to bring the strength to 3.
            driver.Act(PlayerActionType.Activate, null, a => IsAbility(driver, a, "Corroder", AbilityTag.Pump) && driver.Offered(PlayerActionType.AutoPump) != null);
            Assert.Equal(3, corroder.GetFinalStrength());
            driver.Act(PlayerActionType.Activate, null, a => IsAbility(driver, a, "Corroder", AbilityTag.Icebreaking));
            driver.Act(PlayerActionType.ReturnAccessedCard);
            // 5 credits less 2 for installing Corroder, 1 for the pump and 1 for the break.
            Assert.Equal(5 - 2 - 1 - 1, driver.State.RunnerCredits);
        }
    
        [Fact]
        public void ScoredAgendaTriggersItsEffect()
        {
            var driver = Start(Corp("Hostile Takeover"), null);
            // ServerId -1 selects installing into a new server.
            driver.Act(PlayerActionType.InstallCorp, "Hostile Takeover", a => a.ServerId == -1);
            driver.Act(PlayerActionType.Advance);
            driver.Act(PlayerActionType.Advance);
            driver.Act(PlayerActionType.Score);
            // Starts from 5, takes 1 for each of the two Advance actions, and adds the 2 and 7 the
            // test expects from the first advance and from scoring.
            Assert.Equal(5 - 1 + 2 - 1 + 7, driver.State.CorpCredits);
            Assert.Equal(1, driver.State.BadPublicity);
        }

        [Fact]
        public void RunEventAccessesExtraCards()
        {
            // The three clicks use up the corp's first turn, so the event is played on the
            // runner's turn.
            var driver = Start(null, Runner("The Maker's Eye"));
            Clicks(driver, 3);
            driver.Act(PlayerActionType.PlayEventOrOp, "The Maker's Eye");
            for (int i = 0; i < 3; i++)
            {
                driver.Act(PlayerActionType.ReturnAccessedCard);
            }
            // One "Runner accesses" log line per card returned, three in all.
            Assert.Equal(3, driver.Log.Count(line => line.StartsWith("Runner accesses")));
        }

        [Fact]
        public void ResourceAbilityTakesHostedCredits()
        {
            var driver = Start(null, Runner("Armitage Codebusting"));
            Clicks(driver, 3);
            driver.Act(PlayerActionType.InstallRunner, "Armitage Codebusting");
            var armitage = Installed(driver, "Armitage Codebusting");
            // Installing costs 1 credit; the activation moves 2 hosted credits, 12 down to 10,
            // into the pool, giving 5 - 1 + 2.
            Assert.Equal(12, armitage.Credits);
            driver.Act(PlayerActionType.Activate, "Armitage Codebusting");
            Assert.Equal(10, armitage.Credits);
            Assert.Equal(5 - 1 + 2, driver.State.RunnerCredits);
        }

        [Fact]
        public void RezzedAssetTriggersWhenTheCorpTurnBegins()
        {
            var driver = Start(Corp("PAD Campaign"), null);
            driver.Act(PlayerActionType.InstallCorp, "PAD Campaign", a => a.ServerId == -1);
            Clicks(driver, 2);
            driver.Act(PlayerActionType.ClickForCredit);
            driver.Act(PlayerActionType.Rez, "PAD Campaign");
            // 5 plus 2 from the corp's two credit clicks, minus 2 to rez during the runner's turn.
            Assert.Equal(5 + 2 - 2, driver.State.CorpCredits);
            Clicks(driver, 3);
            driver.Act(PlayerActionType.ClickToDraw);
            // The extra 1 arrives once the corp's next turn begins, after the runner's last three
            // clicks.
            Assert.Equal(5 + 2 - 2 + 1, driver.State.CorpCredits);
        }

        [Fact]
        public void TraceGivesATagWhenTheRunnerDoesNotMatchIt()
        {
            var driver = Start(Corp("SEA Source"), null);
            Clicks(driver, 3);
            // The runner's HQ run in the runner's turn comes before the corp plays the operation;
            // nothing is done to match the trace, so one tag results.
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            driver.Act(PlayerActionType.ReturnAccessedCard);
            Clicks(driver, 3);
            driver.Act(PlayerActionType.PlayEventOrOp, "SEA Source");
            Assert.Equal(1, driver.State.Tags);
        }

        [Fact]
        public void RunEventReplacesTheBreachByRemovingAdvancementTokens()
        {
            var driver = Start(Corp("Hostile Takeover"), Runner("Exploratory Romp"));
            driver.Act(PlayerActionType.InstallCorp, "Hostile Takeover", a => a.ServerId == -1);
            driver.Act(PlayerActionType.Advance);
            driver.Act(PlayerActionType.ClickForCredit);
            // Single() relies on the agenda install having created exactly one remote server.
            var remote = driver.State.RemoteServers.Single();
            driver.Act(PlayerActionType.PlayEventOrOp, "Exploratory Romp");
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == remote.InstanceID);
            driver.Act(PlayerActionType.ClickForCredit);
            // The run on the remote is expected to leave the one advancement token removed.
            Assert.Equal(0, Installed(driver, "Hostile Takeover").AdvancementTokens);
        }

        [Fact]
        public void ProgramPreventsTheNetDamageOfAnAccessedAmbush()
        {
            // Six Snare! copies in the deck give the HQ access an ambush to hit.
            var driver = Start(Corp(Enumerable.Repeat("Snare!", 6).ToArray()), Runner("Deus X"));
            Clicks(driver, 3);
            driver.Act(PlayerActionType.InstallRunner, "Deus X");
            // Counted after Deus X leaves the grip, so only damage can change the count later.
            var grip = driver.State.GetGripForRevealOrTrash().Count;
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            driver.Act(PlayerActionType.SelectTrigger, "Snare!");
            driver.Act(PlayerActionType.Activate, "Deus X");
            // An unchanged grip shows the net damage was prevented, while the tag from the ambush
            // still lands.
            Assert.Equal(grip, driver.State.GetGripForRevealOrTrash().Count);
            Assert.Equal(1, driver.State.Tags);
        }

        [Fact]
        public void VirusProgramGainsCountersOnCentralRuns()
        {
            var driver = Start(null, Runner("Datasucker"));
            Clicks(driver, 3);
            driver.Act(PlayerActionType.InstallRunner, "Datasucker");
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            driver.Act(PlayerActionType.ReturnAccessedCard);
            // A single HQ run is expected to add one virus counter.
            Assert.Equal(1, Installed(driver, "Datasucker").VirusCounters);
        }

        [Fact]
        public void EmptiedPrivateContractsIsTrashed()
        {
            var driver = Start(Corp("Private Contracts"), null);
            driver.Act(PlayerActionType.InstallCorp, "Private Contracts", a => a.ServerId == -1);
            driver.Act(PlayerActionType.Rez, "Private Contracts");
            // Seven activations in total, in batches of 2, 3 and 2 over three corp turns, each
            // batch followed by four credit clicks to hand the turn on.
            foreach (var takes in new[] { 2, 3, 2 })
            {
                for (int i = 0; i < takes; i++)
                {
                    driver.Act(PlayerActionType.Activate, "Private Contracts");
                }
                Clicks(driver, 4);
            }
            // No NewVersion filter here, since the card sought is the copy that has moved to
            // Archives.
            Assert.Equal(CardInstanceZoneType.Archives, driver.State.AllCardInstances.Last(c => c.Info.Title == "Private Contracts").Zone);
        }

        [Fact]
        public void CyberCypherKeepsBreakingOnItsServerOnLaterTurns()
        {
            var driver = Start(Corp("Enigma"), Runner("Cyber-Cypher"));
            driver.Act(PlayerActionType.InstallCorp, "Enigma", a => a.ServerId == driver.State.Archives.InstanceID);
            Clicks(driver, 2);
            // The driver answers the server choice with the first server, Archives
            driver.Act(PlayerActionType.InstallRunner, "Cyber-Cypher");
            // The runner's last three clicks, then the corp's three, so the run happens on the
            // runner's next turn.
            Clicks(driver, 3 + 3);
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.Archives.InstanceID);
            driver.Act(PlayerActionType.Rez, "Enigma");
            driver.Act(PlayerActionType.Activate, null, a => IsAbility(driver, a, "Cyber-Cypher", AbilityTag.Icebreaking));
            // 5 less 2 to install, plus 3 from credit clicks, less 1 for the break on the later
            // turn.
            Assert.Equal(5 - 2 + 3 - 1, driver.State.RunnerCredits);
        }
    }
}
