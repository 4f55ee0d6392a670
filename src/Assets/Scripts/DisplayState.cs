/*
 * Turns one ClientGameState snapshot into on-screen positions for every visible card. The
 * constructor sorts cards into layout nodes: rig, corp servers, identities, heap, score piles,
 * play area and the extra access row. It can also insert one preview card into its target pile. It
 * then lays out each area and arranges it inside the matching static Rect, and finally flattens
 * the node tree into CardPositions keyed by card instance id. The query methods read rects back
 * from the arranged nodes, so they only give meaningful answers after the constructor has
 * finished.
 */
using Netrunner;
using Netrunner.Protocol;
using Netrunner.Cards;
using Netrunner.Client;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class DisplayState
{
    public static float StandardWidth;
    public static float StandardHeight;
    public static float IceWidth;
    public static float IceHeight;

    /// <summary>
    /// Shared layout constants; being public static, a change here affects every layout built
    /// afterwards.
    /// </summary>
    public static float CardHeight = 1.2f;
    public static float CardWidth = 1f;
    public static float PaddingBetweenServers = 0.3f;
    public static float PaddingBetweenIce = 0.1f;
    public static float DefaultZonePadding = 0.1f;
    public static float RigPadding = 0.1f;
    public static float NeutralZone = 1.0f;
    public static float DiscardSplay = 0.05f;
    public static float PlayZoneAndMainAreaPadding = 0.25f;
    public static float MinRemoteRootSize = 1f;
    public static float CardThickness = 0.02f;

    public enum VerticalAlignment
    {
        Bottom,
        Center,
        Top
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Target areas handed to ArrangeInArea by the constructor; they are not assigned in this
    /// class, so they need their values before an instance is built.
    /// </summary>
    public static Rect CorpAreaRect;
    public static Rect HeapStackIdRect;
    public static Rect RigRect;
    public static Rect AccessRect;
    public static Rect CorpScoreAreaRect;
    public static Rect RunnerScoreAreaRect;
    public static Rect PlayAreaRect; //play zone

    public LayoutNodes.CorpArea CorpArea = new LayoutNodes.CorpArea();
    public LayoutNodes.HeapStackIdArea HeapStackIdArea = new LayoutNodes.HeapStackIdArea();
    public LayoutNodes.Rig Rig = new LayoutNodes.Rig();
    public LayoutNodes.PlayArea PlayArea = new LayoutNodes.PlayArea();

    public LayoutNodes.DumbHorizontalLayout ExtraAccess = new LayoutNodes.DumbHorizontalLayout(0.1f);
    public LayoutNodes.LinearSplayLayout CorpScoreArea = new LayoutNodes.LinearSplayLayout(0.5f, Vector2.down);
    public LayoutNodes.LinearSplayLayout RunnerScoreArea = new LayoutNodes.LinearSplayLayout(0.5f, Vector2.down);

    /// <summary>
    /// Filled once, as the constructor's last step, from ExtractPositions; keys are card InstanceId
    /// values.
    /// </summary>
    public Dictionary<int, LayoutEntity> CardPositions { get; private set; }

    /// <summary>
    /// Static and overwritten by every constructor call, so all instances share the cache passed to
    /// the most recent one; GetServerContentRect reads it.
    /// </summary>
    public static CardObjectCache sCardObjectCache;

    private ClientGameState mGameState;

    public Rect GetPlaceholderRnDRect()
    {
        return CorpArea.RnD.PlaceholderLocation.GetRect();
    }
    public Rect GetPlaceholderArchivesRect()
    {
        return CorpArea.Archives.PlaceholderLocation.GetRect();
    }
    public Rect GetPlaceholderStackRect()
    {
        return HeapStackIdArea.StackPlaceholderLocation.GetRect();
    }
    public Rect GetPlaceholderHeapRect()
    {
        return HeapStackIdArea.HeapPlaceholderLocation.GetRect();
    }
    public Rect GetNewRemoteRect()
    {
        return CorpArea.NewRemotePlaceholder.GetRect();
    }
    public Rect GetMuRect()
    {
        return Rig.MuIndicator.GetRect();
    }
    /// <summary>
    /// Covers both the corp identity group and HQ's root, so a breach target includes the identity
    /// card as well as anything installed in HQ.
    /// </summary>
    public Rect GetHQBreachArea()
    {
        return UnityUtilities.GetCombinedRect(CorpArea.HQ.Identity.GetRect(), CorpArea.HQ.Root.GetRect());
    }
    public Rect GetRnDBreachArea()
    {
        return UnityUtilities.GetCombinedRect(CorpArea.RnD.PlaceholderLocation.GetRect(), CorpArea.RnD.Root.GetRect());
    }
    public Rect GetArchivesBreachArea()
    {
        return UnityUtilities.GetCombinedRect(CorpArea.Archives.DiscardPile.GetRect(), CorpArea.Archives.Root.GetRect());
    }
    /// <summary>
    /// Indexes CorpArea.RemoteServers, which holds one node per remote in the order the remotes
    /// appear in gameState.Servers.
    /// </summary>
    public Rect GetRemoteBreachArea(int remoteIndex)
    {
        return CorpArea.RemoteServers[remoteIndex].Root.GetRect();
    }
    /// <summary>
    /// Picks the breach rect by server type; the central servers combine a pile or identity rect
    /// with the root rect, while a remote uses its root alone.
    /// </summary>
    public Rect GetBreachArea(ClientCorpServer server)
    {
        Rect resultRect = Rect.zero;
        if (server.ServerType == ServerType.Archives)
        {
            resultRect = GetArchivesBreachArea();
        }
        else if (server.ServerType == ServerType.RnD)
        {
            resultRect = GetRnDBreachArea();
        }
        else if (server.ServerType == ServerType.HQ)
        {
            resultRect = GetHQBreachArea();
        }
        else if (server.ServerType == ServerType.Remote)
        {
            resultRect = GetRemoteBreachArea(server.RemoteServerIndex);
        }
        else
        {
            Asserts.Unreachable();
        }
        return resultRect;
    }
    /// <summary>
    /// HQ answers with the corp identity's card object rect and a remote with its first installed
    /// card's rect. An empty remote falls back to its breach area, and any other server type
    /// reaches the throw below.
    /// </summary>
    public Rect GetServerContentRect(ClientCorpServer server)
    {
        switch (server.ServerType)
        {
            case ServerType.HQ:
                return sCardObjectCache.GetCardObjectOrNull(mGameState.CorpId.InstanceId)
                            .GetRect();
            case ServerType.RnD:
                return GetPlaceholderRnDRect();
            case ServerType.Archives:
                return GetPlaceholderArchivesRect();
            case ServerType.Remote:
                if (server.Installed.Any())
                {
                    return sCardObjectCache.GetCardObjectOrNull(server.Installed[0].InstanceId)
                        .GetRect();
                }
                return GetBreachArea(server);

        }

        throw new Exception();

    }


    /// <summary>
    /// Builds every layout node from the snapshot, then arranges them all. Any card placed twice
    /// would make ExtractPositions throw, which is why the preview card and the accessed or
    /// encountered cards are filtered out of their usual piles.
    /// </summary>
    public DisplayState(ClientGameState gameState, PlayerSide side, ClientSideCardPreview clientSideCardPreview, CardObjectCache cardObjectCache)
    {
        sCardObjectCache = cardObjectCache;
        mGameState = gameState;
        // A value of -1 stands for "no preview", and the two lookups below are then expected to
        // find nothing.
        int previewInstanceId = clientSideCardPreview != null ? clientSideCardPreview.CardId : -1;
        int previewServerId = clientSideCardPreview != null ? clientSideCardPreview.ServerId : -1;
        ClientCardInstance previewInstance = gameState.GetCardInstanceById(previewInstanceId); // probably null
        ClientCorpServer previewServer = gameState.GetServerById(previewServerId); // probably null

        // Single throws unless there is exactly one server of each central type.
        var hqServer = gameState.Servers.Single(s => s.ServerType == ServerType.HQ);
        var rndServer = gameState.Servers.Single(s => s.ServerType == ServerType.RnD);
        var archivesServer = gameState.Servers.Single(s => s.ServerType == ServerType.Archives);
        var remotes = gameState.Servers.Where(s => s.ServerType == ServerType.Remote)
                                       .ToList();

        // Each top-level rig card becomes a group, with its hosted children attached to it rather
        // than placed separately.
        foreach (ClientCardInstance rigCard in gameState.Rig)
        {
            if (rigCard.HostParent != null)
            {
                // Hosted cards will be added when their parent is added.
                // e.g. The Source hosted on harbinger will be visualized on top of harbinger.
                continue;
            }

            Rig.Cards.Add(new LayoutNodes.CardGroup()
            { // parent card
                Card = rigCard
            });

            // Add hosted children if we aren't preview.
            foreach (ClientCardInstance hostedChild in rigCard.HostChildren)
            {
                // A hosted child whose id matches the preview is left out of its host's group, so
                // it is not positioned here.
                if (hostedChild.InstanceId != previewInstanceId)
                {
                    // Last() is the group added just above, i.e. this child's host.
                    var group = Rig.Cards.Last();
                    group.AttachedCards.Add(hostedChild);
                }
            }
        }

        // A previewed program is added as its own top-level group after all installed rig cards;
        // other preview types are handled further down with the servers.
        if (previewInstance != null)
        {
            if (previewInstance.Info.Type == CardType.Program)
            {
                Rig.Cards.Add(new LayoutNodes.CardGroup() { Card = previewInstance });
            }
        }

        CorpArea.HQ.Identity = new LayoutNodes.CardGroup() { Card = gameState.CorpId };
        HeapStackIdArea.Identity = new LayoutNodes.CardGroup() { Card = gameState.RunnerId };

        AddCardsAndChildrenAsGroups(hqServer.Ice, CorpArea.HQ.IceColumn.Cards);
        AddCardsAndChildrenAsGroups(rndServer.Ice, CorpArea.RnD.IceColumn.Cards);
        AddCardsAndChildrenAsGroups(archivesServer.Ice, CorpArea.Archives.IceColumn.Cards);

        AddCardsAndChildrenAsGroups(hqServer.Installed, CorpArea.HQ.Root.Cards);
        AddCardsAndChildrenAsGroups(rndServer.Installed, CorpArea.RnD.Root.Cards);
        AddCardsAndChildrenAsGroups(archivesServer.Installed, CorpArea.Archives.Root.Cards);

        // Adds one RemoteServer node per remote and records its ServerId, which
        // GetServerIdAtPosition, GetServerRect and the preview lookup below all match against.
        foreach (ClientCorpServer remoteServer in remotes)
        {
            CorpArea.RemoteServers.Add(new LayoutNodes.RemoteServer());

            AddCardsAndChildrenAsGroups(remoteServer.Ice,
                                        CorpArea.RemoteServers.Last()
                                                .IceColumn.Cards);
            AddCardsAndChildrenAsGroups(remoteServer.Installed,
                                        CorpArea.RemoteServers.Last()
                                                .Root.Cards);
            CorpArea.RemoteServers.Last()
                    .ServerId = remoteServer.ServerId;
        }


        // Cards that are the preview, the currently accessed card or the encountered card are kept
        // out of the Archives pile, because they are drawn elsewhere and must not get two
        // positions.
        foreach (ClientCardInstance cci in gameState.ArchivesContents)
        {
            if (!(cci.InstanceId == previewInstanceId
                || gameState.AccessedCard == cci
                || cci == gameState.EncounteredCard))
            {
                CorpArea.Archives.DiscardPile.DiscardPile.Add(new LayoutNodes.CardGroup() { Card = cci });
            }
        }

        // Heap cards go through the grouping helper, so cards they host are attached to them; the
        // preview card is filtered out first.
        AddCardsAndChildrenAsGroups(gameState.Heap
                                             .Where(cci => cci.InstanceId != previewInstanceId)
                                             .ToList(),
                                    HeapStackIdArea.Heap.DiscardPile);
        RunnerScoreArea.Cards.AddRange(gameState.RunnerScorePile.Select(cci => new LayoutNodes.CardGroup() { Card = cci }));
        CorpScoreArea.Cards.AddRange(gameState.CorpScorePile.Select(cci => new LayoutNodes.CardGroup() { Card = cci }));

        CorpArea.HQ.ServerId = hqServer.ServerId;
        CorpArea.RnD.ServerId = rndServer.ServerId;
        CorpArea.Archives.ServerId = archivesServer.ServerId;

        // Every card in the event/operation play zone is shown in the play area, in the
        // enumeration order of ClientCardMap.Values.
        foreach (var card in gameState.ClientCardMap.Values.Where(ci => ci.Zone == CardInstanceZoneType.EventOpPlayZone))
        {
            PlayArea.PlayedCards.Add(new LayoutNodes.CardGroup() { Card = card });
        }

        // An encountered card that belongs to no server is shown in the play area; an encountered
        // card sitting in a server keeps its server position.
        if (gameState.EncounteredCard != null
            && gameState.GetServerByCardInstance(gameState.EncounteredCard) == null)
        {
            PlayArea.NestedEncounters.Add(new LayoutNodes.CardGroup() { Card = gameState.EncounteredCard });
        }

        // Accessed cards from HQ or R&D always go to the access row. From Archives only the
        // current AccessedCard does, since the other Archives cards stay in the discard pile. The
        // encountered card is skipped either way. For example, three accessed R&D cards give three
        // groups here.
        foreach (ClientCardInstance cci in gameState.AllAccessedCards)
        {
            bool fromHqOrRnD = cci.Zone == CardInstanceZoneType.RnD || cci.Zone == CardInstanceZoneType.HQ;
            bool latestInArchives = (cci == gameState.AccessedCard && cci.Zone == CardInstanceZoneType.Archives);
            if ((fromHqOrRnD || latestInArchives) && cci != gameState.EncounteredCard)
            {
                ExtraAccess.Cards.Add(new LayoutNodes.CardGroup() { Card = cci });
            }
        }
        // Covers an accessed card in a central zone that is not in AllAccessedCards, so it still
        // gets a slot in the access row; when it is in that list the loop above has already added
        // it. A null list counts as not contained.
        if (gameState.AccessedCard != null)
        {
            bool inCentralServer = (gameState.AccessedCard.Zone == CardInstanceZoneType.RnD ||
                                     gameState.AccessedCard.Zone == CardInstanceZoneType.HQ ||
                                     gameState.AccessedCard.Zone == CardInstanceZoneType.Archives);
            bool isEncounteredCard = gameState.AccessedCard == gameState.EncounteredCard;
            bool isAccessedAsSingleAccess = gameState.AllAccessedCards?.Contains(gameState.AccessedCard) ?? false;
            if (inCentralServer && !isEncounteredCard && !isAccessedAsSingleAccess)
            {
                ExtraAccess.Cards.Add(new LayoutNodes.CardGroup() { Card = gameState.AccessedCard });
            }
        }

        // Add preview to server piles as appropriate.
        if (previewServer != null)
        {
            bool previewIsCorpCard = previewInstance.Info.Type == CardType.Agenda ||
                                     previewInstance.Info.Type == CardType.Asset ||
                                     previewInstance.Info.Type == CardType.Upgrade;
            bool previewIsIce = previewInstance.Info.Type == CardType.ICE;
            Asserts.True(previewIsIce || previewIsCorpCard);
            List<LayoutNodes.CardGroup> cardGroupsToAppend = null;
            if (previewServer.ServerType == ServerType.Archives)
            {
                cardGroupsToAppend = previewIsIce ? CorpArea.Archives.IceColumn.Cards : CorpArea.Archives.Root.Cards;
            }
            if (previewServer.ServerType == ServerType.RnD)
            {
                cardGroupsToAppend = previewIsIce ? CorpArea.RnD.IceColumn.Cards : CorpArea.RnD.Root.Cards;
            }
            if (previewServer.ServerType == ServerType.HQ)
            {
                cardGroupsToAppend = previewIsIce ? CorpArea.HQ.IceColumn.Cards : CorpArea.HQ.Root.Cards;
            }

            if (previewServer.ServerType == ServerType.Remote)
            {
                // Single throws if no remote node, or more than one, carries the preview's server
                // id.
                cardGroupsToAppend = previewIsIce ? CorpArea.RemoteServers.Single(s => s.ServerId == previewServerId).IceColumn.Cards : CorpArea.RemoteServers.Single(s => s.ServerId == previewServerId).Root.Cards;
            }

            cardGroupsToAppend.Add(new LayoutNodes.CardGroup()
            {
                Card = previewInstance
            });
        }


        // Each area is laid out for the viewing side and then fitted into its rect, with vertical
        // alignment flipped by side. For the Runner, the corp area and runner score align Top
        // while heap, rig and corp score align Bottom. For the Corporation it is the reverse.
        CorpArea.Layout(side);
        CorpArea.ArrangeInArea(CorpAreaRect,
                               side == PlayerSide.Runner ? VerticalAlignment.Top : VerticalAlignment.Bottom,
                               HorizontalAlignment.Left);

        HeapStackIdArea.Layout(side);
        HeapStackIdArea.ArrangeInArea(HeapStackIdRect,
                                      side == PlayerSide.Corporation ? VerticalAlignment.Top : VerticalAlignment.Bottom,
                                      HorizontalAlignment.Right);

        Rig.Layout(side);
        Rig.ArrangeInArea(RigRect,
                          side == PlayerSide.Corporation ? VerticalAlignment.Top : VerticalAlignment.Bottom,
                          HorizontalAlignment.Left);

        CorpScoreArea.Layout();
        CorpScoreArea.ArrangeInArea(CorpScoreAreaRect,
                                    side == PlayerSide.Corporation ? VerticalAlignment.Top : VerticalAlignment.Bottom,
                                    HorizontalAlignment.Center);

        RunnerScoreArea.Layout();
        RunnerScoreArea.ArrangeInArea(RunnerScoreAreaRect,
                                      side == PlayerSide.Runner ? VerticalAlignment.Top : VerticalAlignment.Bottom,
                                      HorizontalAlignment.Center);

        PlayArea.Layout();
        PlayArea.ArrangeInArea(PlayAreaRect, VerticalAlignment.Center, HorizontalAlignment.Center);

        ExtraAccess.Layout();
        ExtraAccess.ArrangeInArea(AccessRect, VerticalAlignment.Center, HorizontalAlignment.Center);


        // Must come after every ArrangeInArea call so the global positions read from the nodes are
        // final.
        CardPositions = ExtractPositions();
    }

    /// <summary>
    /// Checked in order HQ, Archives, R&amp;D, then remotes in list order; the first rect
    /// containing the point wins, and -1 means the point is over no server.
    /// </summary>
    public int GetServerIdAtPosition(Vector2 pos)
    {
        if (CorpArea.HQ.GetRect()
                     .Contains(pos))
        {
            return CorpArea.HQ.ServerId;
        }

        if (CorpArea.Archives.GetRect()
                     .Contains(pos))
        {
            return CorpArea.Archives.ServerId;
        }
        
        if (CorpArea.RnD.GetRect()
                     .Contains(pos))
        {
            return CorpArea.RnD.ServerId;
        }
        foreach (LayoutNodes.RemoteServer serv in CorpArea.RemoteServers)
        {
            if(serv.GetRect().Contains(pos))
            {
                return serv.ServerId;
            }
        }
        return -1;

    }

    /// <summary>
    /// Matches by recorded ServerId and throws when no server node has that id.
    /// </summary>
    public Rect GetServerRect(int serverId)
    {
        if(serverId == CorpArea.HQ.ServerId)
        {
            return CorpArea.HQ.GetRect();
        }

        if (serverId == CorpArea.RnD.ServerId)
        {
            return CorpArea.RnD.GetRect();
        }
        
        if (serverId == CorpArea.Archives.ServerId)
        {
            return CorpArea.Archives.GetRect();
        }

        foreach (LayoutNodes.RemoteServer s in CorpArea.RemoteServers)
        {
            if (s.ServerId == serverId)
            {
                return s.GetRect();
            }
        }

        throw new Exception();
    }

    /// <summary>
    /// Walks all root nodes breadth-first and records the global position and scale of every
    /// CardPlacement node. Dictionary.Add throws if the same InstanceId is placed twice, so each
    /// card must appear in exactly one node.
    /// </summary>
    public Dictionary<int, LayoutEntity> ExtractPositions()
    {
        var dict = new Dictionary<int, LayoutEntity>();

        var q = new Queue<LayoutNodes.LayoutNode>();
        q.Enqueue(CorpArea);
        q.Enqueue(HeapStackIdArea);
        q.Enqueue(Rig);
        q.Enqueue(PlayArea);
        q.Enqueue(ExtraAccess);
        q.Enqueue(CorpScoreArea);
        q.Enqueue(RunnerScoreArea);

        while (q.Any())
        {
            LayoutNodes.LayoutNode node = q.Dequeue();
            foreach (LayoutNodes.LayoutNode child in node.Children)
            {
                q.Enqueue(child);
            }

            if (node is LayoutNodes.CardPlacement cardPlacement)
            {
                dict.Add(cardPlacement.Card.InstanceId,
                         new LayoutEntity()
                         {
                             Position = cardPlacement.GlobalPosition,
                             Scale = cardPlacement.Scale
                         });
            }
        }

        return dict;
    }

    /// <summary>
    /// Makes one group per card and attaches that card's direct HostChildren to it; cards hosted by
    /// a hosted card are not added by this helper.
    /// </summary>
    private static void AddCardsAndChildrenAsGroups(List<ClientCardInstance> cards,
                                                     List<LayoutNodes.CardGroup> groups)
    {
        foreach (ClientCardInstance zoneCard in cards)
        {
            groups.Add(new LayoutNodes.CardGroup()
            { // parent card
                Card = zoneCard
            });
            foreach (ClientCardInstance child in zoneCard.HostChildren)
            {
                // Last() is the group created for zoneCard just above.
                var group = groups.Last();
                group.AttachedCards.Add(child);
            }
        }
    }

    /// <summary>
    /// Debug outlines drawn with Unity Gizmos, which only render when called from a MonoBehaviour's
    /// OnDrawGizmos or OnDrawGizmosSelected. Server rects are yellow, placeholders magenta and
    /// whole areas red; each Rect center becomes a Vector3 with z = 0.
    /// </summary>
    public void ManualOnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        foreach (LayoutNodes.RemoteServer serv in CorpArea.RemoteServers)
        {
            Gizmos.DrawWireCube(serv.GetRect().center, serv.GetRect().size);
        }
        Gizmos.DrawWireCube(CorpArea.HQ.GetRect().center, CorpArea.HQ.GetRect().size);
        Gizmos.DrawWireCube(CorpArea.Archives.GetRect().center, CorpArea.Archives.GetRect().size);
        Gizmos.DrawWireCube(CorpArea.RnD.GetRect().center, CorpArea.RnD.GetRect().size);
        Gizmos.DrawWireCube(CorpArea.NewRemotePlaceholder.GetRect().center, CorpArea.NewRemotePlaceholder.GetSize());


        Gizmos.color = Color.magenta;
        Gizmos.DrawWireCube(CorpArea.RnD.PlaceholderLocation.GetRect().center, CorpArea.RnD.PlaceholderLocation.GetRect().size);
        Gizmos.DrawWireCube(CorpArea.Archives.PlaceholderLocation.GetRect().center, CorpArea.Archives.PlaceholderLocation.GetSize());
        Gizmos.DrawWireCube(HeapStackIdArea.StackPlaceholderLocation.GetRect().center, HeapStackIdArea.StackPlaceholderLocation.GetSize());
        Gizmos.DrawWireCube(HeapStackIdArea.HeapPlaceholderLocation.GetRect().center, HeapStackIdArea.HeapPlaceholderLocation.GetSize());

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(HeapStackIdArea.GetRect().center, HeapStackIdArea.GetRect().size);
        Gizmos.DrawWireCube(Rig.GetRect().center, Rig.GetRect().size);
        Gizmos.DrawWireCube(CorpArea.GetRect().center, CorpArea.GetRect().size);
        Gizmos.DrawWireCube(PlayArea.GetRect().center, PlayArea.GetRect().size);
        Gizmos.DrawWireCube(ExtraAccess.GetRect().center, ExtraAccess.GetRect().size);
    }
}
