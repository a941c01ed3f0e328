/*
 * Draws a shell location as a row of path segments between an icon, an up button, a drop-down
 * button and a refresh button. It turns mouse input, and keyboard input forwarded by a host, into
 * events that carry item ID lists. SetAddress takes ownership of a new ID list and frees the
 * previous ones; CreateText then builds one display name, one prefix ID list and one measured
 * width per level. Each paint runs DrawNodes, which picks the first level that fits and records
 * the X positions of texts and separators. Mouse handlers and the Notify methods hit-test against
 * those arrays and keep hover and pressing state in shared fields that drawing reads back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace QTBreadcrumbs
{
    /// <summary>
    /// Owns every ID list it stores: pIDL_Current and each entry of lstPIDLs are freed with
    /// CoTaskMemFree on the next SetAddress or in Dispose. Lists handed to event handlers therefore
    /// stay valid only until then.
    /// </summary>
    class BreadcrumbsBox : Control
    {
        ///<summary>Width for the separator.</summary>
        const int SEPARATOR_WIDTH = 17;

        ///<summary>ImageList to use for icon.</summary>
        ImageList imageList;
        ///<summary>Pen for hot border.</summary>
        Pen penBorderHot;
        ///<summary>Pen for cold border.</summary>
        Pen penBorderCld;
        ///<summary>True when painted once.</summary>
        bool fOncePainted;
        ///<summary>True when the mouse is on the upper button.</summary>
        bool fMouseOnUpBtn;
        ///<summary>True when mouse is on the combo box button.</summary>
        bool fMouseOnCmbBtn;
        ///<summary>True when the mouse is on the refresh button.</summary>
        bool fMouseOnRefreshBtn;
        ///<summary>True when the mouse is down on icon.</summary>
        bool fMouseDownOnIcon;
        ///<summary>The position when mouse down occurred.</summary>
        Point pntMouseDownOnIcon;
        ///<summary>True when button is pressing.</summary>
        bool fButtonPressing;
        ///<summary>True when the menu is showing on the control.</summary>
        bool fMenuIsShowing;
        ///<summary>True when all levels are displayed.</summary>
        bool fAllLevelDisplayed;
        ///<summary>True if need to refresh indices.</summary>
        bool fRequiredRefreshIndices;
        ///<summary>True if combobox dropped down.</summary>
        bool fComboBoxDroppedDown;
        ///<summary>The level of the node to display first.</summary>
        int iDisplayedLevel;
        ///<summary>Counts the number of times a separator is clicked.</summary>
        int iSeparatorClickCount;
        ///<summary>The address of the active breadcrumb.</summary>
        string strAddress;
        ///<summary>True when the last node has child.</summary>
        bool fLastHasChild;
        ///<summary>Key string of the small icon for the current address.</summary>
        string strIconKey;
        ///<summary>The pointer of the location item for current address.</summary>
        IntPtr pIDL_Current;
        ///<summary>The array of strings to draw.</summary>
        string[] arrStrAddress;
        ///<summary>The width of the strings.</summary>
        int[] arrStringWidths;
        ///<summary>The X coordinates of the strings.</summary>
        int[] arrXStrings;
        ///<summary>The X coordinates of the separators.</summary>
        int[] arrXSeparators;
        ///<summary>Color of the text of breadcrumbs.</summary>
        Color clrText;
        ///<summary>The background color of the breadcrumbs.</summary>
        Color clrBack;
        /// <summary>
        /// Starts true. When false, the icon is drawn one pixel lower and further right, and the
        /// refresh button uses the URL image set instead of the Go set.
        /// </summary>
        bool fGotFocus = true;
        /// <summary>
        /// Starts true, so OnPaint draws nothing of its own until SetAddress has built the arrays.
        /// SetAddress also raises it while CreateText rebuilds them.
        /// </summary>
        bool fSuppressPaint = true;
        /// <summary>
        /// Index of the hovered or keyboard-highlighted node text, or -1. It is shared by the mouse
        /// handlers, NotifyArrowKey and DrawNodes.
        /// </summary>
        int iStringToDraw = -1;
        /// <summary>
        /// Index of the hovered or highlighted separator, or -1. Separator i sits right after the
        /// node text of the same index.
        /// </summary>
        int iSeparatorToDraw = -1;
        /// <summary>
        /// Last region reported by OnMouseMove, so that MouseMoveWithNodePressed fires once per
        /// region. Values are -6 unknown, -1 icon, -2 up button, -3 drop-down button, -4 refresh
        /// button and -5 empty space. A separator is stored as its plain index and a node text as
        /// index + 0xff00, which keeps the two index ranges apart.
        /// </summary>
        int iCurrentNodeOver = -6;
        StringFormat stringFormat;
        /// <summary>
        /// One ID list per level, with index 0 drawn leftmost. Entry i is the list built by
        /// GetNodePIDL(i) from the current list.
        /// </summary>
        List<IntPtr> lstPIDLs = new List<IntPtr>();
        /// <summary>
        /// Bounds of the up button between the icon (X 0 to 21) and the first node text at X 39. It
        /// is passed with every up-button event.
        /// </summary>
        Rectangle RECT_UPPERBUTTON = new Rectangle(22, 0, SEPARATOR_WIDTH, 24);

        #region Events
        /// <summary>
        /// MouseUpOnSeaparator fires on the second mouse-up after a press on a separator or the up
        /// button (see iSeparatorClickCount). The other events are raised from the mouse handlers
        /// and the Notify methods.
        /// </summary>
        public event EventHandler RefreshButtonClicked;
        public event EventHandler MouseUpOnSeaparator;
        public event EventHandler IconDragStart;
        public event ButtonNodeEventHandler UpButtonClicked;
        public event ButtonNodeEventHandler DropDownButtonClicked;
        public event ButtonNodeEventHandler SeparatorClicked;
        public event ButtonNodeEventHandler NodeClicked;
        public event ButtonNodeEventHandler MouseMoveWithNodePressed;
        public event ButtonNodeEventHandler NodeRightClicked;
        #endregion

        /// <summary>
        /// Creates a new BreadcrumbsBox.
        /// </summary>
        public BreadcrumbsBox()
        {
            // All drawing is custom and double-buffered. ResizeRedraw makes each resize repaint,
            // and that paint recomputes how many levels fit.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            penBorderHot = new Pen(Color.FromArgb(60, 127, 177));
            penBorderCld = new Pen(Color.FromArgb(143, 143, 143));

            // Keeps each node name on one line, centred in its measured rectangle. CreateText
            // measures with the same format, so measured widths match what is drawn.
            stringFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
            stringFormat.Alignment = StringAlignment.Center;
        }

        /// <summary>
        /// Disposes the breadcrumbs control.
        /// </summary>
        /// <param name="disposing">True if disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // Frees the current list and every level list with CoTaskMemFree, because this control
            // owns them, before the base disposal runs.
            penBorderHot.Dispose();
            penBorderCld.Dispose();
            stringFormat.Dispose();

            imageList = null;
            Font = null;
            if (pIDL_Current != IntPtr.Zero)
            {
                PInvoke.CoTaskMemFree(pIDL_Current);
            }
            foreach (IntPtr pIDL in lstPIDLs)
            {
                if (pIDL != IntPtr.Zero)
                {
                    PInvoke.CoTaskMemFree(pIDL);
                }
            }
            
            base.Dispose(disposing);
        }

        ///<summary>When this control gets focus.</summary>
        protected override void OnGotFocus(EventArgs e)
        {
            // Only sets the flag; the icon offset and the button images change at the next paint.
            fGotFocus = true;
            base.OnGotFocus(e);
        }

        ///<summary>When this control loses focus.</summary>
        protected override void OnLostFocus(EventArgs e)
        {
            // Losing focus ends pressing mode and clears every hover mark, so the next paint shows
            // the control at rest.
            fMouseOnUpBtn = false;
            fMouseOnCmbBtn = false;
            fMouseOnRefreshBtn = false;
            iSeparatorToDraw = -1;
            iStringToDraw = -1;

            fButtonPressing = false;
            
            Invalidate();

            base.OnLostFocus(e);
        }

        ///<summary>When the mouse pointer left this control.</summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            // While fMenuIsShowing is set, either by OnMouseUp around NodeRightClicked or by a
            // host through MenuIsShowing, the hover marks are kept. The highlighted node then
            // stays highlighted.
            if (!fMenuIsShowing)
            {
                fMouseOnUpBtn = false;
                fMouseOnCmbBtn = false;
                fMouseOnRefreshBtn = false;
                iSeparatorToDraw = -1;
                iStringToDraw = -1;
                iCurrentNodeOver = -6;
                Invalidate();
            }
            // A pending icon drag never survives the pointer leaving the control.
            fMouseDownOnIcon = false;
            pntMouseDownOnIcon = Point.Empty;
            base.OnMouseLeave(e);
        }

        ///<summary>When the mouse pointer moves on this control.</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Hover marks are recomputed from scratch on each move, and at most one of them is set
            // again below.
            fMouseOnUpBtn = false;
            fMouseOnCmbBtn = false;
            fMouseOnRefreshBtn = false;
            iSeparatorToDraw = -1;
            iStringToDraw = -1;

            bool fMoveOccurred = false;

            // Positions exist only after DrawNodes has run for the current address. Moves before
            // that are reported as region -6 and change nothing drawn.
            if (arrXSeparators == null || arrXStrings == null || !fOncePainted)
            {
                iCurrentNodeOver = -6;
                base.OnMouseMove(e);
                return;
            }

            // Icon area. A move to any other point while fMouseDownOnIcon is set starts a drag.
            // The flag is then cleared, so IconDragStart fires only once per press.
            if (e.X < 22)
            {
                iCurrentNodeOver = -1;

                if (fMouseDownOnIcon && pntMouseDownOnIcon != e.Location)
                {
                    fMouseDownOnIcon = false;
                    pntMouseDownOnIcon = Point.Empty;
                    if (IconDragStart != null)
                    {
                        IconDragStart(this, EventArgs.Empty);
                    }
                }
            }
            else if (e.X > 21 && e.X < 39)
            {
                // Up button, X 22 to 38. In pressing mode, entering it raises
                // MouseMoveWithNodePressed once with the ID lists of the hidden levels 0 to
                // iDisplayedLevel - 1. For example, two lists are sent when the first shown level
                // is 2.
                fMouseOnUpBtn = true;

                if (fButtonPressing && MouseMoveWithNodePressed != null && iCurrentNodeOver != -2)
                {
                    IntPtr[] _PIDLs = new IntPtr[iDisplayedLevel];
                    for (int i = 0; i < iDisplayedLevel; i++)
                    {
                        _PIDLs[i] = lstPIDLs[i];
                    }
                    MouseMoveWithNodePressed(this, new UpButtonNodeEventArgs(0, iDisplayedLevel, RECT_UPPERBUTTON, _PIDLs));
                }
                iCurrentNodeOver = -2;
            }
            else if (e.X > Width - 46 && e.X < Width - 25)
            {
                // Drop-down button, X Width - 45 to Width - 26; the refresh button follows at
                // Width - 25 to Width - 1. These tests come after the icon and up button tests, so
                // in a very narrow control the left-hand parts win any overlap.
                iCurrentNodeOver = -3;
                fMouseOnCmbBtn = true;
            }
            else if (e.X > Width - 26 && e.X < Width)
            {
                iCurrentNodeOver = -4;
                fMouseOnRefreshBtn = true;
            }
            else
            {
                // Separators are tested before texts. Entries of arrXSeparators for hidden levels
                // stay 0, and their range of -1 to 16 cannot match here, because X is at least 39
                // in this branch.
                for (int i = 0; i < arrXSeparators.Length; i++)
                {
                    if (e.X > arrXSeparators[i] - 1 && e.X < arrXSeparators[i] + SEPARATOR_WIDTH)
                    {
                        iSeparatorToDraw = i;
                        if (fButtonPressing && MouseMoveWithNodePressed != null && iCurrentNodeOver != i)
                        {
                            // The next level's list is passed alongside the separator's own level
                            // list; it is zero when the separator follows the last level.
                            IntPtr _PIDL_Next = i < lstPIDLs.Count - 1 ? lstPIDLs[i + 1] : IntPtr.Zero;

                            // A separator is reported with its node text and the separator as one
                            // rectangle. For a 60-pixel text at X 39 this is X 39 with width 77.
                            MouseMoveWithNodePressed(this,
                                new ButtonNodeEventArgs(2, i,
                                new Rectangle(arrXStrings[i], 0, arrStringWidths[i] + SEPARATOR_WIDTH, 24),
                                lstPIDLs[i], _PIDL_Next));
                        }
                        iCurrentNodeOver = i;
                        fMoveOccurred = true;
                        break;
                    }
                }

                if (iSeparatorToDraw == -1)
                {
                    // Texts are scanned from the last level down, so the first match is the
                    // rightmost text whose range holds X.
                    for (int i = arrXStrings.Length - 1; i > -1; i--)
                    {
                        if (e.X > arrXStrings[i] - 1 && e.X < arrXStrings[i] + arrStringWidths[i])
                        {
                            iStringToDraw = i;
                            if (fButtonPressing && MouseMoveWithNodePressed != null && iCurrentNodeOver != (i + 0xff00))
                            {
                                // A node with a separator after it is reported with the separator
                                // included, plus its own and the next level's lists. A last node
                                // without children is reported with its text width only and no
                                // lists.
                                if (fLastHasChild || i != arrXStrings.Length - 1)
                                {
                                    IntPtr _PIDL_Next = i < lstPIDLs.Count - 1 ? lstPIDLs[i + 1] : IntPtr.Zero;

                                    MouseMoveWithNodePressed(this,
                                        new ButtonNodeEventArgs(3, i,
                                        new Rectangle(arrXStrings[i], 0, arrStringWidths[i] + SEPARATOR_WIDTH, 24),
                                        lstPIDLs[i], _PIDL_Next));
                                }
                                else
                                {
                                    MouseMoveWithNodePressed(this,
                                        new ButtonNodeEventArgs(3, i,
                                        new Rectangle(arrXStrings[i], 0, arrStringWidths[i], 24),
                                        IntPtr.Zero, IntPtr.Zero));
                                }
                            }
                            iCurrentNodeOver = i + 0xff00;
                            fMoveOccurred = true;
                            break;
                        }
                    }
                }

                // Empty space past the last node raises a single event with code and level -1. It
                // repeats only after another region has been entered.
                if (!fMoveOccurred && MouseMoveWithNodePressed != null && iCurrentNodeOver != -5)
                {
                    MouseMoveWithNodePressed(this, new ButtonNodeEventArgs(-1, -1));
                    iCurrentNodeOver = -5;
                }
            }
            Invalidate();

            base.OnMouseMove(e);
        }

        ///<summary>When the mouse button pressing down.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The right button only records a possible icon drag; the right-click action itself is
            // raised in OnMouseUp.
            if (e.Button == MouseButtons.Right)
            {
                if (e.X < 22)
                {
                    fMouseDownOnIcon = true;
                    pntMouseDownOnIcon = e.Location;
                }
                base.OnMouseDown(e);
                return;
            }
            else if (fButtonPressing && iStringToDraw == -1 && !fMouseOnCmbBtn && !fMouseOnRefreshBtn)
            {
                // In pressing mode, a press outside node texts and the right-hand buttons starts
                // no new action. On empty space it raises NodeClicked with level -1; on the up
                // button or a separator it only repaints.
                if (!fMouseOnUpBtn && iSeparatorToDraw == -1)
                {
                    NodeClicked.Invoke(this, new ButtonNodeEventArgs(3, -1));
                }
                Invalidate();
                base.OnMouseDown(e);
                return;
            }
            else if (!(fMouseOnCmbBtn || fMouseOnRefreshBtn))
            {
                // Focus is taken for presses on the icon, the up button and nodes, but not for the
                // drop-down and refresh buttons.
                Focus();
            }

            fMouseDownOnIcon = false;
            pntMouseDownOnIcon = Point.Empty;

            // A left press on the icon both arms a drag for OnMouseMove and reports NodeClicked
            // with level -1. Refresh repaints synchronously, and base.OnMouseDown is skipped on
            // that path.
            if (e.X < 22)
            {
                fMouseDownOnIcon = true;
                pntMouseDownOnIcon = e.Location;
                if (NodeClicked != null)
                {
                    NodeClicked(this, new ButtonNodeEventArgs(3, -1));

                    Refresh();
                    return;
                }
                else
                {
                    base.OnMouseDown(e);
                    return;
                }
            }
            else
            {
                // Any press past the icon enters pressing mode first. The branches below clear it
                // again where nothing stays pressed.
                fButtonPressing = true;
                if (fMouseOnUpBtn)
                {
                    // Sets the count to 1, which arms the two-step mouse-up handling in OnMouseUp.
                    iSeparatorClickCount = 1;
                    if (UpButtonClicked != null)
                    {
                        // Hidden levels are those before iDisplayedLevel. Their lists are copied,
                        // in level order, into a new array.
                        IntPtr[] _PIDLs = new IntPtr[iDisplayedLevel];
                        for (int i = 0; i < iDisplayedLevel; i++)
                        {
                            _PIDLs[i] = lstPIDLs[i];
                        }
                        UpButtonClicked(this, new UpButtonNodeEventArgs(0, iDisplayedLevel, RECT_UPPERBUTTON, _PIDLs));
                    }
                }
                else if (fMouseOnCmbBtn)
                {
                    if (DropDownButtonClicked != null)
                    {
                        // Paints over the node area, X 22 to Width - 50, with the background
                        // colour before raising the event. This clears the path text at once,
                        // without waiting for a paint.
                        using (Graphics g = CreateGraphics())
                        {
                            using (SolidBrush brw = new SolidBrush(clrBack))
                            {
                                g.FillRectangle(brw, new Rectangle(22, 0, Width - 22 - 49, Height));
                            }
                        }
                        DropDownButtonClicked(this,
                            new ButtonNodeEventArgs
                            (1, 0, new Rectangle(Width - 45, 0, 20, 24), IntPtr.Zero, IntPtr.Zero));
                    }
                }
                else if (!fMouseOnRefreshBtn)
                {
                    if (iSeparatorToDraw != -1) // separator pressed down
                    {
                        iSeparatorClickCount = 1;
                        if (SeparatorClicked != null)
                        {
                            // Uses the same arguments as the separator event in OnMouseMove, so
                            // pressing a separator and sliding onto one in pressing mode are
                            // reported alike.
                            IntPtr _PIDL_Next = iSeparatorToDraw < lstPIDLs.Count - 1 ? lstPIDLs[iSeparatorToDraw + 1] : IntPtr.Zero;
                            int x = arrXStrings[iSeparatorToDraw];
                            int width = arrStringWidths[iSeparatorToDraw] + SEPARATOR_WIDTH;
                            SeparatorClicked(this, new ButtonNodeEventArgs(2, iSeparatorToDraw,
                                new Rectangle(x, 0, width, 24), lstPIDLs[iSeparatorToDraw], _PIDL_Next));
                        }
                    }
                    else if (NodeClicked != null) // node pressed down
                    {
                        int x = 0, width = 0;

                        if (iStringToDraw != -1)
                        {
                            x = arrXStrings[iStringToDraw];
                            width = arrStringWidths[iStringToDraw];
                            // The rectangle includes the following separator when one is drawn; a
                            // 60-pixel text at X 39 gives X 39, width 77.
                            if (fLastHasChild || iStringToDraw < arrStrAddress.Length - 1)
                            {
                                width += SEPARATOR_WIDTH;
                            }

                            int status = 0;
                            // Pressing the last node reports status 1 instead of 0 and also ends
                            // pressing mode here.
                            if (iStringToDraw == arrXStrings.Length - 1)
                            {
                                status = 1; // will close the control requested
                                fButtonPressing = false;
                            }
                            NodeClicked(this, new ButtonNodeEventArgs(status, iStringToDraw, new Rectangle(x, 0, width, 24), lstPIDLs[iStringToDraw], IntPtr.Zero));
                        }
                        else
                        {
                            NodeClicked(this, new ButtonNodeEventArgs(3, -1));
                        }
                    }
                    else
                    {
                        // Without a NodeClicked handler, nothing stays pressed.
                        fButtonPressing = false;
                    }
                }
            }
            Invalidate();

            base.OnMouseDown(e);
        }

        ///<summary>When the mouse button goes up.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Any release ends a pending icon drag.
            fMouseDownOnIcon = false;
            pntMouseDownOnIcon = Point.Empty;

            // A right release on the icon reports the current location's list with level -1 and no
            // rectangle.
            if (e.X < 22 && e.Button == MouseButtons.Right)
            {
                if (NodeRightClicked != null)
                {
                    NodeRightClicked(this, new ButtonNodeEventArgs(0, -1, Rectangle.Empty, pIDL_Current, IntPtr.Zero));
                }
                fButtonPressing = false;
            }
            else if (fMouseOnCmbBtn)
            {
                fButtonPressing = false;
            }
            else if (fMouseOnRefreshBtn)
            {
                // Refresh acts on release, not on press, so a press that slides off the button
                // before release does nothing.
                if (RefreshButtonClicked != null)
                {
                    RefreshButtonClicked(this, EventArgs.Empty);
                }
                fButtonPressing = false;

            }
            else if (fMouseOnUpBtn)
            {
                // The press left iSeparatorClickCount at 1, so the first release only moves it to
                // 2 and keeps pressing mode on. The next release over the up button with the count
                // at 2 ends pressing mode, resets the count and raises MouseUpOnSeaparator.
                // NotifyArrowDown sets the count to 2 directly, so after a keyboard open the first
                // release already fires.
                if (e.Button != MouseButtons.Right)
                {
                    if (iSeparatorClickCount == 2)
                    {
                        fButtonPressing = false;
                        iSeparatorClickCount = 0;

                        if (fMouseOnUpBtn && MouseUpOnSeaparator != null)
                        {
                            MouseUpOnSeaparator(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        iSeparatorClickCount = 2;
                    }
                }
            }
            else if (iSeparatorToDraw != -1)
            {
                // Separators follow the same two-step release rule as the up button.
                if (iSeparatorClickCount == 2)
                {
                    fButtonPressing = false;
                    iSeparatorClickCount = 0;

                    if (MouseUpOnSeaparator != null)
                    {
                        MouseUpOnSeaparator(this, EventArgs.Empty);
                    }
                }
                else
                {
                    iSeparatorClickCount = 2;
                }
            }
            else if (iStringToDraw != -1 && e.Button == MouseButtons.Right)
            {
                if (NodeRightClicked != null)
                {
                    // fMenuIsShowing is set only while the handler runs, so an OnMouseLeave raised
                    // meanwhile keeps the hover mark. The text highlight is cleared once the
                    // handler returns.
                    fMenuIsShowing = true;
                    NodeRightClicked(this, new ButtonNodeEventArgs(0, iStringToDraw,
                        Rectangle.Empty, lstPIDLs[iStringToDraw], IntPtr.Zero));
                    fMenuIsShowing = false;
                    iStringToDraw = -1;
                    Invalidate();
                }
            }

            base.OnMouseUp(e);
        }

        ///<summary>When a key pressed.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Esc leaves pressing mode; NotifyEscPress gives hosts the same effect.
            if (e.KeyChar == (char)Keys.Escape)
            {
                fButtonPressing = false;
                e.Handled = true;
                Invalidate();
            }
            base.OnKeyPress(e);
        }

        ///<summary>When this control is resized.</summary>
        protected override void OnResize(EventArgs e)
        {
            // Makes DrawButtons show the up button image until the next paint recomputes which
            // levels fit.
            fAllLevelDisplayed = false;
            base.OnResize(e);
        }

        ///<summary>When this control needs to repaint itself.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Until SetAddress has built the arrays, only base painting runs.
            if (fSuppressPaint)
            {
                base.OnPaint(e);
                return;
            }
            
            Graphics g = e.Graphics;
            // The live Control.MouseButtons state is read, so a node shows as selected while the
            // left button is held, even before fButtonPressing is set.
            bool isLeftButtonDown = MouseButtons == MouseButtons.Left;
            bool isNodeSelected = isLeftButtonDown || fButtonPressing;
            
            // Order matters: background first, then nodes, then buttons. DrawNodes also rebuilds
            // the position arrays that hit-testing uses.
            DrawBackGround(g);
            DrawNodes(g, isNodeSelected);
            DrawButtons(g, isNodeSelected, isLeftButtonDown);
            
            base.OnPaint(e);

            // After a new address, positions only become valid with this paint. Hit-testing is
            // therefore redone once here, and a second paint shows the hover mark under a cursor
            // that has not moved.
            if (fRequiredRefreshIndices)
            {
                fRequiredRefreshIndices = false;
                if (RectangleToScreen(ClientRectangle).Contains(Control.MousePosition))
                {
                    NotifyMouseMove();
                    Invalidate();
                }
            }
        }

        ///<summary>Draws the background for the control.</summary>
        /// <param name="g"> Graphics.</param>
        private void DrawBackGround(Graphics g)
        {
            // The left piece is 38 pixels wide and the middle piece stretches to the right edge.
            // The fill then covers everything inside a one-pixel top and left border, 22 pixels
            // high.
            g.DrawImage(Resource_Images.imgBreadcrumb_BGLeft, new Rectangle(0, 0, 38, 24));
            g.DrawImage(Resource_Images.imgBreadcrumb_BGMiddle, new Rectangle(38, 0, Width - 38, 24));

            using (SolidBrush brw = new SolidBrush(clrBack))
            {
                g.FillRectangle(brw, new Rectangle(1, 1, Width, 22));
            }

            // The icon is drawn only when an ImageList is set and holds strIconKey.
            if (imageList != null && imageList.Images.ContainsKey(strIconKey))
            {
                bool pushed = (fMouseOnUpBtn && fButtonPressing) || !fGotFocus;
                g.DrawImage(ImageList.Images[strIconKey], pushed ? new Point(5, 4) : new Point(4, 3));
            }
        }

        ///<summary>Draws the breadcrumb nodes.</summary>
        /// <param name="g">Graphics.</param>
        /// <param name="fLButtonDown">True when the mouse left button is down.</param>
        private void DrawNodes(Graphics g, bool fLButtonDown)
        {
            if (arrStrAddress != null && arrStrAddress.Length > 0)
            {
                // Room for nodes is the control width minus 108 pixels.
                int fullWidth = Width - 84 - 24;
                int iStartLevel = arrStrAddress.Length - 1;
                // When even the last text does not fit, only the last level is shown. Otherwise
                // levels are added from the right while text plus separator still fit. Example:
                // Width 400 gives 292, and widths 60, 80, 100 sum as 117, 214, 291, so all three
                // show. With a first width of 70, the third step needs 301, so the loop steps back
                // and starts at level 1.
                if (fullWidth >= arrStringWidths[arrStringWidths.Length - 1])
                {
                    int summation = 0;
                    while (fullWidth > summation)
                    {
                        if (fullWidth > summation + SEPARATOR_WIDTH + arrStringWidths[iStartLevel])
                        {
                            summation += SEPARATOR_WIDTH + arrStringWidths[iStartLevel];
                        }
                        else
                        {
                            if (iStartLevel < arrStrAddress.Length - 1)
                            {
                                iStartLevel += 1;
                            }
                            break;
                        }
                        if (iStartLevel == 0)
                        {
                            break;
                        }
                        iStartLevel -= 1;
                    }
                }
                // fAllLevelDisplayed picks the plain button image for the up button slot.
                // iDisplayedLevel is both the first visible level and the number of hidden ones.
                fAllLevelDisplayed = iStartLevel == 0;
                iDisplayedLevel = iStartLevel;
                // draw string
                int x = 39;
                // The arrays are rebuilt on each paint, so hidden levels keep X 0. There is one
                // separator slot per level when the last node has children, otherwise one fewer.
                arrXStrings = new int[arrStrAddress.Length];
                if (fLastHasChild)
                {
                    arrXSeparators = new int[arrStrAddress.Length];
                }
                else
                {
                    arrXSeparators = new int[arrStrAddress.Length - 1];
                }
                for (int i = iStartLevel; i < arrStrAddress.Length; i++)
                {
                    // Text rectangles start at Y 4. Pressed drawing moves the text one more pixel
                    // right and down.
                    Rectangle rect = new Rectangle(x, 4, arrStringWidths[i], 22);
                    Rectangle TextRect = rect;
                    // A hovered text gets a blue left border and a hovered separator a grey one on
                    // its text; in the pressed look both are drawn alike.
                    if (i == iStringToDraw)
                    {
                        if (fLButtonDown)
                        {
                            g.DrawImage(Resource_Images.imgBreadcrumb_BGText_PressLEdge, new Rectangle(x, 1, 3, 22));
                            g.DrawImage(Resource_Images.imgBreadcrumb_BGText_Press, new Rectangle(x + 3, 1, rect.Width, 22), new Rectangle(0, 0, 12, 22), GraphicsUnit.Pixel);
                            TextRect.X += 1;
                            TextRect.Y += 1;
                        }
                        else
                        {
                            g.DrawLine(penBorderHot, new Point(x, 1), new Point(x, 22));
                            g.DrawLine(Pens.White, new Point(x + 1, 1), new Point(x + 1, 21));
                            g.DrawImage(Resource_Images.imgBreadcrumb_BGText_Hot, new Rectangle(rect.X + 2, 1, rect.Width, 22), new Rectangle(0, 0, 12, 22), GraphicsUnit.Pixel);
                            g.DrawLine(Pens.White, new Point(rect.Right - 2, 1), new Point(rect.Right - 2, 22));
                        }
                    }
                    else if (i == iSeparatorToDraw)
                    {
                        if (fLButtonDown)
                        {
                            g.DrawImage(Resource_Images.imgBreadcrumb_BGText_PressLEdge, new Rectangle(x, 1, 3, 22));
                            g.DrawImage(Resource_Images.imgBreadcrumb_BGText_Press, new Rectangle(x + 3, 1, rect.Width, 22), new Rectangle(0, 0, 12, 22), GraphicsUnit.Pixel);
                            TextRect.X += 1;
                            TextRect.Y += 1;
                        }
                        else
                        {
                            g.DrawLine(penBorderCld, new Point(x, 1), new Point(x, 22));
                            g.DrawLine(Pens.White, new Point(x + 1, 1), new Point(x + 1, 21));
                            g.DrawImage(Resource_Images.imgBreadcrumb_BGText_Hot_Cold, new Rectangle(rect.X + 2, 1, rect.Width, 22), new Rectangle(0, 0, 12, 22), GraphicsUnit.Pixel);
                            g.DrawLine(Pens.White, new Point(rect.Right - 2, 1), new Point(rect.Right - 2, 21));
                        }
                    }
                    using (SolidBrush brw = new SolidBrush(clrText))
                    {
                        g.DrawString(arrStrAddress[i], Font, brw, TextRect, stringFormat);
                    }
                    // The recorded X is the left edge of the text. The next element starts one
                    // pixel before the text's end, so neighbours share a pixel.
                    arrXStrings[i] = x;
                    x += rect.Width - 1;

                    // A separator follows every node except a last node without children.
                    if (fLastHasChild || i != arrStrAddress.Length - 1)
                    {
                        // For a hovered text the separator shows pressed only in pressing mode.
                        // For a hovered separator it shows pressed whenever nodes are shown
                        // selected.
                        if (i == iStringToDraw)
                        {
                            g.DrawImage(fButtonPressing ? Resource_Images.imgBreadcrumb_Button_Press : Resource_Images.imgBreadcrumb_Button_Hot, new Rectangle(x, 1, SEPARATOR_WIDTH, 22));
                        }
                        else if (i == iSeparatorToDraw)
                        {
                            g.DrawImage(fLButtonDown ? Resource_Images.imgBreadcrumb_Button_Press : Resource_Images.imgBreadcrumb_Button_Hot, new Rectangle(x, 1, SEPARATOR_WIDTH, 22));
                        }
                        else
                        {
                            g.DrawImage(Resource_Images.imgBreadcrumb_Button_Cold, new Rectangle(x, 1, SEPARATOR_WIDTH, 22));
                        }

                        arrXSeparators[i] = x;
                        x += SEPARATOR_WIDTH;
                    }
                    else
                    {
                        // When highlighted, a last node without children gets a right-edge image
                        // in place of a separator.
                        if (i == iStringToDraw || i == iSeparatorToDraw)
                        {
                            g.DrawImage(fLButtonDown ? Resource_Images.imgBreadcrumb_BGText_RightEdge_Press : Resource_Images.imgBreadcrumb_BGText_RightEdge_Hot, new Rectangle(rect.Right - 2, 1, 5, 22));
                        }
                    }
                }
                // Marks the positions valid for OnMouseMove. It is set only when there is at least
                // one level.
                fOncePainted = true;
            }
        }

        ///<summary>Draws the breadcrumb buttons.</summary>
        /// <param name="g">Graphics.</param>
        /// <param name="fNodePressing">True when the breadcrumb nodes are pressing.</param>
        /// <param name="fLButtonDown">True when the mouse left button is down.</param>
        private void DrawButtons(Graphics g, bool fNodePressing, bool fLButtonDown)
        {
            // When all levels are shown the slot gets plain button images; when some are hidden it
            // gets up button images.
            if (fAllLevelDisplayed)
            {
                g.DrawImage(fMouseOnUpBtn ? fNodePressing ? Resource_Images.imgBreadcrumb_Button_Press : Resource_Images.imgBreadcrumb_Button_Hot : Resource_Images.imgBreadcrumb_Button_Cold,
                    new Rectangle(22, 1, SEPARATOR_WIDTH, 22));
            }
            else
            {
                g.DrawImage(fMouseOnUpBtn ? fNodePressing ? Resource_Images.imgBreadcrumb_UpButton_Press : Resource_Images.imgBreadcrumb_UpButton_Hot : Resource_Images.imgBreadcrumb_UpButton_Cold,
                    new Rectangle(22, 1, SEPARATOR_WIDTH, 22));
            }

            // While the host reports the drop-down list as open, the button stays pressed
            // regardless of hover.
            if (fComboBoxDroppedDown)
            {
                g.DrawImage(Resource_Images.imgBreadcrumb_Button_Press, new Rectangle(Width - 45, 1, 20, 22));
            }
            else
            {
                g.DrawImage(fMouseOnCmbBtn ? Resource_Images.imgBreadcrumb_CmbButton_Hot : Resource_Images.imgBreadcrumb_CmbButton_Cold,
                    new Rectangle(Width - 45, 1, 20, 22));
            }
            // Focus picks the Go images and no focus the URL images. Either set shows pressed only
            // while hovered with the left button down.
            if (fGotFocus)
            {
                g.DrawImage(fMouseOnRefreshBtn ? fLButtonDown ? Resource_Images.imgBreadcrumb_BtnGo_Press : Resource_Images.imgBreadcrumb_BtnGo_Hot : Resource_Images.imgBreadcrumb_BtnGo_Cold,
                    new Rectangle(Width - 25, 0, 25, 24));
            }
            else
            {
                g.DrawImage(fMouseOnRefreshBtn ? fLButtonDown ? Resource_Images.imgBreadcrumb_BtnURL_Press : Resource_Images.imgBreadcrumb_BtnURL_Hot : Resource_Images.imgBreadcrumb_BtnURL_Cold,
                    new Rectangle(Width - 25, 0, 25, 24));
            }
        }
        
        public void SetAddress(IntPtr pIDL)
        {
            // Takes ownership of pIDL. A zero pointer is ignored and keeps the current address.
            // The old current list and every level list are freed before the new ones are built.
            if (pIDL != IntPtr.Zero)
            {
                if (pIDL_Current != IntPtr.Zero)
                {
                    PInvoke.CoTaskMemFree(pIDL_Current);
                }
                foreach (IntPtr _pIDL in lstPIDLs)
                {
                    if (_pIDL != IntPtr.Zero)
                    {
                        PInvoke.CoTaskMemFree(_pIDL);
                    }
                }
                lstPIDLs.Clear();

                pIDL_Current = pIDL;
                // Hover and pressing indices from the previous address would point into the new
                // arrays, so they are reset first.
                Initialize();

                // Painting is suppressed while CreateText replaces the arrays. fOncePainted stays
                // false until DrawNodes has laid out the new levels, so mouse moves in between do
                // no hit-testing.
                this.fSuppressPaint = true;
                this.fOncePainted = false;
                CreateText(pIDL);
                this.fSuppressPaint = false;
                // Asks OnPaint to redo hit-testing once the new layout exists.
                this.fRequiredRefreshIndices = true;
                Invalidate();
            }
        }

        /// <summary>Creates the breadcrumb text.</summary>
        /// <param name="pIDL">The PIDL to the item.</param>
        private void CreateText(IntPtr pIDL)
        {
            List<string> lst = new List<string>();     

            GetDisplayNames(pIDL, lst);

            if (lst.Count > 0)
            {
                // GetDisplayNames adds the item's name first and then its parents' names.
                // Reversing puts the outermost level first, which is drawn leftmost.
                lst.Reverse();

                for (int i = 0; i < lst.Count; i++)
                {
                    // Level i gets a new list holding the first i + 1 items of the current list.
                    lstPIDLs.Add(GetNodePIDL(i));
                }

                StringBuilder sb = new StringBuilder(260);
                // For a file-system path, fLastHasChild is decided by asking for subdirectories,
                // and any failure counts as no children. Items without a path are treated as
                // having children and use their display name as the address.
                if (PInvoke.SHGetPathFromIDListW(pIDL, sb))
                {
                    strAddress = sb.ToString();
                    try
                    {
                        fLastHasChild = Directory.GetDirectories(strAddress).Length > 0;
                    }
                    catch
                    {
                        fLastHasChild = false;
                    }
                }
                else
                {
                    fLastHasChild = true;
                    strAddress = PInvoke.GetDisplayName(pIDL);
                }

                arrStrAddress = lst.ToArray();
                arrStringWidths = new int[arrStrAddress.Length];
                arrXStrings = new int[arrStrAddress.Length];
                // A single level without children gets an empty separator array.
                if (fLastHasChild)
                {
                    arrXSeparators = new int[arrStrAddress.Length];
                }
                else
                {
                    arrXSeparators = new int[arrStrAddress.Length - 1];
                }

                using (Graphics g = this.CreateGraphics())
                {
                    for (int i = 0; i < arrStrAddress.Length; i++)
                    {
                        // Names longer than 25 characters are cut to 22 plus an ellipsis, 25 in
                        // all. Widths are measured after cutting and get 8 pixels added, so a
                        // 44-pixel name gets 52.
                        if (arrStrAddress[i].Length > 25)
                        {
                            arrStrAddress[i] = arrStrAddress[i].Substring(0, 22) + "...";
                        }
                        SizeF sf = g.MeasureString(arrStrAddress[i], Font, 1000, stringFormat);
                        arrStringWidths[i] = (int)sf.Width + 8;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the values.
        /// </summary>
        private void Initialize()
        {
            // Leaves iDisplayedLevel and iSeparatorClickCount as they are; DrawNodes recomputes
            // the former at the next paint.
            fButtonPressing = false;
            fMouseOnUpBtn = false;
            fMouseOnCmbBtn = false;
            fMouseOnRefreshBtn = false;
            fMenuIsShowing = false;
            fAllLevelDisplayed = false;
            iCurrentNodeOver = -6;
            iSeparatorToDraw = -1;
            iStringToDraw = -1;
        }

        /// <summary>
        /// Gets display names of the node item.
        /// </summary>
        /// <param name="pIDL">The address of PIDL.</param>
        /// <param name="lst">The address of the list for return.</param>
        private void GetDisplayNames(IntPtr pIDL, List<string> lst)
        {
            // Recurses from the item up through its parents, adding names item first. Each parent
            // list from GetParent is freed once its own ancestors are done; the starting list
            // stays with the caller.
            lst.Add(PInvoke.GetDisplayName(pIDL));
            IntPtr pIDL_Parent = PInvoke.GetParent(pIDL);
            if (pIDL_Parent != IntPtr.Zero)
            {
                GetDisplayNames(pIDL_Parent, lst);
                Marshal.FreeCoTaskMem(pIDL_Parent);
            }
        }

        /// <summary>
        /// Gets the location item pointer of the node item.
        /// </summary>
        /// <param name="index">The level of the node item.</param>
        /// <returns>The pointer of the location item.</returns>
        private IntPtr GetNodePIDL(int index)
        {
            // An ID list is a run of items, each starting with its 16-bit byte count, and ends
            // with two zero bytes. The loop sums the counts of the first index items, and the
            // block adds item index plus 2 for the terminator. Example: counts 20 and 30 at index
            // 1 give 52 bytes; 50 are copied and the last two stay zero, ending the new list.
            IntPtr pIDL = pIDL_Current;
            int size = 0;
            for (int i = 0; i < index; i++)
            {
                short[] sh = new short[1];
                Marshal.Copy(pIDL, sh, 0, 1);
                size += sh[0];

                pIDL = PInvoke.ILGetNext(pIDL);
            }
            {
                // copy last 2 bytes
                short[] sh = new short[1];
                Marshal.Copy(pIDL, sh, 0, 1);
                size += sh[0] + 2;
            }
            byte[] bytes = new byte[size];
            Marshal.Copy(pIDL_Current, bytes, 0, size - 2);
            return PInvoke.CreateIDL(bytes);
        }
        
        ///<summary>Checks the mouse pointer and return the node index.</summary>
        public int NotifyMouseMove()
        {
            // Runs the same hit-test as OnMouseMove at the current cursor, with its own return
            // codes. It returns -1 for the icon or nothing, -3 for the up button, -2 for the
            // drop-down and -5 for refresh. Otherwise it returns a separator or text index, and
            // the value alone does not tell the two apart. The position arrays must already exist.
            Point pnt = PointToClient(MousePosition);

            fMouseOnUpBtn = false;
            fMouseOnCmbBtn = false;
            fMouseOnRefreshBtn = false;
            iSeparatorToDraw = -1;
            iStringToDraw = -1;

            // The icon area returns without repainting.
            if (pnt.X < 22)
            {
                return -1;
            }
            else if (pnt.X > 21 && pnt.X < 39)
            {
                fMouseOnUpBtn = true;
                Invalidate();
                return -3;
            }
            else if (pnt.X > Width - 46 && pnt.X < Width - 25)
            {
                fMouseOnCmbBtn = true;
                Invalidate();
                return -2;
            }
            else if (pnt.X > Width - 26 && pnt.X < Width)
            {
                fMouseOnRefreshBtn = true;
                Invalidate();
                return -5;
            }

            for (int i = 0; i < arrXSeparators.Length; i++)
            {
                if (pnt.X > arrXSeparators[i] - 1 && pnt.X < arrXSeparators[i] + SEPARATOR_WIDTH)
                {
                    iSeparatorToDraw = i;
                    Invalidate();
                    return i;
                }
            }

            for (int i = arrXStrings.Length - 1; i > -1; i--)
            {
                if (pnt.X > arrXStrings[i] - 1 && pnt.X < arrXStrings[i] + arrStringWidths[i])
                {
                    iStringToDraw = i;
                    Invalidate();
                    return i;
                }
            }
            return -1;
        }

        ///<summary>Notifies that the focus state has been changed.</summary>
        /// <param name="fFocus">True if has focus.</param>
        public void NotifyFocus(bool fFocus)
        {
            fGotFocus = fFocus;
            Invalidate();
        }

        /// <summary>Notifies that the Esc key has been pressed.</summary>
        public void NotifyEscPress()
        {
            fButtonPressing = false;
            Invalidate();
        }

        ///<summary>Checks if the mouse pointer is on the separator and returns the index when it's on the separator.</summary>
        public int NotifyMouseUp()
        {
            // Returns -1 over the up button, a separator's index over that separator, and -2
            // anywhere else, node texts included.
            Point pnt = PointToClient(MousePosition);
            int index = -2;
            if (pnt.X > 21 && pnt.X < 39)
            {
                return -1;
            }
            for (int i = 0; i < arrXSeparators.Length; i++)
            {
                if (pnt.X > arrXSeparators[i] - 1 && pnt.X < arrXSeparators[i] + SEPARATOR_WIDTH)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        ///<summary>Notifies that the combobox dropped down state.</summary>
        /// <param name="fDroppedDown">True when the combobox is dropped down.</param>
        public void NotifyComboBoxDropDown(bool fDroppedDown)
        {
            // Opening only records the state for the next paint; closing repaints at once to
            // restore the normal button.
            fComboBoxDroppedDown = fDroppedDown;
            if (!fDroppedDown)
            {
                Invalidate();
            }
        }

        ///<summary>Changes the highlighted item when left or right arrow key is pressed.</summary>
        ///<param name="fLeft">True if the left key is pressed.</param>
        public void NotifyArrowKey(bool fLeft)
        {
            // Moves a keyboard highlight in a cycle through the up button, each visible separator
            // and, for a last node without children, that node's text. Example with three shown
            // levels and a childless last node: right goes up button, separator 0, separator 1,
            // text 2, up button; left runs the reverse.
            if (fMouseOnUpBtn)
            {
                if (fLeft)
                {
                    if (fLastHasChild)
                    {
                        iSeparatorToDraw = arrStrAddress.Length - 1;
                        iStringToDraw = -1;
                    }
                    else
                    {
                        iStringToDraw = arrStrAddress.Length - 1;
                        iSeparatorToDraw = -1;
                    }
                }
                else if (fLastHasChild || arrStrAddress.Length - iDisplayedLevel > 1)
                {
                    iSeparatorToDraw = iDisplayedLevel;
                    iStringToDraw = -1;
                }
                else
                {
                    iStringToDraw = iDisplayedLevel;
                    iSeparatorToDraw = -1;
                }
                fMouseOnUpBtn = false;
            }
            else if (iSeparatorToDraw != -1)
            {
                if (fLeft)
                {
                    if (iSeparatorToDraw > iDisplayedLevel)
                    {
                        iSeparatorToDraw--;
                    }
                    else
                    {
                        iSeparatorToDraw = -1;
                        iStringToDraw = -1;
                        fMouseOnUpBtn = true;
                    }
                }
                else if (fLastHasChild)
                {
                    if (iSeparatorToDraw < arrStrAddress.Length - 1)
                    {
                        iSeparatorToDraw++;
                    }
                    else
                    {
                        iSeparatorToDraw = -1;
                        iStringToDraw = -1;
                        fMouseOnUpBtn = true;
                    }
                }
                else if (iSeparatorToDraw < arrStrAddress.Length - 2)
                {
                    iSeparatorToDraw++;
                }
                else if (iSeparatorToDraw < arrStrAddress.Length - 1)
                {
                    iStringToDraw = arrStrAddress.Length - 1;
                    iSeparatorToDraw = -1;
                }
                else
                {
                    iSeparatorToDraw = -1;
                    iStringToDraw = -1;
                    fMouseOnUpBtn = true;
                }
            }
            else if (iStringToDraw != -1)
            {
                // A text highlight on an inner node comes from mouse hover. Moving from it steps
                // to the neighbouring separator.
                if (fLeft)
                {
                    if (iStringToDraw > iDisplayedLevel)
                    {
                        iSeparatorToDraw = iStringToDraw - 1;
                        iStringToDraw = -1;
                    }
                    else
                    {
                        iSeparatorToDraw = -1;
                        iStringToDraw = -1;
                        fMouseOnUpBtn = true;
                    }
                }
                else if (fLastHasChild)
                {
                    if (iStringToDraw < arrStrAddress.Length - 1)
                    {
                        iSeparatorToDraw = iStringToDraw + 1;
                        iStringToDraw = -1;
                    }
                    else
                    {
                        iSeparatorToDraw = -1;
                        iStringToDraw = -1;
                        fMouseOnUpBtn = true;
                    }
                }
                else if (iStringToDraw < arrStrAddress.Length - 2)
                {
                    iSeparatorToDraw = iStringToDraw + 1;
                    iStringToDraw = -1;
                }
                else if (iStringToDraw == arrStrAddress.Length - 2)
                {
                    iStringToDraw = arrStrAddress.Length - 1;
                }
                else
                {
                    iSeparatorToDraw = -1;
                    iStringToDraw = -1;
                    fMouseOnUpBtn = true;
                }
            }
            else if (fLeft)
            {
                if (fLastHasChild)
                {
                    iSeparatorToDraw = arrStrAddress.Length - 1;
                }
                else
                {
                    iStringToDraw = arrStrAddress.Length - 1;
                }
            }
            else
            {
                // With nothing highlighted, right starts at the separator of the first shown
                // level.
                iSeparatorToDraw = iDisplayedLevel;
            }

            // In pressing mode, the move also opens the new highlight as if it had been pressed.
            if (fButtonPressing)
            {
                NotifyArrowDown();
            }
            Invalidate();
        }

        ///<summary>Notifies that the Down key has been pressed.</summary>
        public void NotifyArrowDown()
        {
            // Does nothing without a MouseMoveWithNodePressed handler. Otherwise it enters
            // pressing mode for the highlight and sets iSeparatorClickCount to 2, so the next
            // qualifying mouse-up fires MouseUpOnSeaparator.
            if (MouseMoveWithNodePressed == null)
            {
                return;
            }

            if (iSeparatorToDraw != -1) // separator pressed down
            {
                fButtonPressing = true;
                iSeparatorClickCount = 2;
                Invalidate();

                IntPtr _PIDL_Next = iSeparatorToDraw < lstPIDLs.Count - 1 ? lstPIDLs[iSeparatorToDraw + 1] : IntPtr.Zero;
                MouseMoveWithNodePressed(this, new ButtonNodeEventArgs(2, iSeparatorToDraw,
                    new Rectangle(arrXStrings[iSeparatorToDraw], 0, arrStringWidths[iSeparatorToDraw] + SEPARATOR_WIDTH, 24),
                    lstPIDLs[iSeparatorToDraw], _PIDL_Next));
            }
            else if (iStringToDraw != -1) // node pressed down
            {
                fButtonPressing = true;
                iSeparatorClickCount = 2;
                Invalidate();

                IntPtr _PIDL_Next;
                if (fLastHasChild || iStringToDraw != arrXStrings.Length - 1)
                {
                    _PIDL_Next = iStringToDraw < lstPIDLs.Count - 1 ? lstPIDLs[iStringToDraw + 1] : IntPtr.Zero;
                    MouseMoveWithNodePressed(this, new ButtonNodeEventArgs(3, iStringToDraw,
                        new Rectangle(arrXStrings[iStringToDraw], 0, arrStringWidths[iStringToDraw] + SEPARATOR_WIDTH, 24),
                        lstPIDLs[iStringToDraw], _PIDL_Next));
                }
                else
                {
                    // A last node without children is sent with no lists and with CloseRequired
                    // set.
                    _PIDL_Next = IntPtr.Zero;
                    ButtonNodeEventArgs e = new ButtonNodeEventArgs(3, iStringToDraw,
                        new Rectangle(arrXStrings[iStringToDraw], 0, arrStringWidths[iStringToDraw], 24),
                        IntPtr.Zero, IntPtr.Zero);
                    e.CloseRequired = true;
                    MouseMoveWithNodePressed(this, e);
                }
            }
            else if (fMouseOnUpBtn)
            {
                fButtonPressing = true;
                iSeparatorClickCount = 2;
                Invalidate();

                IntPtr[] _PIDLs = new IntPtr[iDisplayedLevel];
                for (int i = 0; i < iDisplayedLevel; i++)
                {
                    _PIDLs[i] = lstPIDLs[i];
                }
                MouseMoveWithNodePressed(this, new UpButtonNodeEventArgs(0, iDisplayedLevel, RECT_UPPERBUTTON, _PIDLs));
            }
        }

        ///<summary>Notifies that the Enter key has been pressed</summary>
        public void NotifyEnterDown()
        {
            // A highlighted separator acts as its own node's text. The rectangle includes the
            // separator when one is drawn, and Enter on the last node ends pressing mode with
            // status 1, as a mouse press does.
            if (iSeparatorToDraw != -1 || iStringToDraw != -1)
            {
                if (iStringToDraw == -1)
                {
                    iStringToDraw = iSeparatorToDraw;
                }
                iSeparatorToDraw = -1;

                int status = 0;
                if (iStringToDraw == arrStrAddress.Length - 1)
                {
                    status = 1; //will close the control requested
                    fButtonPressing = false;
                }

                int x = arrXStrings[iStringToDraw];
                int width = arrStringWidths[iStringToDraw];
                if (fLastHasChild || iStringToDraw < arrStrAddress.Length - 1)
                {
                    width += SEPARATOR_WIDTH;
                }
                NodeClicked(this, new ButtonNodeEventArgs(status, iStringToDraw, new Rectangle(x, 0, width, 24), lstPIDLs[iStringToDraw], IntPtr.Zero));
            }
        }

        /// <summary>
        /// This sets the font for breadcrumbs box.
        /// </summary>
        /// <param name="fontName">The font name to be set. If empty or null, it will use the default font.</param>
        /// <param name="fontSize">The font size of the text. If 0, it will use the default size.</param>
        /// <param name="clrText">The text color of breadcrumbs.</param>
        /// <param name="clrBack">The background color of breadcrumbs.</param>
        /// <param name="fRefresh">True if required a redrawing after a custom font is set.</param>        
        public void SetFont(string fontName, float fontSize, Color clrText, Color clrBack, bool fRefresh)
        {
            this.clrText = clrText;
            this.clrBack = clrBack;
            // An empty name, or a size of zero or less, selects the icon-title font family at 9.75
            // points; only a custom font honours fRefresh. Widths are measured in CreateText, so
            // they follow a new font from the next SetAddress on. Colours apply at the next paint.
            if (string.IsNullOrEmpty(fontName) || fontSize <= 0f)
            {
                Font = new Font(SystemFonts.IconTitleFont.FontFamily, 9.75f);
            }
            else
            {
                Font = new Font(fontName, fontSize);

                if (fRefresh)
                {
                    Refresh();
                }
            }
        }

        ///<summary>The string address of this breadcrumbs control.</summary>
        internal string Address
        {
            // The file-system path when the current item has one, otherwise its display name.
            get { return strAddress; }
        }

        ///<summary>The value indices the menu is showing on the control or not.</summary>
        internal bool MenuIsShowing
        {
            get { return fMenuIsShowing; }
            // Lets a host keep the hover marks through OnMouseLeave by setting this flag.
            set { fMenuIsShowing = value; }
        }

        /// <summary>The ImageList for this control.</summary>
        internal ImageList ImageList
        {
            get { return imageList; }
            // Only stored here. DrawBackGround reads it at each paint, and Dispose drops the
            // reference without disposing the list.
            set { imageList = value; }
        }

        /// <summary>The PIDL to the current location.</summary>
        internal IntPtr CurrentPIDL
        {
            // The returned list stays owned by this control and is freed by the next SetAddress or
            // by Dispose.
            get { return pIDL_Current; }
        }

        /// <summary>Key string of the small icon for the current address.</summary>
        internal string IconKey
        {
            get { return strIconKey; }
            set { strIconKey = value; }
        }
    }
}
