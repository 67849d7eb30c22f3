/*
 * Draws a small flag icon into a new 32-bit ARGB bitmap. The icon is a one-pixel stem plus a
 * closed curve, filled with a horizontal gradient from a lightened tint to the given color and
 * outlined in a darkened shade. Lighten and Darken both go through Alter, which scales each
 * channel.
 */
using System.Drawing.Drawing2D;
using System.Drawing;
using System;
using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SnapSchedule.SDK;
using TORSATRA.SnapSchedule.SDK.BusinessRules;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.ShiftInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.EmployeeInfo;
using TORSATRA.SnapSchedule.SDK.BusinessEntities.BusinessInfo;

namespace TORSATRA.SnapSchedule.SDK.BusinessRules
{
public class BusinessRuleHelper
{
	private static Color Lighten( Color color )
	{
		return Alter( color, 1.3 );
	}

	private static Color Darken( Color color )
	{
		return Alter( color, 0.7 );
	}

	/// <summary>
	/// Scales R, G and B by the factor, truncating and capping at 255. Alpha is dropped, so the
	/// result is opaque. For R=200, Lighten gives 260, capped to 255, and Darken gives 140.
	/// </summary>
	private static Color Alter( Color color, double factor )
	{
		int red = Math.Min( 255, (int)( color.R * factor ) );
		int green = Math.Min( 255, (int)( color.G * factor ) );
		int blue = Math.Min( 255, (int)( color.B * factor ) );

		return Color.FromArgb( red, green, blue );
	}
	
	public static System.Drawing.Image CreateFlagImage( Size size, int colorValue )
	{
		System.Drawing.Bitmap image = new System.Drawing.Bitmap( size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb );
		System.Drawing.Graphics g = System.Drawing.Graphics.FromImage( image );
		int stemWidth = 1;
		System.Drawing.Rectangle rectStem = new Rectangle( 0, 0, stemWidth, size.Height - 1 );
		// The flag rectangle starts right of the stem and only bounds the gradient brush; the
		// shape itself comes from the fixed curve points. For a 12x10 size the stem is (0,0,1,9)
		// and this is (1,0,10,5).
		System.Drawing.Rectangle rectFlag = new Rectangle( rectStem.Right, 0, size.Width - rectStem.Width - 1, size.Height / 2 );

		// Create pens.
		Color color = colorValue == 0 ? Color.Black : Color.FromArgb( colorValue );
		Color lighterColor = Lighten( color );
		Color darkerColor = Darken( color );

		System.Drawing.Brush brushFlag = new System.Drawing.Drawing2D.LinearGradientBrush( rectFlag, lighterColor, color, LinearGradientMode.Horizontal );
		System.Drawing.Pen penOutline = new Pen( darkerColor );

		// Create path.
		using ( System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath() )
		{
			// Create array of curve points.
			Point[] curvePoints = {	new Point( 1, 2 ),
									new Point( 5, 0 ),
									new Point( 8, 2 ),
									new Point( 11, 1 ),
									new Point( 11, 7 ),
									new Point( 8, 8 ),
									new Point( 5, 6 ),
									new Point( 1, 7 )	};
			path.AddRectangle( rectStem );
			path.AddClosedCurve( curvePoints, 0.5f );

			g.FillPath( brushFlag, path );
			g.DrawPath( penOutline, path );
		}

		// Clean up.
		brushFlag.Dispose();
		penOutline.Dispose();
		g.Dispose();

		// The caller owns the returned bitmap and must dispose it; the graphics, brush and pen are
		// already released.
		return image;
	}
}
}
