/*
 * Adds one row from 0 to 255 that writes each change, cast to byte, into the filter's Schwelle.
 */
namespace LordaVo.BitmapHelper.Controls
{
    public class Control_BlackWhite : Control_Base
    {
        public Control_BlackWhite(BitmapFilter_BW filter)
        {
            AddNumber("Threshold", 0, 255, filter.Schwelle, value => filter.Schwelle = (byte)value);
        }
    }
}
