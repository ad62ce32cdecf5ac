namespace Poly2Tri
{
    /// <summary>
    /// Every overload ends in DTSweep, the only algorithm handled here.
    /// </summary>
    public static class P2T
    {

        // Default algorithm
        static TriangulationAlgorithm _defaultAlgorithm = TriangulationAlgorithm.DTSweep;

        /// <summary>
        /// Triangulate the PointSet
        /// </summary>
        public static void Triangulate(PointSet ps)
        {
            Triangulate(_defaultAlgorithm, ps);
        }

        /// <summary>
        /// Create a new TriangulationContext of a certain type
        /// </summary>
        public static TriangulationContext CreateContext(TriangulationAlgorithm algorithm)
        {
            TriangulationContext tcx;

            switch (algorithm)
            {
                case TriangulationAlgorithm.DTSweep:
                // Any unlisted algorithm value falls back to DTSweep.
                default:
                    tcx = new DTSweepContext();
                    break;
            }

            return tcx;
        }

        /// <summary>
        /// Triangulate a polygon, pointcloud using specified triangulation algorithm
        /// </summary>
        public static void Triangulate(TriangulationAlgorithm algorithm, ITriangulatable t)
        {
            TriangulationContext tcx = CreateContext(algorithm);
            // The context must be prepared before the sweep runs.
            tcx.PrepareTriangulation(t);
            Triangulate(tcx);
        }

        /// <summary>
        /// Start triangulation
        /// </summary>
        public static void Triangulate(TriangulationContext tcx)
        {
            switch (tcx.Algorithm)
            {
                case TriangulationAlgorithm.DTSweep:
                default:
                    // The cast needs a DTSweepContext; a context of any other type throws
                    // InvalidCastException.
                    DTSweep.Triangulate((DTSweepContext)tcx);
                    break;
            }
        }

        public static void Warmup()
        {
        }

        /// <summary>
        /// Triangulate the PolygonSet
        /// </summary>
        public static void Triangulate(PolygonSet ps)
        {
            // Each polygon gets its own fresh context; an empty set does nothing.
            foreach (Polygon p in ps.Polygons)
            {
                Triangulate(p);
            }
        }

        /// <summary>
        /// Triangulate the Polygon
        /// </summary>
        public static void Triangulate(Polygon p)
        {
            Triangulate(_defaultAlgorithm, p);
        }

        /// <summary>
        /// Triangulate the ConstrainedPointSet
        /// </summary>
        public static void Triangulate(ConstrainedPointSet cps)
        {
            Triangulate(_defaultAlgorithm, cps);
        }
    }
}
