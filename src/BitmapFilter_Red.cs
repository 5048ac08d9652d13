/*
 * Keeps only the red channel: the color matrix zeroes the green and blue output and passes red and
 * alpha through.
 */
namespace LordaVo.BitmapHelper
{
	public class BitmapFilter_Red:BitmapFilter_MatrixBase
	{
		public BitmapFilter_Red()
		{
			Name=LordaVo.MyBitmap.Properties.Resources.txt_separatered;
			this.TheArray=new float[][]{new float[]{1,0,0,0,0},
				new float[]{0,0,0,0,0},
				new float[]{0,0,0,0,0},
				new float[]{0,0,0,1,0},
				new float[]{0,0,0,0,1}};
			CreateMatrix();
		}
	}
}
