namespace LordaVo.BitmapHelper.Controls
{
    public class Control_Pixellate : Control_Base
    {
        public Control_Pixellate(BitmapFilter_Pixellate filter)
        {
            // A block of 0 would divide by zero, so the size starts at 1.
            AddNumber("Block size", 1, 1000, filter.TheSize, value => filter.TheSize = (int)value);
        }
    }
}
