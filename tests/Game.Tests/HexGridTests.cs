/*
 * Checks hex-grid arithmetic in one test: that a cell has six distinct neighbours, each one step
 * away; that distance, east and west directions come out as expected; and that converting a
 * coordinate to a position and back returns it in both orientations.
 */
using System.Linq;
using Game.HexGrids;
using Xunit;

namespace Game.Tests
{
    /// <summary>Hex distances, neighbours and positions, which battle movement and attack ranges rest on.</summary>
    public class HexGridTests
    {
        [Fact]
        public void HexMath_DistancesNeighboursAndPositionsFollowTheGrid()
        {
            // A centre away from the origin, so the results do not depend on zero coordinates.
            var centre = new HexCoordinates(2, -1);
            var neighbours = HexagonMath.GetNeighbours(centre);

            Assert.Equal(6, neighbours.Distinct().Count());
            Assert.All(neighbours, n => Assert.Equal(1, centre.GetDistance(n)));
            // The distance is 3, not the 6 that adding the sizes of the two coordinates would
            // give.
            Assert.Equal(3, HexCoordinates.Zero.GetDistance(new HexCoordinates(3, -3)));
            Assert.Equal(Direction.E, HexagonMath.GetDirection(centre, HexagonMath.GetRightNeighbour(centre)));
            Assert.Equal(Direction.W, HexagonMath.GetDirection(centre, HexagonMath.GetLeftNeighbour(centre)));

            // A position and its coordinates convert both ways, in either orientation.
            foreach (var orientation in new[] { HexOrientation.PointyTop, HexOrientation.FlatTop })
            {
                // A cell size of 0.5, with negative and positive coordinates mixed, is used for
                // each orientation.
                var position = HexagonMath.ToPosition(0.5f, orientation, new HexCoordinates(-3, 5));
                Assert.Equal(new HexCoordinates(-3, 5), HexagonMath.ToHexCoordinates(0.5f, orientation, position));
            }
        }
    }
}
