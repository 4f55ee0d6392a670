/*
 * Base of a layout tree. Subclasses compute mSize and give each child a LocalPosition relative to
 * its parent. ArrangeInArea on the root then picks one scale that fits a rectangle and aligns the
 * root in it. It walks the tree so every descendant gets that Scale and a GlobalPosition equal to
 * its parent's plus its scaled local offset. The card helpers use ice dimensions only for ICE
 * installed by the corporation.
 */
using System.Collections.Generic;
using Netrunner.Client;
using Netrunner.Protocol;
using UnityEngine;

namespace LayoutNodes
{
    public class LayoutNode
    {
        public Vector3 LocalPosition;
        public Vector3 GlobalPosition;
        public float Scale = 1f;
        public List<LayoutNode> Children = new List<LayoutNode>();

        protected Vector3 mSize;

        public Vector3 GetSize()
        {
            return mSize;
        }

        public Rect GetRect()
        {
            // Placed rectangle: the global position with the size multiplied by the current scale.
            return new Rect(GlobalPosition.x, GlobalPosition.y, mSize.x * Scale, mSize.y * Scale);
        }

        public void ArrangeInArea(Rect area, DisplayState.VerticalAlignment verticalAlignment,
            DisplayState.HorizontalAlignment horizontalAlignment)
        {
            // Scale only shrinks, and the tighter axis ratio wins; content that already fits keeps
            // scale 1. For example, a 20 by 5 node in a 10 by 10 area gets scale 0.5 and covers 10
            // by 2.5.
            var scale = 1f;
            if (mSize.x > area.width)
            {
                scale = Mathf.Min(scale, area.width / mSize.x);
            }
            if (mSize.y > area.height)
            {
                scale = Mathf.Min(scale, area.height / mSize.y);
            }

            var width = mSize.x * scale;
            var height = mSize.y * scale;

            // Any horizontal alignment other than Center and Right keeps the area's xMin;
            // likewise, any vertical alignment other than Center and Top keeps yMin.
            var x = area.xMin;
            if (horizontalAlignment == DisplayState.HorizontalAlignment.Center)
            {
                x = area.center.x - width * 0.5f;
            }
            else if (horizontalAlignment == DisplayState.HorizontalAlignment.Right)
            {
                x = area.xMax - width;
            }

            var y = area.yMin;
            if (verticalAlignment == DisplayState.VerticalAlignment.Center)
            {
                y = area.center.y - height * 0.5f;
            }
            else if (verticalAlignment == DisplayState.VerticalAlignment.Top)
            {
                y = area.yMax - height;
            }

            Scale = scale;
            GlobalPosition = new Vector3(x, y, LocalPosition.z);
            PlaceChildren();
        }

        private void PlaceChildren()
        {
            foreach (var child in Children)
            {
                child.Scale = Scale;
                // Children take the parent's scale instead of multiplying it, so a whole tree
                // arranged from one root shares a single scale.
                child.GlobalPosition = GlobalPosition + child.LocalPosition * Scale;
                child.PlaceChildren();
            }
        }

        protected static bool IsInstalledIce(ClientCardInstance card)
        {
            return card.Info.Type == CardType.ICE && card.Zone == CardInstanceZoneType.CorpInstalled;
        }

        protected static float CardWidth(ClientCardInstance card)
        {
            return IsInstalledIce(card) ? DisplayState.IceWidth : DisplayState.StandardWidth;
        }

        protected static float CardHeight(ClientCardInstance card)
        {
            return IsInstalledIce(card) ? DisplayState.IceHeight : DisplayState.StandardHeight;
        }
    }
}
