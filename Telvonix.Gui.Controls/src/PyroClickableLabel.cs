/*
 * A Label that behaves like a clickable button by swapping images: a mouse press shows PushedImage
 * and a release shows ActiveImage, with a hand cursor set at construction.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Telvonix.Gui.Controls
{
    public class PyroClickableLabel : Label
    {
        #region fields
        private Image activeImage;
        private Image pushedImage;
        #endregion

        public PyroClickableLabel()
        {
            this.Cursor = Cursors.Hand;
        }

        public Image ActiveImage
        {
            get { return activeImage; }
            set { activeImage = value; }
        }

        public Image PushedImage
        {
            get { return pushedImage; }
            set { pushedImage = value; }
        }        

        protected override void OnMouseDown(MouseEventArgs args)
        {
            // Takes keyboard focus before showing the pressed image.
            this.Focus();
            this.Image = pushedImage;
            base.OnMouseDown(args);
        }

        protected override void OnMouseUp(MouseEventArgs args)
        {
            // Until the first release, the label keeps whatever Image was assigned directly.
            this.Image = activeImage;
            base.OnMouseUp(args);
        }
    }
}
