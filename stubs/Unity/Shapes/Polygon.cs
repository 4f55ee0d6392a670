// Stand-in for the Shapes asset's Shapes.Polygon: keeps its points; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Shapes
{
    public class Polygon : MonoBehaviour
    {
        private readonly List<Vector2> mPoints = new List<Vector2>();

        public void SetPoints(IReadOnlyCollection<Vector2> points)
        {
            mPoints.Clear();
            mPoints.AddRange(points);
        }
    }
}
