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
            // Sure Gamble fills only for a Runner identity; a title without ":" gets Hedge Fund
            // without a lookup. Unlike EngineRulesTests, every identity gets 20 filler cards.
            var filler = identity.Contains(":") && MatchDriver.Database.GetCardInfoFromName(identity).Side == PlayerSide.Runner ? "Sure Gamble" : "Hedge Fund";
            return new[] { identity }.Concat(cards).Concat(Enumerable.Repeat(filler, 20)).ToList();
        }

        static MatchDriver Start(List<string> corp, List<string> runner)
        {
            var driver = new MatchDriver(5, runner ?? Deck("Zahya Sadeghi: Versatile Smuggler"), corp ?? Deck("Weyland Consortium: Built to Last"));
            driver.Session.StartGame(false);
            return driver;
        }

        static void Clicks(MatchDriver driver, int count)
        {
            for (int i = 0; i < count; i++)
            {
                driver.Act(PlayerActionType.ClickForCredit);
            }
        }

        [Fact]
        public void HoshikoFlipsAfterATurnWithAnAccess()
        {
            var driver = Start(null, Deck("Hoshiko Shiro: Untold Protagonist"));
            // Three clicks end the Corp turn, so the run is the Runner's first click.
            Clicks(driver, 3);
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == driver.State.HQ.InstanceID);
            driver.Act(PlayerActionType.ReturnAccessedCard);
            // Only three of these clicks are the Runner's; the fourth is the Corp's, taken after
            // the Runner's turn has ended.
            Clicks(driver, 4);
            Assert.True(driver.State.RunnerId.Flipped);
            Assert.Equal(5 + 3 + 2, driver.State.RunnerCredits);

            // Two clicks finish the Corp turn, and the third is the Runner's first click of its
            // next turn.
            Clicks(driver, 3);
            Assert.Equal(5 + 3 + 2 - 1 + 1, driver.State.RunnerCredits);
            Assert.Equal(6, driver.State.GetGripForRevealOrTrash().Count);
        }

        [Fact]
        public void OverclockCreditsPayATrashCost()
        {
            var driver = Start(Deck("Weyland Consortium: Built to Last", "Regolith Mining License"), Deck("Zahya Sadeghi: Versatile Smuggler", "Overclock"));
            driver.Act(PlayerActionType.InstallCorp, "Regolith Mining License", a => a.ServerId == -1);
            // These two clicks end the Corp turn.
            Clicks(driver, 2);
            var remote = driver.State.RemoteServers.Single();
            driver.Act(PlayerActionType.PlayEventOrOp, "Overclock");
            driver.Act(PlayerActionType.Run, null, a => a.ServerId == remote.InstanceID);
            driver.Act(PlayerActionType.BasicAccessTrash);
            Assert.Empty(remote.Root);
            // 4 left means the pool paid only for the event, and the trash cost came out of the
            // event's credits.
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
            // The first basic draw gives two cards, and the second only one.
            Assert.Equal(grip + 2, driver.State.GetGripForRevealOrTrash().Count);
            driver.Act(PlayerActionType.ClickToDraw);
            Assert.Equal(grip + 3, driver.State.GetGripForRevealOrTrash().Count);
        }
    
        [Fact]
        public void EventTrashesTheChosenOneOfTheTopTwoCards()
        {
            var driver = Start(null, Deck("Zahya Sadeghi: Versatile Smuggler", "Blueberry!™ Diesel"));
            Clicks(driver, 3);
            // Blueberry!™ Diesel is played as soon as it is offered; other choices stay random.
            driver.Preference = a => a.Type == PlayerActionType.PlayEventOrOp && driver.Card(a.Card1Id).Info.Title == "Blueberry!™ Diesel" ? 1 : 0;
            // Stops at the Runner's card choice made by the event, before the driver answers it.
            driver.PlayUntil(() => driver.Session.GetCurrentRequest() is ChooseCardsRequest { DecidingPlayer: PlayerSide.Runner });
            var top = ((ChooseCardsRequest)driver.Session.GetCurrentRequest()).OptionIds[0];
            var title = driver.Card(top).Info.Title;
            driver.Session.SubmitResponse(new ChooseCardsResponse() { ChosenCards = new List<int> { top } });
            // The heap holds the event itself and exactly one other card, which must be the chosen
            // one.
            Assert.Equal(title, Assert.Single(driver.State.Heap, c => c.Info.Title != "Blueberry!™ Diesel").Info.Title);
        }

        [Fact]
        public void MaintenanceAccessTurnsAnArchivesRunIntoHQ()
        {
            var driver = Start(null, Deck("Zahya Sadeghi: Versatile Smuggler", "Maintenance Access"));
            Clicks(driver, 3);
            driver.Act(PlayerActionType.PlayEventOrOp, "Maintenance Access");
            driver.Act(PlayerActionType.ReturnAccessedCard);
            // The random HQ access shows the run was redirected.
            Assert.Contains(driver.Log, line => line.StartsWith("Runner accesses random card from HQ"));
            Assert.Equal(4 - 2, driver.State.GetRemainingClicks(PlayerSide.Runner));
        }
    }
}
