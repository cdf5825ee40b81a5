using System.Windows.Forms;

namespace ElleNia
{
	/// <summary>
	/// Image button: a picture that answers a tap with Click.
	/// </summary>
	public class ImageButtonPDA : PictureBox
	{
		public ImageButtonPDA()
		{
			// The images are drawn for the handheld's 192 DPI; each is fitted to the button's
			// scaled size.
			SizeMode = PictureBoxSizeMode.StretchImage;
		}
	}
}
