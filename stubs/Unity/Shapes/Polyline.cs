// Stand-in for the Shapes asset's Shapes.Polyline: keeps its points; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Shapes
{
    public class Polyline : MonoBehaviour
    {
        private readonly List<Vector3> mPoints = new List<Vector3>();

        public void SetPoints(IReadOnlyCollection<Vector2> points)
        {
            mPoints.Clear();
            foreach (Vector2 point in points)
            {
                mPoints.Add(point);
            }
        }
    }
}
