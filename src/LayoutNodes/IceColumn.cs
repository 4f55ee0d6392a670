/*
 * Stacks its card groups into one column with padding between them. Each group is centred
 * horizontally on the widest one. The column's size is that width by the stacked height.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Protocol;
using UnityEngine;

namespace LayoutNodes
{
    public class IceColumn : LayoutNode
    {
        public List<CardGroup> Cards = new List<CardGroup>();

        public void Layout(PlayerSide side)
        {
            foreach (CardGroup group in Cards)
            {
                group.Layout();
            }

            float width = Cards.Select(cg => cg.GetSize().x).DefaultIfEmpty(0f).Max();

            // Innermost ice sits next to the server, so it is drawn nearest the root
            IEnumerable<CardGroup> ordered = side == PlayerSide.Corporation ? Cards : Enumerable.Reverse(Cards);
            float y = 0f;
            foreach (CardGroup group in ordered)
            {
                // Centring offset: in a column 3 wide, a group 2 wide sits at x 0.5.
                group.LocalPosition = new Vector3((width - group.GetSize().x) * 0.5f, y, 0f);
                y += group.GetSize().y + DisplayState.PaddingBetweenIce;
            }

            if (Cards.Any())
            {
                // Drops the padding added after the last group; an empty column stays 0 high.
                y -= DisplayState.PaddingBetweenIce;
            }

            mSize = new Vector3(width, y, 0f);
            Children.AddRange(Cards);
        }
    }
}
