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
            var driver = new MatchDriver(3);
            driver.Session.LogAiThinking = false;
            driver.Start();
            IStrategy corp = new CorpStrategy(MatchDriver.Database, driver.State);
            IStrategy runner = new RunnerStrategy(MatchDriver.Database, driver.State);

            for (int i = 0; i < 1000 && !driver.Ended && driver.State.TurnNumber <= 6; i++)
            {
                var request = driver.Session.GetCurrentRequest();
                var response = (request.DecidingPlayer == PlayerSide.Runner ? runner : corp).GetResponse(request);
                Assert.True(request.IsSatisfiedBy(response, driver.Session), $"{request} not satisfied by {response}");
                driver.Responses.Add(request.DecidingPlayer + ": " + response);
                driver.Session.SubmitResponse(response);
            }

            foreach (var line in driver.Log)
            {
                mOutput.WriteLine(line);
            }
            Assert.True(driver.State.TurnNumber > 6 || driver.Ended);
            Assert.Contains(driver.Log, line => line.StartsWith("Start of Runner Turn"));
            Assert.Contains(driver.Responses, r => r.StartsWith("Corporation: AvailableActionsResponse"));
            Assert.Contains(driver.Responses, r => r.StartsWith("Runner: AvailableActionsResponse"));
        }
    }
}
