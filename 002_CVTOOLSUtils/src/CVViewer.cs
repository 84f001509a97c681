/*
 * A WinForms control that shows one image held in an unmanaged buffer the viewer owns, and draws
 * lime polylines, called edges, over it. Zoom (mouse wheel, '+' and '-') and pan (left-button
 * drag) change conversionScale and T_offsetImageToControl. updateTransformations turns these into
 * the image-to-control matrix, its inverse, and the source rectangle that OnPaint stretches over
 * the whole control. A change to scale or offset must be followed by updateTransformations and
 * then Refresh. A new image size and each resize of the control reset the view through
 * fitToControl, and edge data is accepted only once an image is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Windows;

namespace CVTOOLSUtils
{
    /// <summary>
    /// Raised by CVViewer.OnPaint through CVViewer.PaintEnd, once each paint has drawn the image
    /// and its edges.
    /// </summary>
    public delegate void PaintEndDelegate();

    public class CVViewer : UserControl
    {
        #region member variables

        /// <summary>
        /// OnPaint reads this many entries from the arrays. Because the fields are public they can
        /// be set without copying any data, so they must not exceed what the arrays actually hold.
        /// </summary>
        public int numEdges = 0;
        public int numPoints = 0;
        /// <summary>
        /// Invoked on the UI thread; a paint that throws, such as one with no image set, does not
        /// raise it.
        /// </summary>
        public event PaintEndDelegate PaintEnd;
        private bool showEdges = true;
        // fix the maximum number of points and edges
        public double[] coordU = new double[1000000];
        public double[] coordV = new double[1000000];
        /// <summary>
        /// edgeLength[k] is the number of consecutive points in coordU/coordV that belong to edge
        /// k, with edges stored back to back. Lengths {3, 2} mean edge 0 uses points 0–2 and edge 1
        /// uses points 3–4.
        /// </summary>
        public int[] edgeLength = new int[1000000];
        public int[] edgeType = new int[1000000];

        /// <summary>
        /// Disposed in Dispose together with the image and the back buffer.
        /// </summary>
        private Pen edgePen = new Pen(Color.Lime, 2.0f);

        /// <summary>
        /// A Bitmap built over imageData rather than over a copy of it, so what it shows is
        /// whatever the buffer holds.
        /// </summary>
        private Bitmap image = null;
        /// <summary>
        /// The geometry fields all start at zero, so the first image of nonzero size always
        /// allocates a buffer. imageSize is always imageStep × imageHeight bytes.
        /// </summary>
        private int imageWidth = 0;
        private int imageHeight = 0;
        private int imageDepth = 0;
        private int imageStep = 0;
        private int imageSize = 0;
        /// <summary>
        /// Comes from AllocHGlobal and is owned by the viewer; it is freed when the geometry
        /// changes and in Dispose.
        /// </summary>
        private IntPtr imageData = IntPtr.Zero;

        /// <summary>
        /// The source rectangle, in image pixels, that maps onto areaControl4Draw;
        /// updateTransformations recomputes it.
        /// </summary>
        private RectangleF portionImage2Draw = new RectangleF();
        /// <summary>
        /// The destination rectangle always starts at the control's origin, and fitToControl sizes
        /// it to the control.
        /// </summary>
        private RectangleF areaControl4Draw = new RectangleF();
        private Bitmap backbufferImage;

        private bool zoomEnabled = true;
        /// <summary>
        /// Control pixels per image pixel: a 640-pixel-wide image fitted into a 320-pixel-wide
        /// control gives 0.5.
        /// </summary>
        private double conversionScale = 1.0;
        /// <summary>
        /// Row-major [s 0 tx; 0 s ty; 0 0 1], where s is conversionScale and (tx, ty) is
        /// T_offsetImageToControl. The next array holds its inverse, and updateTransformations
        /// rebuilds both together.
        /// </summary>
        private double[] H_imageToControlCoords = new double[9];
        private double[] H_controlToImageCoords = new double[9];
        /// <summary>
        /// The control-pixel position where image pixel (0, 0) lands.
        /// </summary>
        private double[] T_offsetImageToControl = new double[2];
        /// <summary>
        /// The offset at the moment the left button went down. Each MouseMove sets the offset from
        /// the total drag distance, so small increments do not pile up.
        /// </summary>
        private double[] T_initialOffsetImageToControl = new double[2];

        private bool panEnabled = true;
        /// <summary>
        /// Set by a left press while panning is enabled and cleared when the left button is
        /// released; MouseMove pans only while it is set.
        /// </summary>
        private bool mouseClicked = false;
        private Point dragPstart = new Point();
        private Point dragPend = new Point();
        #endregion
        #region constructor
        public CVViewer()
        {
            this.InitializeComponent();


            this.backbufferImage = new Bitmap(this.Width, this.Height);

            #region control attributes setting                            

            // UserPaint, AllPaintingInWmPaint and OptimizedDoubleBuffer send all drawing through
            // OnPaint into an off-screen buffer and skip the separate background erase, which
            // keeps zoom and drag repaints from flickering.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            #endregion

            #region init areas to draw
            this.areaControl4Draw.X = 0;
            this.areaControl4Draw.Y = 0;

            this.portionImage2Draw.X = 0;
            this.portionImage2Draw.Y = 0;
            #endregion

            #region events setting            
            // Each resize refits the image and discards the current zoom and pan.
            this.Resize += new EventHandler(this.CVViewer_Resize);
            // Now this control is managing the MouseWheel
            this.MouseWheel += new MouseEventHandler(CVViewer_MouseWheel);
            this.MouseDown += new MouseEventHandler(CVViewer_MouseDown);
            this.MouseMove += new MouseEventHandler(CVViewer_MouseMove);
            this.MouseUp += new MouseEventHandler(CVViewer_MouseUp);
            // Key presses arrive only while the control has focus.
            this.KeyPress += new KeyPressEventHandler(CVViewer_KeyPress);
            #endregion
        }

        #endregion

        #region public methods

        /// <summary>
        /// Returns a copy of the image-to-control matrix, for use with CVMath.MATHTransformPoint.
        /// The copy does not follow later zoom, pan or fit, so fetch it again after the view
        /// changes.
        /// </summary>
        public double[] Hi2c()
        {
            double[] Hic = new double[9];
            H_imageToControlCoords.CopyTo(Hic, 0);
            return Hic;
        }
        /// <summary>
        /// A copy of the control-to-image inverse, e.g. to turn a mouse position into image
        /// coordinates. Like Hi2c, it goes stale when the view changes.
        /// </summary>
        public double[] Hc2i()
        {
            double[] Hci = new double[9];
            H_controlToImageCoords.CopyTo(Hci, 0);
            return Hci;
        }
        /// <summary>
        /// Zeroes only the counts; the arrays keep their contents, but OnPaint reads nothing beyond
        /// the counts.
        /// </summary>
        public void ResetEdgesData()
        {
            this.numEdges = this.numPoints = 0;
        }

        /// <summary>
        /// Copies nPoints coordinates from cX and cY and nEdges lengths from lEdges into the fixed
        /// arrays, then returns true. Array.Copy throws if a source is shorter than its count or a
        /// count exceeds 1,000,000. The lengths should add up to nPoints, because OnPaint walks
        /// them back to back. With no image it returns false and changes nothing. With nPoints of
        /// zero the counts are still stored, nothing is copied, and it returns false.
        /// </summary>
        public bool SetEdgesData(Int32 nPoints, Int32 nEdges, double[] cX, double[] cY, int[] lEdges)
        {
            if (this.image == null) return false;
            this.numEdges = nEdges;
            this.numPoints = nPoints;
            if (nPoints > 0)
            {
                Array.Copy(cX, this.coordU, nPoints);
                Array.Copy(cY, this.coordV, nPoints);
                Array.Copy(lEdges, this.edgeLength, nEdges);
                return true;
            }
            else
                return false;
        }

        #region Events

        private void CVViewer_KeyPress(object sender, KeyPressEventArgs e)
        {

            // '+' and '-' change the scale by a factor of 1.2 and are ignored while zoom is
            // disabled; 'f' refits either way.
            switch (e.KeyChar)
            {
                case '+':
                    if (!this.zoomEnabled) break;
                    performZoom(this.conversionScale * 1.2);
                    break;
                case '-':
                    if (!this.zoomEnabled) break;
                    performZoom(this.conversionScale / 1.2);
                    break;
                case 'f':
                    fitToControl();
                    break;
                default: break;
            }

        }


        private void CVViewer_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends the drag; the offset reached by the last MouseMove stays in place.
            if (this.mouseClicked && (e.Button == MouseButtons.Left))
            {
                this.mouseClicked = false;
            }
        }

        private void CVViewer_MouseDown(object sender, MouseEventArgs e)
        {
            switch (e.Button)
            {
                case MouseButtons.Left:
                    if (this.panEnabled)
                    {
                        this.mouseClicked = true;
                        this.dragPstart.X = e.X;
                        this.dragPstart.Y = e.Y;
                        // Snapshots the offset so the drag is measured from where it started.
                        this.T_initialOffsetImageToControl[0] = this.T_offsetImageToControl[0];
                        this.T_initialOffsetImageToControl[1] = this.T_offsetImageToControl[1];


                    }
                    break;
                case MouseButtons.Right:
                    break;
                default:
                    break;
            }

        }

        private void CVViewer_MouseMove(object sender, MouseEventArgs e)
        {

            if (this.mouseClicked)
            {
                this.dragPend.X = e.X;
                this.dragPend.Y = e.Y;
                // The new offset is the snapshot plus the total mouse travel. Offset (10, 20) at
                // the press, a press at (100, 50) and the mouse now at (130, 40) give (40, 10).
                this.T_offsetImageToControl[0] = this.T_initialOffsetImageToControl[0] + (this.dragPend.X - this.dragPstart.X);
                this.T_offsetImageToControl[1] = this.T_initialOffsetImageToControl[1] + (this.dragPend.Y - this.dragPstart.Y);
                this.updateTransformations();
                this.Refresh();
            }
        }

        private void CVViewer_Resize(object sender, EventArgs e)
        {
            this.fitToControl();
        }

        private void CVViewer_MouseWheel(object sender, MouseEventArgs e)
        {
            if (this.zoomEnabled)
            {
                double new_scale = this.conversionScale;
                // Only the sign of Delta matters, so each wheel event zooms by exactly one 1.2
                // step however far the wheel turned.
                if (e.Delta > 0)
                {
                    new_scale = new_scale * 1.2;
                }
                else
                {
                    new_scale = new_scale / 1.2;
                }
                performZoom(new_scale);
            }
        }

        #endregion

        /// <summary>
        /// Changes the scale while keeping the image point under the control's centre fixed. It
        /// maps the centre to image coordinates before and after the scale change, then shifts the
        /// offset by that drift times the new scale. Example: a control 400 wide with offset 0 and
        /// scale 1 shows image x 200 at its centre; at scale 1.2 the centre would show 166.67. The
        /// drift, −33.33 × 1.2, gives −40, and (200 + 40) / 1.2 = 200 again.
        /// </summary>
        private void performZoom(double new_scale)
        {
            double xC = 0.5 * this.Width;
            double yC = 0.5 * this.Height;
            double xI_c = 0.0;
            double yI_c = 0.0;
            double xI_n = 0.0;
            double yI_n = 0.0;
            CVMath.MATHTransformPoint(ref xI_c, ref yI_c, xC, yC, this.H_controlToImageCoords);
            this.conversionScale = new_scale;
            this.updateTransformations();
            CVMath.MATHTransformPoint(ref xI_n, ref yI_n, xC, yC, this.H_controlToImageCoords);
            double xT = (xI_n - xI_c) * new_scale;
            double yT = (yI_n - yI_c) * new_scale;
            // The image extent, in image pixels, that the control would show at the new scale.
            // Once this exceeds the image in both directions, zooming out stops at the fitted
            // view.
            double w_i = this.areaControl4Draw.Width / new_scale;
            double h_i = this.areaControl4Draw.Height / new_scale;
            if ((w_i > this.imageWidth) && (h_i > this.imageHeight))
            {
                this.fitToControl();
                return;
            }
            this.T_offsetImageToControl[0] += xT;
            this.T_offsetImageToControl[1] += yT;
            this.conversionScale = new_scale;
            // The transformations are rebuilt a second time because the offset changed after the
            // first rebuild.
            this.updateTransformations();

            this.Refresh();
        }


        /// <summary>
        /// Initializes this image with a grayscale default palette.
        /// </summary>
        /// <remarks>
        /// This is called by the different setters when 
        /// a new 8 bit image has been created or filled.
        /// </remarks>
        private void setDefaultPalette()
        {
            if (this.image == null) return;
            // Bitmap.Palette returns a copy, so the entries are edited on that copy and assigned
            // back below; without the assignment the change would be lost.
            ColorPalette monoPlt = this.image.Palette;
            for (int i = 0; i < 256; i++)
            {
                // Entry i becomes gray level i, so byte values show as intensities from 0 (black)
                // to 255 (white).
                monoPlt.Entries[i] = Color.FromArgb(i, i, i);
            }
            this.image.Palette = monoPlt;
        }

        /// <summary>
        /// Converts a given CVTOOLS image pixel format to System.Drawing.Imaging.
        /// </summary>
        /// <param name="pf">The CVTOOLS pixel</param>
        /// <returns>the corresponding System.Drawing.Imaging.PixelFormat, 
        /// PixelFormat.Undefined if no correspondence.</returns>
        public static System.Drawing.Imaging.PixelFormat ConvertPixFormat(cv_pixel_format pf)
        {
            // BGR_24 and RGB_24 both map to GDI+'s single 24-bit layout, which stores blue first;
            // SetImageData swaps bytes for RGB_24 data.
            System.Drawing.Imaging.PixelFormat res = System.Drawing.Imaging.PixelFormat.Undefined;
            switch (pf)
            {
                case cv_pixel_format.BGR_24:

                    res = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                    break;
                case cv_pixel_format.RGB_24:
                    res = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
                    break;
                case cv_pixel_format.ABGR_32:
                case cv_pixel_format.ARGB_32:
                case cv_pixel_format.BGRA_32:
                    res = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
                    break;
                case cv_pixel_format.RGBA_32:
                    // Format32bppRgb does not treat the fourth byte as alpha.
                    res = System.Drawing.Imaging.PixelFormat.Format32bppRgb;
                    break;
                case cv_pixel_format.GRAYSCALE:
                    res = System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
                    break;
                default:
                    break;
            }
            return res;
        }

        /// <summary>
        /// Its signature matches SetImageData, so the call can be reissued through Invoke.
        /// </summary>
        private delegate void SetImageDataDelegate(byte[] data, int imwidth, int imheight, int imdepth, int imstep, cv_pixel_format pix_format);

        /// <summary>
        /// Copies caller pixel data into an unmanaged buffer that backs the displayed Bitmap,
        /// marshalling to the UI thread if needed. The buffer and Bitmap are rebuilt only when
        /// width, height, depth or row step change, and data must hold at least imstep * imheight
        /// bytes. Exceptions are swallowed.
        /// </summary>
        public unsafe void SetImageData(byte[] data, int imwidth, int imheight,
            int imdepth, int imstep, cv_pixel_format pix_format)
        {
            try
            {
                // If into a different thread -> we Execute this code on owning thread.
                if (this.InvokeRequired)
                {
                    SetImageDataDelegate dm = new SetImageDataDelegate(SetImageData);
                    // Invoke blocks until the UI thread has finished the copy, so the caller may
                    // reuse data once SetImageData returns.
                    this.Invoke(dm, new object[] { data, imwidth, imheight, imdepth, imstep, pix_format });
                }
                else
                {
                    bool needFit = false;
                    // A null buffer leaves the current image and view unchanged.
                    if (data == null) return;
                    // A change of pix_format alone keeps the existing Bitmap and its pixel format;
                    // only a change in geometry triggers a rebuild.
                    if (imwidth != this.imageWidth || imheight != this.imageHeight || imdepth != this.imageDepth || imstep != this.imageStep)
                    {
                        // first free previously allocated memory.
                        if (this.imageData != IntPtr.Zero)
                        {
                            Marshal.FreeHGlobal(this.imageData);
                        }
                        this.imageWidth = imwidth;
                        this.imageHeight = imheight;
                        this.imageDepth = imdepth;
                        this.imageStep = imstep;
                        // The byte count of the whole buffer, row padding included: 640 × 480 RGB
                        // with step 1920 gives 921,600.
                        this.imageSize = this.imageStep * this.imageHeight;
                        this.imageData = Marshal.AllocHGlobal(this.imageSize);
                        if (this.image != null) this.image.Dispose();
                        // Depths other than 1, 3 or 4 drop the image, whose buffer was just freed,
                        // and return before a Bitmap is built.
                        switch (this.imageDepth)
                        {
                            case 3: // RGB
                            case 4: // RGBA
                                // The Bitmap reads its pixels from imageData in place, and GDI+
                                // requires imstep to be a multiple of 4 for this constructor.
                                this.image = new Bitmap(this.imageWidth, this.imageHeight, this.imageStep, ConvertPixFormat(pix_format), this.imageData);
                                break;
                            case 1: // grayscale
                                this.image = new Bitmap(this.imageWidth, this.imageHeight, this.imageStep, ConvertPixFormat(pix_format), this.imageData);
                                this.setDefaultPalette();
                                break;
                            default:
                                this.image = null;
                                return;

                        }
                        // Only a rebuilt buffer refits; frames of the same size keep the user's
                        // zoom and pan.
                        needFit = true;
                    }

                    // Pins data so its address stays valid during the native copy.
                    fixed (byte* pdata = data)
                    {
                        BitmapData bmdata = this.image.LockBits(new Rectangle(0, 0, this.imageWidth, this.imageHeight),
                            System.Drawing.Imaging.ImageLockMode.WriteOnly, this.image.PixelFormat);

                        // A single block copy of imageSize bytes, row padding included, into the
                        // locked Bitmap.
                        CopyMemory(bmdata.Scan0, (IntPtr)pdata, (uint)this.imageSize);
                        // Swaps bytes 0 and 2 of every pixel for any depth above 1, stepping by
                        // the image depth, unless the data already has GDI+'s blue-first order.
                        if (imageDepth > 1 && pix_format != cv_pixel_format.BGR_24 && pix_format != cv_pixel_format.BGRA_32) this.invertComponents(bmdata.Scan0, this.imageWidth, this.imageHeight, this.imageStep);

                        this.image.UnlockBits(bmdata);
                        // Reapplied after each frame so an indexed image keeps the grayscale
                        // palette.
                        if (this.image.PixelFormat == PixelFormat.Format8bppIndexed) this.setDefaultPalette();
                    }
                    if (needFit)
                        this.fitToControl();
                    else
                        this.Refresh();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Bytes per pixel for the formats the Image setter handles; -1 for any other format, which
        /// makes the setter throw. Unlike ImageUtils.GetImageDepth, it rejects Format32bppRgb and
        /// Format32bppPArgb.
        /// </summary>
        int GetImageDepth(Bitmap I)
        {
            int res = -1;
            switch (I.PixelFormat)
            {
                case PixelFormat.Canonical:
                case PixelFormat.Format32bppArgb:
                    res = 4;
                    break;
                case PixelFormat.Format24bppRgb:
                    res = 3;
                    break;
                case PixelFormat.Format8bppIndexed:
                    res = 1;
                    break;
                default: break;
            }
            return res;
        }

        #endregion

        #region public members

        /// <summary>
        /// The setter copies the given bitmap's pixels into the viewer's own buffer, so the
        /// caller's bitmap can be disposed afterwards. Setting an image clears edge data, and
        /// setting null clears the image without freeing the buffer. A pixel format that
        /// GetImageDepth doesn't list throws an ArgumentException before the shown image is touched.
        /// </summary>
        public Bitmap Image
        {
            get
            {
                return this.image;
            }

            set
            {
                this.ResetEdgesData();
                if (value == null)
                {
                    this.image = null;
                    return;
                }

                bool needFit = false;

                int newDepth = GetImageDepth(value);
                if (newDepth < 0) throw new ArgumentException("Pixel format not handled: " + value.PixelFormat);
                if (value.Width != this.imageWidth || value.Height != this.imageHeight || newDepth != this.imageDepth)
                {
                    // first free previously allocated memory.
                    if (this.imageData != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(this.imageData);
                    }

                    this.imageWidth = value.Width;
                    this.imageHeight = value.Height;
                    this.imageDepth = newDepth;
                    // Rounds the row length up to a multiple of 4 bytes, as GDI+ strides require.
                    // Width 101 at depth 3 is 303 bytes, so the step becomes 303 + 4 − 3 = 304;
                    // width 100 gives 300 unchanged.
                    if ((this.imageWidth * this.imageDepth) % 4 == 0)
                    {
                        this.imageStep = this.imageWidth * this.imageDepth;
                    }
                    else
                    {
                        this.imageStep = this.imageWidth * this.imageDepth + 4 - ((this.imageWidth * this.imageDepth) % 4);
                    }
                    this.imageSize = this.imageStep * this.imageHeight;
                    this.imageData = Marshal.AllocHGlobal(this.imageSize);
                    needFit = true;
                }
                // The single block copy relies on the source's locked stride equalling imageStep,
                // which holds because GDI+ pads its rows to 4 bytes the same way.
                BitmapData b = value.LockBits(new Rectangle(0, 0, this.imageWidth, this.imageHeight), ImageLockMode.ReadOnly, value.PixelFormat);
                CopyMemory(this.imageData, b.Scan0, (uint)this.imageSize);
                value.UnlockBits(b);

                if (this.image != null) this.image.Dispose();
                // Unlike SetImageData, a new Bitmap is built on every set, taking the source's
                // pixel format.
                this.image = new Bitmap(this.imageWidth, this.imageHeight, this.imageStep, value.PixelFormat, this.imageData);
                // An indexed source's own palette is not carried over; the grayscale palette is
                // applied instead.
                if (value.PixelFormat == PixelFormat.Format8bppIndexed) this.setDefaultPalette();
                if (needFit) this.fitToControl();
                this.Refresh();
            }
        }
        #endregion

        #region Imports

        /// <summary>
        /// Win32 RtlMoveMemory, which also handles overlapping ranges; it is available only on
        /// Windows.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr Destination, System.IntPtr Source, uint Length);

        #endregion


        #region class methods

        /// <summary>
        /// Swaps bytes 0 and 2 of each pixel in place, turning R,G,B order into B,G,R and back. It
        /// runs only when the step covers at least 3 bytes per pixel. It advances by the imageDepth
        /// field rather than a parameter, so 4-byte pixels keep their fourth byte where it is.
        /// </summary>
        private unsafe void invertComponents(IntPtr ptrdata, int width, int height, int step)
        {
            if (step >= 3 * width)
            {
                byte* ptr = (byte*)ptrdata.ToPointer();
                byte* ptr_aux;
                byte tmp;

                for (int v = 0; v < height; v++)
                {
                    // Each row starts at v × step, so padding bytes at row ends are never touched.
                    ptr_aux = ptr + v * step; // byte pointer to next line
                    for (int u = 0; u < width; u++)
                    {
                        tmp = *ptr_aux;
                        *ptr_aux = *(ptr_aux + 2);
                        *(ptr_aux + 2) = tmp;
                        ptr_aux += this.imageDepth;
                    }
                }
            }
        }
        /// <summary>
        /// Scales the image so it fits entirely inside the control, keeping its aspect ratio and
        /// centring it along the other axis. Does nothing without an image or while the control
        /// has no area, as when its window is minimised.
        /// </summary>
        public void fitToControl()
        {
            if (image == null || this.Width == 0 || this.Height == 0) return;
            int controlWidth = this.Width;
            int controlHeight = this.Height;
            this.areaControl4Draw.Width = this.Width;
            this.areaControl4Draw.Height = this.Height;

            // The smaller of the two scales is used, so the whole image fits.
            float verticalScale = (float)controlHeight / (float)this.imageHeight;
            float horizontalScale = (float)controlWidth / (float)this.imageWidth;

            // Example: a 640 × 480 image in a 400 × 400 control gives scales 0.625 and 0.833. The
            // smaller, 0.625, wins, the image becomes 300 high, and the vertical offset is 0.5 ×
            // (400 − 300) = 50.
            if (horizontalScale < verticalScale) // we fit horizontally
            {
                this.conversionScale = horizontalScale;
                this.T_offsetImageToControl[0] = 0.0;
                this.T_offsetImageToControl[1] = 0.5 * (controlHeight - this.conversionScale * this.imageHeight);
            }
            else                                    // we fit vertically
            {
                this.conversionScale = verticalScale;
                this.T_offsetImageToControl[0] = 0.5 * (controlWidth - this.conversionScale * this.imageWidth);
                this.T_offsetImageToControl[1] = 0.0;
            }

            this.updateTransformations();
            // The back buffer is recreated to match the current control size.
            this.backbufferImage.Dispose();
            this.backbufferImage = new Bitmap(this.Width, this.Height);
            this.Refresh();
        }
        // it is important to be careful here as we need the image
        // to fit exactly in the control (symmetrically)
        private void updateTransformations()
        {
            this.H_imageToControlCoords[0] = this.conversionScale;
            this.H_imageToControlCoords[1] = 0.0;
            this.H_imageToControlCoords[2] = this.T_offsetImageToControl[0];
            this.H_imageToControlCoords[3] = 0.0;
            this.H_imageToControlCoords[4] = this.conversionScale;
            this.H_imageToControlCoords[5] = this.T_offsetImageToControl[1];
            this.H_imageToControlCoords[6] = 0.0;
            this.H_imageToControlCoords[7] = 0.0;
            this.H_imageToControlCoords[8] = 1.0;

            // The inverse of a scale-and-offset matrix has scale 1/s and offset −t/s. Its
            // determinant is s², so below s = 0.001 MATHInv3x3 returns -1 and the previous inverse
            // stays in place.
            CVMath.MATHInv3x3(ref this.H_controlToImageCoords, this.H_imageToControlCoords);
            // transform the limit corner points to create the image region to draw

            double px = 0.0, py = 0.0;
            // The last control pixel is mapped, not the control's edge. The width below adds back
            // one control pixel's worth of image, since H_controlToImageCoords[0] is 1/s.
            double px2 = this.Width - 1, py2 = this.Height - 1;
            double imXStart = 0.0, imYStart = 0.0;
            double imXEnd = 0.0, imYEnd = 0.0;

            CVMath.MATHTransformPoint(ref imXStart, ref imYStart, px, py, this.H_controlToImageCoords);
            CVMath.MATHTransformPoint(ref imXEnd, ref imYEnd, px2, py2, this.H_controlToImageCoords);
            this.portionImage2Draw.X = (float)imXStart;
            this.portionImage2Draw.Y = (float)imYStart;
            // Example: s = 2, a control 400 wide and offset 0 give 399/2 + 1/2 = 200 image pixels,
            // which is exactly 400 control pixels at scale 2.
            this.portionImage2Draw.Width = (float)(imXEnd - imXStart + this.H_controlToImageCoords[0]);
            this.portionImage2Draw.Height = (float)(imYEnd - imYStart + this.H_controlToImageCoords[4]);
        }

        /// <summary>
        /// Draws message centred in a 60-pixel band across the top of the drawing area, in
        /// semi-transparent blue with alpha 120.
        /// </summary>
        private void WriteMessageOverlay(string message, Graphics g)
        {
            // Create font and brush.
            string font_name = "Arial Bold";
            SolidBrush drawBrush = new SolidBrush(Color.FromArgb(120, 70, 70, 255));
            int font_size = 30;
            StringFormat drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Center;
            drawFormat.LineAlignment = StringAlignment.Center;
            Rectangle r = new Rectangle(0, 0, (int)this.areaControl4Draw.Width, 2 * font_size);
            g.DrawString(message, new Font(font_name, font_size), drawBrush, r, drawFormat);
        }
        private delegate void RefreshDelegate();

        /// <summary>
        /// Re-invokes itself on the UI thread when called from another thread, so any thread may
        /// request a repaint; base.Refresh then repaints at once.
        /// </summary>
        public override void Refresh()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new RefreshDelegate(this.Refresh));
                return;
            }
            base.Refresh();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Black fills whatever the image does not cover, such as the bands left by
                // fitToControl.
                e.Graphics.Clear(Color.Black);

                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                // Nearest-neighbour sampling keeps magnified pixels as sharp blocks instead of
                // blurring them.
                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;

                // Draws the visible image rectangle stretched over the whole control, which
                // applies conversionScale. With no image set, DrawImage throws; the catch below
                // swallows it, leaving the black background and skipping PaintEnd.
                e.Graphics.DrawImage(this.image, this.areaControl4Draw, this.portionImage2Draw, GraphicsUnit.Pixel);
                
                if(this.showEdges)
                {
                    // A running index into coordU/coordV across all edges; edge k starts where
                    // edge k−1 ended.
                    int i = 0;
                    double cx1 = 0.0, cy1 = 0.0;
                    double cx2 = 0.0, cy2 = 0.0;
                    for (int edge = 0; edge < this.numEdges; edge++)
                    {
                        for (int pointIndex = 0; pointIndex < this.edgeLength[edge]; pointIndex++)
                        {
                            // Each point except an edge's last starts a segment to the next point,
                            // so an edge of n points draws n − 1 segments and a one-point edge
                            // draws none here.
                            if ((pointIndex != (this.edgeLength[edge] - 1)) && (this.edgeLength[edge]>1))
                            {
                                // The first segment transforms both of its ends; later segments
                                // reuse the previous end, so each point is transformed only once.
                                if (pointIndex == 0)
                                {
                                    CVMath.MATHTransformPoint(ref cx1, ref cy1, coordU[i], coordV[i], H_imageToControlCoords);
                                    CVMath.MATHTransformPoint(ref cx2, ref cy2, coordU[i + 1], coordV[i + 1], H_imageToControlCoords);
                                }
                                else
                                {
                                    cx1 = cx2;
                                    cy1 = cy2;
                                    CVMath.MATHTransformPoint(ref cx2, ref cy2, coordU[i + 1], coordV[i + 1], H_imageToControlCoords);
                                }
                                e.Graphics.DrawLine(edgePen, (float)cx1, (float)cy1, (float)cx2, (float)cy2);
                            }
                            i++;
                        }
                        e.Graphics.DrawLine(edgePen, (float)cx1, (float)cy1, (float)cx2, (float)cy2);

                        cx2 = 0.0;
                        cy2 = 0.0;
                        cx1 = 0.0;
                        cy1 = 0.0;
                    }
                }
                if (this.PaintEnd != null) this.PaintEnd();
            }
            catch (Exception)
            {
              
            }

        }

        #endregion

        #region additional boilerplate

        /// <summary>
        /// When disposing, frees the Bitmap before the unmanaged buffer it reads from, then zeroes
        /// the pointer so a later Dispose skips the free.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                if (this.image != null) this.image.Dispose();
                this.edgePen.Dispose();
                this.backbufferImage.Dispose();
                if (this.imageData != IntPtr.Zero) Marshal.FreeHGlobal(this.imageData);
                this.imageData = IntPtr.Zero;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer container, created by InitializeComponent and disposed in Dispose.
        /// </summary>
        private IContainer components;
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion

    }
}
