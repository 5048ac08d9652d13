/*
 * Adds one row limited to 2 through 9 that writes each change, as an int, into the filter's Size.
 */
namespace LordaVo.BitmapHelper.Controls
{
    public class Control_NoiseReduction : Control_Base
    {
        public Control_NoiseReduction(BitmapFilter_NoiseReduction filter)
        {
            AddNumber("Size", 2, 9, filter.Size, value => filter.Size = (int)value);
        }
    }
}
