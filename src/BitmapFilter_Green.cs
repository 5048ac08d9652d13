/*
 * Keeps only the green channel: the color matrix zeroes the red and blue output and passes green
 * and alpha through.
 */
namespace LordaVo.BitmapHelper
{
	public class BitmapFilter_Green:BitmapFilter_MatrixBase
	{
		public BitmapFilter_Green()
		{
			Name=LordaVo.MyBitmap.Properties.Resources.txt_separategreen;
			this.TheArray=new float[][]{new float[]{0,0,0,0,0},
				new float[]{0,1,0,0,0},
				new float[]{0,0,0,0,0},
				new float[]{0,0,0,1,0},
				new float[]{0,0,0,0,1}};
			CreateMatrix();
		}
	}
}
