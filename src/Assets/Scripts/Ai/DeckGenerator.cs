/*
 * Builds Corp or Runner decks using only fixed card-id pools, which are grouped into named
 * archetypes. Each archetype has a list of possible identities and an ordered list of card roles.
 * A caller picks an archetype name, optionally through GetRandomArchetypeName, and calls
 * GenerateRandomCorpDeck or GenerateRandomRunnerDeck. GenerateDeck then reseeds the shared
 * generator, picks an identity and passes the deck to DeckBuild. DeckBuild adds agendas first for
 * Corp decks, then runs each role in order through DeckBuildRandomly, whose backtracking search
 * FillDeckRecursive adds copies within slot counts, copy limits and an influence budget. Every
 * random choice of one build flows through the mRnd field, so the seed logged by GenerateDeck
 * drives the whole build.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This script contains a number of hardcoded decks and archetypes. All random deck generation will always be based off of a card/identity
/// in one of the arrays below. No random cards will be added, so only cards matching these archetypes will be generated. 
/// 2/8/2024
/// </summary>

public class DeckGenerator
{
    /// <summary>
    /// Resolves card ids to CardInfo; every pool entry, identity and agenda passes through it
    /// before its title, faction or influence is read.
    /// </summary>
    private CardDatabase mCardDatabase;
    /// <summary>
    /// Shared random source for shuffles, count ranges and the identity choice. GenerateDeck
    /// replaces it with a seeded instance at the start of each build. The FromRange lambdas read
    /// this field when invoked, so they use whichever instance is current at that moment.
    /// </summary>
    private Random mRnd = new Random();
    /// <summary>
    /// Memo of (pool index, slots remaining, influence remaining) states that FillDeckRecursive has
    /// shown cannot be completed. DeckBuildRandomly clears it before each search, because the pool,
    /// deck and influence mode differ from one search to the next.
    /// </summary>
    private HashSet<Tuple<int, int, int>> mFailedStates = new HashSet<Tuple<int, int, int>>();

    /// <summary>
    /// Pairs a card with the most copies its source pool allows; the search caps copies at the
    /// lower of this and the card's own per-deck limit.
    /// </summary>
    private class CardInfoLimit
    {
        public CardInfo Info { get; set; }
        public int PoolLimit { get; set; }

        public CardInfoLimit(CardInfo info, int poolLimit)
        {
            Info = info;
            PoolLimit = poolLimit;
        }
    }

    public DeckGenerator(CardDatabase cardDatabase)
    {
        mCardDatabase = cardDatabase;
    }

    /// <summary>
    /// Each pool maps a card id to the most copies that pool may contribute. The same id can appear
    /// in several pools with different caps; GetCorpArchetypes and GetRunnerArchetypes merge them
    /// by keeping the highest cap.
    /// </summary>
    public readonly Dictionary<int, int> RunnerAggro = new Dictionary<int, int>{ { 30004, 3}, { 30032, 3}, { 35007, 3}, { 35008, 3}, { 35015, 3}};
    public readonly Dictionary<int, int> RunnerMultiAccess = new Dictionary<int, int>{ { 30003, 3}, { 30009, 3}, { 30013, 3}, { 30018, 3}, { 30024, 3}, { 30028, 3}, { 35009, 3}, { 35014, 3}, { 35016, 3}, { 35034, 3}};
    public readonly Dictionary<int, int> RunnerEconomy = new Dictionary<int, int>{ { 30002, 3}, { 30007, 3}, { 30014, 3}, { 30018, 3}, { 30020, 3}, { 30021, 3}, { 30022, 3}, { 30027, 3}, { 30028, 3}, { 30029, 3}, { 30030, 3}, { 30033, 3}, { 30034, 3}, { 35003, 3}, { 35009, 3}, { 35010, 3}, { 35011, 3}, { 35014, 3}, { 35017, 3}, { 35026, 3}, { 35032, 3}, { 35033, 3}, { 35034, 3}};
    public readonly Dictionary<int, int> RunnerDenial = new Dictionary<int, int>{ { 30002, 3}, { 30003, 3}, { 30004, 3}, { 30008, 3}, { 30012, 3}, { 30017, 3}, { 35004, 3}, { 35010, 3}, { 35011, 3}, { 35015, 3}, { 35016, 3}, { 35017, 3}, { 35018, 3}, { 35019, 3}};
    public readonly Dictionary<int, int> RunnerBreaker = new Dictionary<int, int>{ { 30005, 3}, { 30006, 3}, { 30008, 3}, { 30015, 3}, { 30016, 3}, { 30025, 3}, { 30026, 3}, { 35007, 3}, { 35008, 3}, { 35020, 3}, { 35028, 3}, { 35029, 3}, { 35030, 3}, { 35031, 3}};
    public readonly Dictionary<int, int> RunnerTutor = new Dictionary<int, int>{ { 30009, 3}, { 30011, 3}, { 30022, 3}, { 30023, 3}, { 30031, 3}, { 35004, 3}, { 35020, 3}, { 35025, 3}, { 35026, 3}, { 35028, 3}, { 35029, 3}, { 35031, 3}};

    /// <summary>
    /// Some Corp pools give a card a cap below 3, so a role drawing from that pool is held to one
    /// or two copies even when the card itself allows more.
    /// </summary>
    public readonly Dictionary<int, int> CorpGlacier = new Dictionary<int, int>{ { 30038, 3}, { 30039, 3}, { 30042, 2}, { 30050, 2}, { 30054, 1}, { 30062, 2}, { 30063, 3}, { 30072, 2}, { 35039, 2}, { 35041, 3}, { 35042, 2}, { 35045, 3}, { 35052, 3}, { 35053, 2}, { 35054, 2}, { 35056, 2}, { 35061, 2}, { 35063, 2}, { 35064, 1}, { 35074, 2}, { 35075, 3}, { 35076, 3}, { 35077, 3}, { 35079, 3}};
    public readonly Dictionary<int, int> CorpEconomy = new Dictionary<int, int>{ { 30037, 3}, { 30040, 3}, { 30041, 3}, { 30048, 3}, { 30053, 3}, { 30056, 3}, { 30064, 3}, { 30066, 3}, { 30071, 3}, { 30075, 3}, { 35040, 3}, { 35043, 3}, { 35051, 3}, { 35052, 3}, { 35055, 3}, { 35072, 3}, { 35081, 3}};
    public readonly Dictionary<int, int> CorpPunishment = new Dictionary<int, int>{ { 30042, 2}, { 30049, 2}, { 30050, 2}, { 30054, 2}, { 30055, 3}, { 30057, 2}, { 30058, 2}, { 30061, 1}, { 30063, 2}, { 30065, 2}, { 30073, 2}, { 35041, 2}, { 35050, 2}, { 35051, 3}, { 35052, 2}, { 35054, 2}, { 35063, 3}, { 35064, 3}, { 35065, 1}, { 35067, 3}, { 35076, 3}, { 35078, 3}, { 35079, 1}, { 35082, 2}};
    public readonly Dictionary<int, int> CorpSpam = new Dictionary<int, int>{ { 30037, 3}, { 30038, 1}, { 30039, 1}, { 30042, 2}, { 30053, 3}, { 30054, 2}, { 30055, 3}, { 30057, 2}, { 30058, 2}, { 30071, 2}, { 35039, 3}, { 35040, 3}, { 35041, 3}, { 35042, 3}, { 35044, 1}, { 35045, 2}, { 35050, 2}, { 35053, 1}, { 35061, 2}, { 35062, 3}, { 35063, 3}, { 35065, 2}, { 35072, 3}, { 35073, 2}, { 35075, 3}, { 35082, 2}};
    /// <summary>
    /// Within this class it reaches decks only through the merged catch-all pool built in
    /// GetCorpArchetypes.
    /// </summary>
    public readonly Dictionary<int, int> CorpTutor = new Dictionary<int, int> { { 30066, 3 }, { 35052, 3}, { 35056, 3}};

    /// <summary>
    /// Agenda ids shared by the Corp archetypes that include the newer identities;
    /// DeckBuildRandomAgendas draws from this list before any role runs.
    /// </summary>
    public readonly List<int> CorpAgenda = new List<int> { 30060, 30044, 30036, 30067, 30068, 30069, 30070, 30052, 35037, 35038, 35048, 35049, 35059, 35060, 35071 };

    /// <summary>
    /// Returns the name of one archetype for the given side. It builds its own Random from seed
    /// instead of using mRnd, so a given seed picks the same index into the same list and the
    /// deck-building generator is left untouched.
    /// </summary>
    public string GetRandomArchetypeName(PlayerSide side, int seed)
    {
        // Reads the same archetype lists that GenerateDeck searches, so the returned name always
        // matches one of them.
        List<Archetype> archetypes = (side == PlayerSide.Corporation ? GetCorpArchetypes() : GetRunnerArchetypes());
        Random r = new Random(seed);
        int archetypeIndex = r.Next(0, archetypes.Count);
        return archetypes[archetypeIndex].Name;
    }

    //Generate random deck by first choosing a strategy, then pick an identity within that strat
    private Deck GenerateDeck(PlayerSide playerSide, string archetypeName, int seed)
    {
        // A seed of -1 asks for a new seed: the next value from the current mRnd becomes the seed,
        // and it is logged so that passing it back in rebuilds the same choices.
        if (seed == -1)
        {
            seed = mRnd.Next();
        }

        Utilities.Log(string.Format("Deck Generator: Using random seed {0}", seed));
        // Reseeding here, after the seed is settled, makes the archetype fallback, the identity
        // pick, every shuffle and every count range depend only on the seed.
        mRnd = new Random(seed);

        Deck deck = new Deck();
        List<Archetype> archetypes = (playerSide == PlayerSide.Runner ? GetRunnerArchetypes() : GetCorpArchetypes());
        // The lookup needs an exact name match. An unknown or null name falls back to a random
        // archetype from the same side instead of failing.
        Archetype archetype = archetypes.Where(a => a.Name == archetypeName).FirstOrDefault();
        if (archetype == null)
        {
            archetype = archetypes[mRnd.Next(0, archetypes.Count)];
            Utilities.Log("Deck Generator: archetype not found, using random archetype: " + archetype.Name);
        }

        deck.Name = deck.Filename = "Randomly Generated " + (playerSide == PlayerSide.Runner ? "Runner" : "Corp") + " Deck: " + archetype.Name;
        // The identity is drawn uniformly from the archetype's identity ids. Its faction later
        // decides which cards cost influence, and its minimum deck size and influence limit drive
        // DeckBuild.
        deck.Identity = mCardDatabase.GetCardInfoFromId(archetype.Identities[mRnd.Next(0, archetype.Identities.Count)]);

        DeckBuild(deck, archetype);
        return deck;
    }

    /// <summary>
    /// Builds a role count function that ignores the role data and returns a uniform integer in the
    /// inclusive range. Random.Next excludes its upper bound, hence the max + 1: FromRange(9, 11)
    /// yields 9, 10 or 11, drawn anew on each call.
    /// </summary>
    private Func<CardRoleData, int> FromRange(int min, int max)
    {
        return new Func<CardRoleData, int>((_) => mRnd.Next(min, max + 1));
    }

    /// <summary>
    /// Builds a new list on each call. GenerateDeck and GetRandomArchetypeName index into it by
    /// position and match on name, so seeded results repeat only while the order and names stay the
    /// same.
    /// </summary>
    public List<Archetype> GetCorpArchetypes()
    {

        // Merges every Corp pool into one catch-all pool, keeping the largest cap where an id
        // appears more than once. For example, 30054 is 1 in CorpGlacier and 2 in CorpPunishment
        // and CorpSpam, so it ends up at 2; 30038 is 3 in CorpGlacier and 1 in CorpSpam, so it
        // ends up at 3.
        Dictionary<int, int> CorpAllCards = new Dictionary<int, int>[] { CorpGlacier, CorpEconomy, CorpSpam, CorpPunishment, CorpTutor }
        .SelectMany(dict => dict)
        .GroupBy(pair => pair.Key)
        .ToDictionary(group => group.Key, group => group.Max(pair => pair.Value));

        // Each CorpArchetype takes a name, identity ids, agenda ids, ordered roles and strategy
        // parameters. In both default archetypes the first role asks for 9 to 11 cards with 3
        // influence. The second asks for 15 to 17 cards with whatever is left of 9 total influence
        // after earlier roles. The final catch-all role is made to reach the minimum deck size.
        // The themed archetypes give each of their two roles a flat allowance of 15.
        return new List<Archetype> {new CorpArchetype(mCardDatabase, "Default System Gateway",
                                    new List<int> {30035, 30043, 30051, 30059},
                                    new List<int> {30060, 30044, 30036, 30067, 30068, 30069, 30070, 30052},
                                    new List<CardRole> { new CardRole(_ => new Dictionary<int, int> {
                                                                            { 30037, 3 },
                                                                            { 30048, 3 },
                                                                            { 30056, 3 },
                                                                            { 30064, 3 },
                                                                            { 30071, 3 },
                                                                            { 30075, 3 }
                                                                         }, FromRange(9, 11), _ => 3),
                                                        new CardRole(_ => new Dictionary<int, int> {
                                                                            { 30038, 3 },
                                                                            { 30062, 3 },
                                                                            { 30039, 3 },
                                                                            { 30046, 3 },
                                                                            { 30054, 3 },
                                                                            { 30047, 3 },
                                                                            { 30072, 3 },
                                                                            { 30063, 3 },
                                                                            { 30055, 3 },
                                                                            { 30073, 3 },
                                                                            { 30074, 3 }
                                                                         }, FromRange(15, 17), data => 9 - GetTotalInfluenceForDeck(data.Deck)),
                                                        new CardRole(_ => CorpAllCards)
                                    }, new Netrunner.Ai.CorpStrategyParameters() ),
                                    new CorpArchetype(mCardDatabase, "Default System Gateway + Elevation",
                                    new List<int> {30035, 30043, 30051, 30059, 35035, 35036, 35046, 35047, 35057, 35058, 35069},
                                    CorpAgenda,
                                    new List<CardRole> { new CardRole(_ => new Dictionary<int, int> {
                                                                            { 30037, 3 },
                                                                            { 30048, 3 },
                                                                            { 30056, 3 },
                                                                            { 30064, 3 },
                                                                            { 30071, 3 },
                                                                            { 30075, 3 },
                                                                            { 35039, 3 },
                                                                            { 35040, 3 },
                                                                            { 35055, 3 },
                                                                            { 35062, 3 },
                                                                            { 35072, 3 },
                                                                            { 35077, 3 },
                                                                            { 35081, 3 },
                                                                            { 35082, 3 }
                                                                         }, FromRange(9, 11), _ => 3),
                                                        new CardRole(_ => new Dictionary<int, int> {
                                                                            { 30038, 3 },
                                                                            { 30062, 3 },
                                                                            { 30039, 3 },
                                                                            { 30046, 3 },
                                                                            { 30054, 3 },
                                                                            { 30047, 3 },
                                                                            { 30072, 3 },
                                                                            { 30063, 3 },
                                                                            { 30055, 3 },
                                                                            { 30073, 3 },
                                                                            { 30074, 3 },
                                                                            { 35041, 3 },
                                                                            { 35042, 3 },
                                                                            { 35052, 3 },
                                                                            { 35053, 3 },
                                                                            { 35054, 3 },
                                                                            { 35063, 3 },
                                                                            { 35064, 3 },
                                                                            { 35074, 3 },
                                                                            { 35075, 3 },
                                                                            { 35076, 3 },
                                                                            { 35079, 3 },
                                                                            { 35080, 3 }
                                                                         }, FromRange(15, 17), data => 9 - GetTotalInfluenceForDeck(data.Deck)),
                                                        new CardRole(_ => CorpAllCards)
                                    }, new Netrunner.Ai.CorpStrategyParameters() ),
                                    new CorpArchetype(mCardDatabase, "Glacier (System Gateway + Elevation)",
                                    new List<int> {30035, 30043, 30059, 35035, 35036, 35047, 35069},
                                    CorpAgenda,
                                    new List<CardRole> { new CardRole(data => CorpGlacier, FromRange(11, 16), data => 15),
                                                        new CardRole(data => CorpEconomy, FromRange(12, 14), data => 15),
                                                        new CardRole(data => CorpAllCards)
                                    }, new Netrunner.Ai.CorpStrategyParameters() ),
                                    new CorpArchetype(mCardDatabase, "Punishment (System Gateway + Elevation)",
                                    new List<int> {30051, 35046, 35058},
                                    CorpAgenda,
                                    new List<CardRole> { new CardRole(data => CorpPunishment, FromRange(7, 16), data => 15),
                                                        new CardRole(data => CorpEconomy, FromRange(10, 12), data => 15),
                                                        new CardRole(data => CorpAllCards)
                                    }, new Netrunner.Ai.CorpStrategyParameters() ),
                                    new CorpArchetype(mCardDatabase, "Asset Spam (System Gateway + Elevation)",
                                    new List<int> {30043, 35036, 35047, 35057, 35058, 35069},
                                    CorpAgenda,
                                    new List<CardRole> { new CardRole(data => CorpSpam, FromRange(16, 23), data => 15),
                                                        new CardRole(data => CorpEconomy, FromRange(7, 11), data => 15),
                                                        new CardRole(data => CorpAllCards)
                                    }, new Netrunner.Ai.CorpStrategyParameters() ),
        };
    }

    /// <summary>
    /// Same shape as GetCorpArchetypes, without an agenda list; the archetypes and the merged pool
    /// are rebuilt on every call.
    /// </summary>
    public List<Archetype> GetRunnerArchetypes()
    {
        // Every Runner pool caps its cards at 3, so each id in the merged catch-all pool is also
        // capped at 3.
        Dictionary<int, int> RunnerAllCards = new Dictionary<int, int>[] { RunnerAggro, RunnerMultiAccess, RunnerEconomy, RunnerDenial, RunnerBreaker, RunnerTutor }
        .SelectMany(dict => dict)
        .GroupBy(pair => pair.Key)
        .ToDictionary(group => group.Key, group => group.Max(pair => pair.Value));

        // Runner budgets scale with InfluenceMultiplier and subtract the influence already in the
        // deck, so they act as running totals. With multiplier 1 and 2 influence spent, the
        // economy role may add 5 − 2 = 3. The first role of each default archetype adds one card
        // on a zero budget, so only cards costing no influence for the chosen identity can fill
        // it. The breaker roles each get a separate flat 3.
        return new List<Archetype> {new RunnerArchetype(mCardDatabase, "Default System Gateway",
                                    new List<int> {30001, 30010, 30019 },
                                    new List<CardRole> { new CardRole(_ => new Dictionary<int, int> {
                                                                            { 30003, 3 },
                                                                            { 30023, 3 },
                                                                            { 30014, 3 }
                                                                        }, _ => 1, _ => 0 ),
                                                        new CardRole(_ => new Dictionary<int, int> {
                                                                            { 30006, 3 },
                                                                            { 30016, 3 },
                                                                        }, FromRange(1,2), _ => 3),
                                                        new CardRole(_ => new Dictionary<int, int> {
                                                                            { 30005, 3 },
                                                                            { 30026, 3 },
                                                                        }, FromRange(1,2), _ => 3),
                                                        new CardRole(_ => new Dictionary<int, int> {
                                                                            { 30015, 3 },
                                                                            { 30025, 3 },
                                                                        }, FromRange(1,2), _ => 3),
                                                        new CardRole(_ => new Dictionary<int, int> {
                                                                            { 30007, 3 },
                                                                            { 30018, 3 },
                                                                            { 30020, 3 },
                                                                            { 30027, 3 },
                                                                            { 30029, 3 },
                                                                            { 30030, 3 },
                                                                            { 30033, 3 },
                                                                        }, FromRange(9, 11), data => (int)(data.InfluenceMultiplier * 5) - DeckGenerator.GetTotalInfluenceForDeck(data.Deck)),
                                                        new CardRole(_ => new Dictionary<int, int> {
                                                                            { 30002, 3 },
                                                                            { 30011, 3 },
                                                                            { 30021, 3 },
                                                                            { 30034, 3 }
                                                                        }, FromRange(4,5), data => (int)(data.InfluenceMultiplier * 9) - DeckGenerator.GetTotalInfluenceForDeck(data.Deck)),
                                                        new CardRole(_ => RunnerAllCards)
                                    }, new Netrunner.Ai.RunnerStrategyParameters() ),
                                    new RunnerArchetype(mCardDatabase, "Default System Gateway + Elevation",
                                                                               new List<int> {30001, 30010, 30019, 35001, 35002, 35012, 35013, 35023 },
                                                                               new List<CardRole> { new CardRole(_ => new Dictionary<int, int> {
                                                                                                                            { 30003, 3 },
                                                                                                                            { 30023, 3 },
                                                                                                                            { 30014, 3 },
                                                                                                                            { 35018, 3 },
                                                                                                                            { 35028, 3 }
                                                                                                                        }, _ => 1, _ => 0 ),
                                                                                                                            new CardRole(_ => new Dictionary<int, int> {
                                                                                                                            { 30006, 3 },
                                                                                                                            { 30016, 3 },
                                                                                                                            { 35009, 3 },
                                                                                                                            { 35032, 3 },
                                                                                                                        }, FromRange(1,2), _ => 3),
                                                                               new CardRole(_ => new Dictionary<int, int> {
                                                                                                                            { 30005, 3 },
                                                                                                                            { 30026, 3 },
                                                                                                                            { 35020, 3 }
                                                                                                                        }, FromRange(1,2), _ => 3),
                                                                               new CardRole(_ => new Dictionary<int, int> {
                                                                                                                            { 30015, 3 },
                                                                                                                            { 30025, 3 },
                                                                                                                            { 35008, 3 },
                                                                                                                        }, FromRange(1,2), _ => 3),
                                                                               new CardRole(_ => new Dictionary<int, int> {
                                                                                                                            { 30007, 3 },
                                                                                                                            { 30018, 3 },
                                                                                                                            { 30020, 3 },
                                                                                                                            { 30027, 3 },
                                                                                                                            { 30029, 3 },
                                                                                                                            { 30030, 3 },
                                                                                                                            { 30033, 3 },
                                                                                                                            { 35011, 3 },
                                                                                                                            { 35014, 3 },
                                                                                                                            { 35022, 3 },
                                                                                                                            { 35029, 3 },
                                                                                                                            { 35034, 3 }
                                                                                                                        }, FromRange(9, 11), data => (int)(data.InfluenceMultiplier * 5) - DeckGenerator.GetTotalInfluenceForDeck(data.Deck)),
                                                                                new CardRole(_ => new Dictionary<int, int> {
                                                                                    { 30002, 3 },
                                                                                    { 30011, 3 },
                                                                                    { 30021, 3 },
                                                                                    { 30034, 3 },
                                                                                    { 35015, 3 },
                                                                                    { 35026, 3 },
                                                                                    { 35004, 3 }
                                                                                }, FromRange(4, 5), data => (int)(data.InfluenceMultiplier * 9) - DeckGenerator.GetTotalInfluenceForDeck(data.Deck)),
                                                                               new CardRole(_ => RunnerAllCards)
                                    }, new Netrunner.Ai.RunnerStrategyParameters() ),
                                    new RunnerArchetype(mCardDatabase, "Aggro Anarch (System Gateway + Elevation)",
                                                                               new List<int> {30001, 35001, 35002 },
                                                                               new List<CardRole> { new CardRole(data => RunnerBreaker, FromRange(6, 8), _ => 3),
                                                                                                    new CardRole(data => RunnerAggro, FromRange(4, 6), _ => 5),
                                                                                                    new CardRole(data => RunnerMultiAccess, FromRange(8, 10), data => (int)(data.InfluenceMultiplier * 5) - DeckGenerator.GetTotalInfluenceForDeck(data.Deck)),
                                                                                                    new CardRole(data => RunnerEconomy, FromRange(15, 18), data => (int)(data.InfluenceMultiplier * 9) - DeckGenerator.GetTotalInfluenceForDeck(data.Deck)),
                                                                                                    new CardRole(data => RunnerAllCards)
                                    }, new Netrunner.Ai.RunnerStrategyParameters() ),
                                    new RunnerArchetype(mCardDatabase, "Reg Criminal (System Gateway + Elevation)",
                                                                               new List<int> {30010, 35012, 35013 },
                                                                               new List<CardRole> { new CardRole(data => RunnerBreaker, FromRange(6, 7), _ => 3),
                                                                                                    new CardRole(data => RunnerDenial, FromRange(6, 8), _ => 5),
                                                                                                    new CardRole(data => RunnerEconomy, FromRange(15, 18), data => (int)(data.InfluenceMultiplier * 9) - DeckGenerator.GetTotalInfluenceForDeck(data.Deck)),
                                                                                                    new CardRole(data => RunnerAllCards)
                                    }, new Netrunner.Ai.RunnerStrategyParameters() ),
                                    new RunnerArchetype(mCardDatabase, "Toolbox Shaper (System Gateway + Elevation)",
                                                                               new List<int> {30019, 35023 },
                                                                               new List<CardRole> { new CardRole(data => RunnerTutor, FromRange(7, 9), _ => 3),
                                                                                                    new CardRole(data => RunnerBreaker, FromRange(3, 5), _ => 5),
                                                                                                    new CardRole(data => RunnerEconomy, FromRange(12, 15), data => (int)(data.InfluenceMultiplier * 9) - DeckGenerator.GetTotalInfluenceForDeck(data.Deck)),
                                                                                                    new CardRole(data => RunnerAllCards)
                                    }, new Netrunner.Ai.RunnerStrategyParameters() )
        };
    }

    /// <summary>
    /// Thin wrapper; leaving out seed (or passing -1) makes GenerateDeck pick and log a fresh seed.
    /// </summary>
    public Deck GenerateRandomCorpDeck(string archetypeName, int seed = -1)
    {
        return GenerateDeck(PlayerSide.Corporation, archetypeName, seed);
    }

    public Deck GenerateRandomRunnerDeck(string archetypeName, int seed = -1)
    {
        return GenerateDeck(PlayerSide.Runner, archetypeName, seed);
    }

    /// <summary>
    /// Sums InfluenceCost over the non-identity cards whose faction differs from the identity's;
    /// in-faction cards add nothing. Two copies of an off-faction card costing 2 give 4, whatever
    /// in-faction cards are present. The identity must be set before this is called.
    /// </summary>
    public static int GetTotalInfluenceForDeck(Deck deck)
    {
        int deckInfluence = 0;
        foreach (CardInfo card in deck.NonIdCards)
        {
            if (card.Faction != deck.Identity.Faction)
            {
                deckInfluence += card.InfluenceCost;
            }
        }

        return deckInfluence;
    }

//Recursive filling of deck that respects all constraints including min deck size, influence, and copy limits
private void DeckBuildRandomly(Dictionary<int, int> cardPoolWithLimits, Deck destinationDeck, int maxLength, int maxInfluenceToAdd, int minLength, bool exactInfluence)
{
    // ---------------------------------------------------------
    // PRE-SETUP & COLLISION HANDLING
    // ---------------------------------------------------------

    // 1. Initialize counts from the existing deck (e.g., Agendas or cards added by previous roles)
    Dictionary<string, int> countsInDeck = new Dictionary<string, int>();
    // Counts are keyed by title, not id, so ids sharing a title share one copy limit. A deck
    // already over a limit, from agendas or earlier roles, throws here instead of being searched.
    foreach (CardInfo item in destinationDeck.NonIdCards)
    {
        if (!countsInDeck.ContainsKey(item.Title)) countsInDeck[item.Title] = 0;
        countsInDeck[item.Title]++;
        if (countsInDeck[item.Title] > item.LimitPerDeck) 
            throw new InvalidOperationException($"Deck already exceeds limit for card: {item.Title} ({countsInDeck[item.Title]}/{item.LimitPerDeck})");
    }

    // 2. Build the Pool
    List<CardInfoLimit> cardInfoLimits = cardPoolWithLimits.Select(kvp => new CardInfoLimit(mCardDatabase.GetCardInfoFromId(kvp.Key), kvp.Value))
                                                           .GroupBy(x => x.Info.Title)
                                                           .Select(group => group.First())
                                                           .OrderBy(x => mRnd.Next()) // Shuffle pool for randomness
                                                           .ToList();

    // The pool above keeps one entry per title, which lets FillDeckRecursive treat each index as a
    // distinct card. The shuffle gives each entry one random key, changing which solution the
    // search finds first. For ordinary roles minLength is the current count plus the role's count,
    // so slotsLeft equals the role's count; for the last role it is the gap to the minimum deck
    // size.
    int slotsLeft = minLength - destinationDeck.NonIdCards.Count;
    // A deck already at or past minLength gets no cards; in exact mode an unspent nonzero budget
    // is only logged.
    if (slotsLeft <= 0)
    {
        if (exactInfluence && maxInfluenceToAdd != 0) Utilities.Log("Deck is at minLength but does not meet exact influence requirement.");
        return;
    }

    // ---------------------------------------------------------
    // FEASIBILITY PRE-CHECKS (The "Exhaustive Search" Gate)
    // ---------------------------------------------------------

    int availableSlots = 0;
    int totalAvailableInfluence = 0;

    // Upper bounds for the whole pool, used only by the quick rejection below; they ignore how the
    // copies would be combined.
    foreach (var cIL in cardInfoLimits)
    {
        int inDeck = countsInDeck.ContainsKey(cIL.Info.Title) ? countsInDeck[cIL.Info.Title] : 0;
        
        // Copies still allowed for this card, bounded by both the deck limit and the pool limit.
        int copiesPossible = Math.Min(cIL.Info.LimitPerDeck, cIL.PoolLimit) - inDeck;
        // Copies already present beyond the cap would make the difference negative, so it is
        // clamped to 0.
        int newCopies = Math.Max(0, copiesPossible);
        
        availableSlots += newCopies;
        // Only off-faction copies add to the reachable influence, matching how
        // GetTotalInfluenceForDeck charges them.
        if (cIL.Info.Faction != destinationDeck.Identity.Faction) 
        {
            totalAvailableInfluence += (newCopies * cIL.Info.InfluenceCost);
        }
    }

    // ABORT: If the pool cannot fill the needed slots, or cannot reach the exact influence target
    if (availableSlots < slotsLeft || (exactInfluence && totalAvailableInfluence < maxInfluenceToAdd))
    {
        // Reached when, for example, 10 slots are needed but the pool can supply only 8 more
        // copies, or when exact mode needs 6 influence but all remaining off-faction copies total
        // 4. The role then adds nothing, and DeckBuild moves on to the next role.
        Utilities.Log("Aborting: Pool cannot satisfy slot or influence requirements.");
        return;
    }

    // ---------------------------------------------------------
    // EXHAUSTIVE SEARCH STARTUP
    // ---------------------------------------------------------

    // Calculate rigid bounds for the DFS pruning logic
    int minInf = cardInfoLimits.Count > 0 
        ? cardInfoLimits.Min(c => c.Info.Faction == destinationDeck.Identity.Faction ? 0 : c.Info.InfluenceCost) 
        : 0;
        
    // minInf and maxInf are per-copy cost bounds over the whole pool, with in-faction cards
    // counted as 0. They stay fixed for the whole search and feed the exact-mode pruning.
    int maxInf = cardInfoLimits.Count > 0 
        ? cardInfoLimits.Max(c => c.Info.Faction == destinationDeck.Identity.Faction ? 0 : c.Info.InfluenceCost) 
        : 0;

    // Start the Deep Depth-First Search
    mFailedStates.Clear();
    // The search gets its own list of copied entries and starts at index 0. On success the chosen
    // cards are already in destinationDeck; on failure the deck is as it was before the call.
    bool success = FillDeckRecursive(
        cardInfoLimits.Select(p => new CardInfoLimit(p.Info, p.PoolLimit)).ToList(),
        0,                   // Start at pool index 0
        destinationDeck,
        slotsLeft,
        maxInfluenceToAdd,
        countsInDeck,
        exactInfluence,
        minInf,
        maxInf
    );

    // Failure is only logged. The deck keeps what it had before this role, so it can end up short
    // of the role's count or the minimum size.
    if (!success) 
    {
        Utilities.Log("Could not satisfy deck constraints after exhaustive search.");
    }
}

/// <summary>
/// Depth-first search over pool entries in order. At each index it chooses how many copies of that
/// card to add, recurses on the next index, and undoes its additions if the rest cannot be
/// completed. It returns true with the cards left in deck and counts, or false with both restored
/// to their state on entry; callers' backtracking relies on that. Recursion depth is at most the
/// pool size plus one.
/// </summary>
private bool FillDeckRecursive(List<CardInfoLimit> pool, int poolIndex, Deck deck, int slotsRemaining, int influenceRemaining, Dictionary<string, int> counts, bool exactInfluence, int minInf, int maxInf)
{
    // BASE CASE: We have filled all required slots
    if (slotsRemaining == 0)
    {
        // Loose mode accepts leftover budget; exact mode requires the budget spent to the last
        // point.
        return influenceRemaining == 0 || !exactInfluence;
    }

    // BASE CASE: We have exhausted all pool options without fitting constraints
    if (poolIndex >= pool.Count) return false;

    // Skip states already known to fail (outcome depends only on index, slots and influence)
    var state = Tuple.Create(poolIndex, slotsRemaining, influenceRemaining);
    // Memoising is sound because pool titles are unique, so counts for later indices never depend
    // on earlier choices, and the mode and bounds are fixed for one search. Only failures are
    // stored, since a success ends the search.
    if (mFailedStates.Contains(state)) return false;

    // PRUNING 1: Feasibility of remaining slots relative to remaining influence
    if (exactInfluence)
    {
        // If even the cheapest cards in the remaining slots would exceed the remaining influence -> dead branch
        if (slotsRemaining * minInf > influenceRemaining) return false;
        
        // If even the most expensive cards in the remaining slots cannot reach the remaining influence -> dead branch
        if (slotsRemaining * maxInf < influenceRemaining) return false;
    }
    else
    {
        // Even in loose mode, we must NEVER exceed influence
        if (influenceRemaining < 0) return false;
    }

    // The exact-mode pruning above, worked through: 3 slots with maxInf 2 can add at most 6, so a
    // remaining need of 7 is cut. With minInf 1, 5 slots cost at least 5, so a remaining 4 is cut.
    // In loose mode a negative budget can only come from the first call, because the loop below
    // never spends past what remains.
    var cIL = pool[poolIndex];
    CardInfo info = cIL.Info;
    // Per-copy cost against this deck's identity: 0 for an in-faction card, its InfluenceCost
    // otherwise.
    int costEach = (info.Faction == deck.Identity.Faction) ? 0 : info.InfluenceCost;

    if (!counts.ContainsKey(info.Title)) counts[info.Title] = 0;
    // Copies still allowed: the lower of the card's limit and the pool cap, minus copies already
    // counted. A limit of 3, a pool cap of 2 and one copy present leave 1.
    int copiesToGet = Math.Min(info.LimitPerDeck, cIL.PoolLimit) - counts[info.Title];

    // Maximum number of copies we can actually take of THIS card:
    int maxCopiesPossible = Math.Max(0, Math.Min(slotsRemaining, copiesToGet));

    // BRANCH: Try every possible number of copies (0 up to maxCopiesPossible)
    foreach (int n in Enumerable.Range(0, maxCopiesPossible + 1).OrderBy(x => mRnd.Next()).ToList()) 
    {
        // Copy counts from 0 up to the maximum are tried in shuffled order, so taking none is
        // always an option and the search can skip a card. Counts whose cost exceeds the remaining
        // budget are skipped in both modes.
        int expenditure = n * costEach;
        if (expenditure > influenceRemaining) continue;

        // TEMPORARILY Add n copies to the current deck and counts
        for (int counter = 0; counter < n; counter++) deck.NonIdCards.Add(info);
        // Copies are appended at the end of NonIdCards, which the backtracking below relies on.
        counts[info.Title] += n;

        // RECURSE: Move to the next card in the pool with the updated state
        if (FillDeckRecursive(pool, poolIndex + 1, deck, slotsRemaining - n, influenceRemaining - expenditure, counts, exactInfluence, minInf, maxInf))
        {
            // The added cards stay, and every caller up the stack also returns true without
            // undoing anything.
            return true; // Solution found!
        }

        // BACKTRACK: This branch failed, revert counts and continue loop
        counts[info.Title] -= n;
        // Removing from the end is correct because a failed recursive call restores the list to
        // its length on entry, so the last n entries are exactly the copies added at this level.
        for (int counter = 0; counter < n; counter++) deck.NonIdCards.RemoveAt(deck.NonIdCards.Count - 1);
    }

    // Reached only after every copy count for this card has failed from this state.
    mFailedStates.Add(state);
    return false; // None of the copy amounts for this card worked
}

    // This method is specifically designed for the random agenda selection because agendas behave slightly differently due to needing to result in a specific number of points.
    private void DeckBuildRandomAgendas(List<int> cardIds, Deck destinationDeck, int deckSize)
    {
        // Caps the number of draws; draws rejected for the copy limit, the faction or overshooting
        // still use up an iteration.
        int maxIterations = 10000;
        // The target grows by 2 points for every 5 cards of deck size, starting from 2. A deckSize
        // of 44 gives 2 × 8 + 2 = 18, and 45 gives 2 × 9 + 2 = 20.
        int targetAgendaPoints = 2 * (int)Math.Floor(deckSize / 5.0) + 2;
        // One point of overshoot is allowed, so the loop can end at the target or one above it. At
        // 17 of 18, a 2-point agenda brings the total to 19 and is kept; a 3-point agenda would
        // bring it to 20 and is rejected.
        int maxAgendaPoints = targetAgendaPoints + 1;
        Dictionary<string, int> countsInDeck = new Dictionary<string, int>();

        // We will initialize all possible agenda cards to 0 in the selected deck.
        foreach (int cardId in cardIds)
        {
            string cardName = mCardDatabase.GetCardInfoFromId(cardId).Title;
            // Every candidate title starts at 0 and then counts the copies already in the deck, so
            // the limit check below sees them too.
            countsInDeck[cardName] = 0;
            // If the randomly generated deck also contains this agenda, add it to the counter.
            foreach (CardInfo cardInfo in destinationDeck.NonIdCards)
            {
                if (cardName == cardInfo.Title)
                {
                    countsInDeck[cardName]++;
                }
            }
        }

        // Makes the fixed first pick below happen on the first draw only.
        bool addedFirst = false;
        int addedAgendaPoints = 0;
        // This loop will add cards until the total number of agenda points is reached or maxIterations is reached (mostly as a safety precaution).
        while (addedAgendaPoints < targetAgendaPoints && maxIterations-- > 0)
        {
            // Each draw is uniform over the entries of cardIds.
            int cardId = cardIds[mRnd.Next(0, cardIds.Count)];
            // Always try the same agenda first. This will help smooth out deck building and ensure consistency.
            if (!addedFirst)
            {
                // Overrides the first draw with a fixed id. Its title must be among cardIds'
                // titles, because countsInDeck is looked up by title. It still goes through the
                // limit, faction and points checks.
                cardId = 30069;
                addedFirst = true;
            }
            CardInfo cardInfo = mCardDatabase.GetCardInfoFromId(cardId);
            // Continue if the deck already holds the maximum number of copies of this card
            if (countsInDeck[cardInfo.Title] >= cardInfo.LimitPerDeck)
            {
                // A card already at its limit is skipped without adding points.
                continue;
            }

            // Check if this card matches the given restrictions (faction and agenda points)
            if (cardInfo.Faction == destinationDeck.Identity.Faction || cardInfo.Faction == Faction.NeutralCorp || cardInfo.Faction == Faction.NeutralRunner)
            {
                // Only agendas in the identity's faction or a neutral faction are taken; other
                // agendas in the list are never added, however often they are drawn.
                if (addedAgendaPoints + cardInfo.AgendaPoints <= maxAgendaPoints)
                {
                    addedAgendaPoints += cardInfo.AgendaPoints;
                    countsInDeck[cardInfo.Title]++;
                    destinationDeck.NonIdCards.Add(cardInfo);
                }
            }
        }
        // After a timeout the deck can hold fewer agenda points than the target; the build carries
        // on with whatever was added.
        if (maxIterations < 1)
        {
            Utilities.Log("Deck build process timed out while selecting agendas.");
        }
    }

    /// <summary>
    /// Fills a deck that holds only its identity. Corp decks first get agendas sized for a deck 4
    /// cards above the identity minimum. Then each role runs in order: non-final roles add their
    /// drawn count without going over their budget, and the final role must reach minDeckSize and
    /// spend its budget exactly. The finished list is logged.
    /// </summary>
    private void DeckBuild(Deck destinationDeck, Archetype deckArchetype)
    {
        // The identity sets the base size; Corp decks raise it below before the agenda target and
        // the final role use it.
        int minDeckSize = destinationDeck.Identity.MinimumDeckSize;

        // Scales Runner role budgets for identities with other influence limits, with a limit of
        // 15 giving 1. A limit of 12 gives exp(−0.39) ≈ 0.68, so a 5 × multiplier budget becomes 3
        // after the cast to int. Limits above 15 are capped at 1.
        double influenceMultiplier = Math.Min(1.0, Math.Exp( 0.13 * (destinationDeck.Identity.InfluenceLimit - 15))); //smooth out more influenceful decks. Normalized to 15 inf
        // Indexed by agenda points from 0 to 6. After the agenda phase, each non-identity card
        // then in the deck adds one to the slot for its points, and the tally reaches the role
        // functions through CardRoleData.
        List<int> agendaDistribution = new List<int>{0,0,0,0,0,0,0}; // number of points -> number of cards

        // Deck rules -- Corps: Add 4 extra cards and a random set of agendas
        if (deckArchetype is CorpArchetype) 
        {
            // The larger size sets both the agenda point target and the final role's size goal.
            minDeckSize += 4;
            DeckBuildRandomAgendas((deckArchetype as CorpArchetype).Agendas, destinationDeck, minDeckSize);
            // Runs before any role adds cards, so the tally reflects the agenda phase plus
            // anything already in the deck.
            destinationDeck.NonIdCards.ForEach((cardInfo) => agendaDistribution[cardInfo.AgendaPoints]++);
        }

        // One instance is shared by all roles. It holds the deck itself, so role lambdas reading
        // data.Deck see cards added by earlier roles.
        CardRoleData cardData = new CardRoleData(destinationDeck, influenceMultiplier, agendaDistribution);
        
        List<CardRole> cardRoles = deckArchetype.Roles;
        for (int iRole = 0; iRole < cardRoles.Count; iRole++)
        {
            CardRole cardRole = cardRoles[iRole];
            // Turns the role's count into an absolute deck size: a deck holding 18 cards with a
            // role drawing 10 gives 28.
            int numRoleCards = destinationDeck.NonIdCards.Count  + cardRole.NumCardsFunc(cardData);
            // Evaluated before the role runs, so a budget that subtracts spent influence counts
            // only earlier roles and agendas.
            int infAvailable = cardRole.MaxInfluenceFunc(cardData);

            int roleMinDeck = numRoleCards;
            bool exactInfluence = false;

            // If it's the last Role, we must hit the total minDeckSize and do exact influence
            // (This is because if we get here, all constrains based on cardpools and archetypes have been met, so in the worst-case use a card that doesn't use influence)
            if (iRole == cardRoles.Count - 1)
            {
                // The last role aims at the deck's minimum size regardless of its own count. In
                // exact mode its search must also spend the whole budget, or it adds nothing.
                roleMinDeck = minDeckSize;
                exactInfluence = true; 
            }

            // The pool function is called fresh for each role; for ordinary roles maxLength and
            // minLength receive the same value.
            DeckBuildRandomly(cardRole.CardIdsFunc(cardData), destinationDeck, 
                              maxLength: numRoleCards, 
                              maxInfluenceToAdd: infAvailable, 
                              minLength: roleMinDeck, 
                              exactInfluence: exactInfluence);
        }

        // Logs the identity and then every card title, one per line, in the order they were added.
        List<string> deckList = new List<string>{ destinationDeck.Identity.Title };
        deckList.AddRange(destinationDeck.NonIdCards.Select(x => x.Title));
        Utilities.Log(string.Join("\n", deckList));
    }

    /// <summary>
    /// Turns a deck into titles: the identity first, then every non-identity card in deck order,
    /// repeated once per copy, with no grouping or checks.
    /// </summary>
    public static string[] GetStringArrayFromDeck(Deck deck)
    {
        // 1. Create list and add the Identity (the "Deck Card")
        List<string> deckList = new List<string> { deck.Identity.Title };

        // 2. Project the CardInfo objects in the deck to their string titles
        deckList.AddRange(deck.NonIdCards.Select(cardInfo => cardInfo.Title));

        // 3. Return as a standard string array
        return deckList.ToArray();
    }
}
