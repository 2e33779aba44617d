using Autodesk.Revit.DB;
using System.Linq;

namespace WelraDex
{
	public abstract class GenerateGeometryBase
    {		
		protected ImportData importData;

		protected LocationConverter siteConverter;
		
		const double Z_OFFSET = 100000000000;
		private ReferenceIntersector Intersector
		{
			get
			{
				// The intersector is built on first use and then reused for every later lookup.
				if (_intersector == null) _intersector = importData.topo.GetIntersector();
				return _intersector;
			}
		}

		private ReferenceIntersector _intersector = null;

		public GenerateGeometryBase(ImportData importData)
        {
			this.importData = importData;
			siteConverter = importData.siteConverter;
		}

		/// <summary>
		/// This property is used to determine if we should allow intersection against topography from bottom to top
		/// </summary>
		protected virtual bool TopoIntersectFromBottomToTop
        {
			get => false;
        }
		
		/// <summary>
		/// Finds a point on the topo which lies on the same vertical line as the given origin point.
		/// </summary>
		/// <param name="origin">The origin point.</param>
		/// <returns>The intersecting point on topo, or null not found.</returns>
		protected XYZ FindPointOnTopo(XYZ origin)
		{
			// offset in Z direction to find the point
			var direction = new XYZ(0, 0, TopoIntersectFromBottomToTop ? 1 : -1);
			// The ray starts this far above the topo, or below it when intersecting upward, so the
			// whole surface lies ahead of it along the direction.
			var o = new XYZ(origin.X, origin.Y, TopoIntersectFromBottomToTop ? (-Z_OFFSET) : Z_OFFSET);
			var allResults = Intersector.Find(o, direction);

            if (allResults.Count == 0)
			{
				return null;
			}

			// get the shortest distance
			double? minDistance = null;
			// The nearest hit wins when the ray crosses the topo more than once.
			foreach(var r in allResults)
            {
				// Example: a ray starting at Z 1e11 going down with proximity 1e11 - 12 returns Z
				// 12.
				if (!minDistance.HasValue) minDistance = r.Proximity;
				else if (minDistance > r.Proximity) minDistance = r.Proximity;
            }
			
			// return the value
			return new XYZ(o.X, o.Y, o.Z + ((TopoIntersectFromBottomToTop ? 1 : -1) * minDistance.Value));            
		}
	}
}
