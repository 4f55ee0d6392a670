/*
 * Lays out its card groups in a single row, left to right with padding between them, and takes the
 * row width and the tallest group's height as its size.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Protocol;
using UnityEngine;

namespace LayoutNodes
{
    public class CentralRoot : LayoutNode
    {
        public List<CardGroup> Cards = new List<CardGroup>();

        public void Layout(PlayerSide side)
        {
            float x = 0f;
            foreach (CardGroup group in Cards)
            {
                group.Layout();
                group.LocalPosition = new Vector3(x, 0f, 0f);
                x += group.GetSize().x + DisplayState.DefaultZonePadding;
            }

            if (Cards.Any())
            {
                // Removes the padding added after the last group; skipped when empty, so an empty
                // row is 0 wide.
                x -= DisplayState.DefaultZonePadding;
            }

            float height = Cards.Select(cg => cg.GetSize().y).DefaultIfEmpty(0f).Max();
            if (side == PlayerSide.Corporation)
            {
                foreach (CardGroup group in Cards)
                {
                    // Shorter groups are offset so their far edges meet at the row height: with
                    // heights 2 and 3, the shorter group gets y = 1.
                    group.LocalPosition.y = height - group.GetSize().y;
                }
            }

            mSize = new Vector3(x, height, 0f);
            Children.AddRange(Cards);
        }
    }
}
