using System;

namespace GPSFStileserver
{
    public class LatLonXYcalcs
    {
        public decimal[] getLatLong(int x, int y, int z) //returns the west longitude and north latitude of slippy map tile x, y at level z (level 17 is the whole world in one tile)
        {
            double tiles = Math.Pow(2, 17 - z); //tiles a side at level z
            decimal[] rtn = new decimal[2];
            // At z 11 there are 64 tiles a side, so x 4 gives 4/64*360 - 180 = -157.5.
            rtn[0] = Convert.ToDecimal(x / tiles * 360 - 180);
            rtn[1] = Convert.ToDecimal(Math.Atan(Math.Sinh(Math.PI * (1 - 2 * y / tiles))) * 180 / Math.PI);
            return rtn;
        }
    }
}
