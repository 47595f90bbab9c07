/*
 * Gives the custom workflow activity designers a shared fixed-size look. Designers derived from it
 * inherit an 80 by 60 box that cannot be resized visually. Each draws its face by calling
 * PaintActivity from its own OnPaint with its own label and image. RoundedRect builds a rounded
 * outline path for any frame.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Workflow.Activities;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;
namespace MIBERA.Workflow.Activities
{
    public class ActivityDesignerBase : ActivityDesigner
    {
        #region Override Methods
        /// <summary>
        /// Matches the Size getter, so layout and reported size are both 80 by 60.
        /// </summary>
        protected override Size OnLayoutSize(ActivityDesignerLayoutEventArgs e)
        {
            return new Size(80,60);
        }
        #endregion

         #region Protected Methods
        /// <summary>
        /// A corner radius of 7 gives 14 by 14 arc boxes, placed clockwise from the top left. For a
        /// frame at (0,0) sized 80 by 60 they sit at (0,0), (66,0), (66,46) and (0,46). The caller
        /// owns the returned path.
        /// </summary>
        protected GraphicsPath RoundedRect(Rectangle frame)
        {
            GraphicsPath path = new GraphicsPath();
            int radius = 7;            
            int diameter = radius * 2;
            Rectangle arc = new Rectangle(frame.Left, frame.Top, diameter, diameter);
            path.AddArc(arc, 180, 90);
            arc.X = frame.Right - diameter;
            path.AddArc(arc, 270, 90);
            arc.Y = frame.Bottom - diameter;
            path.AddArc(arc, 0, 90);
            arc.X = frame.Left;
            path.AddArc(arc, 90, 90);
            path.CloseFigure();
            return path;
        }
        #endregion

       

        #region Public Properties
        public override System.Drawing.Size MinimumSize
        {
            get
            {
                return new Size(50,50);
            }
        }
        protected override bool EnableVisualResizing
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// The getter ignores whatever the setter stores; the setter only forwards the value to the
        /// base.
        /// </summary>
        public override System.Drawing.Size Size
        {
            get
            {
                return new Size(80,60);
            }
            set
            {
                base.Size = value;
            }
        }
        /// <summary>
        /// With the fixed size the inner box is 75 by 55. The image is drawn at the top, 24 pixels
        /// (30 percent of 80) in from the left. The text box starts 24 pixels down and is 67 wide.
        /// </summary>
        protected void PaintActivity(string activityText, Bitmap activityImage, Graphics gfx)
        {
            Rectangle rect = new Rectangle(Location.X, Location.Y, Size.Width - 5, Size.Height - 5);
            Rectangle text = new Rectangle(rect.X + 4, rect.Y + 24, rect.Width - 8, rect.Height - 28);
            Brush fore = new System.Drawing.Drawing2D.LinearGradientBrush(rect, Color.DarkBlue, Color.DarkGray, 45);
            int width = Convert.ToInt32(Size.Width * .3);
            StringFormat format = new StringFormat();
            Font fnt = new Font("verdana", 8, FontStyle.Bold);
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Center;
            format.FormatFlags = StringFormatFlags.DirectionRightToLeft | StringFormatFlags.FitBlackBox;           
            gfx.DrawImage(activityImage,Location.X+width, Location.Y);
            int x = text.X;
            SizeF textBounds;
            
            if (!string.IsNullOrEmpty(activityText) && activityText.Trim().Contains(" "))
            {
                string line1 = activityText.Split(' ')[0];
                string line2 = activityText.Split(' ')[1];
                activityText = activityText.Trim();
                textBounds = gfx.MeasureString(line1, fnt);
                // Centres the line by half the spare width: a 40-pixel-wide word in the 67-pixel
                // box moves x by 33 - 20 = 13.
                x += (text.Width / 2) - ((int)textBounds.Width / 2);
                gfx.DrawString(line1, fnt, Brushes.Black, (float)x, text.Y+20, format);
                textBounds = gfx.MeasureString(line2, fnt);
                x = text.X + (text.Width / 2) - ((int)textBounds.Width / 2);
                gfx.DrawString(line2, fnt, Brushes.Black, (float)x, text.Y + 30, format);
            }
            else
            {
                textBounds = gfx.MeasureString(activityText, fnt);
                x += (text.Width / 2) - ((int)textBounds.Width / 2);
                gfx.DrawString(activityText, fnt, Brushes.Black, (float)x, text.Y + 20, format);
            }
            fore.Dispose();
            format.Dispose();
            fnt.Dispose();
        }

        #endregion
    }
}
