/*
 * A PictureBox used as an image button. It shows the resting image, the pressed image on mouse
 * down and the inactive image when disabled. It can also play an animated image. AnimateImage
 * hooks OnFrameChanged into ImageAnimator, and OnPaint advances and draws the frames while the
 * animate flag is set. Setting MouseUpImage displays that image at once; the other images appear
 * only when their event fires.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Telvonix.Gui.Controls
{
	/// <summary>
	/// Summary description for PyroButton.
	/// </summary>
	public class PyroButton : PictureBox
	{
		private Image mouseDownImage;
		private Image mouseUpImage;
		private Image animatedImage;
		private Image inactiveImage;
		
		private bool currentlyAnimating;
		private bool animate;

		/// <summary>
		/// Double-buffered user painting keeps frame redraws from flickering, and the hand cursor
		/// marks the control as clickable.
		/// </summary>
		public PyroButton()
		{
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);

			this.Cursor = Cursors.Hand;
		}

		public Image MouseUpImage
		{
			get 
			{ 
				return mouseUpImage;
			}
			set
			{
				mouseUpImage = value;
				Image = value;
			}
		}

		public Image MouseDownImage
		{
			get 
			{ 
				return mouseDownImage;
			}
			set
			{
				mouseDownImage = value;
			}
		}

		public Image InactiveImage
		{
			get
			{
				return inactiveImage;
			}
			set
			{
				inactiveImage = value;
			}
		}

		public Image AnimatedImage
		{
			get
			{
				return animatedImage;
			}
			set
			{
				animatedImage = value;
			}
		}

		/// <summary>
		/// Takes keyboard focus before showing the pressed image, then lets the base raise
		/// MouseDown.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs args)
		{
			this.Focus();
			this.Image = mouseDownImage;
			base.OnMouseDown (args);
		}

		protected override void OnMouseUp(MouseEventArgs args)
		{
			this.Image = mouseUpImage;
			base.OnMouseUp (args);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			
			try
			{
				// When disabled, the control shows the inactive image and an arrow cursor.
				// Otherwise, and also when disabled with no inactive image, the resting image and
				// hand cursor come back. Any exception is swallowed.
				if(!this.Enabled && inactiveImage != null)
				{
					this.Image = inactiveImage;
					this.Cursor = Cursors.Arrow;
				}
				else
				{
					this.Image = mouseUpImage;
					this.Cursor = Cursors.Hand;
				}
			}
			catch
			{
			}
		}


		public void AnimateImage()
		{
			animate = true;
			
			// The currentlyAnimating flag stops repeated calls from registering the frame handler
			// twice. OnFrameChanged only invalidates, and OnPaint advances the frames.
			if(!currentlyAnimating && animatedImage != null)
			{
				System.Drawing.ImageAnimator.Animate(animatedImage, new EventHandler(this.OnFrameChanged));
				currentlyAnimating = true;
			}
		}

		public void stopAnimation()
		{
			System.Drawing.ImageAnimator.StopAnimate(animatedImage, new EventHandler(this.OnFrameChanged));
			animate = false;
			currentlyAnimating = false;
			// Restores the resting image and repaints once animation stops.
			this.Image = mouseUpImage;
			this.Invalidate();

		}

		private void OnFrameChanged(object o, EventArgs e)
		{
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				if(animate)
				{
					// UpdateFrames moves animated images to their current frame before the image
					// is drawn at the origin.
					System.Drawing.ImageAnimator.UpdateFrames();
					e.Graphics.DrawImage(animatedImage, new Point(0,0));
				}
				else
				{
					base.OnPaint (e);
				}
			}
			catch
			{
			}
		}
	}
}
