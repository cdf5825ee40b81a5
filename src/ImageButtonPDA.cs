using System.Windows.Forms;

namespace ElleNia
{
	/// <summary>
	/// Image button: a picture that answers a tap with Click.
	/// </summary>
	public class ImageButtonPDA : PictureBox
	{
	}
}
