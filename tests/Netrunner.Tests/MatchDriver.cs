/*
 * Test harness that finds the repository root, loads the card database once, reads deck lists, and
 * drives a GameSession by answering its current request. Step asks Choose for a response and
 * submits it. Act passes priority until a wanted action is offered, takes it, then steps until the
 * next action request. PlayUntil repeats Step until a condition holds. Every message the session
 * raises is kept in Messages with its log texts in Log, while Responses records what was answered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Netrunner.Engine;
using Netrunner.Protocol;

namespace Netrunner.Tests
{
    // Loads the shipped card data and decks, and answers a GameSession's requests with legal responses.
    public class MatchDriver
    {
        /// <summary>
        /// Shared by all drivers and all tests once it is loaded.
        /// </summary>
        static CardDatabase sDatabase;

        public static string RepoPath(params string[] parts)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test binary's folder until a folder holds Netrunner.sln, then
            // joins the given parts onto that folder.
            while (!File.Exists(Path.Combine(dir.FullName, "Netrunner.sln")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(new[] { dir.FullName }.Concat(parts).ToArray());
        }

        public static CardDatabase Database
        {
            get
            {
                if (sDatabase == null)
                {
                    // Parsed on first use only; later calls return the same database.
                    sDatabase = new CardDatabase(File.ReadAllText(RepoPath("src", "Assets", "StreamingAssets", "cards.json")));
                }
                return sDatabase;
            }
        }

        public static List<string> ReadDeck(string side)
        {
            // Uses the first file, by sorted path, in that side's deck folder.
            var file = Directory.GetFiles(RepoPath("src", "Assets", "StreamingAssets", "Decks", side)).OrderBy(f => f).First();
            var titles = new List<string>();
            // Blank lines and lines starting with $ are skipped. A line like "3 Sure Gamble" adds
            // three Sure Gamble entries. A line without a leading count, such as an identity, is
            // added once, trimmed.
            foreach (var line in File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("$")))
            {
                var space = line.IndexOf(' ');
                if (space > 0 && int.TryParse(line.Substring(0, space), out var count))
                {
                    titles.AddRange(Enumerable.Repeat(line.Substring(space + 1).Trim(), count));
                }
                else
                {
                    titles.Add(line.Trim());
                }
            }
            return titles;
        }

        public readonly GameSession Session;
        public readonly List<string> Log = new List<string>();
        public readonly List<ServerToClientMessage> Messages = new List<ServerToClientMessage>();
        public readonly List<string> Responses = new List<string>();
        /// <summary>
        /// Choose picks uniformly among the actions with the highest score. The default scores Wish
        /// at -1 and everything else at 0, so Wish is picked only when nothing else is offered.
        /// </summary>
        public Func<AvailableActionModel, int> Preference = a => a.Type == PlayerActionType.Wish ? -1 : 0;
        /// <summary>
        /// The driver's own random source for Choose, separate from the game's RNG but given the
        /// same seed.
        /// </summary>
        readonly Random mRandom;

        public MatchDriver(int seed, List<string> runnerDeck = null, List<string> corpDeck = null)
        {
            Session = new GameSession(runnerDeck ?? ReadDeck("Runner"), corpDeck ?? ReadDeck("Corp"), Database);
            // The session, the game state and both random sources share the seed, so the same
            // decks and choices replay the same match.
            Session.RandomSeed = seed;
            Session.GameState.RandomSeed = seed;
            Session.GameState.RNG = new Random(seed);
            mRandom = new Random(seed);
            // The handler is attached before StartGame runs, so the opening log lines are kept
            // too.
            Session.MessageCreated += message =>
            {
                Messages.Add(message);
                Log.AddRange(message.GameLogEvents.Select(e => e.Text));
            };
        }

        public CGameState State => Session.GameState;
        public bool Ended => Session.TimingEngine.GetMatchState() == MatchState.Ended;

        public void Start()
        {
            Session.StartGame(true);
        }

        public void Step()
        {
            var request = Session.GetCurrentRequest();
            var response = Choose(request);
            // Records the request type and the response as one line for test output.
            Responses.Add(request.GetType().Name + " -> " + response);
            Session.SubmitResponse(response);
        }

        public CardInstance Card(int id)
        {
            return State.GetInstanceFromId(id);
        }

        public AvailableActionModel Offered(PlayerActionType type, string title = null)
        {
            var request = Session.GetCurrentRequest() as AvailableActionsRequest;
            // Returns null when the current request is not an action request, or when no action of
            // this type (and this title, if given) is offered.
            return request?.Actions.FirstOrDefault(a => a.Type == type && (title == null || Card(a.Card1Id)?.Info.Title == title));
        }

        // Answers every request by default (passing priority when asked for actions) until `type` is offered, then takes it.
        public void Act(PlayerActionType type, string title = null, Func<AvailableActionModel, bool> which = null, int maxSteps = 50)
        {
            for (int i = 0; i < maxSteps && !Ended; i++)
            {
                var request = Session.GetCurrentRequest();
                if (request is AvailableActionsRequest actions)
                {
                    // Filters by type, then by the title of Card1Id's card when a title is given,
                    // then by which.
                    var chosen = actions.Actions.FirstOrDefault(a => a.Type == type && (title == null || Card(a.Card1Id)?.Info.Title == title) && (which == null || which(a)));
                    if (chosen != null)
                    {
                        Responses.Add(request.GetType().Name + " -> " + chosen.Type);
                        Session.SubmitResponse(new AvailableActionsResponse() { ChosenAction = chosen });
                        // Finishes any follow-up requests the chosen action raises, so the caller
                        // sees the state at the next action choice.
                        while (!Ended && !(Session.GetCurrentRequest() is AvailableActionsRequest))
                        {
                            Step();
                        }
                        return;
                    }
                    // The wanted action is absent, so Act passes priority to let the other side or
                    // the next step of the turn come up. If the deciding side has no pass option,
                    // it must act, and since the wanted action is not among its choices, Act
                    // throws.
                    var pass = actions.Actions.FirstOrDefault(a => a.Type == PlayerActionType.PassPriority);
                    if (pass == null)
                    {
                        throw new InvalidOperationException($"{type} {title} is not offered: {request}");
                    }
                    Session.SubmitResponse(new AvailableActionsResponse() { ChosenAction = pass });
                }
                else
                {
                    Step();
                }
            }
            // maxSteps counts passes and steps alike; reaching it without finding the action
            // throws.
            throw new InvalidOperationException($"{type} {title} was never offered");
        }

        public void PlayUntil(Func<bool> done, int maxSteps = 3000)
        {
            // done is checked before each step, so if the condition is already true, nothing is
            // submitted.
            for (int i = 0; i < maxSteps && !Ended && !done(); i++)
            {
                Step();
            }
        }

        public DecisionResponse Choose(DecisionRequest request)
        {
            switch (request)
            {
                case AvailableActionsRequest r:
                {
                    // The highest preference wins, and ties are broken with the driver's random
                    // source.
                    var best = r.Actions.Max(a => Preference(a));
                    var top = r.Actions.Where(a => Preference(a) == best).ToList();
                    return new AvailableActionsResponse() { ChosenAction = top[mRandom.Next(top.Count)] };
                }
                case ChooseCardsRequest r:
                    // Takes MinToChoose distinct ids in random order, so a request with a minimum
                    // of zero gets an empty choice.
                    return new ChooseCardsResponse() { ChosenCards = r.OptionIds.Distinct().OrderBy(_ => mRandom.Next()).Take(r.MinToChoose).ToList() };
                case NumericDecisionRequest r:
                {
                    // Returns the smallest allowed value from Minimum upward: with Minimum 0 and
                    // Exclusions {0, 1}, the answer is 2.
                    var value = r.Minimum;
                    while (r.Exclusions != null && r.Exclusions.Contains(value))
                    {
                        value++;
                    }
                    return new NumericDecisionResponse() { Value = value };
                }
                case SelectSimpleOptionRequest r:
                {
                    var enabled = Enumerable.Range(0, r.Options.Count).Where(i => r.EnabledOptions == null || r.EnabledOptions[i]).ToList();
                    // Takes enabled indices in order, at least one even when Minimum is 0. With
                    // options 0 and 2 enabled, 1 disabled and Minimum 2, the choice is [0, 2].
                    return new SelectSimpleOptionResponse() { ChosenIndices = enabled.Take(Math.Max(1, r.Minimum)).ToList() };
                }
                case SelectSubroutinesRequest r:
                    // Uses only the first card's subroutines, treating a Maximum of 0 as no limit.
                    return SelectSubroutinesResponse.FromRequestAndSubList(r, r.OptionsPerCard.First().Take(r.Maximum == 0 ? int.MaxValue : r.Maximum).ToList());
                case ChooseNextAccessRequest r:
                    // Prefers a known card, taking the first known id; otherwise returns the first
                    // available choice type.
                    if (r.AvailableTypes.Contains(NextAccessChoiceType.KnownCard))
                    {
                        return new ChooseNextAccessResponse() { ChoiceType = NextAccessChoiceType.KnownCard, KnownCardId = r.KnownCardIds[0] };
                    }
                    return new ChooseNextAccessResponse() { ChoiceType = r.AvailableTypes[0] };
                case SelectServerRequest r:
                {
                    // Picks the first enabled server, or -1 when none is enabled.
                    var index = r.EnabledOptions.IndexOf(true);
                    return new SelectServerResponse() { Choice = index < 0 ? -1 : r.OptionIds[index] };
                }
                case SelectCreditSourcesRequest r:
                {
                    var chosen = new List<CreditSource>();
                    var remaining = r.AmountToPay;
                    // Card sources come first, because true sorts before false in descending
                    // order; then each source pays what it can. For 5 owed, with a card source of
                    // 3 and another source of 10, the card pays 3 and the other source pays 2.
                    foreach (var source in r.LegalSources.OrderByDescending(s => s.Type == CreditSourceType.Card))
                    {
                        var amount = Math.Min(remaining, source.Amount);
                        if (amount > 0)
                        {
                            chosen.Add(new CreditSource() { Type = source.Type, CardId = source.CardId, Amount = amount });
                            remaining -= amount;
                        }
                    }
                    return new SelectCreditSourcesResponse() { ChosenSources = chosen };
                }
                case JackOutOrContinueDecisionRequest r:
                    // Always continues the run.
                    return new JackOutOrContinueDecisionResponse() { Choice = JackOutDecision.Continue };
                case OrderCardsRequest r:
                    return new OrderCardsResponse() { OrderedCardIds = r.CardIds.ToList() };
                case GroupCardsRequest r:
                    // Returns one empty group per entry of MinCardsPerGroup.
                    return new GroupCardsResponse() { OrderedGroups = r.MinCardsPerGroup.Select(_ => new List<int>()).ToList() };
                // Fixed answers: Agenda as the card type, and Hedge Fund as the card name below.
                case ChooseCardTypeRequest r:
                    return new ChooseCardTypeResponse() { Choice = CardType.Agenda };
                case SelectCardNameRequest r:
                    return new SelectCardNameResponse() { Name = "Hedge Fund" };
            }
            // Any request type not listed above ends the test with this exception.
            throw new InvalidOperationException("No response for " + request);
        }
    }
}
