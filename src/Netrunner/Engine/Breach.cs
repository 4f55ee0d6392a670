/*
 * Tracks one breach of a server. Accessed cards are kept in three lists: Archives, random (HQ or
 * R&D) and root. GetAccessOptions combines these lists with the game's access restrictions to
 * report which next accesses are possible. AccessCard files each access by the card's current
 * zone. PostConvert remaps the server, source run and lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
	public class Breach : RulesStateMachine
	{
		public Server Server;
		public BreachState State;
		public Run SourceRun;
		public int RandomAccessLimit = new int();

		public bool IncludeRoot = true;

		public List<CardInstance> AccessedArchivesCards = new List<CardInstance>();
		public List<CardInstance> RandomAccessedCards = new List<CardInstance>();
		public List<CardInstance> RootAccessedCards = new List<CardInstance>();


		public List<CardInstance> GetAllAccessedCards()
		{
			return AccessedArchivesCards.Concat(RandomAccessedCards).Concat(RootAccessedCards).ToList();
		}

		/// <summary>
		/// A restriction counts every Archives and random access but only root accesses outside its
		/// Exclusions. With MaxTotalAccesses 2, one R&amp;D access plus one non-excluded root
		/// access counts 2. That stops random and Archives access and leaves only excluded root
		/// cards as candidates. Each further restriction narrows the candidates again.
		/// </summary>
		public AccessOptions GetAccessOptions(CGameState gameState)
		{
			IEnumerable<CardInstance> rootAccessCandidates = Server.Root.Except(RootAccessedCards);
			List<AccessRestriction> restrictions = gameState.GetAccessRestrictions();
			bool randomAccessBlocked = false;
			foreach (AccessRestriction ar in restrictions)
			{
				int count = AccessedArchivesCards.Count + RandomAccessedCards.Count + RootAccessedCards.Except(ar.Exclusions).Count();
				if (count >= ar.MaxTotalAccesses)
				{
					randomAccessBlocked = true;
					rootAccessCandidates = rootAccessCandidates.Intersect(ar.Exclusions);
				}
			}
			AccessOptions ret = new AccessOptions
			{
				RootCandidates = rootAccessCandidates.ToList()
			};
			if (!randomAccessBlocked)
			{
				// With RandomAccessLimit 3 and three cards already taken, neither NextHQ nor
				// NextRnD is offered.
				if (RandomAccessLimit > RandomAccessedCards.Count)
				{
					if (Server is HQ)
					{
						ret.AccessTypes.Add(NextAccessChoiceType.NextHQ);
					}
					if (Server is RnD)
					{
						ret.AccessTypes.Add(NextAccessChoiceType.NextRnD);
					}
				}
				Archives archivesServer = Server as Archives;
				if (archivesServer != null)
				{
					ret.ArchiveCandidates = archivesServer.Discard.Except(AccessedArchivesCards).ToList();
				}
			}
			// When access is blocked, ArchiveCandidates keeps its empty default, so only root
			// cards can add KnownCard.
			if (ret.RootCandidates.Any() || ret.ArchiveCandidates.Any())
			{
				ret.AccessTypes.Add(NextAccessChoiceType.KnownCard);
			}
			return ret;
		}

		/// <summary>
		/// A card in any other zone is not recorded. HQ and R&amp;D both feed the random list that
		/// the limit checks.
		/// </summary>
		public void AccessCard(CardInstance card)
		{
			if (card.Zone == CardInstanceZoneType.RnD)
			{
				RandomAccessedCards.Add(card);
			}
			if (card.Zone == CardInstanceZoneType.HQ)
			{
				RandomAccessedCards.Add(card);
			}
			if (card.Zone == CardInstanceZoneType.CorpInstalled)
			{
				RootAccessedCards.Add(card);
			}
			if (card.Zone == CardInstanceZoneType.Archives)
			{
				AccessedArchivesCards.Add(card);
			}
		}

		protected override void PostConvert(RulesStateMachine converted, ConversionContext context)
		{
			(converted as Breach).Server = context.GetServer<Server>(Server);
			(converted as Breach).SourceRun = context.GetRulesStateMachine<Run>(SourceRun);
			(converted as Breach).AccessedArchivesCards = context.GetCardInstanceList(AccessedArchivesCards);
			(converted as Breach).RootAccessedCards = context.GetCardInstanceList(RootAccessedCards);
			(converted as Breach).RandomAccessedCards = context.GetCardInstanceList(RandomAccessedCards);
		}
		public class AccessOptions
		{
			public List<CardInstance> RootCandidates;
			public List<NextAccessChoiceType> AccessTypes = new List<NextAccessChoiceType>();
			public List<CardInstance> ArchiveCandidates = new List<CardInstance>();
		}
	}
}
