/*
 * Lays out R&D as a root and an ice column separated by a one-unit gap. A 1 by 1 placeholder is
 * centred horizontally in that gap. The root is at the bottom for the Corporation and on top for
 * the Runner.
 */
using Netrunner.Protocol;
using UnityEngine;
namespace LayoutNodes
{
    public class RnD : LayoutNode
    {
        public IceColumn IceColumn = new IceColumn();
        public CentralRoot Root = new CentralRoot();
        public PlaceholderNode PlaceholderLocation;

        public int ServerId;

        public void Layout(PlayerSide side)
        {
            IceColumn.Layout(side);
            Root.Layout(side);

            float rootWidth = Root.GetSize().x;
            float iceWidth = IceColumn.GetSize().x;
            // Width is at least 1, so the 1-wide placeholder always fits.
            float allWidth = Mathf.Max(rootWidth, iceWidth, 1f);
            Root.LocalPosition.x = (allWidth - rootWidth) * 0.5f;
            IceColumn.LocalPosition.x = (allWidth - iceWidth) * 0.5f;

            if (side == PlayerSide.Corporation)
            {
                Root.LocalPosition.y = 0;
                // The extra 1 is the gap reserved for the placeholder, and it is also counted in
                // the total height below.
                IceColumn.LocalPosition.y = Root.GetSize().y + 1;
            }
            else
            {
                IceColumn.LocalPosition.y = 0;
                Root.LocalPosition.y = IceColumn.GetSize().y + 1;
            }

            mSize = new Vector2(allWidth, 1f + IceColumn.GetSize().y + Root.GetSize().y);

            PlaceholderLocation = new PlaceholderNode();
            PlaceholderLocation.LocalPosition.x = (GetSize().x - 1f) * 0.5f;
            // The placeholder starts exactly where the lower part ends, so it fills the gap.
            PlaceholderLocation.LocalPosition.y = side == PlayerSide.Corporation ? Root.GetSize().y : IceColumn.GetSize().y;
            PlaceholderLocation.Layout(1f, 1f);

            Children.Add(IceColumn);
            Children.Add(Root);
            Children.Add(PlaceholderLocation);
        }
    }
}
