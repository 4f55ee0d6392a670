/*
 * Builds the card-level layout. A CardGroup places its host card and any attached cards in one row
 * as CardPlacement children, while PlaceholderNode only records the size it is given.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Client;
using Netrunner.Protocol;
using UnityEngine;
namespace LayoutNodes
{
    public class CardGroup : LayoutNode
    {
        public ClientCardInstance Card;
        public List<ClientCardInstance> AttachedCards = new List<ClientCardInstance>();
        public List<CardPlacement> Placements = new List<CardPlacement>();

        public void Layout()
        {
            // Both lists are cleared first, so a repeated layout rebuilds the placements instead
            // of appending to the old ones.
            Placements.Clear();
            Children.Clear();
            // Width is the sum of every card's width and height is that of the tallest card, with
            // the host included in both.
            List<float> widths = AttachedCards.Append(Card).Select(cci => CardWidth(cci)).ToList();
            List<float> heights = AttachedCards.Append(Card).Select(cci => CardHeight(cci)).ToList();
            float width = widths.Sum();
            float height = heights.Max();
            mSize = new Vector2(width, height);

            Placements.Add(new CardPlacement { Card = Card, LocalPosition = Vector3.zero });
            Vector3 offset = Vector3.zero;
            float lastWidth = CardWidth(Card);
            // Each attached card starts where the previous card ends. Host width 1 and attached
            // widths 1.4 and 1 give x 0, 1 and 2.4.
            foreach (ClientCardInstance cci in AttachedCards)
            {
                offset.x += lastWidth;
                Placements.Add(new CardPlacement { Card = cci, LocalPosition = offset });
                lastWidth = CardWidth(cci);
            }

            Children.AddRange(Placements);
        }
    }

    public class CardPlacement : LayoutNode
    {
        public ClientCardInstance Card;
    }

    public class PlaceholderNode : LayoutNode
    {
        public void Layout(float width, float height)
        {
            mSize = new Vector2(width, height);
        }
    }
}
