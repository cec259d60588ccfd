/*
 * Finds the closed regions enclosed by a set of curves, working in the world XY plane. Every curve
 * is split where it meets the others. Each piece is then stored twice, once per direction, along
 * with a twin link, an index for the point it starts from and a plane aligned to its start
 * direction. Dead-end pieces are marked. Each directed segment is then linked to the next outgoing
 * segment at its end, the one with the smallest turning angle. Following those links traces loops.
 * Chains that stop, and the loop with the most segments, are dropped, and each remaining loop is
 * joined into one output curve.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Parameters;

using Heteroptera.Properties;

namespace Heteroptera
{
    public class GeometryRegion : GH_Component
    {
        public GeometryRegion() : base("Geometric Region", "GeoRegion", "Create Regions from a list of curves", Resources.HeteroTitle, Resources.GeoSub) { }
        public override GH_Exposure Exposure => HExposure.EXP_ForStuff;
        protected override System.Drawing.Bitmap Icon => Resources.geo_region;
        public override Guid ComponentGuid => new Guid("{16362dda-b3cb-4e17-aab5-9ed839601ba4}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Curves", "C", "Curve to get regions from", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_CurveParam("Regions", "R", "Regions calculated from input curves", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess da)
        {
            List<Curve> curves = new List<Curve>();
            da.GetDataList(0, curves);

            Plane basePlane = Plane.WorldXY;


            //Planarize and prepare
            List<Curve> preCurves = new List<Curve>();
            // Collect the parameters on curve i where it meets every other curve, then split it
            // there. Only ParameterA is kept, so each cut is a parameter on the curve being split.
            for (int i = 0; i <= curves.Count - 1; i++)
            {
                List<double> events = new List<double>();
                for (int j = 0; j <= curves.Count - 1; j++)
                    if (i != j)
                    {
                        var intersections = Intersection.CurveCurve(curves[i], curves[j], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                        foreach (var @event in intersections)
                            events.Add(@event.ParameterA);
                    }

                Curve[] pieces = curves[i].Split(events);
                preCurves.AddRange(pieces);
            }




            // Parallel lists indexed by directed-segment index: the segment, its reverse twin, its
            // successor in a loop (-1 until found), its start point, its region (-1 until walked),
            // its start plane and its dead-end flag.
            List<Point3d> intersectionPoints = new List<Point3d>();
            List<Curve> directedSegments = new List<Curve>();
            List<int> segmentIndices = new List<int>();
            List<int> successorIndices = new List<int>();
            List<int> twinIndices = new List<int>();
            List<int> startPointIndices = new List<int>();
            // Region indices to leave out of the output: open chains and, later, the largest loop.
            List<int> regions = new List<int>();
            List<int> segmentRegions = new List<int>();
            List<Plane> innerPlanes = new List<Plane>();
            List<bool> isBranch = new List<bool>();
        

            // curveTree groups directed segments by region index; iPointTree groups directed
            // segment indices by the index of the point they start from.
            DataTree<Curve> curveTree = new DataTree<Curve>();
            DataTree<int> iPointTree = new DataTree<int>();

            // Each piece makes two directed segments. The i = 0 pass reads the piece's start, then
            // Reverse flips the piece so the i = 2 pass reads the other end.
            foreach (var preCurve in preCurves)
                for (int i = 0; i <= 2; i += 2)
                {
                    directedSegments.Add(preCurve);
                    segmentIndices.Add(segmentIndices.Count);
                    // Twin link by arithmetic: if the first segment gets index n, the first pass
                    // sees Count = n + 1 and stores n + 1, and the second sees Count = n + 2 and
                    // stores n + 2 - 2 = n. So segments 0 and 1 point at each other.
                    twinIndices.Add(segmentIndices.Count - i);
                    successorIndices.Add(-1);
                    segmentRegions.Add(-1);
                    isBranch.Add(false);

                    int oldIndex = -1;
                    // A start point within model tolerance of an existing point reuses that
                    // point's index, so segments meeting at a junction share one branch in
                    // iPointTree. The search is linear over all points found so far.
                    for (int j = 0; j <= intersectionPoints.Count - 1; j++)
                        if (intersectionPoints[j].DistanceTo(preCurve.PointAtStart) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                        {
                            oldIndex = j;
                            break;
                        }
                    if (oldIndex > -1)
                    {
                        startPointIndices.Add(oldIndex);
                        iPointTree.Add(segmentIndices.Last(), new GH_Path(oldIndex));
                    }
                    else
                    {
                        startPointIndices.Add(intersectionPoints.Count);
                        iPointTree.Add(segmentIndices.Last(), new GH_Path(intersectionPoints.Count));
                        intersectionPoints.Add(preCurve.PointAtStart);
                    }
                    // The plane sits at the shared point with world Z as its normal, and its X
                    // axis is turned onto the segment's start tangent, so later angles compare
                    // outgoing directions around this point.
                    Plane plane = new Plane(intersectionPoints[startPointIndices.Last()], basePlane.ZAxis);
                    plane.Rotate(Vector3d.VectorAngle(plane.XAxis, preCurve.TangentAtStart, plane), plane.ZAxis);
                    innerPlanes.Add(plane);
                    preCurve.Reverse();
                }


            //Find Branchs
            foreach (var path in iPointTree.Paths)
                if (iPointTree.Branch(path).Count == 1)
                {
                    isBranch[iPointTree.Branch(path)[0]] = true;
                    isBranch[twinIndices[iPointTree.Branch(path)[0]]] = true;
                }

            foreach (var segmentIndex in segmentIndices)
            {
                // The twin starts where this segment ends, and its plane's X axis points back
                // along this segment, so angles are measured from the way back.
                Plane pivotPlane = innerPlanes[twinIndices[segmentIndex]];
                int nextSegmentIndex = -1;
                double angle = 2*Math.PI;
                // Candidates are the segments leaving this segment's end point, skipping the twin
                // and any flagged segment. A flagged segment finds no candidates and keeps -1.
                foreach (var neibSegmentIndex in iPointTree.Branch(startPointIndices[twinIndices[segmentIndex]]))
                    if (neibSegmentIndex != twinIndices[segmentIndex] && !isBranch[segmentIndex] && !isBranch[neibSegmentIndex])
                    {
                        // The angle is measured inside the pivot plane. For example, a candidate
                        // at 90° is taken over one at 270°.
                        double newangle = Vector3d.VectorAngle(pivotPlane.XAxis, innerPlanes[neibSegmentIndex].XAxis, pivotPlane);
                        if (newangle < angle)
                        {
                            nextSegmentIndex = neibSegmentIndex;
                            angle = newangle;
                        }
                    }
                successorIndices[segmentIndex] = nextSegmentIndex;
            }


            //Unite PolyLines
            List<int> regionLenghts = new List<int>();
            // Each segment not yet in a region starts a new one and follows successor links. The
            // walk stops when it returns to its start, reaches a segment with no successor, or
            // hits the step limit of preCurves.Count - 1.
            foreach (var segmentIndex in segmentIndices)
            {
                int stepCount = 0;
                if (segmentRegions[segmentIndex] == -1)
                {
                    //Start a region
                    int regionCounter = 1;
                    // The next unused path index becomes the region index, so regionLenghts
                    // entries line up with region indices.
                    int regionIndex = curveTree.Paths.Count;
                    int currentIndex = segmentIndex;
                    curveTree.Add(directedSegments[currentIndex], new GH_Path(regionIndex));
                    segmentRegions[currentIndex] = regionIndex;
                    while (true)
                    {
                        // Reaching -1 means the chain is open, so this region is recorded for
                        // exclusion.
                        if (successorIndices[currentIndex] == -1)
                        {
                            regions.Add(regionIndex);
                            break;
                        }
                        currentIndex = successorIndices[currentIndex];
                        curveTree.Add(directedSegments[currentIndex], new GH_Path(regionIndex));
                        regionCounter++;
                        segmentRegions[currentIndex] = regionIndex;
                        if (successorIndices[currentIndex] == segmentIndex) break;
                        stepCount++;
                        if (stepCount == preCurves.Count - 1) break;
                    }
                    regionLenghts.Add(regionCounter);
                }
            }

            // Pick the region with the most segments, and exclude it as well. On ties the first
            // one wins; with no regions biggestIndex stays -1.
            int biggestIndex = -1;
            int biggestCount = -1;
            for (int i = 0; i <= regionLenghts.Count - 1; i++)
                if (regionLenghts[i] > biggestCount)
                {
                    biggestIndex = i;
                    biggestCount = regionLenghts[i];
                }
            regions.Add(biggestIndex);

            List<Curve> regionCurves = new List<Curve>();
            foreach (GH_Path path in curveTree.Paths)
                if (!regions.Contains(path.Indices[0]))
                {
                    // Each kept region's segments are joined, and only the first joined curve is
                    // output.
                    regionCurves.Add(Curve.JoinCurves(curveTree.Branch(path))[0]);
                }
            da.SetDataList(0, regionCurves);
        }
    }
}
