/*
 * Keeps only the blue channel: the color matrix zeroes the red and green output and passes blue
 * and alpha through.
 */
namespace LordaVo.BitmapHelper
{
	public class BitmapFilter_Blue:BitmapFilter_MatrixBase
	{
		public BitmapFilter_Blue()
		{
			Name=LordaVo.MyBitmap.Properties.Resources.txt_separateblue;
			this.TheArray=new float[][]{new float[]{0,0,0,0,0},
				new float[]{0,0,0,0,0},
				new float[]{0,0,1,0,0},
				new float[]{0,0,0,1,0},
				new float[]{0,0,0,0,1}};
			CreateMatrix();
		}
	}
}
