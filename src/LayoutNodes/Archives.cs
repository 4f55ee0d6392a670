/*
 * Lays out the Archives central server. ArchivesDiscard fans its discard groups sideways, with
 * face-down groups first. Archives stacks an ice column, the root and that discard fan vertically,
 * centres each on the widest, and mirrors the stack order by player side. Each Layout call lays
 * out its children before reading their sizes, then records its own size and appends the children
 * to Children.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Netrunner.Protocol;
using UnityEngine;
namespace LayoutNodes
{
    public class ArchivesDiscard : LayoutNode
    {
        public List<CardGroup> DiscardPile = new List<CardGroup>();
        public void Layout(PlayerSide side)
        {
            float width = 1f;
            float height = 1f;
            if (DiscardPile.Count > 0)
            {
                float z = 0f;
                // Face-down groups are ordered before face-up ones. Where keeps the original pile
                // order inside each subset.
                IEnumerable<CardGroup> faceDown = DiscardPile.Where(cg => cg.Card.CardState == CardState.FaceDown);
                IEnumerable<CardGroup> faceUp = DiscardPile.Where(cg => cg.Card.CardState != CardState.FaceDown);
                IEnumerable<CardGroup> ordered = faceDown.Concat(faceUp);
                // x starts one splay step past the last slot and is decremented before each
                // placement. With three groups and splay s they land at 2s, s and 0, so the first
                // ordered group is furthest right.
                float x = DisplayState.DiscardSplay * ordered.Count();
                foreach (CardGroup group in ordered)
                {
                    x -= DisplayState.DiscardSplay;
                    group.Layout();
                    group.LocalPosition = new Vector3(x, 0, z);
                    // Each following group sits 0.003 lower in z than the previous one, so the
                    // groups never share a depth.
                    z -= 0.003f;
                    if (group.GetSize().y > height)
                    {
                        height = group.GetSize().y;
                    }
                }

                // Width treats each card as one unit wide: one unit for the last card plus a splay
                // step per extra card. An empty pile keeps the 1 by 1 default.
                width = DisplayState.DiscardSplay * (ordered.Count() - 1) + 1;
            }


            mSize = new Vector2(width, height);
            Children.AddRange(DiscardPile);
        }
    }

    public class Archives : LayoutNode
    {
        public int ServerId;
        public IceColumn IceColumn = new IceColumn();
        public ArchivesDiscard DiscardPile = new ArchivesDiscard();
        public CentralRoot Root = new CentralRoot();
        public PlaceholderNode PlaceholderLocation;

        public void Layout(PlayerSide side)
        {
            IceColumn.Layout(side);
            Root.Layout(side);
            DiscardPile.Layout(side);

            float rootWidth = Root.GetSize().x;
            float iceWidth = IceColumn.GetSize().x;
            float discardWidth = DiscardPile.GetSize().x;
            float allWidth = Mathf.Max(rootWidth, iceWidth, discardWidth);
            // Each part is centred within the widest part. For example, allWidth 3 and a root
            // width of 1 put the root at x 1.
            Root.LocalPosition.x = (allWidth - rootWidth) * 0.5f;
            IceColumn.LocalPosition.x = (allWidth - iceWidth) * 0.5f;
            DiscardPile.LocalPosition.x = (allWidth - discardWidth) * 0.5f;

            // For the Corporation the stack runs root, discard, ice upward from y 0. For the
            // Runner it runs ice, discard, root, so the discard always sits in the middle.
            float discardY = side == PlayerSide.Corporation ? Root.GetSize().y : IceColumn.GetSize().y;
            float iceY = side == PlayerSide.Corporation ? Root.GetSize().y + DiscardPile.GetSize().y : 0;
            float rootY = side == PlayerSide.Corporation ? 0 : IceColumn.GetSize().y + DiscardPile.GetSize().y;
            IceColumn.LocalPosition.y = iceY;
            Root.LocalPosition.y = rootY;
            DiscardPile.LocalPosition.y = discardY;

            mSize = new Vector2(allWidth, Root.GetSize().y + DiscardPile.GetSize().y + IceColumn.GetSize().y);

            // A new 1 by 1 placeholder is created on every layout, centred horizontally at the
            // discard row's y.
            PlaceholderLocation = new PlaceholderNode();
            PlaceholderLocation.LocalPosition.x = (GetSize().x - 1f) * 0.5f;
            PlaceholderLocation.LocalPosition.y = side == PlayerSide.Corporation ? Root.GetSize().y : IceColumn.GetSize().y;
            PlaceholderLocation.Layout(1f, 1f);

            Children.Add(IceColumn);
            Children.Add(Root);
            Children.Add(DiscardPile);
            Children.Add(PlaceholderLocation);
        }
    }
}
