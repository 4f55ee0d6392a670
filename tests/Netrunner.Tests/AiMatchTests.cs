/*
 * Plays matches headlessly, with AI strategies answering every GameSession request. Each test
 * seeds the shared random source first so runs repeat. The first test pits CorpStrategy against
 * RunnerStrategy for about six turns, checking each response against its request before submitting
 * it and keeping a readable record of every choice. The second test lets IdiotStrategy and
 * CapriceStrategy play until the match ends.
 */
using System.Linq;
using Netrunner.Ai;
using Netrunner.Engine;
using Netrunner.Protocol;
using Xunit;
using Xunit.Abstractions;

namespace Netrunner.Tests
{
    public class AiMatchTests
    {
        readonly ITestOutputHelper mOutput;

        public AiMatchTests(ITestOutputHelper output)
        {
            mOutput = output;
        }

        [Fact]
        public void CorpAndRunnerStrategiesPlayTurnsThroughGameSession()
        {
            // The strategies share this static random source, so reseeding it before they are
            // built keeps each run repeatable.
            CapriceRandomExtensions.mRng = new System.Random(0);
            var driver = new MatchDriver(3);
            driver.Session.LogAiThinking = false;
            driver.Start();
            IStrategy corp = new CorpStrategy(MatchDriver.Database, driver.State);
            IStrategy runner = new RunnerStrategy(MatchDriver.Database, driver.State);

            // Stops at whichever comes first: 1000 decisions, the end of the match, or turn seven.
            // The assert after the loop accepts either of the last two.
            for (int i = 0; i < 1000 && !driver.Ended && driver.State.TurnNumber <= 6; i++)
            {
                var request = driver.Session.GetCurrentRequest();
                var response = (request.DecidingPlayer == PlayerSide.Runner ? runner : corp).GetResponse(request);
                Assert.True(request.IsSatisfiedBy(response, driver.Session), $"{request} not satisfied by {response}");
                // Action choices are recorded by their display string so the asserts below can
                // match on prefixes such as "Runner: Run ".
                driver.Responses.Add(request.DecidingPlayer + ": " + (response is AvailableActionsResponse aar ? aar.ChosenAction.GetAvailableActionString(driver.State) : response.ToString()));
                driver.Session.SubmitResponse(response);
            }

            foreach (var line in driver.Log.Concat(driver.Responses))
            {
                mOutput.WriteLine(line);
            }
            Assert.True(driver.State.TurnNumber > 6 || driver.Ended);
            Assert.Contains(driver.Log, line => line.StartsWith("Start of Runner Turn"));
            Assert.Contains(driver.Responses, r => r.StartsWith("Corporation: Install"));
            Assert.Contains(driver.Responses, r => r.StartsWith("Runner: Run "));
        }

        // The random strategies play a whole match headless
        [Fact]
        public void IdiotAndCapriceStrategiesPlayAMatchToItsEnd()
        {
            CapriceRandomExtensions.mRng = new System.Random(0);
            var driver = new MatchDriver(5);
            driver.Start();
            IStrategy corp = new IdiotStrategy(MatchDriver.Database, driver.Session);
            IStrategy runner = new CapriceStrategy(MatchDriver.Database);

            // The 20000-decision cap stops a stuck match from looping forever; the Ended assert
            // then fails instead.
            for (int i = 0; i < 20000 && !driver.Ended; i++)
            {
                var request = driver.Session.GetCurrentRequest();
                driver.Session.SubmitResponse((request.DecidingPlayer == PlayerSide.Runner ? runner : corp).GetResponse(request));
            }

            mOutput.WriteLine($"Turn {driver.State.TurnNumber}: {driver.State.MatchEndReason}");
            Assert.True(driver.Ended);
        }
    }
}
