/*
 * Lays out the corporation's servers in one row. Each server first lays itself out. They are then
 * placed in the fixed order Archives, RnD, HQ, the remote servers, and last a placeholder for a
 * new remote. The area is the row width wide and as tall as its tallest server.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Protocol;
using UnityEngine;

namespace LayoutNodes
{
    public class CorpArea : LayoutNode
    {
        public HQ HQ = new HQ();
        public RnD RnD = new RnD();
        public Archives Archives = new Archives();
        public List<RemoteServer> RemoteServers = new List<RemoteServer>();
        public PlaceholderNode NewRemotePlaceholder = new PlaceholderNode();

        public void Layout(PlayerSide side)
        {
            HQ.Layout(side);
            RnD.Layout(side);
            Archives.Layout(side);
            foreach (RemoteServer server in RemoteServers)
            {
                server.Layout(side);
            }
            // The placeholder has a fixed size of one card width by the minimum remote root size,
            // so it takes up room even when no remote exists.
            NewRemotePlaceholder.Layout(DisplayState.CardWidth, DisplayState.MinRemoteRootSize);

            List<LayoutNode> servers = new List<LayoutNode> { Archives, RnD, HQ };
            servers.AddRange(RemoteServers);
            servers.Add(NewRemotePlaceholder);

            // The list always holds the three central servers and the placeholder. Max therefore
            // never sees an empty sequence, and removing the trailing padding below always undoes
            // a real addition.
            float height = servers.Max(s => s.GetSize().y);
            float x = 0f;
            foreach (LayoutNode server in servers)
            {
                // Roots line up: along the bottom when the corp sits at the bottom, along the top otherwise
                float y = side == PlayerSide.Corporation ? 0f : height - server.GetSize().y;
                server.LocalPosition = new Vector3(x, y, 0f);
                x += server.GetSize().x + DisplayState.PaddingBetweenServers;
            }
            x -= DisplayState.PaddingBetweenServers;

            mSize = new Vector3(x, height, 0f);
            Children.AddRange(servers);
        }
    }
}
