/*
 * Fans a list of card groups along a direction. Each group sits mOffset times the direction
 * further on and one card thickness back in z. The groups are then shifted so the bounding box
 * starts at the origin.
 */
using System.Collections.Generic;
using System.Linq;
using Netrunner.Client;
using Netrunner.Protocol;
using UnityEngine;

namespace LayoutNodes
{
    public class LinearSplayLayout : LayoutNode
    {
        private float mOffset;
        private Vector2 mDirection;
        public List<CardGroup> Cards = new List<CardGroup>();

        public LinearSplayLayout(float offset, Vector2 direction)
        {
            mOffset = offset;
            mDirection = direction;
        }

        public void Layout()
        {
            float x = 0;
            float y = 0;
            float z = 0;

            float minX = 0f;
            float maxX = 0f;
            float maxY = 0f;
            float minY = 0f;

            foreach (CardGroup group in Cards)
            {
                group.Layout();
                group.LocalPosition = new Vector3(x, y, z);
                minX = Mathf.Min(minX, x);
                maxX = Mathf.Max(maxX, x + group.GetSize().x);
                maxY = Mathf.Max(maxY, y + group.GetSize().y);
                minY = Mathf.Min(minY, y);
                // The direction is not normalised, so its length scales each step along with
                // mOffset.
                x += mOffset * mDirection.x;
                y += mOffset * mDirection.y;
                z -= DisplayState.CardThickness;
            }

            // An offset of 0.2 along (-1, 0) with three 1-wide cards gives x 0, -0.2 and -0.4.
            // minX is -0.4, so the cards shift to 0.4, 0.2 and 0, and the width is 1.4.
            foreach (CardGroup group in Cards)
            {
                group.LocalPosition.x -= minX;
                group.LocalPosition.y -= minY;
            }

            mSize = new Vector3(maxX - minX, maxY - minY, 0);
            Children.AddRange(Cards);
        }
    }
}
