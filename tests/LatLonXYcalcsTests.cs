/*
 * Checks LatLonXYcalcs.getLatLong against tile corners at two levels, exactly for longitudes and
 * to ten places for latitudes.
 */
using Xunit;

namespace GPSFStileserver.Tests
{
    public class LatLonXYcalcsTests
    {
        [Fact]
        public void CornersOfTiles()
        {
            LatLonXYcalcs LLXY = new LatLonXYcalcs();
            decimal[] world = LLXY.getLatLong(0, 0, 17); //level 17 is the whole world in one tile
            Assert.Equal(-180m, world[0]);
            Assert.Equal(85.0511287798066, (double)world[1], 10);
            decimal[] worldSE = LLXY.getLatLong(1, 1, 17);
            Assert.Equal(180m, worldSE[0]);
            Assert.Equal(-85.0511287798066, (double)worldSE[1], 10);
            // At level 11 a side has 2^(17-11) = 64 tiles, so x 4 gives 4/64*360-180 = -157.5 and
            // x 5 gives -151.875.
            decimal[] NW = LLXY.getLatLong(4, 2, 11); //64 tiles a side
            Assert.Equal(-157.5m, NW[0]);
            Assert.Equal(83.9792594988621, (double)NW[1], 10);
            decimal[] SE = LLXY.getLatLong(5, 3, 11);
            Assert.Equal(-151.875m, SE[0]);
            Assert.Equal(83.3595113303545, (double)SE[1], 10);
        }
    }
}
