using System.Drawing.Imaging;

namespace LordaVo.BitmapHelper
{
    /// <summary>
    /// Settings shared by all filters.
    /// </summary>
    public static class BitmapGlobal
    {
        /// <summary>
        /// Switches every filter between its serial and its parallel path.
        /// </summary>
        public static bool Parallel_Working = false;

        public static PixelFormat UsedPixelFormat = PixelFormat.Format24bppRgb;
    }
}
