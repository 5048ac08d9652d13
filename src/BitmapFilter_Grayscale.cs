/*
 * Turns an image gray by giving each pixel's red, green and blue the same weighted brightness. The
 * constructor builds a color matrix for the base class's conversion. When
 * BitmapGlobal.Parallel_Working is set, Convert instead rewrites the pixels row by row in parallel
 * and returns the same bitmap object; otherwise it uses the matrix path.
 */
using System;

namespace LordaVo.BitmapHelper
{
	/// <summary>
	/// Erzeugt ein Grau-Bild.
	/// </summary>
	public class BitmapFilter_Grayscale:BitmapFilter_MatrixBase
	{
		public BitmapFilter_Grayscale()
		{
			Name=LordaVo.MyBitmap.Properties.Resources.txt_grayscale;
			ParallelSupport=true;
			// Each input channel feeds all three outputs equally, e.g. R=200, G=100, B=50 gives
			// 60+59+5.7=124.7 for each channel.
			this.TheArray=new float[][]{new float[]{0.3f,0.3f,0.3f,0,0},
				new float[]{0.59f,0.59f,0.59f,0,0},
				new float[]{0.114f,0.114f,0.114f,0,0},
				new float[]{0,0,0,1,0},
				new float[]{0,0,0,0,1}};
			CreateMatrix();
		}
		
		/// <param name="bmp">Zu bearbeitendes Bild.</param>
		public override unsafe System.Drawing.Bitmap Convert(System.Drawing.Bitmap bmp)
		{
			if(BitmapGlobal.Parallel_Working==true)
			{
				int w=bmp.Width;
				int h=bmp.Height;
				using(FastBitmap processedBitmap=new FastBitmap(bmp))
				{
					System.Threading.Tasks.Parallel.For(0 ,h, r=>{
					                                    	// Each task works only on its own row, so no two
					                                    	// tasks touch the same pixels.
					                                    	FastBitmap24.PixelData* p=processedBitmap.GetInitialPixelForRow(r);
					                                    	for(int x=0;x<w;x++)
					                                    	{
					                                    		byte gray=(byte)(0.299*p->R+0.587*p->G+0.114*p->B);
					                                    		p->R=gray;
					                                    		p->G=gray;
					                                    		p->B=gray;
					                                    		p++;
					                                    	}
					                                    });
				}
				return bmp;
			}
			else return base.Convert(bmp);
		}
	}
}
