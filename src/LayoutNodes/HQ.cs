/*
 * Lays out HQ as a vertical stack of ice column, identity card group and root, each centred on the
 * widest part. The Corporation side puts the root at the bottom and the ice on top, the Runner
 * side the reverse, and the identity always sits in the middle.
 */
using Netrunner.Protocol;
using UnityEngine;
namespace LayoutNodes
{
    public class HQ : LayoutNode
    {
        public IceColumn IceColumn = new IceColumn();
        public CentralRoot Root = new CentralRoot();

        public int ServerId;
        public CardGroup Identity;

        public void Layout(PlayerSide side)
        {
            IceColumn.Layout(side);
            Root.Layout(side);
            // Identity is dereferenced here, so it must be set before Layout is called. All three
            // parts are laid out first because their sizes drive the positions below.
            Identity.Layout();

            float rootWidth = Root.GetSize().x;
            float iceWidth = IceColumn.GetSize().x;
            float identityWidth = Identity.GetSize().x;
            float allWidth = Mathf.Max(rootWidth, iceWidth, identityWidth);
            Root.LocalPosition.x = (allWidth - rootWidth) * 0.5f;
            IceColumn.LocalPosition.x = (allWidth - iceWidth) * 0.5f;
            Identity.LocalPosition.x = (allWidth - identityWidth) * 0.5f;

            if (side == PlayerSide.Corporation)
            {
                Root.LocalPosition.y = 0;
                Identity.LocalPosition.y = Root.GetSize().y;
                IceColumn.LocalPosition.y = Root.GetSize().y + Identity.GetSize().y;
            }
            else
            {
                IceColumn.LocalPosition.y = 0;
                Identity.LocalPosition.y = IceColumn.GetSize().y;
                Root.LocalPosition.y = IceColumn.GetSize().y + Identity.GetSize().y;
            }

            mSize = new Vector2(allWidth, Identity.GetSize().y + IceColumn.GetSize().y + Root.GetSize().y);
            Children.Add(IceColumn);
            Children.Add(Identity);
            Children.Add(Root);
        }
    }
}
