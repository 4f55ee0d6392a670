/*
 * Lays out a remote server as an ice column and a row of root cards, centred on the wider of the
 * two. The root sits below the ice for the Corporation and above it for the Runner.
 * DumbHorizontalLayout supplies that root row, placing groups left to right with a fixed padding
 * between them.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Protocol;
using UnityEngine;
namespace LayoutNodes
{
    public class RemoteServer : LayoutNode
    {
        public IceColumn IceColumn = new IceColumn();
        public DumbHorizontalLayout Root = new DumbHorizontalLayout(0f);
        internal int ServerId;

        public void Layout(PlayerSide side)
        {
            IceColumn.Layout(side);
            Root.Layout();

            // Corporation: root at y 0 with the ice stacked on top. Runner: ice at y 0 with the
            // root above it.
            float iceY = side == PlayerSide.Corporation ? Root.GetSize().y : 0;
            float rootY = side == PlayerSide.Corporation ? 0 : IceColumn.GetSize().y;
            float iceWidth = IceColumn.GetSize().x;
            float rootWidth = Root.GetSize().x;
            float width = System.Math.Max(iceWidth, rootWidth);
            float iceX = (width - iceWidth) * 0.5f;
            float rootX = (width - rootWidth) * 0.5f;
            IceColumn.LocalPosition = new Vector3(iceX, iceY, 0);
            Root.LocalPosition = new Vector3(rootX, rootY, 0);

            mSize = new Vector2(width, IceColumn.GetSize().y + Root.GetSize().y);
            Children.Add(IceColumn);
            Children.Add(Root);
        }
    }

    public class DumbHorizontalLayout : LayoutNode
    {
        public List<CardGroup> Cards = new List<CardGroup>();
        private float mPadding;

        public DumbHorizontalLayout(float padding)
        {
            mPadding = padding;
        }

        public void Layout()
        {
            float x = 0;
            foreach (CardGroup group in Cards)
            {
                group.Layout();
                group.LocalPosition = new Vector3(x, 0, 0);
                x += group.GetSize().x + mPadding;
            }

            // Removes the padding added after the last group, so the width counts padding only
            // between groups. An empty row has width 0.
            if (Cards.Any())
            {
                x -= mPadding;
            }

            float maxY = 0f;
            if (Cards.Any())
            {
                maxY = Cards.Max(cg => cg.GetSize().y);
            }

            // Height never drops below MinRemoteRootSize, so an empty root still takes up space in
            // the server.
            float y = System.Math.Max(maxY, DisplayState.MinRemoteRootSize);
            mSize = new Vector3(x, y, 0);
            Children.AddRange(Cards);
        }
    }
}
