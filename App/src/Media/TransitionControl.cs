/*
 * A Windows Forms control with two jobs: it builds still frames of an image transition, and it
 * paints its own client area as a bordered, filled box. CreateFrames redraws a caller-supplied
 * background for every step, then lays AnimatedImage over it with one EffectKind effect, scaled by
 * a 0–100 progress value. It returns a copy of the working bitmap for each step. The same progress
 * field is also set by CreateFrames, recomputed from elapsed time by the timer handler, and
 * checked in OnPaint, which stops the timer once progress reaches 100. The appearance properties
 * store their value and then ask for a repaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Timers;
using System.Windows.Forms;

namespace App.Media
{
    /// <summary>
    /// Paints itself, so the styles set in the constructor decide how painting and background
    /// transparency behave.
    /// </summary>
    public class TransitionControl : UserControl
    {
        /// <summary>
        /// Gives a new instance 150 by 150 pixels when no size has been assigned.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(150, 150);
            }
        }

        /// <summary>
        /// Each Elapsed event runs OnTimerElapsed. StopAnimation is the only shown code that
        /// changes Enabled, and the interval stays at the library default.
        /// </summary>
        private readonly System.Timers.Timer timer;

        /// <summary>
        /// Reference point for OnTimerElapsed. CreateFrames resets it to the current time.
        /// </summary>
        private System.DateTime startTime;

        /// <summary>
        /// Overlay drawn by every effect. Its width and height also set the size of each frame
        /// CreateFrames produces.
        /// </summary>
        private Bitmap animatedImage;

        /// <summary>
        /// Drawn under the overlay only by the CrossFade effect.
        /// </summary>
        private Bitmap fadeImage;

        private EffectKind animationType;

        /// <summary>
        /// Integer percentage from 0 to 100 that every effect scales by. OnTimerElapsed clamps it
        /// at 100, and StopWhenComplete compares it with exactly 100.
        /// </summary>
        private int progress;

        /// <summary>
        /// Length of a timed transition. The default is two seconds, and AnimationSpeed reads and
        /// writes it in seconds.
        /// </summary>
        private TimeSpan duration;

        /// <summary>
        /// Number of cells per axis for the block and blind effects. CreateSpiralPath also uses it
        /// to set how many turns the spiral makes.
        /// </summary>
        private readonly int gridSize;

        private Color backColor;

        private Color borderColor;

        /// <summary>
        /// Scratch path. Each clipping effect creates a fresh one and disposes it in the same
        /// frame, so nothing carries over between frames.
        /// </summary>
        private GraphicsPath clipPath;

        /// <summary>
        /// Written by DrawBorder and read by FillBackground, so OnPaint has to draw the border
        /// before it fills.
        /// </summary>
        private Rectangle borderRect;

        /// <summary>
        /// Set by CreateFrames and cleared by StopAnimation.
        /// </summary>
        private bool isAnimating;

        private bool enableTransparency;

        private Color fillColor;

        /// <summary>
        /// Factor from 0 to 1 that scales alpha in FillBackground, Lighten and Darken. For example,
        /// 0.5 turns an alpha of 255 into 127.
        /// </summary>
        private double opacity;

        private IContainer components;

        /// <summary>
        /// Hides the base Size so that a real change triggers a synchronous Refresh. Assigning the
        /// current size does nothing.
        /// </summary>
        public new Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                if (value != base.Size)
                {
                    base.Size = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Keeps the value in its own field instead of the base control. FillBackground paints with
        /// it, but only when EnableTransparency is on. The attributes keep it out of the property
        /// grid.
        /// </summary>
        [Browsable(false)]
        [Category("Control Style")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DefaultValue(typeof(Color), "Transparent")]
        [Description("Set background color.")]
        public override Color BackColor
        {
            get
            {
                return this.backColor;
            }
            set
            {
                this.backColor = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// A change reapplies the control styles and repaints at once. Assigning the same value
        /// skips both.
        /// </summary>
        [TypeConverter(typeof(OpacityConverter))]
        [Description("Set the opacity percentage of the control.")]
        [Category("Control Style")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue(1.0)]
        [Browsable(true)]
        public virtual double Opacity
        {
            get
            {
                return this.opacity;
            }
            set
            {
                if (value != this.opacity)
                {
                    this.opacity = value;
                    this.UpdateStyles();
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Chooses which branch FillBackground takes: a back color plus a translucent fill, or a
        /// plain fill.
        /// </summary>
        [DefaultValue(typeof(bool), "False")]
        [Category("Control Style")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [Description("Enable control trnasparency.")]
        public virtual bool EnableTransparency
        {
            get
            {
                return this.enableTransparency;
            }
            set
            {
                if (value != this.enableTransparency)
                {
                    this.enableTransparency = value;
                    this.Refresh();
                }
            }
        }

        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [DefaultValue(typeof(Color), "DodgerBlue")]
        [Description("Set the fill color of the control.")]
        [Category("Control Style")]
        public virtual Color FillColor
        {
            get
            {
                return this.fillColor;
            }
            set
            {
                this.fillColor = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Must be set before CreateFrames is called, which reads its Width and Height immediately.
        /// Setting it does not repaint.
        /// </summary>
        [DefaultValue(typeof(Bitmap), "")]
        [Category("Control Style")]
        [Description("Set animated iamge.")]
        public Bitmap AnimatedImage
        {
            get
            {
                return this.animatedImage;
            }
            set
            {
                this.animatedImage = value;
            }
        }

        /// <summary>
        /// Stretched to the overlay's size under the fading overlay in CrossFade. A null value just
        /// skips that layer.
        /// </summary>
        [Description("Set fade iamge.")]
        [Category("Control Style")]
        [DefaultValue(typeof(Bitmap), "")]
        public Bitmap FadeImage
        {
            get
            {
                return this.fadeImage;
            }
            set
            {
                this.fadeImage = value;
            }
        }

        [Description("Set animation type.")]
        [Category("Control Style")]
        public EffectKind AnimationType
        {
            get
            {
                return this.animationType;
            }
            set
            {
                this.animationType = value;
            }
        }

        /// <summary>
        /// Expressed in seconds. The setter converts to whole milliseconds with rounding, so 1.5
        /// becomes 1500 ms and 0.0004 becomes 0 ms.
        /// </summary>
        [Category("Control Style")]
        [DefaultValue(typeof(float), "2")]
        [Description("Set animation speed. the greater value the slowest speed")]
        public float AnimationSpeed
        {
            get
            {
                return Convert.ToSingle(this.duration.TotalSeconds);
            }
            set
            {
                this.duration = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(1000f * value));
            }
        }

        /// <summary>
        /// Uses Invalidate rather than Refresh, so the new border appears on the next paint pass
        /// instead of immediately.
        /// </summary>
        [Description("Set border color.")]
        [Category("Control Style")]
        [DefaultValue(typeof(Color), "LightGray")]
        public Color BorderColor
        {
            get
            {
                return this.borderColor;
            }
            set
            {
                this.borderColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// The styles allow a transparent BackColor, double-buffered user painting, and no system
        /// background erase. UpdateStyles applies them before the fields get their defaults.
        /// </summary>
        public TransitionControl()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.UpdateStyles();
            this.timer = new System.Timers.Timer();
            this.duration = new TimeSpan(0, 0, 0, 2);
            this.gridSize = 6;
            this.backColor = Color.Transparent;
            this.borderColor = Color.LightGray;
            this.enableTransparency = false;
            this.fillColor = Color.DodgerBlue;
            this.opacity = 1.0;
            // Hooks the tick handler. The constructor does not enable the timer.
            this.timer.Elapsed += new ElapsedEventHandler(this.OnTimerElapsed);
        }

        /// <summary>
        /// Returns frameCount + 1 images, one for each step from 0 to frameCount inclusive. Each is
        /// a clone that the caller owns. All frames are the size of AnimatedImage. Background is
        /// drawn at its own pixel size at the origin. The effect argument, not AnimationType,
        /// selects the drawing.
        /// </summary>
        public Image[] CreateFrames(int frameCount, EffectKind effect, Image background, Image overlay)
        {
            Bitmap bitmap = new Bitmap(this.AnimatedImage.Width, this.AnimatedImage.Height);
            Graphics graphics = Graphics.FromImage(bitmap);
            // One slot more than frameCount, because both the first and the last step are kept.
            Image[] frames = new Image[frameCount + 1];
            // Resets the shared animation state and requests a repaint before the loop overwrites
            // progress for every frame.
            this.progress = 0;
            this.startTime = DateTime.Now;
            this.isAnimating = true;
            this.Invalidate();
            for (int frame = 0; frame <= frameCount; frame++)
            {
                // The previous frame may have left a transform or clip on the shared Graphics.
                // Both are cleared before the background is redrawn.
                graphics.ResetTransform();
                graphics.ResetClip();
                // Redrawing the background each step covers what the previous frame's overlay left
                // on the reused bitmap.
                graphics.DrawImage(background, new Rectangle(0, 0, background.Width, background.Height), 0, 0, background.Width, background.Height, GraphicsUnit.Pixel);
                double percent = 0.0;
                // Both branches give frame * 100 / frameCount, truncated to an integer. With
                // frameCount 4 the steps are 0, 25, 50, 75, 100. With 200, frame 1 gives 0.5 and
                // becomes 0.
                if (frameCount > 100)
                {
                    percent = frame * 100.0 / frameCount;
                }
                else
                {
                    double step = 100.0 / frameCount;
                    percent = step * frame;
                }
                this.progress = (int)percent;

                Bitmap image = this.AnimatedImage;
                int width = image.Width;
                int height = image.Height;
                int gs = this.gridSize;
                int p = this.progress;

                switch (effect)
                {
                    case EffectKind.MoveBottomLeftToTopRight:
                        {
                            // Starts one full image left and one full image down, then slides
                            // diagonally to the origin. With width 200 and p 50, the x offset is
                            // 200*50/100 - 200 = -100. The integer math truncates each offset.
                            Matrix matrix = new Matrix(1f, 0f, 0f, 1f, width * p / 100 - width, -(height * p / 100) + height);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.MoveBottomRightToTopLeft:
                        {
                            // Starts one image right and one image down, so the overlay enters
                            // from the bottom-right corner and ends at the origin.
                            Matrix matrix = new Matrix(1f, 0f, 0f, 1f, -(width * p / 100) + width, -(height * p / 100) + height);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.GrowingBlocks:
                        {
                            // Puts the same rectangle in each cell of a gs by gs grid. Each
                            // rectangle grows from the cell's top-left corner. With width 600 and
                            // gs 6, cells are 100 apart, and at p 50 each is 50 wide (rounded).
                            this.clipPath = new GraphicsPath();
                            int cellWidth = Convert.ToInt32((double)width * (double)p / 100.0 / (double)gs);
                            int cellHeight = Convert.ToInt32((double)height * (double)p / 100.0 / (double)gs);
                            int top = 0;
                            while (top < height)
                            {
                                int left = 0;
                                while (left < width)
                                {
                                    Rectangle cell = new Rectangle(left, top, cellWidth, cellHeight);
                                    this.clipPath.AddRectangle(cell);
                                    left += (int)((double)width / (double)gs);
                                }
                                top += (int)((double)height / (double)gs);
                            }
                            // The clip was just reset to infinite, so intersecting with it leaves
                            // exactly the union of the cells.
                            Region region = new Region(this.clipPath);
                            graphics.SetClip(region, CombineMode.Intersect);
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            region.Dispose();
                            this.clipPath.Dispose();
                            break;
                        }
                    case EffectKind.HorizontalBlocks:
                        {
                            this.clipPath = new GraphicsPath();
                            // Each band is one cell high, and block widths grow with progress.
                            // With width 600 and gs 6, blocks sit 100 apart and are 50 wide at p
                            // 50.
                            int cellWidth = width * p / 100 / gs;
                            int cellHeight = height / gs;
                            int row = 0;
                            int top = 0;
                            while (top < height)
                            {
                                int left = 0;
                                while (left < width)
                                {
                                    Rectangle cell = new Rectangle(left, top, cellWidth, cellHeight);
                                    // Odd rows shift right by half a cell (50 px in the example
                                    // above), so the blocks form a staggered brick pattern.
                                    if ((row & 1) == 1)
                                    {
                                        cell.Offset(width / (2 * gs), 0);
                                    }
                                    this.clipPath.AddRectangle(cell);
                                    // From p 50 on, an odd row also gets a copy one cell to the
                                    // left of its first block. That copy fills the strip the
                                    // half-cell shift leaves empty at the left edge. At p 100 it
                                    // spans -50 to 50.
                                    if (p >= 50 && (row & 1) == 1 && left == 0)
                                    {
                                        cell.Offset(-(width / gs), 0);
                                        this.clipPath.AddRectangle(cell);
                                    }
                                    left += width / gs;
                                }
                                row++;
                                top += cellHeight;
                            }
                            Region region = new Region(this.clipPath);
                            graphics.SetClip(region, CombineMode.Intersect);
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            region.Dispose();
                            this.clipPath.Dispose();
                            break;
                        }
                    case EffectKind.VerticalBlocks:
                        {
                            this.clipPath = new GraphicsPath();
                            // The transpose of HorizontalBlocks. Columns have fixed width, block
                            // heights grow with progress, and odd columns shift down by half a
                            // cell.
                            int cellWidth = width / gs;
                            int cellHeight = height * p / 100 / gs;
                            int column = 0;
                            int left = 0;
                            while (left < width)
                            {
                                int top = 0;
                                while (top < height)
                                {
                                    Rectangle cell = new Rectangle(left, top, cellWidth, cellHeight);
                                    if ((column & 1) == 1)
                                    {
                                        cell.Offset(0, height / (2 * gs));
                                    }
                                    this.clipPath.AddRectangle(cell);
                                    // Fills the gap at the top of each odd column once p reaches
                                    // 50, the same way the horizontal case fills the left edge.
                                    if (p >= 50 && (column & 1) == 1 && top == 0)
                                    {
                                        cell.Offset(0, -(height / gs));
                                        this.clipPath.AddRectangle(cell);
                                    }
                                    top += height / gs;
                                }
                                column++;
                                left += cellWidth;
                            }
                            Region region = new Region(this.clipPath);
                            graphics.SetClip(region, CombineMode.Intersect);
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            region.Dispose();
                            this.clipPath.Dispose();
                            break;
                        }
                    case EffectKind.CircleReveal:
                        {
                            this.clipPath = new GraphicsPath();
                            // Each radius is 0.707 times its side at p 100, so the ellipse passes
                            // through the corners exactly then. With width 200 and p 50, radiusX =
                            // 200*1.414*50/200, which rounds to 71.
                            int radiusX = Convert.ToInt32(width * 1.414f * p / 200f);
                            int radiusY = Convert.ToInt32(height * 1.414f * p / 200f);
                            this.clipPath.AddEllipse(width / 2 - radiusX, height / 2 - radiusY, 2 * radiusX, 2 * radiusY);
                            // Replace ignores any earlier clip and uses just the ellipse.
                            graphics.SetClip(this.clipPath, CombineMode.Replace);
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            this.clipPath.Dispose();
                            break;
                        }
                    case EffectKind.FadeIn:
                        {
                            ImageAttributes imageAttributes = new ImageAttributes();
                            ColorMatrix colorMatrix = new ColorMatrix();
                            // Matrix33 scales alpha, and the constant is roughly 1/255. The
                            // integer 255*p/100 comes first, so p 50 gives 127 and an opacity of
                            // about 0.498.
                            colorMatrix.Matrix33 = 0.003921569f * (255 * p / 100);
                            imageAttributes.SetColorMatrix(colorMatrix);
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, imageAttributes);
                            imageAttributes.Dispose();
                            break;
                        }
                    case EffectKind.CrossFade:
                        {
                            // The fade image is left out at p 100, so the final frame shows only
                            // the fully opaque overlay on the background.
                            if (p < 100 && this.FadeImage != null)
                            {
                                Bitmap fade = this.FadeImage;
                                graphics.DrawImage(fade, new Rectangle(0, 0, width, height), 0, 0, fade.Width, fade.Height, GraphicsUnit.Pixel);
                            }
                            ImageAttributes imageAttributes = new ImageAttributes();
                            ColorMatrix colorMatrix = new ColorMatrix();
                            colorMatrix.Matrix33 = 0.003921569f * (255 * p / 100);
                            imageAttributes.SetColorMatrix(colorMatrix);
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel, imageAttributes);
                            imageAttributes.Dispose();
                            break;
                        }
                    case EffectKind.MoveBottomToTop:
                        {
                            // Starts one image height below the origin and slides up. At p 100 the
                            // vertical offset is 0.
                            Matrix matrix = new Matrix(1f, 0f, 0f, 1f, 0f, -(height * p / 100) + height);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.EllipseReveal:
                        {
                            this.clipPath = new GraphicsPath();
                            // The extra factors enlarge the ellipse. At p 100 the radii are about
                            // 0.781 of the width and 0.923 of the height, so the corners are
                            // covered before the last frame.
                            int radiusX = Convert.ToInt32(width * 1.1 * 1.42f * p / 200.0);
                            int radiusY = Convert.ToInt32(height * 1.3 * 1.42f * p / 200.0);
                            this.clipPath.AddEllipse(width / 2 - radiusX, height / 2 - radiusY, 2 * radiusX, 2 * radiusY);
                            graphics.SetClip(this.clipPath, CombineMode.Replace);
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            this.clipPath.Dispose();
                            break;
                        }
                    case EffectKind.MoveLeftToRight:
                        {
                            // Starts one full width to the left and slides right to the origin.
                            Matrix matrix = new Matrix(1f, 0f, 0f, 1f, width * p / 100 - width, 0f);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.ZoomIn:
                        {
                            // The image is drawn centered on the origin, then scaled and moved to
                            // the bitmap center, so it grows from the middle. Integer division
                            // sets the center, so odd sizes lose half a pixel.
                            float scale = p / 100f;
                            float centerX = width / 2;
                            float centerY = height / 2;
                            // A zero scale would make the matrix singular (not invertible), so a
                            // tiny positive scale stands in for the first frame.
                            if (scale == 0f)
                            {
                                scale = 0.0001f;
                            }
                            Matrix matrix = new Matrix(scale, 0f, 0f, scale, centerX, centerY);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle(-width / 2, -height / 2, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.RectangleReveal:
                        {
                            this.clipPath = new GraphicsPath();
                            // Half-sizes reach half the image once 1.414*p/200 ≥ 0.5, which is
                            // about p 71. From there on the rectangle already covers the whole
                            // overlay.
                            int halfWidth = Convert.ToInt32(width * 1.414f * p / 200f);
                            int halfHeight = Convert.ToInt32(height * 1.414f * p / 200f);
                            Rectangle rect = new Rectangle(width / 2 - halfWidth, height / 2 - halfHeight, 2 * halfWidth, 2 * halfHeight);
                            this.clipPath.AddRectangle(rect);
                            graphics.SetClip(this.clipPath, CombineMode.Replace);
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            this.clipPath.Dispose();
                            break;
                        }
                    case EffectKind.MoveRightToLeft:
                        {
                            // Starts one full width to the right and slides left to the origin.
                            Matrix matrix = new Matrix(1f, 0f, 0f, 1f, -(width * p / 100) + width, 0f);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.Rotate:
                        {
                            // The angle goes from 0 to 360 degrees as progress goes from 0 to 100.
                            // MatrixOrder.Append applies the rotation after the move to the
                            // center.
                            float angle = 360f * p / 100f;
                            float centerX = width / 2f;
                            float centerY = height / 2f;
                            Matrix matrix = new Matrix(1f, 0f, 0f, 1f, centerX, centerY);
                            matrix.Rotate(angle, MatrixOrder.Append);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle((int)(-width / 2f), (int)(-(float)height / 2f), width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.RotateZoomIn:
                        {
                            float angle = 360f * p / 100f;
                            float centerX = width / 2f;
                            float centerY = height / 2f;
                            // Scale and angle both follow progress. With Prepend, each point is
                            // rotated first and then scaled and moved, so the image spins about
                            // its own center while growing from it.
                            float scale = p / 100f;
                            if (scale == 0f)
                            {
                                scale = 0.0001f;
                            }
                            Matrix matrix = new Matrix(scale, 0f, 0f, scale, centerX, centerY);
                            matrix.Rotate(angle, MatrixOrder.Prepend);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle(-width / 2, -height / 2, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.MoveTopLeftToBottomRight:
                        {
                            // Starts one image up and to the left, and slides diagonally down to
                            // the origin.
                            Matrix matrix = new Matrix(1f, 0f, 0f, 1f, width * p / 100 - width, height * p / 100 - height);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.MoveTopRightToBottomLeft:
                        {
                            // Starts one image to the right and one image up, then slides
                            // down-left to the origin.
                            Matrix matrix = new Matrix(1f, 0f, 0f, 1f, -(width * p / 100) + width, height * p / 100 - height);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.MoveTopToBottom:
                        {
                            // Starts one image height above and slides down to the origin.
                            Matrix matrix = new Matrix(1f, 0f, 0f, 1f, 0f, height * p / 100 - height);
                            graphics.Transform = matrix;
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            matrix.Dispose();
                            break;
                        }
                    case EffectKind.XAxisInterlacing:
                        {
                            // Squeezes the left half of the image into a strip growing from the
                            // left edge, and the right half into one growing from the right. With
                            // width 400 and p 50, each strip is 100 px wide. The strips meet at p
                            // 100.
                            graphics.DrawImage(image, new Rectangle(0, 0, width * p / 200, height), 0, 0, width / 2, height, GraphicsUnit.Pixel);
                            graphics.DrawImage(image, new Rectangle(width - width * p / 200, 0, width * p / 200, height), width / 2, 0, width / 2, height, GraphicsUnit.Pixel);
                            break;
                        }
                    case EffectKind.Surface:
                        {
                            // Each quadrant of the image is squeezed into a rectangle that grows
                            // from its own corner. At p 100 each reaches half the width and
                            // height.
                            graphics.DrawImage(image, new Rectangle(0, 0, width * p / 200, height * p / 200), 0, 0, width / 2, height / 2, GraphicsUnit.Pixel);
                            graphics.DrawImage(image, new Rectangle(width - width * p / 200, 0, width * p / 200, height * p / 200), width / 2, 0, width / 2, height / 2, GraphicsUnit.Pixel);
                            graphics.DrawImage(image, new Rectangle(0, height - height * p / 200, width * p / 200, height * p / 200), 0, height / 2, width / 2, height / 2, GraphicsUnit.Pixel);
                            graphics.DrawImage(image, new Rectangle(width - width * p / 200, height - height * p / 200, width * p / 200, height * p / 200), width / 2, height / 2, width / 2, height / 2, GraphicsUnit.Pixel);
                            break;
                        }
                    case EffectKind.AllAxisInterlacing:
                        {
                            // Draws the horizontal pair of strips first, then the vertical pair.
                            // Where they overlap, the vertical strips are on top.
                            graphics.DrawImage(image, new Rectangle(0, 0, width * p / 200, height), 0, 0, width / 2, height, GraphicsUnit.Pixel);
                            graphics.DrawImage(image, new Rectangle(width - width * p / 200, 0, width * p / 200, height), width / 2, 0, width / 2, height, GraphicsUnit.Pixel);
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height * p / 200), 0, 0, width, height / 2, GraphicsUnit.Pixel);
                            graphics.DrawImage(image, new Rectangle(0, height - height * p / 200, width, height * p / 200), 0, height / 2, width, height / 2, GraphicsUnit.Pixel);
                            break;
                        }
                    case EffectKind.YAxisInterlacing:
                        {
                            // Squeezes the top half into a band growing down from the top edge,
                            // and the bottom half into one growing up from the bottom.
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height * p / 200), 0, 0, width, height / 2, GraphicsUnit.Pixel);
                            graphics.DrawImage(image, new Rectangle(0, height - height * p / 200, width, height * p / 200), 0, height / 2, width, height / 2, GraphicsUnit.Pixel);
                            break;
                        }
                    case EffectKind.ZoomBlocks:
                        {
                            // Each grid cell is drawn at p percent of its size, centered in its
                            // own cell. With width 600, gs 6 and p 50, a 50 px target is offset by
                            // 50 - 25 = 25.
                            for (int row = 0; row <= gs - 1; row++)
                            {
                                for (int column = 0; column <= gs - 1; column++)
                                {
                                    Rectangle source = new Rectangle(column * (width / gs), row * (height / gs), width / gs, height / gs);
                                    Rectangle target = new Rectangle(column * (width / gs), row * (height / gs), width / gs * p / 100, height / gs * p / 100);
                                    target.Offset(width / (gs * 2) - target.Width / 2, height / (gs * 2) - target.Height / 2);
                                    graphics.DrawImage(image, target, source, GraphicsUnit.Pixel);
                                }
                            }
                            break;
                        }
                    case EffectKind.HorizontalBlinds:
                        {
                            // Each horizontal band is squeezed to p percent of its height and
                            // recentered inside the band, like slats opening.
                            for (int row = 0; row <= gs - 1; row++)
                            {
                                Rectangle source = new Rectangle(0, row * (height / gs), width, height / gs);
                                Rectangle target = new Rectangle(0, row * (height / gs), width, height / gs * p / 100);
                                target.Offset(0, height / (gs * 2) - target.Height / 2);
                                graphics.DrawImage(image, target, source, GraphicsUnit.Pixel);
                            }
                            break;
                        }
                    case EffectKind.VerticalBlinds:
                        {
                            // Each vertical column is squeezed to p percent of its width and
                            // centered in the column.
                            for (int column = 0; column <= gs - 1; column++)
                            {
                                Rectangle source = new Rectangle(column * (width / gs), 0, width / gs, height);
                                Rectangle target = new Rectangle(column * (width / gs), 0, width / gs * p / 100, height);
                                target.Offset(width / (gs * 2) - target.Width / 2, 0);
                                graphics.DrawImage(image, target, source, GraphicsUnit.Pixel);
                            }
                            break;
                        }
                    case EffectKind.ClockWiseScan:
                        {
                            // Below 100 the overlay shows only inside the spiral. At 100 the clip
                            // is skipped and the whole overlay is drawn.
                            if (p < 100)
                            {
                                this.clipPath = this.CreateSpiralPath(width, height, p);
                                graphics.SetClip(this.clipPath, CombineMode.Replace);
                                this.clipPath.Dispose();
                            }
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            break;
                        }
                    case EffectKind.CounterClockWiseScan:
                        {
                            // Exclude removes the spiral from the reset, infinite clip, so the
                            // overlay shows everywhere except inside the spiral.
                            if (p < 100)
                            {
                                this.clipPath = this.CreateSpiralPath(width, height, p);
                                graphics.SetClip(this.clipPath, CombineMode.Exclude);
                                this.clipPath.Dispose();
                            }
                            graphics.DrawImage(image, new Rectangle(0, 0, width, height), 0, 0, width, height, GraphicsUnit.Pixel);
                            break;
                        }
                }
                // The same bitmap is redrawn every step, so each frame has to be an independent
                // copy taken after the effect is drawn.
                frames[frame] = (Image)bitmap.Clone();
            }
            // The working surface is disposed here. The cloned frames returned to the caller are
            // separate bitmaps.
            graphics.Dispose();
            bitmap.Dispose();
            return frames;
        }

        /// <summary>
        /// Traces a spiral as straight segments. Radius units run from max(percent - 100, 0) up to
        /// percent in steps of 0.1, and scale maps 100 units to the larger image side. With
        /// gridSize 6, each 100 units turn six full circles. At percent 50 that means three turns
        /// out to half the larger side.
        /// </summary>
        private GraphicsPath CreateSpiralPath(int width, int height, int percent)
        {
            double angleStep = this.gridSize * 6.283185307179586 / 100.0;
            double scale = Math.Max(width, height) / 100.0;
            GraphicsPath path = new GraphicsPath(FillMode.Winding);
            float centerX = width / 2;
            float centerY = height / 2;
            // For percent values up to 100 this clamps to 0, so the spiral always starts at the
            // center.
            double radius = percent - 100;
            double end = percent;
            if (radius < 0.0)
            {
                radius = 0.0;
            }
            double angle = angleStep * end;
            // The radius here is 0 whenever percent is at most 100, so this first point is the
            // center whatever the angle. The first segment has no length.
            PointF previous = new PointF(Convert.ToSingle(centerX + radius * scale * Math.Cos(angle)), Convert.ToSingle(centerY + radius * scale * Math.Sin(angle)));
            angle = angleStep * radius;
            while (radius <= end)
            {
                PointF next = new PointF(Convert.ToSingle(centerX + radius * scale * Math.Cos(angle)), Convert.ToSingle(centerY + radius * scale * Math.Sin(angle)));
                // Each segment continues from the last point. Winding fill plus CloseFigure join
                // the outer end back to the start, which fills the area the spiral sweeps.
                path.AddLine(previous, next);
                previous = next;
                radius += 0.1;
                angle += angleStep / 10.0;
            }
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Clears the flag and disables the timer. StopWhenComplete calls this once progress hits
        /// 100.
        /// </summary>
        private void StopAnimation()
        {
            this.isAnimating = false;
            this.timer.Enabled = false;
        }

        /// <summary>
        /// Maps elapsed time onto 0 to 100 over duration. With 2 seconds and 0.5 s elapsed,
        /// progress is 25. The clamp lets the next paint see exactly 100 and stop the timer.
        /// </summary>
        private void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            TimeSpan timeSpan = DateTime.Now - this.startTime;
            this.progress = (int)Convert.ToSingle(100.0 / this.duration.TotalSeconds * timeSpan.TotalSeconds);
            if (this.progress > 100)
            {
                this.progress = 100;
            }
            this.Invalidate();
        }

        /// <summary>
        /// The pen is BorderColor darkened by 40 percent, with alpha scaled by Opacity. For
        /// LightGray (211 per channel), each channel becomes 211 - 84 = 127.
        /// </summary>
        private void DrawBorder(Graphics graphics, TransitionControl control)
        {
            Pen pen = new Pen(this.Darken(this.BorderColor, 40f), -1f);
            try
            {
                // Shrinks the client rectangle by one pixel so the outline's right and bottom
                // edges fall inside the control. FillBackground then fills this same rectangle.
                this.borderRect = new Rectangle(control.ClientRectangle.X, control.ClientRectangle.Y, control.ClientRectangle.Width - 1, control.ClientRectangle.Height - 1);
                graphics.DrawRectangle(pen, this.borderRect);
            }
            finally
            {
                if (pen != null)
                {
                    pen.Dispose();
                }
            }
        }

        private void FillBackground(Graphics graphics, TransitionControl control)
        {
            // With transparency, BackColor is painted first, then FillColor at alpha Opacity * 255
            // on top (0.5 gives 127). An Opacity above 1 pushes alpha past 255, which
            // Color.FromArgb rejects.
            if (this.EnableTransparency)
            {
                SolidBrush backBrush = new SolidBrush(control.BackColor);
                try
                {
                    graphics.FillRectangle(backBrush, this.borderRect);
                    SolidBrush transparentFillBrush = new SolidBrush(Color.FromArgb((int)(control.Opacity * 255), control.FillColor.R, control.FillColor.G, control.FillColor.B));
                    try
                    {
                        graphics.FillRectangle(transparentFillBrush, this.borderRect);
                    }
                    finally
                    {
                        if (transparentFillBrush != null)
                        {
                            transparentFillBrush.Dispose();
                        }
                    }
                }
                finally
                {
                    if (backBrush != null)
                    {
                        backBrush.Dispose();
                    }
                }
                return;
            }
            // Without transparency, FillColor is painted with its own alpha, and Opacity has no
            // effect.
            SolidBrush fillBrush = new SolidBrush(control.FillColor);
            try
            {
                graphics.FillRectangle(fillBrush, this.borderRect);
            }
            finally
            {
                if (fillBrush != null)
                {
                    fillBrush.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the Graphics unchanged. Its only effect is to stop the animation when progress
        /// is exactly 100.
        /// </summary>
        protected Graphics StopWhenComplete(Graphics graphics, TransitionControl control)
        {
            if (this.progress == 100)
            {
                this.StopAnimation();
            }
            return graphics;
        }

        /// <summary>
        /// The first DrawBorder computes borderRect for the fill. The second redraws the outline,
        /// because the fill covers the first one.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            this.DrawBorder(pe.Graphics, this);
            this.FillBackground(pe.Graphics, this);
            this.DrawBorder(pe.Graphics, this);
            this.StopWhenComplete(pe.Graphics, this);
        }

        /// <summary>
        /// Invalidating after the base handler repaints the border at the new size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Invalidate();
        }

        /// <summary>
        /// Moves each color channel toward 255 by fAmt percent, and scales alpha by Opacity. With R
        /// 100 and fAmt 40, R becomes 100 + 62 = 162. Values outside 0 to 100 throw.
        /// </summary>
        private Color Lighten(Color color, float fAmt)
        {
            if (fAmt < 0f || fAmt > 100f)
            {
                throw new ArgumentOutOfRangeException(MessageText.adm(1880496309u));
            }
            int a = (int)(color.A * this.Opacity);
            int r = color.R + Convert.ToInt32((255 - color.R) / 100f * fAmt);
            int g = color.G + Convert.ToInt32((255 - color.G) / 100f * fAmt);
            int b = color.B + Convert.ToInt32((255 - color.B) / 100f * fAmt);
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Moves each channel toward 0 by fAmt percent and scales alpha by Opacity. With R 200 and
        /// fAmt 40, R becomes 120. Values outside 0 to 100 throw.
        /// </summary>
        private Color Darken(Color color, float fAmt)
        {
            if (fAmt < 0f || fAmt > 100f)
            {
                throw new ArgumentOutOfRangeException(MessageText.adm(1880496309u));
            }
            int a = (int)(color.A * this.Opacity);
            int r = color.R - Convert.ToInt32(color.R / 100f * fAmt);
            int g = color.G - Convert.ToInt32(color.G / 100f * fAmt);
            int b = color.B - Convert.ToInt32(color.B / 100f * fAmt);
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// When disposing, releases the component container if there is one and the timer, then
        /// passes to the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            if (disposing)
            {
                this.timer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the component container and turns on font-based automatic scaling.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
