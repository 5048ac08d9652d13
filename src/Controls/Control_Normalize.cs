/*
 * Adds one row from 1 to 125 that writes each change, as a double, into the filter's Smooth.
 */
namespace LordaVo.BitmapHelper.Controls
{
    public class Control_Normalize : Control_Base
    {
        public Control_Normalize(BitmapFilter_Normalize filter)
        {
            AddNumber("Smooth", 1, 125, (decimal)filter.Smooth, value => filter.Smooth = (double)value);
        }
    }
}
