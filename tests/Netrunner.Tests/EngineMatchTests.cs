/*
 * Plays a seeded match with MatchDriver's default random choices until turn seven starts or the
 * match ends, then prints the collected game log. It checks that the log shows a runner turn, an
 * install, a run and an access, and that some message carried game states.
 */
using System;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using Xunit;
using Xunit.Abstractions;

namespace Netrunner.Tests
{
    public class EngineMatchTests
    {
        readonly ITestOutputHelper mOutput;

        public EngineMatchTests(ITestOutputHelper output)
        {
            mOutput = output;
        }

        [Fact]
        public void OpeningTurnsPlayThroughGameSession()
        {
            var driver = new MatchDriver(7);
            driver.Start();
            // PlayUntil also stops after 3000 steps, which is why the first assert accepts either
            // outcome.
            driver.PlayUntil(() => driver.State.TurnNumber > 6);
            foreach (var line in driver.Log)
            {
                mOutput.WriteLine(line);
            }
            Assert.True(driver.State.TurnNumber > 6 || driver.Ended);
            Assert.Contains(driver.Log, line => line.StartsWith("Start of Runner Turn"));
            Assert.Contains(driver.Log, line => line.Contains("installs"));
            Assert.Contains(driver.Log, line => line.StartsWith("Runner starts run"));
            Assert.Contains(driver.Log, line => line.StartsWith("Runner accesses"));
            Assert.NotEmpty(driver.Messages.SelectMany(m => m.GameStates));
        }
    }
}
