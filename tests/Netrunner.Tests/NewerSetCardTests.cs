/*
 * xUnit tests that each play a short scripted match through MatchDriver and check one card's
 * effect on the resulting state. Deck builds a card list with the identity first, then the named
 * cards, then 20 filler cards. Start creates the driver, using default decks for a null argument,
 * and starts the game. Clicks and Installed are small helpers for spending credit clicks and
 * finding the newest instance of a titled card. Each test chains actions through Act, sometimes
 * steering choices with Preference and PlayUntil, then asserts on the state.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;
using Xunit;

namespace Netrunner.Tests
{
    public class NewerSetCardTests
    {
        static List<string> Deck(string identity, params string[] cards)
        {
            // The filler is Sure Gamble when the identity contains a colon and resolves to a
            // Runner card, and Hedge Fund otherwise. Example: an identity plus 2 cards gives a
            // 23-card list.
            var filler = identity.Contains(":") && MatchDriver.Database.GetCardInfoFromName(identity).Side == PlayerSide.Runner ? "Sure Gamble" : "Hedge Fund";
            return new[] { identity }.Concat(cards).Concat(Enumerable.Repeat(filler, 20)).ToList();
        }

        static MatchDriver Start(List<string> corp, List<string> runner)
        {
            // MatchDriver takes the Runner deck before the Corp deck, the reverse of Start's
            // parameters.
            var driver = new MatchDriver(5, runner ?? Deck("Zahya Sadeghi: Versatile Smuggler"), corp ?? Deck("Weyland Consortium: Built to Last"));
            driver.Session.StartGame(false);
            return driver;
        }

        static void Clicks(MatchDriver driver, int count)
        {
            // Each Act takes a credit click for whichever player must act, so a count can run
            // across the end of one player's turn into the other's.
            for (int i = 0; i < count; i++)
            {
                driver.Act(PlayerActionType.ClickForCredit);
            }
        }

        static CardInstance Installed(MatchDriver driver, string title)
        {
            // The last matching instance with no NewVersion is the newest copy of the title. Tests
            // use it after a card has moved or been replaced.
            return driver.State.AllCardInstances.Last(c => c.Info.Title == title && c.NewVersion == null);
        }

        [Fact]
        public void HoshikoFlipsAfterATurnWithAnAccess()
        {
            var driver = Start(null, Deck("Hoshiko Shiro: Untold Protagonist"));
            // The Corp's three clicks end its turn, so the run is the Runner's first click.
            Clicks(driver, 3);
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            driver.Act(PlayerActionType.ReturnAccessedCard);
            // Three of these clicks finish the Runner's turn after the one-click run, giving the 3
            // in the expected total, and the fourth belongs to the Corp.
            Clicks(driver, 4);
            Assert.True(driver.State.RunnerId.Flipped);
            Assert.Equal(5 + 3 + 2, driver.State.RunnerCredits);

            Clicks(driver, 3);
            Assert.Equal(5 + 3 + 2 - 1 + 1, driver.State.RunnerCredits);
            // Checks the Runner's grip holds 6 cards after the next three clicks.
            Assert.Equal(6, driver.State.GetGripForRevealOrTrash().Count);
        }

        [Fact]
        public void OverclockCreditsPayATrashCost()
        {
            var driver = Start(Deck("Weyland Consortium: Built to Last", "Regolith Mining License"), Deck("Zahya Sadeghi: Versatile Smuggler", "Overclock"));
            // ServerId -1 selects a new remote server.
            driver.Act(PlayerActionType.InstallCorp, "Regolith Mining License", a => a.ServerId == -1);
            Clicks(driver, 2);
            var remote = driver.State.RemoteServers.Single();
            driver.Act(PlayerActionType.PlayEventOrOp, "Overclock");
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == remote.InstanceID);
            driver.Act(PlayerActionType.BasicAccessTrash);
            Assert.Empty(remote.Root);
            // The run's trash leaves the remote root empty; the Runner ends with 4 credits.
            Assert.Equal(4, driver.State.RunnerCredits);
        }

        [Fact]
        public void VerbalPlasticityReplacesTheFirstBasicDraw()
        {
            var driver = Start(null, Deck("Zahya Sadeghi: Versatile Smuggler", "Verbal Plasticity"));
            Clicks(driver, 3);
            driver.Act(PlayerActionType.InstallRunner, "Verbal Plasticity");
            var grip = driver.State.GetGripForRevealOrTrash().Count;
            driver.Act(PlayerActionType.ClickToDraw);
            // Only the first basic draw yields two cards; the second adds one.
            Assert.Equal(grip + 2, driver.State.GetGripForRevealOrTrash().Count);
            driver.Act(PlayerActionType.ClickToDraw);
            Assert.Equal(grip + 3, driver.State.GetGripForRevealOrTrash().Count);
        }
    
        [Fact]
        public void EventTrashesTheChosenOneOfTheTopTwoCards()
        {
            var driver = Start(null, Deck("Zahya Sadeghi: Versatile Smuggler", "Blueberry!™ Diesel"));
            Clicks(driver, 3);
            // Preference scores playing the event at 1 and everything else at 0, so PlayUntil
            // plays it and stops at the Runner's card choice.
            driver.Preference = a => a.Type == PlayerActionType.PlayEventOrOp && driver.Card(a.Card1Id).Info.Title == "Blueberry!™ Diesel" ? 1 : 0;
            driver.PlayUntil(() => driver.Session.GetCurrentRequest() is ChooseCardsRequest { DecidingPlayer: PlayerSide.Runner });
            var top = ((ChooseCardsRequest)driver.Session.GetCurrentRequest()).OptionIds[0];
            var title = driver.Card(top).Info.Title;
            driver.Session.SubmitResponse(new ChooseCardsResponse() { ChosenCards = new List<int> { top } });
            // Exactly one heap card other than the event must be there, and it must be the one
            // that was picked.
            Assert.Equal(title, Assert.Single(driver.State.Heap, c => c.Info.Title != "Blueberry!™ Diesel").Info.Title);
        }

        [Fact]
        public void MaintenanceAccessTurnsAnArchivesRunIntoHQ()
        {
            var driver = Start(null, Deck("Zahya Sadeghi: Versatile Smuggler", "Maintenance Access"));
            Clicks(driver, 3);
            driver.Act(PlayerActionType.PlayEventOrOp, "Maintenance Access");
            driver.Act(PlayerActionType.ReturnAccessedCard);
            Assert.Contains(driver.Log, line => line.StartsWith("Runner accesses random card from HQ"));
            // Playing the event and returning the card leaves the Runner 2 of 4 clicks.
            Assert.Equal(4 - 2, driver.State.GetRemainingClicks(PlayerSide.Runner));
        }

        [Fact]
        public void TheBackCountsOnlyHardwareUsedDuringARun()
        {
            var driver = Start(null, Deck("Zahya Sadeghi: Versatile Smuggler", "The Back", "Prognostic Q-Loop"));
            Clicks(driver, 3);
            driver.Act(PlayerActionType.InstallRunner, "The Back");
            driver.Act(PlayerActionType.InstallRunner, "Prognostic Q-Loop");
            driver.Act(PlayerActionType.Activate, "Prognostic Q-Loop");
            // Using the hardware outside a run leaves no power counter.
            Assert.Equal(0, Installed(driver, "The Back").PowerCounters);
            Clicks(driver, 5);
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            driver.Act(PlayerActionType.Activate, "Prognostic Q-Loop");
            // Using it during the HQ run adds exactly one.
            Assert.Equal(1, Installed(driver, "The Back").PowerCounters);
        }

        [Fact]
        public void ArchitectDeploymentTestShufflesRnDAfterTheLook()
        {
            var driver = Start(Deck("Weyland Consortium: Built to Last", "Architect Deployment Test"), null);
            driver.Act(PlayerActionType.InstallCorp, "Architect Deployment Test", a => a.ServerId == -1);
            driver.Act(PlayerActionType.Advance);
            driver.Act(PlayerActionType.Advance);
            Clicks(driver, 4);
            driver.Act(PlayerActionType.Advance);
            driver.Act(PlayerActionType.Advance);
            // R&D order is recorded before scoring so the assertion can show the order changed.
            var order = driver.State.RnD.Deck.Select(c => c.InstanceID).ToList();
            driver.Act(PlayerActionType.Score);
            driver.Act(PlayerActionType.PassPriority);
            Assert.NotEqual(order, driver.State.RnD.Deck.Select(c => c.InstanceID));
        }

        [Fact]
        public void PichacaoIgnoresIceItIsNotHostedOn()
        {
            var driver = Start(Deck("Weyland Consortium: Built to Last", "Ice Wall", "Ice Wall"), Deck("Zahya Sadeghi: Versatile Smuggler", "Pichação"));
            driver.Act(PlayerActionType.InstallCorp, "Ice Wall", a => a.ServerId == driver.State.HQ.InstanceID);
            driver.Act(PlayerActionType.InstallCorp, "Ice Wall", a => a.ServerId == driver.State.Archives.InstanceID);
            driver.Act(PlayerActionType.ClickForCredit);
            // Card2Id hosts the program on the Archives ice.
            driver.Act(PlayerActionType.InstallRunner, "Pichação", a => a.Card2Id == driver.State.Archives.Ice.Single().InstanceID);
            // Rezzing is scored -1 and trigger choices 1, so the Corp leaves the HQ ice unrezzed
            // while the run plays out.
            driver.Preference = a => a.Type == PlayerActionType.Rez ? -1 : a.Type == PlayerActionType.SelectTrigger ? 1 : 0;
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            driver.PlayUntil(() => driver.Offered(PlayerActionType.ReturnAccessedCard) != null);
            // The program must still be in the Rig after the HQ run.
            Assert.Equal(CardInstanceZoneType.Rig, Installed(driver, "Pichação").Zone);
            // Install and run cost 2 clicks, leaving 4 - 2.
            Assert.Equal(4 - 2, driver.State.GetRemainingClicks(PlayerSide.Runner));
        }

        [Fact]
        public void FocusGroupPaysXForCountersOnAnAdvanceableCard()
        {
            var driver = Start(Deck("Weyland Consortium: Built to Last", "Focus Group", "Hostile Takeover"), Deck("Zahya Sadeghi: Versatile Smuggler", "Corroder", "Corroder", "Corroder"));
            driver.Act(PlayerActionType.InstallCorp, "Hostile Takeover", a => a.ServerId == -1);
            Clicks(driver, 2);
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            // The run on HQ comes before Focus Group is played.
            driver.Act(PlayerActionType.ReturnAccessedCard);
            Clicks(driver, 3);
            driver.Act(PlayerActionType.PlayEventOrOp, "Focus Group");
            Assert.Equal(2, Installed(driver, "Hostile Takeover").AdvancementTokens);
            // Focus Group must leave 2 advancement tokens on Hostile Takeover and Corp credits of
            // 5 + 2 - 3 - 2.
            Assert.Equal(5 + 2 - 3 - 2, driver.State.CorpCredits);
        }

        [Fact]
        public void SimulchipAsksForNoProgramOnceOneWasTrashedThisTurn()
        {
            var driver = Start(null, Deck("Zahya Sadeghi: Versatile Smuggler", "Simulchip", "Simulchip", "Corroder"));
            Clicks(driver, 3);
            driver.Act(PlayerActionType.InstallRunner, "Simulchip");
            driver.Act(PlayerActionType.InstallRunner, "Simulchip");
            driver.Act(PlayerActionType.InstallRunner, "Corroder");
            driver.Act(PlayerActionType.Activate, "Simulchip");
            driver.Act(PlayerActionType.InstallRunner, "Corroder");
            driver.Act(PlayerActionType.Activate, "Simulchip");
            // After two activations, only one program trash may appear in the turn's records.
            Assert.Single(driver.State.TurnHistory.OfType<TrashRecord>(), t => t.TrashedCard.IsProgram);
            // The newest Corroder must stay in the Rig.
            Assert.Equal(CardInstanceZoneType.Rig, Installed(driver, "Corroder").Zone);
        }

        [Fact]
        public void AsaGroupInstallsTheSecondCardInTheSameServer()
        {
            var driver = Start(Deck("Asa Group: Security Through Vigilance", "PAD Campaign", "Enigma"), null);
            driver.Act(PlayerActionType.InstallCorp, "PAD Campaign", a => a.ServerId == -1);
            driver.Act(PlayerActionType.InstallCorp, "Enigma");
            // Enigma is installed with no server filter, yet must land in the remote that holds
            // PAD Campaign.
            Assert.Equal(driver.State.RemoteServers.Single(), Installed(driver, "Enigma").Server);
        }

        [Fact]
        public void WageWorkersGainsAClickOnlyForTheSameActionThreeTimes()
        {
            var driver = Start(Deck("Weyland Consortium: Built to Last", "Wage Workers", "Private Contracts", "Private Contracts"), null);
            driver.Act(PlayerActionType.InstallCorp, "Wage Workers", a => a.ServerId == -1);
            driver.Act(PlayerActionType.InstallCorp, "Private Contracts", a => a.ServerId == -1);
            driver.Act(PlayerActionType.InstallCorp, "Private Contracts", a => a.ServerId == -1);
            driver.Act(PlayerActionType.Rez, "Wage Workers");
            driver.Act(PlayerActionType.Rez, "Private Contracts");
            // The Private Contracts rezzed first is recorded so the later activation can target
            // the other copy.
            var first = driver.State.AllCardInstances.Single(c => c.Info.Title == "Private Contracts" && c.CardState == CardState.Rezzed);
            Clicks(driver, 4);
            driver.Act(PlayerActionType.Activate, "Private Contracts");
            driver.Act(PlayerActionType.Activate, "Private Contracts");
            driver.Act(PlayerActionType.Rez, "Private Contracts");
            driver.Act(PlayerActionType.Activate, "Private Contracts", a => a.Card1Id != first.InstanceID);
            // Three activations leave the Corp no clicks this turn.
            Assert.Equal(0, driver.State.GetRemainingClicks(PlayerSide.Corporation));
            Clicks(driver, 4 + 3);
            // Seven more credit clicks span the Runner's four and three of the Corp's, and one
            // Corp click must remain.
            Assert.Equal(1, driver.State.GetRemainingClicks(PlayerSide.Corporation));
        }
    }
}
