/*
 * Builds and queries the client's read-only picture of a game. ModelToClientState turns a protocol
 * GameStateModel, which refers to cards by integer id, into a ClientGameState. In that state the
 * zones, servers, host links and effects all hold shared ClientCardInstance and ClientRulesEffect
 * objects taken from one id-keyed map. Every id list in the model is resolved through that map, so
 * the model must name only cards it also lists in its Cards collection. The query methods on
 * ClientGameState rely on a state built this way, with Servers, IdChanges and RunServer already
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Protocol;

namespace Netrunner.Client
{
	public class ClientGameState
	{
		public Dictionary<int, ClientCardInstance> ClientCardMap = new Dictionary<int, ClientCardInstance>();
		public Dictionary<int, ClientRulesEffect> EffectMap = new Dictionary<int, ClientRulesEffect>();

		public int GameStateId = 0;

		/// <summary>
		/// Maps an old card instance id to the id that replaced it; GetFinalCardInstanceId follows
		/// these links to the end.
		/// </summary>
		public Dictionary<int, int> IdChanges = null;

		public List<ClientCorpServer> Servers = null;

		public List<ClientCardInstance> HQHand = null;
		public List<ClientCardInstance> ArchivesContents = null;
		public List<ClientCardInstance> RnDDeck = null;
		public List<ClientCardInstance> CorpLookedAt = null;
		public List<ClientCardInstance> RunnerLookedAt = null;
		public List<ClientCardInstance> CorpSearched = null;
		public List<ClientCardInstance> RunnerSearched = null;
		public List<ClientCardInstance> RunnerScorePile = null;
		public List<ClientCardInstance> CorpScorePile = null;
		public List<ClientCardInstance> RunnerExile = null;
		public List<ClientCardInstance> CorpExile = null;

		public List<ClientCardInstance> Rig = null;
		public List<ClientCardInstance> Grip = null;
		public List<ClientCardInstance> Heap = null;
		public List<ClientCardInstance> Stack = null;

		public ClientCardInstance RunnerId = null;
		public ClientCardInstance CorpId = null;

		public int RunnerMaxClicks;
		public int RunnerRemainingClicks;
		public int CorpMaxClicks;
		public int CorpRemainingClicks;

		public int Tags = 0;
		public int CoreDamage = 0;
		public int BadPublicity = 0;
		public int RunnerCredits = 0;
		public int CorpCredits = 0;
		public int RunnerBadPublicityCredits = 0;

		public int RunnerScore = 0;
		public int CorpScore = 0;
		public int RunnerRequiredScore = 0;
		public int CorpRequiredScore = 0;

		public int MaxRunnerMemory = 0;
		public int UsedRunnerMemory = 0;
		public int RunnerBaseLink = 0;

		public int RnDSize = 0;
		public int StackSize = 0;

		public int TraceBaseStrength = 0;
		public int TraceCorpBoost = 0;

		public PlayerSide ActivePlayer;
		public PriorityState PriorityState;
		public EncounterState EncounterState;
		public RunState RunState;
		public TurnState TurnState;
		public MatchState MatchState = MatchState.StartOfTheGame;

		public PlayerSide WaitPlayer;
		public WaitReason WaitReason;

		public ClientCorpServer RunServer = null;

		/// <summary>
		/// GetApproachedIce reads this as a one-based position in RunServer.Ice.
		/// </summary>
		public int IceRemainingInRun = 0;

		/// <summary>
		/// Each inner list is one batch of rules effects, holding the same objects as EffectMap.
		/// </summary>
		public List<List<ClientRulesEffect>> BatchStack = null;

		public ClientCardInstance EncounteredCard = null;
		public List<bool> BrokenSubroutines = null;

		public ClientCorpServer BreachServer = null;
		public ClientCardInstance AccessedCard = null;
		public List<ClientCardInstance> AllAccessedCards = null;
		public List<ClientCardInstance> AllAccessableCards = null;
		public int NumberOfRandomAccessesRemaining = 0;

		public ClientCardInstance PendingActionCard = null;
		public ClientCorpServer PendingActionServer = null;
		public PlayerActionType PendingActionType;

		public int ResolvingSubroutineIndex = 0;

		public string Prompt = null;
		public string OpponentPrompt = null;
		public string PassInformation = null;

		/// <summary>
		/// Answers only while the run is approaching ice or is in its rez-ice window; any other run
		/// state gives null. The piece is RunServer.Ice at index IceRemainingInRun - 1, so with
		/// three ice and IceRemainingInRun at 3 it returns Ice[2], and as the count falls the index
		/// moves toward 0. RunServer must be set in those two states.
		/// </summary>
		public ClientCardInstance GetApproachedIce()
		{
			if ((RunState == RunState.ApproachIce_Trigger_ApproachIce || RunState == RunState.ApproachIce_Window_RezIce))
			{
				return RunServer.Ice[IceRemainingInRun - 1];
			}

			return null;
		}

		/// <summary>
		/// Returns null rather than throwing when the id is not in ClientCardMap.
		/// </summary>
		public ClientCardInstance GetCardInstanceById(int id)
		{
			if (ClientCardMap.TryGetValue(id, out var c))
			{
				return c;
			}

			return null;
		}

		/// <summary>
		/// Scans servers in list order, checking each one's ice before its root, and returns the
		/// first server holding a card with the same InstanceId. A card in no server, such as one
		/// in hand, gives null. Matching is by id, so a different object for the same instance
		/// still matches.
		/// </summary>
		public ClientCorpServer GetServerByCardInstance(ClientCardInstance card)
		{
			foreach (var server in Servers)
			{
				if (server.Ice.Any(ice => ice.InstanceId == card.InstanceId))
				{
					return server;
				}
				if (server.Installed.Any(installed => installed.InstanceId == card.InstanceId))
				{
					return server;
				}			
			}
			return null;
		}

		/// <summary>
		/// Returns null when no server has the id.
		/// </summary>
		public ClientCorpServer GetServerById(int id)
		{
			return Servers.FirstOrDefault(server => server.ServerId == id);
		}

		/// <summary>
		/// Follows the IdChanges chain until an id has no further entry. With 5 mapped to 9 and 9
		/// to 12, an input of 5 returns 12, and an id that never changed comes back unchanged. The
		/// chain must end, since a cycle would keep the loop running.
		/// </summary>
		public int GetFinalCardInstanceId(int id)
		{
			while (IdChanges.TryGetValue(id, out var next))
			{
				id = next;
			}

			return id;
		}
	}

	public class ClientCardInstance
	{
		/// <summary>
		/// Titles checked by HasNonAgendaAccessTriggersActiveInArchives. Matching is exact and
		/// case-sensitive, so each entry must equal CardInfo.Title character for character.
		/// </summary>
		public static List<string> CardsWithNonAgendaAccessTriggersActiveInArchives = new List<string>()
		{
			"Breached Dome",
			"Cyberdex Virus Suite",
			"Disposable HQ",
			"Franchise City",
			"Increased Drop Rates",
			"Mavirus",
			"News Team",
			"Nightmare Archive",
			"Shi.Kyū",
			"Shock!",
			"Space Camp",
			"Esca",
		};

		public int InstanceId = -1;
		public CardInfo Info;
		public CardInstanceZoneType Zone;
		public CardState CardState;

		public ClientCardInstance HostParent = null;
		public List<ClientCardInstance> HostChildren = new List<ClientCardInstance>();

		public int VirusCounters = 0;
		public int PowerCounters = 0;
		public int AgendaCounters = 0;
		public int AgendaPoints = 0;
		public int AdvancementTokens = 0;
		public int Credits = 0;
		public int BadPublicity = 0;
		public int Strength = 0;
		public int TrashCost = 0;
		public int AdvancementCost = 0;
		public int CreditCost = 0;
		public int MemoryCost = 0;

		public List<Subtype> Subtypes = null;

		public List<String> Subroutines = null;
		public Dictionary<int, String> AbilityTextMap = new Dictionary<int, string>();

		public bool VisibleToRunner = false;
		public bool VisibleToCorp = false;
		public bool Flipped = false;

		/// <summary>
		/// Read by IsKnownToPlayer separately from VisibleToCorp, so either flag can make the card
		/// shown to the Corp.
		/// </summary>
		public bool CorpVisibilityOverride = false;

		public bool RunnerVisibilityOverride = false;

		/// <summary>
		/// Any side other than Corporation reads the Runner flag.
		/// </summary>
		public bool IsVisibleToPlayer(PlayerSide side)
		{
			if (side == PlayerSide.Corporation)
			{
				return VisibleToCorp;
			}

			return VisibleToRunner;
		}

		public bool IsKnownToPlayer(PlayerSide side)
		{
			if (side == PlayerSide.Corporation)
			{
				return CorpVisibilityOverride;
			}

			return RunnerVisibilityOverride;
		}

		/// <summary>
		/// A card is shown when either its current visibility or its known override is set for that
		/// side.
		/// </summary>
		public bool ShouldShowCardToPlayer(PlayerSide side)
		{
			return IsVisibleToPlayer(side) || IsKnownToPlayer(side);
		}

		/// <summary>
		/// Gives the card title followed by its instance id, so a card with id 42 reads as "Title
		/// (42)". Info must be set.
		/// </summary>
		public override string ToString()
		{
			return $"{Info.Title} ({InstanceId})";
		}

		public bool HasNonAgendaAccessTriggersActiveInArchives
		{
			get
			{
				return CardsWithNonAgendaAccessTriggersActiveInArchives.Contains(Info.Title);
			}
		}
	}

	public class ClientRulesEffect
	{
		public int EffectId;
		public String Text;

		public ClientCardInstance Source;
	}

	public class ClientCorpServer
	{
		public int ServerId;
		public Netrunner.Protocol.ServerType ServerType;
		public List<ClientCardInstance> Installed;
		public List<ClientCardInstance> Ice;
		public int RemoteServerIndex;

		/// <summary>
		/// Remote servers are named by RemoteServerIndex, which ModelToClientState counts from
		/// zero, so the first remote reads "Remote Server #0". Any other ServerType throws.
		/// </summary>
		public override string ToString()
		{
			switch (ServerType)
			{
				case Netrunner.Protocol.ServerType.Archives:
					return "Archives";
				case Netrunner.Protocol.ServerType.HQ:
					return "HQ";
				case Netrunner.Protocol.ServerType.RnD:
					return "R&D";
				case Netrunner.Protocol.ServerType.Remote:
					return $"Remote Server #{RemoteServerIndex}";
				default:
					throw new Exception();
			}
		}
	}

	public static class ClientGameStateConversion
	{
		/// <summary>
		/// Creates all card instances before anything that refers to them, then links hosts and
		/// builds the servers, effects and zones, and finally copies the scalar counters. Any id
		/// the model uses that is not among model.Cards makes a dictionary lookup throw, and a
		/// duplicate InstanceId or EffectId makes Add throw.
		/// </summary>
		public static ClientGameState ModelToClientState(GameStateModel model, CardDatabase cardDb)
		{
			var state = new ClientGameState();

			state.GameStateId = model.GameStateId;

			state.ClientCardMap = new Dictionary<int, ClientCardInstance>();

			foreach (var card in model.Cards)
			{
				var instance = new ClientCardInstance();

				instance.InstanceId = card.InstanceId;
				instance.Zone = card.Zone;
				instance.CardState = card.CardState;
				instance.AdvancementCost = card.AdvancementCost;
				instance.CreditCost = card.CreditCost;
				instance.AdvancementTokens = card.AdvancementTokens;
				instance.AgendaCounters = card.AgendaCounters;
				instance.AgendaPoints = card.AgendaPoints;
				instance.Credits = card.Credits;
				instance.BadPublicity = card.BadPublicity;
				instance.MemoryCost = card.MemoryCost;
				instance.PowerCounters = card.PowerCounters;
				instance.Strength = card.Strength;
				instance.Subtypes = card.Subtypes;
				instance.Subroutines = card.Subroutines;
				// Each ability text becomes the cost and the text joined by a colon, keyed by
				// AbilityId. Two abilities with the same id would make ToDictionary throw.
				instance.AbilityTextMap = card.Abilities.ToDictionary(a => a.AbilityId, a => $"{a.UnmodifiedCostString}: {a.Text}");
				instance.TrashCost = card.TrashCost;
				instance.VirusCounters = card.VirusCounters;
				instance.VisibleToCorp = card.VisibleToCorp;
				instance.VisibleToRunner = card.VisibleToRunner;
				instance.Flipped = card.Flipped;
				instance.CorpVisibilityOverride = card.CorpVisibilityOverride;
				instance.RunnerVisibilityOverride = card.RunnerVisibilityOverride;
				instance.Info = cardDb.GetCardInfoFromName(card.Title);

				state.ClientCardMap.Add(instance.InstanceId, instance);
			}

			// Copied into a new dictionary so the state owns its own id chain for
			// GetFinalCardInstanceId.
			state.IdChanges = new Dictionary<int, int>(model.IdChanges);

			// A second pass over the cards, so a host is already in the map even when it is listed
			// after the cards it hosts. A HostParent of zero or less means the card is not hosted.
			foreach (var card in model.Cards)
			{
				if (card.HostParent > 0)
				{
					var host = state.ClientCardMap[card.HostParent];
					var child = state.ClientCardMap[card.InstanceId];
					host.HostChildren.Add(child);
					child.HostParent = host;
				}
			}

			// The central servers are added first, in the order HQ, R&D, Archives, and the remotes
			// follow. GetServerByCardInstance scans servers in this same order.
			state.Servers = new List<ClientCorpServer>();
			state.Servers.Add(new ClientCorpServer()
			{
				Ice = model.HQIce.Select(id => state.ClientCardMap[id]).ToList(),
				Installed = model.HQRoot.Select(id => state.ClientCardMap[id]).ToList(),
				ServerId = model.HQId,
				ServerType = Netrunner.Protocol.ServerType.HQ
			});

			state.Servers.Add(new ClientCorpServer()
			{
				Ice = model.RnDIce.Select(id => state.ClientCardMap[id]).ToList(),
				Installed = model.RnDRoot.Select(id => state.ClientCardMap[id]).ToList(),
				ServerId = model.RnDId,
				ServerType = Netrunner.Protocol.ServerType.RnD
			});

			state.Servers.Add(new ClientCorpServer()
			{
				Ice = model.ArchivesIce.Select(id => state.ClientCardMap[id]).ToList(),
				Installed = model.ArchivesRoot.Select(id => state.ClientCardMap[id]).ToList(),
				ServerId = model.ArchivesId,
				ServerType = Netrunner.Protocol.ServerType.Archives
			});

			// The remote data comes as parallel lists, so RemoteIce and RemoteIds must be at least
			// as long as RemoteInstalled. The loop index becomes RemoteServerIndex.
			for (int i = 0; i < model.RemoteInstalled.Count; i++)
			{ 
				state.Servers.Add(new ClientCorpServer()
				{
					Ice = model.RemoteIce[i].Select(id => state.ClientCardMap[id]).ToList(),
					Installed = model.RemoteInstalled[i].Select(id => state.ClientCardMap[id]).ToList(),
					ServerId = model.RemoteIds[i],
					ServerType = Netrunner.Protocol.ServerType.Remote,
					RemoteServerIndex = i
				});
			}

			// flatten RulesEffects
			var rulesEffectMap = new Dictionary<int, ClientRulesEffect>();
			foreach (var effect in model.Effects)
			{
				// A Source of -1 means the effect has no source card.
				var clientEffect = new ClientRulesEffect()
				{
					EffectId = effect.EffectId,
					Source = effect.Source != -1 ? state.ClientCardMap[effect.Source] : null,
					Text = effect.Text
				};

				rulesEffectMap.Add(effect.EffectId, clientEffect);
			}

			state.HQHand = model.HQHand.Select(id => state.ClientCardMap[id]).ToList();
			state.RnDDeck = model.RnDDeck.Select(id => state.ClientCardMap[id]).ToList();
			state.Rig = model.Rig.Select(id => state.ClientCardMap[id]).ToList();
			state.Grip = model.Grip.Select(id => state.ClientCardMap[id]).ToList();
			state.Heap = model.Heap.Select(id => state.ClientCardMap[id]).ToList();
			state.Stack = model.Stack.Select(id => state.ClientCardMap[id]).ToList();
			state.RunnerScorePile = model.RunnerScorePile.Select(id => state.ClientCardMap[id]).ToList();
			state.CorpScorePile = model.CorpScorePile.Select(id => state.ClientCardMap[id]).ToList();
			state.RunnerExile = model.RunnerExile.Select(id => state.ClientCardMap[id]).ToList();
			state.CorpExile = model.CorpExile.Select(id => state.ClientCardMap[id]).ToList();

			state.ArchivesContents = model.ArchivesContents.Select(id => state.ClientCardMap[id]).ToList();
			state.CorpLookedAt = model.CorpLookedAt.Select(id => state.ClientCardMap[id]).ToList();
			state.RunnerLookedAt = model.RunnerLookedAt.Select(id => state.ClientCardMap[id]).ToList();
			state.CorpSearched = model.CorpSearched.Select(id => state.ClientCardMap[id]).ToList();
			state.RunnerSearched = model.RunnerSearched.Select(id => state.ClientCardMap[id]).ToList();

			// Both identity cards must be in the card list, because these lookups are not guarded
			// like the optional ids below.
			state.RunnerId = state.ClientCardMap[model.RunnerId];
			state.CorpId = state.ClientCardMap[model.CorpId];

			state.RunnerMaxClicks = model.RunnerMaxClicks;
			state.RunnerRemainingClicks = model.RunnerRemainingClicks;
			state.CorpMaxClicks = model.CorpMaxClicks;
			state.CorpRemainingClicks = model.CorpRemainingClicks;

			state.Tags = model.Tags;
			state.CoreDamage = model.CoreDamage;
			state.BadPublicity = model.BadPublicity;
			state.RunnerCredits = model.RunnerCredits;
			state.CorpCredits = model.CorpCredits;
			state.RunnerBadPublicityCredits = model.RunnerBadPublicityCredits;

			state.RunnerScore = model.RunnerScore;
			state.CorpScore = model.CorpScore;
			state.RunnerRequiredScore = model.RunnerRequiredScore;
			state.CorpRequiredScore = model.CorpRequiredScore;

			state.MaxRunnerMemory = model.MaxRunnerMemory;
			state.UsedRunnerMemory = model.UsedRunnerMemory;
			state.RunnerBaseLink = model.RunnerBaseLink;

			state.TraceBaseStrength = model.TraceBaseStrength;
			state.TraceCorpBoost = model.TraceCorpBoost;

			state.ActivePlayer = model.ActivePlayer;
			state.PriorityState = model.PriorityState;
			state.EncounterState = model.EncounterState;
			state.RunState = model.RunState;
			state.TurnState = model.TurnState;
			state.MatchState = model.MatchState;

			state.WaitPlayer = model.WaitPlayer;
			state.WaitReason = model.WaitReason;
			
			// FirstOrDefault leaves each of these null when the model's id matches no server.
			state.RunServer = state.Servers.FirstOrDefault(s => s.ServerId == model.RunServer);
			state.BreachServer = state.Servers.FirstOrDefault(s => s.ServerId == model.BreachedServer);
			state.PendingActionServer = state.Servers.FirstOrDefault(s => s.ServerId == model.PendingActionServerId);
			
			state.IceRemainingInRun = model.IceRemainingInRun;

			// An id of zero or less means no card and gives null instead of a lookup.
			state.EncounteredCard = model.EncounteredCardId > 0 ? state.ClientCardMap[model.EncounteredCardId] : null;
			state.BrokenSubroutines = model.BrokenSubroutines;

			state.AccessedCard = model.AccessedCardId > 0 ? state.ClientCardMap[model.AccessedCardId] : null;
			state.AllAccessedCards = model.AllAccessedCardIds.Select(cid => state.ClientCardMap[cid]).ToList();
			state.AllAccessableCards = model.AllAccessableCardIds.Select(cid => state.ClientCardMap[cid]).ToList();
			state.NumberOfRandomAccessesRemaining = model.NumberOfRandomAccessesRemaining;
			
			state.PendingActionCard = model.PendingActionCardId > 0 ? state.ClientCardMap[model.PendingActionCardId] : null;
			state.PendingActionType = model.PendingActionType;

			// Rebuilds each batch from the effect map, so BatchStack and EffectMap share the same
			// effect objects. An effect id missing from model.Effects throws.
			state.BatchStack = model.BatchStack.Select(inner => inner.Select(effectId => rulesEffectMap[effectId]).ToList()).ToList();
			state.EffectMap = rulesEffectMap;

			state.RnDSize = model.RnDSize;
			state.StackSize = model.StackSize;

			state.ResolvingSubroutineIndex = model.ResolvingSubroutineIndex;

			state.Prompt = model.Prompt;
			state.OpponentPrompt = model.OpponentPrompt;

			state.PassInformation = model.PassInformation;

			return state;
		}
	}
}
