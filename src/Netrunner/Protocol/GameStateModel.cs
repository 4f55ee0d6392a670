/*
 * A serializable snapshot of a game for clients. GameStateModel holds the card models plus, for
 * each zone and server, a list of ints. It flattens clicks, credits, scores, run, access and
 * prompt state into plain fields. CardInstanceModel describes one card with its counters,
 * subtypes, subroutines and abilities. AreEqual compares two card snapshots field by field, lists
 * included, and GetShallowCopy clones a whole snapshot without copying its collections.
 */
using System.Collections.Generic;

namespace Netrunner.Protocol
{
    public class GameStateModel
    {
        /// <summary>
        /// Because the field is static, one counter is shared by every snapshot in the process;
        /// this class only declares it and never changes it.
        /// </summary>
        public static int NextGameStateId = 0;

        public int GameStateId;

        public List<CardInstanceModel> Cards;
        public Dictionary<int, int> IdChanges;
        public List<RulesEffectModel> Effects;

        public List<int> HQHand;
        public List<int> HQIce;
        public List<int> HQRoot;

        public List<int> RnDIce;
        public List<int> RnDRoot;
        public List<int> RnDDeck;

        public List<int> ArchivesIce;
        public List<int> ArchivesRoot;

        public List<List<int>> RemoteIce;
        public List<List<int>> RemoteInstalled;

        public int HQId;
        public int RnDId;
        public int ArchivesId;
        public List<int> RemoteIds;

        public List<int> Rig;
        public List<int> Grip;
        public List<int> Heap;
        public List<int> Stack;
        public List<int> RunnerScorePile;
        public List<int> CorpScorePile;

        public List<int> RunnerExile;
        public List<int> CorpExile;

        public List<int> ArchivesContents;

        public List<int> CorpLookedAt;
        public List<int> RunnerLookedAt;
        public List<int> CorpSearched;
        public List<int> RunnerSearched;

        public int RunnerId;
        public int CorpId;

        public int RunnerMaxClicks;
        public int RunnerRemainingClicks;
        public int CorpMaxClicks;
        public int CorpRemainingClicks;

        public int Tags;
        public int CoreDamage;
        public int BadPublicity;

        public int RunnerCredits;
        public int CorpCredits;

        public int RunnerBadPublicityCredits;

        public int RunnerScore;
        public int CorpScore;
        public int RunnerRequiredScore;
        public int CorpRequiredScore;

        public int MaxRunnerMemory;
        public int UsedRunnerMemory;
        public int RunnerBaseLink;

        public int TraceBaseStrength;
        public int TraceCorpBoost;

        public PlayerSide ActivePlayer;
        public PriorityState PriorityState;
        public EncounterState EncounterState;
        public RunState RunState;
        public TurnState TurnState;
        public MatchState MatchState;

        public PlayerSide WaitPlayer;
        public WaitReason WaitReason;

        public List<List<int>> BatchStack;

        public int RunServer;
        public int BreachedServer;
        public int EncounteredCardId;
        public int IceRemainingInRun;

        public int AccessedCardId;
        public List<int> AllAccessedCardIds;
        public List<int> AllAccessableCardIds;
        public int NumberOfRandomAccessesRemaining;

        public int PendingActionCardId;
        public int PendingActionServerId;
        public PlayerActionType PendingActionType;

        public List<bool> BrokenSubroutines;

        public int RnDSize;
        public int StackSize;

        public int ResolvingSubroutineIndex;

        public string Prompt;
        public string OpponentPrompt;
        public string PassInformation;

        /// <summary>
        /// MemberwiseClone copies field values only, so the copy shares every list and the
        /// dictionary with the original; a change made through one is seen by the other unless the
        /// field is reassigned.
        /// </summary>
        public GameStateModel GetShallowCopy()
        {
            return (GameStateModel)MemberwiseClone();
        }
    }

    public class CardInstanceModel
    {
        public int InstanceId;
        public string Title;
        public CardInstanceZoneType Zone;
        public CardState CardState;
        public int HostParent;

        public int AdvancementCost;
        public int AdvancementTokens;
        public int AgendaCounters;
        public int AgendaPoints;
        public int Credits;
        public int BadPublicity;
        public int MemoryCost;
        public int PowerCounters;
        public int VirusCounters;
        public int Strength;
        public int TrashCost;
        public int CreditCost;

        public List<Subtype> Subtypes;
        public List<string> Subroutines;
        public List<AbilityModel> Abilities;

        public bool VisibleToCorp;
        public bool VisibleToRunner;
        public bool Flipped;
        public bool CorpVisibilityOverride;
        public bool RunnerVisibilityOverride;

        /// <summary>
        /// Two nulls are equal and a null never equals a snapshot; otherwise every scalar field and
        /// every list must match.
        /// </summary>
        public static bool AreEqual(CardInstanceModel a, CardInstanceModel b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }

            // Lists are compared in order, so the same subroutines in another order count as a
            // difference; two null lists are equal, but a null list and an empty list are not.
            return a.InstanceId == b.InstanceId &&
                   a.Title == b.Title &&
                   a.Zone == b.Zone &&
                   a.CardState == b.CardState &&
                   a.HostParent == b.HostParent &&
                   a.AdvancementCost == b.AdvancementCost &&
                   a.AdvancementTokens == b.AdvancementTokens &&
                   a.AgendaCounters == b.AgendaCounters &&
                   a.AgendaPoints == b.AgendaPoints &&
                   a.Credits == b.Credits &&
                   a.BadPublicity == b.BadPublicity &&
                   a.MemoryCost == b.MemoryCost &&
                   a.PowerCounters == b.PowerCounters &&
                   a.VirusCounters == b.VirusCounters &&
                   a.Strength == b.Strength &&
                   a.TrashCost == b.TrashCost &&
                   a.CreditCost == b.CreditCost &&
                   ListsAreEqual(a.Subtypes, b.Subtypes, (x, y) => x == y) &&
                   ListsAreEqual(a.Subroutines, b.Subroutines, (x, y) => x == y) &&
                   ListsAreEqual(a.Abilities, b.Abilities, AbilitiesAreEqual) &&
                   a.VisibleToCorp == b.VisibleToCorp &&
                   a.VisibleToRunner == b.VisibleToRunner &&
                   a.Flipped == b.Flipped &&
                   a.CorpVisibilityOverride == b.CorpVisibilityOverride &&
                   a.RunnerVisibilityOverride == b.RunnerVisibilityOverride;
        }

        /// <summary>
        /// Abilities match on id, text and unmodified cost string; a null ability equals only
        /// another null.
        /// </summary>
        static bool AbilitiesAreEqual(AbilityModel a, AbilityModel b)
        {
            if (a == null || b == null)
            {
                return a == b;
            }

            return a.AbilityId == b.AbilityId && a.Text == b.Text && a.UnmodifiedCostString == b.UnmodifiedCostString;
        }

        /// <summary>
        /// This in-order comparison is used for all three lists; the count check comes first, so
        /// the loop never indexes past the shorter list.
        /// </summary>
        static bool ListsAreEqual<T>(List<T> a, List<T> b, System.Func<T, T, bool> elementsAreEqual)
        {
            if (a == null || b == null)
            {
                return a == b;
            }

            if (a.Count != b.Count)
            {
                return false;
            }

            for (int i = 0; i < a.Count; i++)
            {
                if (!elementsAreEqual(a[i], b[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }

    public class AbilityModel
    {
        public int AbilityId;
        public string Text;
        public string UnmodifiedCostString;
    }

    public class RulesEffectModel
    {
        public int EffectId;
        public int Source;
        public string Text;
    }
}
