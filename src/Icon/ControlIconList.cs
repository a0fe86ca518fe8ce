using System.Drawing;
using System.Windows.Forms;

namespace PELDEBEX.Client.Icon
{
    /// <summary>
    /// The icons of the lists. The art is not in this repository: each icon is a blank 16x16
    /// placeholder, an owned and a shared one for each project type.
    /// </summary>
    public static class ControlIconList
    {
        private const int m_projectTypeCount = 4;

        public static ImageList Images { get; } = _NewImages();

        private static ImageList _NewImages()
        {
            var images = new ImageList { ImageSize = new Size(16, 16) };
            for (var i = 0; i < m_projectTypeCount * 2; i++)
            {
                images.Images.Add(new Bitmap(16, 16));
            }
            return images;
        }

        /// <summary>
        /// The owned or shared icon of a project type.
        /// </summary>
        public static int GetProjectTypeIconIndex(int iconIndex, bool isOwner)
        {
            return iconIndex * 2 + (isOwner ? 0 : 1);
        }
    }
}
