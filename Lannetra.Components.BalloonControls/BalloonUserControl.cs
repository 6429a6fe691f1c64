/*
 * Draws a rounded speech-balloon outline with an arrow on one side, and sizes, clips and positions
 * the form that hosts it. A GraphicsPath is built from the control size, CornerRadius, ArrowHeight
 * and ArrowSide, and it becomes the Region of both the control and its parent and is stroked as
 * the border in OnPaint. The path is rebuilt when ArrowSide, the control size or the parent's
 * location changes. ArrowLocation is a screen point: setting it moves the parent so the arrow tip
 * lands there. The parent fades in when the control becomes visible, and moving the parent can
 * flip the arrow between Left and Right.
 */
using Lannetra.Components.AnimateControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Lannetra.Components.BalloonControls
{
    public class BalloonUserControl : UserControl
    {
        private ArrowSide _arrowSide;
        private Point _arrowLocation;
        /// <summary>
        /// True when ArrowLocation was set more recently than the parent last moved. In that case
        /// Balloon_SizeChanged re-applies _arrowLocation so a resized balloon keeps its tip in the
        /// same place.
        /// </summary>
        private bool _wasArrowLocationLastLocationChange;
        private Color _defaultBorderColor = Color.FromArgb(194, 194, 194);
        private int _defaultFadingTime = 200;
        private int _defaultCornerRadius = 5;
        /// <summary>
        /// Remembered so that LocationChanged can be unhooked from a previous parent.
        /// </summary>
        private Control _oldParent;
        /// <summary>
        /// Current outline, owned by this control; it is disposed before each replacement and in
        /// Dispose.
        /// </summary>
        private GraphicsPath _graphicsPath;

        public BalloonUserControl()
        {
            BorderColor = _defaultBorderColor;
            FadingTime = _defaultFadingTime;
            CornerRadius = _defaultCornerRadius;

            // ArrowHeight is set before SetPadding, because the padding reserves room for the
            // arrow and would otherwise use 0.
            ArrowHeight = 10;
            SetPadding();

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            ParentChanged += BalloonUserControl_ParentChanged;
        }

        public BalloonUserControl(System.ComponentModel.IContainer container): this()
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
        }

        [Description("Defines the direction in which the Balloon points.")]
        [DefaultValue(ArrowSide.Left)]
        public ArrowSide ArrowSide
        {
            get
            {
                return _arrowSide;
            }
            set
            {
                // Changing the side immediately recomputes the padding, region and parent size,
                // including when AdaptArrowSide changes it from inside the parent's
                // LocationChanged handler.
                _arrowSide = value;
                SetPadding();
                CreateGraphicsGraph();
            }
        }

        [Category("Appearance"),
        Description("The Color of the border of the balloon shape."),
        DefaultValue("194;194;194")]
        public Color BorderColor { get; set; }

        [Category("Behaviour"),
        Description("If set to true the ArrowSide changes when the Balloon is offscreen."),
        DefaultValue(true)]
        public bool CheckBalloonVisibility { get; set; } = true;

        [Category("Appearance"),
        Description("The duration of the fade-in animation in milliseconds."),
        DefaultValue("200")]
        public int FadingTime { get; set; }

        [Category("Appearance"),
        Description("The Radius of the Corners of this balloon. Set this to 0 if you don't want round corners."),
        DefaultValue("5")]
        public int CornerRadius { get; set; }

        /// <summary>
        /// The getter ignores the stored _arrowLocation and computes the tip from the parent's
        /// current bounds. For example, a 268×87 parent with ArrowSide.Left yields client point (0,
        /// 43), converted to screen coordinates.
        /// </summary>
        [DefaultValue(typeof (Point), "0,0")]
        public Point ArrowLocation
        {
            get
            {
                // Without a parent, or in the designer, there is no screen position, so the origin
                // is returned.
                if (Parent == null || DesignMode)
                {
                    return new Point(0, 0);
                }

                switch (ArrowSide)
                {
                    case ArrowSide.Left:
                        return Parent.PointToScreen(new Point(0, Parent.Height / 2));
                    case ArrowSide.Right:
                        return Parent.PointToScreen(new Point(Parent.Width, Parent.Height / 2));
                    case ArrowSide.Top:
                        return Parent.PointToScreen(new Point(Parent.Width / 2, 0));
                    case ArrowSide.Bottom:
                        return Parent.PointToScreen(new Point(Parent.Width / 2, Parent.Height));
                    default:
                        return Parent.PointToScreen(new Point(Parent.Width, 0));
                }

            }
            set
            {
                // The setter needs a parent, because SetArrowLocation moves Parent directly.
                SetArrowLocation(value);

                _arrowLocation = value;
                _wasArrowLocationLastLocationChange = true;
            }
        }

        [Category("Appearance"),
        Description("The length of the Arrow in pixels"),
        DefaultValue(10)]
        protected int ArrowHeight { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The handler is hooked at load rather than in the constructor, and Dispose unhooks
            // it.
            VisibleChanged += BalloonUserControl_VisibleChanged;
        }

        /// <summary>
        /// Moves the parent so the given screen point becomes the arrow tip. With ArrowSide.Left, a
        /// value of (500, 300) and a parent height of 87, the parent goes to (500, 257). Sides
        /// other than the four named ones put the parent's top-right corner at the point.
        /// </summary>
        private void SetArrowLocation(Point value)
        {
            switch (ArrowSide)
            {
                case ArrowSide.Left:
                    Parent.Location = new Point(value.X, value.Y - Parent.Height / 2);
                    break;
                case ArrowSide.Right:
                    Parent.Location = new Point(value.X - Width, value.Y - Parent.Height / 2);
                    break;
                case ArrowSide.Top:
                    Parent.Location = new Point(value.X - Width / 2, value.Y);
                    break;
                case ArrowSide.Bottom:
                    Parent.Location = new Point(value.X - Width / 2, value.Y - Parent.Height);
                    break;
                default:
                    Parent.Location = new Point(value.X - Parent.Width, value.Y);
                    break;
            }
        }

        private void BalloonUserControl_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
            {
                return;
            }

            // The parent fades in over FadingTime each time the control becomes visible; hiding it
            // does nothing.
            Parent.Animate(FadingTime, AnimateControl.AnimateControl.AnimationType.FadeIn);
        }

        private void BalloonUserControl_ParentChanged(object sender, EventArgs e)
        {
            // Detach from the old parent so its moves no longer rebuild this balloon.
            if (_oldParent != null)
            {
                _oldParent.LocationChanged -= BalloonForm_LocationChanged;
            }

            if (Parent != null)
            {
                // The parent adopts this control's back colour and size, so the form and the
                // balloon match.
                Parent.BackColor = BackColor;
                ResizeParent();
                Parent.LocationChanged += BalloonForm_LocationChanged;
            }
            _oldParent = Parent;
        }

        /// <summary>
        /// Padding keeps child content clear of the arrow. Both ends of the arrow's axis get
        /// ArrowHeight + 1 and the other axis gets 1, so a Left arrow of height 10 gives
        /// Padding(11, 1, 11, 1).
        /// </summary>
        private void SetPadding()
        {
            Point paddingPoint;
            switch (ArrowSide)
            {
                case ArrowSide.Top:
                case ArrowSide.Bottom:
                    paddingPoint = new Point(0, ArrowHeight);
                    break;
                case ArrowSide.Right:
                case ArrowSide.Left:
                    paddingPoint = new Point(ArrowHeight, 0);
                    break;
                default:
                    paddingPoint = new Point(0, 0);
                    break;
            }
            Padding = new Padding(paddingPoint.X + 1, paddingPoint.Y + 1, paddingPoint.X + 1, paddingPoint.Y + 1);
        }

        /// <summary>
        /// Runs on every move of the parent, including moves made by the ArrowLocation setter.
        /// Clearing the flag stops a later resize from snapping the balloon back to an older tip.
        /// </summary>
        private void BalloonForm_LocationChanged(object sender, EventArgs e)
        {
            if (CheckBalloonVisibility)
            {
                AdaptArrowSide();
            }
            
            CreateGraphicsGraph();

            _wasArrowLocationLastLocationChange = false;
        }

        /// <summary>
        /// Only the Left and Right sides are adapted. For Left, the side stays if any screen
        /// satisfies Parent.Right − ArrowHeight &lt; that screen's right bound; otherwise it
        /// becomes Right. For example, with Parent.Right 1930, arrow 10 and one screen ending at
        /// 1920, 1920 &lt; 1920 fails and the arrow flips. Right mirrors this test with the left
        /// bounds.
        /// </summary>
        private void AdaptArrowSide()
        {
            bool isOffscreen = false;

            switch (ArrowSide)
            {
                case ArrowSide.Left:
                    foreach (Screen screen in Screen.AllScreens)
                    {
                        if (Parent.Right - ArrowHeight < screen.Bounds.Right)
                        {
                            isOffscreen = true;
                            break;
                        }
                    }
                    if (!isOffscreen)
                    {
                        ArrowSide = ArrowSide.Right;
                        Invalidate();
                    }
                    break;
                case ArrowSide.Right:
                    foreach (Screen screen in Screen.AllScreens)
                    {
                        if (Parent.Left + ArrowHeight > screen.Bounds.Left)
                        {
                            isOffscreen = true;
                            break;
                        }
                    }
                    if (!isOffscreen)
                    {
                        ArrowSide = ArrowSide.Left;
                        Invalidate();
                    }
                    break;
            }
        }

        /// <summary>
        /// Outside the designer, the parent always takes this control's size.
        /// </summary>
        private void ResizeParent()
        {
            if (DesignMode)
            {
                return;
            }

            if (Parent != null)
            {
                Parent.Size = Size;
            }
        }

        /// <summary>
        /// A size change, such as AutoSize reacting to content, rebuilds the shape. If the last
        /// positioning came from ArrowLocation, it also re-places the parent around the same tip.
        /// </summary>
        private void Balloon_SizeChanged(object sender, EventArgs e)
        {
            CreateGraphicsGraph();
            if (!_wasArrowLocationLastLocationChange)
            {
                return;
            }

            SetArrowLocation(_arrowLocation);
            _wasArrowLocationLastLocationChange = true;
        }

        /// <summary>
        /// Replaces the outline path and, outside the designer and only with a parent, clips both
        /// the parent and this control to it. It then resizes the parent and repaints. It is called
        /// from the ArrowSide setter, from size and parent-location changes, from OnPaint when no
        /// path exists, and from the text box timer.
        /// </summary>
        public void CreateGraphicsGraph()
        {
            _graphicsPath?.Dispose();
            _graphicsPath = CreateBalloonShape(Width, Height, CornerRadius, ArrowHeight, ArrowSide);
            if (Parent != null && !DesignMode)
            {
                Parent.Region = Region = new Region(_graphicsPath);
            }
            ResizeParent();
            Invalidate();
        }

        /// <summary>
        /// The arrow's axis loses arrowHeight at both ends: offset shifts the body in and
        /// arrowBoundingRec shrinks by twice that. The outline runs clockwise: top-left arc, top
        /// edge, top-right arc, right edge, bottom-right arc, bottom edge, bottom-left arc, left
        /// edge, with the arrow spliced into its side's edge. For Top, 268×87 and arrowHeight 10,
        /// the body is 268×67 at y 10, and the top edge runs (5,10) → (127,10) → tip (134,0) →
        /// (140,10) → (263,10).
        /// </summary>
        private GraphicsPath CreateBalloonShape(int width, int height, int cornerRadius, int arrowHeight, ArrowSide arrowSide)
        {
            int radiusDiameter = cornerRadius * 2;
            Size cornerSize = new Size(radiusDiameter, radiusDiameter);

            Point offset;
            Size arrowBoundingRec;
            switch (arrowSide)
            {
                case ArrowSide.Left:
                case ArrowSide.Right:
                    offset = new Point(arrowHeight, 0);
                    arrowBoundingRec = new Size(width - 2 * arrowHeight, height);
                    break;
                case ArrowSide.Top:
                case ArrowSide.Bottom:
                    offset = new Point(0, arrowHeight);
                    arrowBoundingRec = new Size(width, height - 2 * arrowHeight);
                    break;
                default:
                    offset = new Point(0, 0);
                    arrowBoundingRec = new Size(width, height);
                    break;
            }


            GraphicsPath bubblePath = new GraphicsPath();
            bubblePath.StartFigure();

            //top left corner
            if (cornerRadius > 0)
            {
                Point locationTopLeft = new Point(0, 0);
                locationTopLeft.Offset(offset);
                bubblePath.AddArc(new Rectangle(locationTopLeft, cornerSize), 180, 90);
            }

            //top right corner
            if (arrowSide == ArrowSide.Top)
            {
                List<Point> listOfPoints = new List<Point>()
                {
                    new Point(cornerRadius, 0),
                    new Point((int) (arrowBoundingRec.Width/2f - arrowHeight*0.66f), 0),
                    new Point(arrowBoundingRec.Width/2, -(arrowHeight)),
                    new Point((int) (arrowBoundingRec.Width/2f + arrowHeight*0.66f), 0),
                    new Point(arrowBoundingRec.Width - cornerRadius, 0)
                };
                AddPointsToPath(bubblePath, listOfPoints, offset);
            }
            else
            {
                AddPointsToPath(bubblePath, new List<Point>()
                {
                    new Point(cornerRadius, 0),
                    new Point(arrowBoundingRec.Width - cornerRadius, 0)
                },
                offset);
            }

            if (cornerRadius > 0)
            {
                Point locationTopRight = new Point(arrowBoundingRec.Width - radiusDiameter - 1, 0);
                locationTopRight.Offset(offset);
                bubblePath.AddArc(new Rectangle(locationTopRight, cornerSize), 270, 90);
            }

            //bottom right corner
            if (arrowSide == ArrowSide.Right)
            {
                List<Point> listOfPoints = new List<Point>()
                {
                    new Point(arrowBoundingRec.Width, cornerRadius),
                    new Point(arrowBoundingRec.Width, (int) (arrowBoundingRec.Height/2f - arrowHeight*0.66f - 2)),
                    new Point(arrowBoundingRec.Width + arrowHeight, (height/2 - 2)),
                    new Point(arrowBoundingRec.Width, (int) (arrowBoundingRec.Height/2f + arrowHeight*0.66f - 2)),
                    new Point(arrowBoundingRec.Width, arrowBoundingRec.Height - cornerRadius)
                };
                AddPointsToPath(bubblePath, listOfPoints, offset);
            }
            else
            {
                AddPointsToPath(bubblePath, new List<Point>()
                {
                    new Point(arrowBoundingRec.Width, cornerRadius),
                    new Point(arrowBoundingRec.Width, arrowBoundingRec.Height - cornerRadius)
                },
                offset);
            }

            if (cornerRadius > 0)
            {
                Point locationBottomRight = new Point(arrowBoundingRec.Width - radiusDiameter - 1, arrowBoundingRec.Height - radiusDiameter - 1);
                locationBottomRight.Offset(offset);
                bubblePath.AddArc(new Rectangle(locationBottomRight, cornerSize), 0, 90);
            }

            //bottom left corner
            if (arrowSide == ArrowSide.Bottom)
            {
                List<Point> listOfPoints = new List<Point>()
                {
                    new Point(arrowBoundingRec.Width - cornerRadius, arrowBoundingRec.Height),
                    new Point((int) (arrowBoundingRec.Width/2f + arrowHeight*0.66f), arrowBoundingRec.Height),
                    new Point(arrowBoundingRec.Width/2, arrowBoundingRec.Height + arrowHeight),
                    new Point((int) (arrowBoundingRec.Width/2f - arrowHeight*0.66f), arrowBoundingRec.Height),
                    new Point(cornerRadius, arrowBoundingRec.Height)
                };
                AddPointsToPath(bubblePath, listOfPoints, offset);
            }
            else
            {
                AddPointsToPath(bubblePath, new List<Point>()
                {
                    new Point(arrowBoundingRec.Width - cornerRadius, arrowBoundingRec.Height),
                    new Point(cornerRadius, arrowBoundingRec.Height)
                },
                offset);
            }

            if (cornerRadius > 0)
            {
                Point locationBottomLeft = new Point(0, arrowBoundingRec.Height - radiusDiameter - 1);
                locationBottomLeft.Offset(offset);
                bubblePath.AddArc(new Rectangle(locationBottomLeft, cornerSize), 90, 90);
            }

            // The Left arrow is drawn with float coordinates and no offset. Its x values already
            // include arrowHeight, because only a Left or Right arrow shifts the body to x =
            // arrowHeight. For height 87 and arrowHeight 10, the tip is (0, 41) and the base runs
            // from y 34.4 to 47.6 on x = 10.
            if (arrowSide == ArrowSide.Left)
            {
                bubblePath.AddLine(arrowHeight, height - cornerRadius, arrowHeight, height / 2 - 2 + arrowHeight * 0.66f);
                bubblePath.AddLine(arrowHeight, height / 2 - 2 + arrowHeight * 0.66f, 0, height / 2 - 2);
                bubblePath.AddLine(0, height / 2 - 2, arrowHeight, height / 2 - arrowHeight * 0.66f - 2);
                bubblePath.AddLine(arrowHeight, height / 2 - arrowHeight * 0.66f - 2, arrowHeight, cornerRadius);
            }
            else
            {
                AddPointsToPath(bubblePath, new List<Point>()
                {
                    new Point(0, height - cornerRadius),
                    new Point(0, cornerRadius)
                },
                offset);
            }
            // Closing the figure joins the left edge's last point back to the top-left arc,
            // completing the outline.
            bubblePath.CloseFigure();
            return bubblePath;
        }

        /// <summary>
        /// Shifts each point by offset in place, which changes the caller's list, then joins
        /// consecutive points, so n points add n − 1 lines. Point is a struct, so each shifted copy
        /// has to be written back into the list.
        /// </summary>
        private void AddPointsToPath(GraphicsPath path, List<Point> listOfPoints, Point offset)
        {
            for (int index = 0; index < listOfPoints.Count; index++)
            {
                Point point = listOfPoints[index];
                point.Offset(offset);
                listOfPoints[index] = point;
            }

            for (int i = 0; i < listOfPoints.Count - 1; i++)
            {
                path.AddLine(listOfPoints[i], listOfPoints[i + 1]);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The path is built lazily if nothing has created it yet, so painting never strokes a
            // null path.
            if (_graphicsPath == null)
            {
                CreateGraphicsGraph();
            }
            // Only the border is drawn here, with a 2 px pen in BorderColor; the fill comes from
            // the control's back colour inside the region.
            using (Pen borderPen = new Pen(BorderColor, 2))
            {
                e.Graphics.DrawPath(borderPen, _graphicsPath); 
            }
        }

        /// <summary>
        /// Hook for subclasses to show content for the given text; the base version does nothing.
        /// BalloonTextBox calls it when the balloon opens and on each text change.
        /// </summary>
        public virtual void UpdateContent(string text) { }

        protected override void Dispose(bool disposing)
        {
            // Managed cleanup releases the outline path and unhooks the fade-in handler added in
            // OnLoad.
            if (disposing)
            {
                _graphicsPath?.Dispose();
                VisibleChanged -= BalloonUserControl_VisibleChanged;

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        //
        // Required by the Windows Form Designer
        //
        private System.ComponentModel.IContainer components = new System.ComponentModel.Container();

        //
        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        //
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // Balloon
            // 
            AutoScaleDimensions = new SizeF(7F, 14F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            BackColor = Color.FromArgb(250, 250, 250);
            Font = new Font("Tahoma", 9, FontStyle.Regular, GraphicsUnit.Point, ((byte) (238)));
            ForeColor = SystemColors.InfoText;
            Name = "BalloonUserControl";
            Size = new Size(268, 87);
            SizeChanged += Balloon_SizeChanged;
            ResumeLayout(false);
        }
    }
}
