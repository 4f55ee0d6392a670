/*
 * Exercises the client side against the shipped decks: the deck repository, a FakeHost that plays
 * a whole match as JSON text, a NetworkClient failing to connect, and the JSON round trip of
 * offered actions. In the FakeHost test, each sent response brings back one serialized message.
 * The test rebuilds a client state from each game state model and answers requests with
 * MatchDriver.Choose until the match ends, conceding once 400 responses have gone out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Client;
using Netrunner.Engine;
using Netrunner.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Netrunner.Tests
{
    public class ClientTests
    {
        /// <summary>
        /// Both side folders are scanned into one repository; the tests read its first runner and
        /// first corp deck.
        /// </summary>
        static DeckRepository ShippedDecks()
        {
            var repository = new DeckRepository(MatchDriver.Database);
            repository.ScanForDecksInPaths(new[]
            {
                MatchDriver.RepoPath("src", "Assets", "StreamingAssets", "Decks", "Runner"),
                MatchDriver.RepoPath("src", "Assets", "StreamingAssets", "Decks", "Corp")
            });
            return repository;
        }

        [Fact]
        public void DeckRepositoryReadsTheShippedDecks()
        {
            var repository = ShippedDecks();

            var runner = repository.RunnerDecks.First();
            var corp = repository.CorpDecks.First();
            Assert.Equal("Versatile Smuggler", runner.Name);
            Assert.Equal(PlayerSide.Runner, runner.Identity.Side);
            Assert.Equal(PlayerSide.Corporation, corp.Identity.Side);
            Assert.True(runner.IsSupported && corp.IsSupported);
            // ReadDeck takes the first file of each folder by sorted path, so these asserts also
            // require the repository's first deck to be that file.
            Assert.Equal(MatchDriver.ReadDeck("Runner"), runner.GetTitleList());
            Assert.Equal(MatchDriver.ReadDeck("Corp"), corp.GetTitleList());
            Assert.Same(corp, repository.GetDeckOrNullByName("Built to Last"));

            // Parse yields null both for a title missing from the card data and for Sure Gamble,
            // the runner filler card, listed under this corp identity.
            Assert.Null(Deck.Parse("Weyland Consortium: Built to Last\n3 No Such Card", MatchDriver.Database));
            Assert.Null(Deck.Parse("Weyland Consortium: Built to Last\n3 Sure Gamble", MatchDriver.Database));
        }

        [Fact]
        public void FakeHostCarriesAMatchAsJsonMessages()
        {
            var repository = ShippedDecks();
            var host = new FakeHost(repository.RunnerDecks.First().GetTitleList(), repository.CorpDecks.First().GetTitleList(), MatchDriver.Database, false);
            // Seeding the host's game RNG makes the match repeat. The MatchDriver built next is
            // used only for its Choose logic; its own session is never started.
            host.GetGameSession().GameState.RNG = new Random(3);
            var chooser = new MatchDriver(3);
            host.Start(false);

            GameStateModel lastModel = null;
            ClientGameState clientState = null;
            var responses = 0;
            MatchEndedMessage ended = null;
            while (ended == null)
            {
                var messages = host.RetrieveMessages();
                // The loop relies on the host answering each sent response with exactly one
                // message.
                Assert.Single(messages);
                var message = JsonConvert.DeserializeObject<ServerToClientMessage>(messages[0]);
                foreach (var model in message.GameStates ?? new List<GameStateModel>())
                {
                    // Cards missing from the new model are copied from the previous one, so each
                    // rebuilt client state sees every card seen so far, not only those this
                    // message carries.
                    model.Cards.AddRange(lastModel?.Cards.Where(c => model.Cards.All(m => m.InstanceId != c.InstanceId)) ?? Enumerable.Empty<CardInstanceModel>());
                    clientState = ClientGameStateConversion.ModelToClientState(model, MatchDriver.Database);
                    lastModel = model;
                }
                ended = message.MatchEndedMessage;
                if (message.Request == null)
                {
                    continue;
                }

                // The request is revived from its type name by looking it up in the protocol
                // assembly; Wrap below writes response type names in the same form.
                var requestType = typeof(DecisionRequest).Assembly.GetType(message.Request.Type);
                var request = (DecisionRequest)((JObject)message.Request.Request).ToObject(requestType);
                Assert.Equal(message.Request.Side, request.DecidingPlayer);

                // After 400 responses the test concedes, so the loop ends even if random choices
                // drag the match out. The later check responses > 100 makes sure the match did not
                // end too early.
                var outgoing = responses++ < 400
                    ? new ClientToServerMessage() { Response = Wrap(chooser.Choose(request)) }
                    : new ClientToServerMessage() { ConcedeMsg = new ConcedeMessage() };
                host.Send(JsonConvert.SerializeObject(outgoing, Formatting.Indented));
            }

            Assert.Null(ended.Error);
            Assert.Equal(MatchState.Ended, clientState.MatchState);
            // The client's HQ hand count must match the server's, which also checks the
            // carried-over card list.
            Assert.Equal(host.GetGameSession().GameState.HQ.Hand.Count, clientState.HQHand.Count);
            Assert.True(responses > 100);
            Assert.Equal(MatchState.Ended, host.GetGameSession().TimingEngine.GetMatchState());
        }

        [Fact]
        public void AConcedeAgainstTheAiIsForTheHumansSideWhileTheAiDecides()
        {
            var repository = ShippedDecks();
            var host = new FakeHost(repository.RunnerDecks.First().GetTitleList(), repository.CorpDecks.First().GetTitleList(), MatchDriver.Database, false);
            // With the human on the runner side, the AI corp decides first, so the concede arrives
            // while the AI, not the human, is deciding.
            host.HumanSide = PlayerSide.Runner;
            host.Start(false);
            Assert.Equal(PlayerSide.Corporation, host.GetGameSession().GetCurrentRequest().DecidingPlayer);
            host.RetrieveMessages();

            host.Send(JsonConvert.SerializeObject(new ClientToServerMessage() { ConcedeMsg = new ConcedeMessage() }));

            // Several messages can come back; only the last one carrying a match-ended message is
            // checked.
            var ended = host.RetrieveMessages().Select(JsonConvert.DeserializeObject<ServerToClientMessage>).Last(m => m.MatchEndedMessage != null);
            Assert.Equal(PlayerSide.Corporation, ended.MatchEndedMessage.Winner);
        }

        [Fact]
        public void NetworkClientReportsAFailedConnection()
        {
            // Binding port 0 and then stopping gives a port that nothing listens on.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var client = new NetworkClient();
            var failed = new System.Threading.ManualResetEventSlim();
            // Connected must never fire. ConnectFailed sets the event that the test waits up to
            // ten seconds for.
            client.Connected += () => Assert.Fail("connected to a closed port");
            client.ConnectFailed += failed.Set;
            client.DirectConnectNonBlocking("127.0.0.1", port);

            Assert.True(failed.Wait(TimeSpan.FromSeconds(10)));
            Assert.False(client.IsConnected());
        }

        [Fact]
        public void OfferedActionsSurviveTheJsonTrip()
        {
            var driver = new MatchDriver(2);
            driver.Start();
            driver.Act(PlayerActionType.ClickForCredit);
            var request = (AvailableActionsRequest)driver.Session.GetCurrentRequest();
            // This extra action has zero-valued fields, which DefaultValueHandling.Ignore leaves
            // out of the JSON. It checks that those fields still read back as zero.
            request.Actions.Add(new AvailableActionModel() { Type = PlayerActionType.InstallCorp, Card1Id = 7, DestinationIndex = 0, InstallDiscountAmount = 0 });
            var settings = new JsonSerializerSettings() { DefaultValueHandling = DefaultValueHandling.Ignore };

            var received = JsonConvert.DeserializeObject<AvailableActionsRequest>(JsonConvert.SerializeObject(request, settings), settings);

            Assert.Equal(request.Actions, received.Actions);
            Assert.Equal(0, received.Actions.Last().DestinationIndex);
            // The first offered action's Card1Id of -1 must come back unchanged, and the received
            // action must still satisfy the original request.
            Assert.Equal(-1, received.Actions.First().Card1Id);
            Assert.True(request.IsSatisfiedBy(new AvailableActionsResponse() { ChosenAction = received.Actions[0] }, driver.Session));
        }

        /// <summary>
        /// Type holds the response's full type name, the same form the FakeHost test passes to
        /// Assembly.GetType to revive requests.
        /// </summary>
        static ClientToServerResponse Wrap(DecisionResponse response)
        {
            return new ClientToServerResponse() { Response = response, Type = response.GetType().ToString() };
        }
    }
}
