/*
 * Makes copies of bitmaps, choosing a pixel-format-specific fast copy for 24bpp RGB and for 32bpp
 * ARGB or PARGB and otherwise falling back to the Bitmap constructor. SpeedTest times 100 copies
 * through Default against 100 through CC on a 1200x970 bitmap. Extension methods wrap a bitmap in
 * FastBitmapW24 and lock it in one call.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace LordaVo.BitmapHelper
{
	public class Copy
	{
	    public static Bitmap CC(Bitmap org)
	    {
			// Null or undefined-format input yields null instead of a copy.
			if (org == null || org.PixelFormat == PixelFormat.Undefined)
				return null;
				
			return CC(org, org.PixelFormat);
	    }

	    /// <summary>
	    /// The format only selects a path: a fast copy is used when it equals the source's format,
	    /// and any other pairing, such as a 24bpp source with a 32bpp request, goes to the Bitmap
	    /// constructor.
	    /// </summary>
	    public static Bitmap CC(Bitmap org, PixelFormat format)
	    {
			if (format == PixelFormat.Format24bppRgb && org.PixelFormat == format)
			  return FastBitmapW24.CopyBitmap(org);
			
			if (format == PixelFormat.Format32bppArgb && org.PixelFormat == format)
			  return FastBitmapW32.CopyBitmap(org);
			
			if (format == PixelFormat.Format32bppPArgb && org.PixelFormat == format)
			  return FastBitmapW32.CopyBitmap(org);

			return new Bitmap (org);
	    }

	    public static Bitmap Default(Bitmap org)
	    {
	      return new Bitmap(org);
	    }

	    public static void SpeedTest()
	    {
	      Bitmap bmp320x240 = new Bitmap(320,  240,  BitmapGlobal.UsedPixelFormat);
	      Bitmap bmp640x480 = new Bitmap(640,  480,  BitmapGlobal.UsedPixelFormat);
	      Bitmap bmp1024x768 = new Bitmap(1024, 768,  BitmapGlobal.UsedPixelFormat);
	      Bitmap bmp1200x970 = new Bitmap(1200, 970, BitmapGlobal.UsedPixelFormat);

	      Stopwatch st = new Stopwatch();
	      st.Start();

	      int i = 0;
	      for (i = 0; i < 100; i++)
	        Default(bmp1200x970).Dispose();

	      st.Stop();
	      long t1 = st.ElapsedMilliseconds;

	      st.Start();
	      for (i = 0; i < 100; i++)
	        CC(bmp1200x970).Dispose();

	      st.Stop();
	      long t2 = st.ElapsedMilliseconds;
	      bmp320x240.Dispose();
	      bmp640x480.Dispose();
	      bmp1024x768.Dispose();
	      bmp1200x970.Dispose();
	    }

	
	}
	
	public static class FastBitmapW24Extensions
	{
		/// <summary>
		/// Each helper returns the wrapper already locked, in default, read-only or read-write
		/// mode, so the caller holds that lock.
		/// </summary>
		public static FastBitmapW24 FastLock24(this Bitmap bitmap)
		{
			FastBitmapW24 fast = new FastBitmapW24(bitmap);
			fast.Lock();
			return fast;
		}
		public static FastBitmapW24 FastLock24_R(this Bitmap bitmap)
		{
			FastBitmapW24 fast = new FastBitmapW24(bitmap);
			fast.Lock(ImageLockMode.ReadOnly);
			return fast;
		}
		public static FastBitmapW24 FastLock24_RW(this Bitmap bitmap)
		{
			FastBitmapW24 fast = new FastBitmapW24(bitmap);
			fast.Lock(ImageLockMode.ReadWrite);
			return fast;
		}
	}
}
