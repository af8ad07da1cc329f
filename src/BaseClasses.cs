/*
 * Points in image pixels carry an actual-or-estimated flag, and a helper measures the distance
 * between two such points.
 */
using System;
using System.Drawing;
using Corvus.Core.Constants;

namespace BaseClasses
{
    // a point in image pixels, with whether it was actually seen or estimated
    public class FPOINT
    {
        public double X;
        public double Y;
        /// <summary>
        /// New points count as Active until a caller marks them Estimated, and Copy keeps the flag.
        /// </summary>
        public AXIS.AOE AorE = AXIS.AOE.Active;

        public FPOINT(double pX, double pY)
        {
            X = pX;
            Y = pY;
        }

        public FPOINT(PointF pPoint)
        {
            X = pPoint.X;
            Y = pPoint.Y;
        }

        public FPOINT Copy()
        {
            FPOINT lCopy = new FPOINT(X, Y);
            lCopy.AorE = AorE;
            return lCopy;
        }
    }

    public class SMGeoFunctions
    {
        public double PtPtDist(FPOINT pPoint1, FPOINT pPoint2)
        {
            // Straight-line distance: (0,0) to (3,4) gives 5.
            return Math.Sqrt(Math.Pow(pPoint1.X - pPoint2.X, 2) + Math.Pow(pPoint1.Y - pPoint2.Y, 2));
        }
    }
}
