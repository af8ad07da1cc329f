/*
 * Models a camera view of a vertical target with known marker spacings and converts image
 * positions into heights and distances in target units. Callers first fill the public fields with
 * the image-space marker points, image bounds, target spacings and sensor size, then call
 * SolveScene. SolveScene fixes the sensor orientation, builds a padded source rectangle and
 * searches for the perspective value whose warp best preserves the known spacing ratios. The
 * private sourceRect and cPerspective it leaves behind drive PerspectiveWarp and FlattenedWarp, so
 * GetHeight and GetDistanceStandardCamera depend on SolveScene having run. GetHeightByRule instead
 * scales a vertical pixel offset by a pole length and a registry-stored inclination, with no warp.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using BaseClasses;
using Corvus.Core.Constants;


namespace DrataTix
{
    public class CamScene
    {
        /// <summary>
        /// These are target spacings in target units. TargetUpper, TargetMiddle and TargetLower
        /// stack them upward from cTargetHeight.
        /// </summary>
        public double cTargetDistMiddleToUpper = 0.0;
        public double cTargetDistMiddleToLower = 0.0;
        /// <summary>
        /// The aux spacings start at -1, and SolveScene adds an aux point only when its spacing is
        /// positive, so aux points stay out of the fit until a caller sets them.
        /// </summary>
        public double cTargetDistAuxToUpper = -1;
        public double cTargetDistAux2ToUpper = -1;
        public double cTargetHeight = 0.0;
        /// <summary>
        /// These are image-space marker positions. SolveScene uses only those whose AorE is Active,
        /// while GetHeight and GetDistanceStandardCamera use upper and lower without that check.
        /// </summary>
        public FPOINT cCalibrationUpperBC;
        public FPOINT cCalibrationAuxBC;
        public FPOINT cCalibrationAux2BC;
        public FPOINT cCalibrationMiddleBC;
        public FPOINT cCalibrationLowerBC;
        /// <summary>
        /// These are opposite corners of the image area. SolveScene turns them into sourceRect,
        /// padded by 10 on every side.
        /// </summary>
        public FPOINT cImageOriginBC;
        public FPOINT cImageExtentsBC;
        public double cImage_Width;
        public double cImage_Height;
        /// <summary>
        /// This is the sensor size in millimetres. SetCCDorientation may swap width and height to
        /// match the image orientation.
        /// </summary>
        public double cCCDwidthMM;
        public double cCCDheightMM;
        public double cFocalLengthMM;
        
        /// <summary>
        /// SolveScene writes both values and the warp methods read them, so they carry state
        /// between calls. sourceRect stays empty and cPerspective stays zero until SolveScene gets
        /// past the NoCVT check.
        /// </summary>
        private RectangleF sourceRect = new RectangleF();
        private double cPerspective = 0.0;


        /// <summary>
        /// Because this is static, one provider instance is shared by every CamScene.
        /// </summary>
        public static PoleInfoProvider gPoleInfoProvider = new PoleInfoProvider();

        private SMGeoFunctions cGeoFunctions = new SMGeoFunctions();
       
        /// <summary>
        /// Puts the larger sensor dimension along the longer image side. For example, a 23.5 x 15.6
        /// sensor with a 3000 x 4000 image becomes width 15.6 and height 23.5. A square image also
        /// takes the swapped branch.
        /// </summary>
        public void SetCCDorientation()
        {
            var ccdWidthMM = Math.Max(cCCDwidthMM, cCCDheightMM);
            var ccdHeightMM = Math.Min(cCCDwidthMM, cCCDheightMM);
            if (cImage_Width > cImage_Height)
            {
                cCCDwidthMM = ccdWidthMM;
                cCCDheightMM = ccdHeightMM;
            }
            else
            {
                cCCDwidthMM = ccdHeightMM;
                cCCDheightMM = ccdWidthMM;
            }
        }

        /// <summary>
        /// All target positions lie on the line X = 0, stacked upward from cTargetHeight. For
        /// example, height 5, middle-to-lower 2 and middle-to-upper 3 give lower 5, middle 7 and
        /// upper 10.
        /// </summary>
        public FPOINT TargetUpper
        {
            get { return new FPOINT(0, cTargetHeight + cTargetDistMiddleToLower + cTargetDistMiddleToUpper); }
        }

        public FPOINT TargetMiddle
        {
            get { return new FPOINT(0, cTargetHeight + cTargetDistMiddleToLower); }
        }

        public FPOINT TargetLower
        {
            get { return new FPOINT(0, cTargetHeight); }
        }

        /// <summary>
        /// Aux is measured down from the upper marker: with upper at 10 and cTargetDistAuxToUpper
        /// 1, aux sits at 9.
        /// </summary>
        public FPOINT TargetAux
        {
            get
            {
                return new FPOINT(0,
                    cTargetHeight + cTargetDistMiddleToLower + cTargetDistMiddleToUpper - cTargetDistAuxToUpper);
            }
        }

        public FPOINT TargetAux2
        {
            get
            {
                return new FPOINT(0,
                    cTargetHeight + cTargetDistMiddleToLower + cTargetDistMiddleToUpper - cTargetDistAux2ToUpper);
            }
        }

        /// <summary>
        /// Exact equality of all three values to 1 is the only case that makes SolveScene return
        /// right after fixing the sensor orientation.
        /// </summary>
        public bool NoCVT
        {
            get
            {
                return (cTargetHeight == 1 && cTargetDistMiddleToLower == 1 && cTargetDistMiddleToUpper == 1);
            }
        }

        public void SolveScene()
        {
            SetCCDorientation();
            if (NoCVT)
                return;

            var minPoint = new PointF((float) cImageOriginBC.X, (float) cImageOriginBC.Y);
            var maxPoint = new PointF((float) cImageExtentsBC.X, (float) cImageExtentsBC.Y);
            
            // The padding grows the rectangle by 10 on every side. For example, origin (0,0) and
            // extents (100,200) give X = -10, Y = -10, width 120 and height 220.
            sourceRect = new RectangleF(minPoint, new SizeF(maxPoint.X-minPoint.X,maxPoint.Y-minPoint.Y));
            sourceRect.X -= 10;
            sourceRect.Y -= 10;
            sourceRect.Width += 20;
            sourceRect.Height += 20;

            // minPerspective stays 0 if the loop never runs, which happens when fewer than three
            // points are active. In that case cPerspective ends at 0.
            var minDelta = 999999.0;
            var minPerspective = 0.0;

            var points = new List<SolverItem>();

            if (cCalibrationUpperBC.AorE ==AXIS.AOE.Active)
                points.Add(new SolverItem(cCalibrationUpperBC, TargetUpper));

            if (cCalibrationMiddleBC.AorE == AXIS.AOE.Active)
                points.Add(new SolverItem(cCalibrationMiddleBC, TargetMiddle));

            if (cCalibrationLowerBC.AorE == AXIS.AOE.Active)
                points.Add(new SolverItem(cCalibrationLowerBC, TargetLower));

            if (cCalibrationAuxBC.AorE == AXIS.AOE.Active && cTargetDistAuxToUpper > 0)
                points.Add(new SolverItem(cCalibrationAuxBC, TargetAux));

            if (cCalibrationAux2BC.AorE == AXIS.AOE.Active && cTargetDistAux2ToUpper > 0)
                points.Add(new SolverItem(cCalibrationAux2BC, TargetAux2));
            

            // This is a brute-force search over perspective values from -0.75 to 0.75 in steps of
            // 0.005, about 300 candidates, each needing a full warp of the active points.
            for (var j = -0.75; j <= 0.75 && points.Count >= 3; j += 0.005)
            {
                // The image points are rebuilt in the same order as points, and the scoring below
                // indexes outPoints with the same index as points.
                var inPoints = new List<PointF>();
                foreach (var solverItem in points)
                {
                    inPoints.Add(new PointF((float) solverItem.cCallibrationPoint.X, (float) solverItem.cCallibrationPoint.Y));
                }
                
                // PerspectiveWarp reads cPerspective, so the candidate must be stored in the field
                // before warping.
                cPerspective = j;
                var outPoints = PerspectiveWarp(inPoints.ToArray());

                //since the artifacts are tied to Pole lengths (known) we can minimize the deviation of those lengths
                double delta = 0.0;
                // For every ordered triple whose target heights strictly descend from t to x to y,
                // target spacing ratios are compared with the same ratios after warping. Ratios
                // are used because target units and pixels differ in scale. For example, targets
                // at 10, 7 and 5 give 5/3 and 5/2; warped ratios of 1.6 and 2.6 would add 0.0667 +
                // 0.1 to delta.
                for (var t = 0; t < points.Count; t++)
                {
                    for (var x = 0; x < points.Count; x++)
                    {
                        for (var y = 0; y < points.Count; y++)
                        {
                            if (t != x && t != y && x != y
                                && points[t].cTargetPoint.Y > points[x].cTargetPoint.Y
                                && points[x].cTargetPoint.Y > points[y].cTargetPoint.Y
                                && points[t].cTargetPoint.Y > points[y].cTargetPoint.Y)
                            {
                                var distTtoX = Distance(points[t].cTargetPoint, points[x].cTargetPoint);
                                var distXtoY = Distance(points[x].cTargetPoint, points[y].cTargetPoint);
                                var distTtoY = Distance(points[t].cTargetPoint, points[y].cTargetPoint);


                                var warpedTtoX = Distance(outPoints[t], outPoints[x]);
                                var warpedXtoY = Distance(outPoints[x], outPoints[y]);
                                var warpedTtoY = Distance(outPoints[t], outPoints[y]);
                                delta += Math.Abs(distTtoY / distTtoX - warpedTtoY / warpedTtoX);
                                delta += Math.Abs(distTtoY / distXtoY - warpedTtoY / warpedXtoY);
                            }
                        }
                    }
                }

                // Strict less-than keeps the earliest, most negative candidate when deltas tie.
                if (delta < minDelta)
                {
                    minDelta = delta;
                    minPerspective = j;
                }
            }
            // Leaves the best candidate in cPerspective for later GetHeight and distance calls.
            cPerspective = minPerspective;
        }

        private double Distance(PointF p1, PointF p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }
        private double Distance(FPOINT p1, FPOINT p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        

        /// <summary>
        /// Maps sourceRect onto a destination quadrilateral shaped by cPerspective and returns the
        /// warped path points. While cUseFlattening keeps its default of true, every call goes to
        /// FlattenedWarp instead. pPointsToWarp needs at least one element, since the first point
        /// type is written unconditionally.
        /// </summary>
        public List<PointF> PerspectiveWarp(PointF[] pPointsToWarp)
        {
            if (cUseFlattening == true)
            {
                return FlattenedWarp(pPointsToWarp);
            }

            List<PointF> outPoints = new List<PointF>();
            
            // Type 0 starts the path and type 1 joins each later point with a line, making one
            // open polyline through all the points.
            var pointTypes = new byte[pPointsToWarp.Length]; //all corners are at points
            pointTypes[0] = 0;
            for (var j = 1; j < pPointsToWarp.Length; j++)
                pointTypes[j] = 1;

            var gp = new GraphicsPath(pPointsToWarp, pointTypes);
           
            // Warp takes the destination corners in the order upper-left, upper-right, lower-left,
            // lower-right, matching the corners of sourceRect.
            var dst = new PointF[4];
            dst[0] = new PointF(sourceRect.X, sourceRect.Y);
            dst[1] = new PointF(sourceRect.X + sourceRect.Width, sourceRect.Y);
            dst[2] = new PointF(sourceRect.X, sourceRect.Y + sourceRect.Height);
            dst[3] = new PointF(sourceRect.X + sourceRect.Width, sourceRect.Y + sourceRect.Height);


            // A positive value pulls the bottom corners inward and upward, and a negative value
            // pulls the top corners inward and downward. For example, width 120, height 220 and
            // cPerspective 0.1 move dst[2] right by about 5.6 and up by 22.
            if (cPerspective > 0)
            {
                dst[2].X += sourceRect.Width*(float) Math.Abs(cPerspectiveHorizontal);
                dst[2].Y -= sourceRect.Height*(float) Math.Abs(cPerspective);

                
                dst[3].X -= sourceRect.Width*(float) Math.Abs(cPerspectiveHorizontal);
                dst[3].Y -= sourceRect.Height *(float) Math.Abs(cPerspective);
            }
            else if (cPerspective < 0)
            {
                dst[0].X += sourceRect.Width *(float) Math.Abs(cPerspectiveHorizontal);
                dst[0].Y += sourceRect.Height *(float) Math.Abs(cPerspective);

                dst[1].X -= sourceRect.Width *(float) Math.Abs(cPerspectiveHorizontal);
                dst[1].Y += sourceRect.Height *(float) Math.Abs(cPerspective);
            }

            // The last argument is the flatness tolerance for the warp.
            gp.Warp(dst, sourceRect, null, WarpMode.Perspective, 0.25f);
            
            foreach (var point in gp.PathPoints)
            {
                outPoints.Add(point);
            }
            // PathPoints is copied out before Dispose releases the path.
            gp.Dispose();
            
            return outPoints;
        }

        /// <summary>
        /// The horizontal corner shift is cPerspective divided by 2.125, keeping its sign. The
        /// callers use only its absolute value.
        /// </summary>
        private double cPerspectiveHorizontal
        {
            get
            {

                return cPerspective/2.125;
            }
        }


        /// <summary>
        /// This is public and true by default, so PerspectiveWarp routes to FlattenedWarp unless a
        /// caller sets it to false.
        /// </summary>
        public bool cUseFlattening = true;

        /// <summary>
        /// Differs from the unflattened branch of PerspectiveWarp in two ways. The path is
        /// flattened first. Each sign case also pushes the opposite pair of corners outward by the
        /// same horizontal amount it pulls the other pair inward.
        /// </summary>
        public List<PointF> FlattenedWarp(PointF[] pPointsToWarp)
        {
            var flatness = 0.25f; // specifies a value that determines the maximum error between the path and its flattened approximation. 
            var flatMatrix = new Matrix();

            List<PointF> outPoints = new List<PointF>();

            var pointTypes = new byte[pPointsToWarp.Length]; //all corners are at points
            pointTypes[0] = 0;
            for (var j = 1; j < pPointsToWarp.Length; j++)
                pointTypes[j] = 1;

            var gp = new GraphicsPath(pPointsToWarp, pointTypes);
            // Flattening with an identity matrix turns curves into line segments without moving
            // any points.
            gp.Flatten(flatMatrix, flatness);
            

            var dst = new PointF[4];
            dst[0] = new PointF(sourceRect.X, sourceRect.Y);
            dst[1] = new PointF(sourceRect.X + sourceRect.Width, sourceRect.Y);
            dst[2] = new PointF(sourceRect.X, sourceRect.Y + sourceRect.Height);
            dst[3] = new PointF(sourceRect.X + sourceRect.Width, sourceRect.Y + sourceRect.Height);

            if (cPerspective > 0)
            {
                dst[2].X += sourceRect.Width * (float)Math.Abs(cPerspectiveHorizontal);
                dst[2].Y -= sourceRect.Height * (float)Math.Abs(cPerspective);

                dst[3].X -= sourceRect.Width * (float)Math.Abs(cPerspectiveHorizontal);
                dst[3].Y -= sourceRect.Height * (float)Math.Abs(cPerspective);
                
                dst[0].X -= sourceRect.Width * (float)Math.Abs(cPerspectiveHorizontal);

                dst[1].X += sourceRect.Width * (float)Math.Abs(cPerspectiveHorizontal);

            }
            else if (cPerspective < 0)
            {
                dst[0].X += sourceRect.Width * (float)Math.Abs(cPerspectiveHorizontal);
                dst[0].Y += sourceRect.Height * (float)Math.Abs(cPerspective);

                dst[1].X -= sourceRect.Width * (float)Math.Abs(cPerspectiveHorizontal);
                dst[1].Y += sourceRect.Height * (float)Math.Abs(cPerspective);

                dst[2].X -= sourceRect.Width * (float)Math.Abs(cPerspectiveHorizontal);

                dst[3].X += sourceRect.Width * (float)Math.Abs(cPerspectiveHorizontal);

            }

            // No flatness argument is passed here, so Warp uses its default tolerance.
            gp.Warp(dst, sourceRect, null, WarpMode.Perspective);

            foreach (var point in gp.PathPoints)
            {
                outPoints.Add(point);
            }
            gp.Dispose();
            // Both the path and the matrix hold GDI+ resources and are released here.
            flatMatrix.Dispose();

            return outPoints;
        }

        /// <summary>
        /// Returns the height of pPointToMeasureBC in target units. The scale is target
        /// upper-to-lower units over warped upper-to-lower pixels, applied to the warped
        /// lower-to-point distance. For example, spacings 3 and 2 give 5 units; warped distances of
        /// 200 and 40 pixels give a distance of 1, so a point above lower with cTargetHeight 5
        /// returns 6.
        /// </summary>
        public double GetHeight(FPOINT pPointToMeasureBC)
        {
            var points = new PointF[4];
            points[0] = new PointF((float) cCalibrationUpperBC.X, (float) cCalibrationUpperBC.Y);
            points[1] = new PointF((float) cCalibrationMiddleBC.X, (float) cCalibrationMiddleBC.Y);
            points[2] = new PointF((float) cCalibrationLowerBC.X, (float) cCalibrationLowerBC.Y);
            points[3] = new PointF((float) pPointToMeasureBC.X, (float) pPointToMeasureBC.Y);

            var warped = PerspectiveWarp(points);
            // If the warp returns fewer than four points, this returns 0 instead of indexing past
            // the end.
            if (warped.Count < 4)
                return 0;

            var pixelsVertical = DistanceBetweenPoints(warped[0], warped[2]);
            var pixelsVertical2 = DistanceBetweenPoints(warped[2], warped[3]);
            var unitsVertical = cTargetDistMiddleToUpper + cTargetDistMiddleToLower;
            var distance = unitsVertical/pixelsVertical*pixelsVertical2;
            // Image Y grows downward, so a Y larger than the lower marker's means the point lies
            // below it and the distance is subtracted.
            if (pPointToMeasureBC.Y > cCalibrationLowerBC.Y)
                return cTargetHeight - distance;
            return cTargetHeight + distance;
        }


        /// <summary>
        /// Reads a per-user inclination in degrees from the registry, creating the key with value 0
        /// when it is missing. A value that cannot be converted falls back to 0, and the key is
        /// closed before returning.
        /// </summary>
        private double NoCVTinclinationDegrees
        {
            get
            {
                var inclination = 0.0;
                var registryPath = @"Software\Prometheus\NoCVT";
                var inclinationname = "NoCVTinclinationDegrees";
                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryPath);
                if (key == null)
                {
                    key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(registryPath);
                    key.SetValue(inclinationname, 0);
                }


                try
                {
                    inclination = Convert.ToDouble(key.GetValue(inclinationname, inclination));
                    
                }
                catch
                {
                    inclination = 0.0;
                }
                key.Close();
                return inclination;
            }
        }

        /// <summary>
        /// Uses only Y coordinates and no warp. The inclination cosine multiplies the view distance
        /// and then divides the result, so it cancels out. The result is pPoleLengthInInches times
        /// |point Y - lower Y| over |upper Y - lower Y|. For example, pole 420 and markers 300
        /// pixels apart give 210 for a point 150 pixels above lower, and -210 below.
        /// </summary>
        public double GetHeightByRule(FPOINT pPointToMeasureBC, double pPoleLengthInInches)
        {
            var fupper = cCalibrationUpperBC;
            var flower = cCalibrationLowerBC;
            var fpoint = pPointToMeasureBC;

            var theInclinationDegrees = NoCVTinclinationDegrees;
            var inclinationCosine = Math.Cos(Math.PI*theInclinationDegrees/180.0);
            //map the extremes
            var calibDistanceBCpixels = Math.Abs(fupper.Y - flower.Y);


            //find the intercept of the plane and the new line
            var viewDistanceBCpixels = Math.Abs(fpoint.Y - flower.Y)*inclinationCosine;

            var unknownLength = pPoleLengthInInches*viewDistanceBCpixels/calibDistanceBCpixels/inclinationCosine;

            if (fpoint.Y > flower.Y)
                return -unknownLength;

            return unknownLength;
        }

        /// <summary>
        /// Uses GetHeight's scale of target upper-to-lower units over warped upper-to-lower pixels,
        /// multiplied by the warped distance between the two points, so the result is never
        /// negative.
        /// </summary>
        public double GetDistanceStandardCamera(FPOINT pPoint1BC, FPOINT pPoint2BC)
        {
            var points = new PointF[4];
            points[0] = new PointF((float) cCalibrationUpperBC.X, (float) cCalibrationUpperBC.Y);
            points[1] = new PointF((float) pPoint1BC.X, (float) pPoint1BC.Y);
            points[2] = new PointF((float) cCalibrationLowerBC.X, (float) cCalibrationLowerBC.Y);
            points[3] = new PointF((float) pPoint2BC.X, (float) pPoint2BC.Y);

            var warped = PerspectiveWarp(points);
            if (warped.Count < 4)
                return 0;

            var pixelsVertical = DistanceBetweenPoints(warped[0], warped[2]);
            var pixelsVertical2 = DistanceBetweenPoints(warped[1], warped[3]);
            var unitsVertical = cTargetDistMiddleToUpper + cTargetDistMiddleToLower;
            return unitsVertical/pixelsVertical*pixelsVertical2;
        }

        private double DistanceBetweenPoints(PointF p1, PointF p2)
        {
            return Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }


        /// <summary>
        /// This is virtual so a subclass can replace the fixed 420 that this base returns.
        /// </summary>
        public class PoleInfoProvider
        {
            public virtual double PoleLengthAGL()
            {
                return 420;
            }
        }

        /// <summary>
        /// Pairs an image calibration point with its target position for SolveScene. Both are
        /// stored through FPOINT.Copy().
        /// </summary>
        public class SolverItem
        {
            public FPOINT cCallibrationPoint;
            public FPOINT cTargetPoint;
            public SolverItem(FPOINT pCallibrationPoint, FPOINT pTargetPoint)
            {
                cCallibrationPoint = pCallibrationPoint.Copy();
                cTargetPoint = pTargetPoint.Copy();
            }
        }
    }
}
