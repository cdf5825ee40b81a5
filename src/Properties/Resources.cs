/*
 * Each property reads the PNG embedded under ElleNia.Resources.<name>.png and decodes it into a
 * new Bitmap, so every read costs a decode and hands the caller its own object to dispose. Names
 * map one to one: add gives add.png, and _0 gives _0.png.
 */
using System.Drawing;

namespace ElleNia.Properties
{
	/// <summary>
	/// The program's images. The art is missing: each is a blank placeholder PNG from
	/// src/Resources, embedded in the assembly.
	/// </summary>
	internal class Resources
	{
		private static Bitmap Get(string sName)
		{
			// GDI+ needs the stream kept open for the bitmap's lifetime, so it is not disposed
			// here. A name with no embedded file gives a null stream, and the Bitmap constructor
			// then throws.
			return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("ElleNia.Resources." + sName + ".png"));
		}

		internal static Bitmap add { get { return Get("add"); } }
		internal static Bitmap add_vga { get { return Get("add_vga"); } }
		internal static Bitmap edit { get { return Get("edit"); } }
		internal static Bitmap edit_vga { get { return Get("edit_vga"); } }
		internal static Bitmap delete { get { return Get("delete"); } }
		internal static Bitmap delete_vga { get { return Get("delete_vga"); } }
		internal static Bitmap branch { get { return Get("branch"); } }
		internal static Bitmap branch_vga { get { return Get("branch_vga"); } }
		internal static Bitmap _0 { get { return Get("_0"); } }
		internal static Bitmap _1 { get { return Get("_1"); } }
		internal static Bitmap _2 { get { return Get("_2"); } }
		internal static Bitmap _3 { get { return Get("_3"); } }
		internal static Bitmap _4 { get { return Get("_4"); } }
		internal static Bitmap _5 { get { return Get("_5"); } }
		internal static Bitmap _6 { get { return Get("_6"); } }
		internal static Bitmap _7 { get { return Get("_7"); } }
		internal static Bitmap _8 { get { return Get("_8"); } }
		internal static Bitmap _9 { get { return Get("_9"); } }
		internal static Bitmap dot { get { return Get("dot"); } }
		internal static Bitmap back { get { return Get("back"); } }
	}
}
