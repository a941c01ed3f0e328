/*
 * Tests the breadcrumb box hosted in a real form over a chain of temporary folders under qtbc, two
 * of whose names are long enough to show name cutting. The constructor creates the folders, hooks
 * every event to append a one-line summary to events, and sets the address to the deepest folder.
 * Each test then drives a TestBox subclass with synthetic mouse, key and paint calls and compares
 * the recorded lines with the expected ones. Node and separator positions are read through
 * reflection from private arrays of BreadcrumbsBox, so clicks land in the right place whatever the
 * font. Dispose closes the form and deletes the folders, so each test starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using QTBreadcrumbs;
using Xunit;

/// <summary>The breadcrumb controls' jobs, in a window as a host shows them.</summary>
public class BreadcrumbsTests : IDisposable
{
    /// <summary>
    /// Same parse as in the example host. A missing path gives IntPtr.Zero.
    /// </summary>
    [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
    static extern IntPtr ILCreateFromPathW(string pszPath);

    /// <summary>Raises the mouse and paint events a window would.</summary>
    class TestBox : BreadcrumbsBox
    {
        /// <summary>
        /// Every event is at y = 12, the middle of the 24-pixel-high box, so only x picks the
        /// target.
        /// </summary>
        public void Move(int x) { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, 12, 0)); }
        public void Down(int x, MouseButtons b) { OnMouseDown(new MouseEventArgs(b, 1, x, 12, 0)); }
        public void Up(int x, MouseButtons b) { OnMouseUp(new MouseEventArgs(b, 1, x, 12, 0)); }
        /// <summary>
        /// The move comes first so the pointer is already over x when the press and release arrive.
        /// </summary>
        public void Click(int x, MouseButtons b = MouseButtons.Left) { Move(x); Down(x, b); Up(x, b); }
        public void Paint(Graphics g) { OnPaint(new PaintEventArgs(g, ClientRectangle)); }
        public void Press(char c) { OnKeyPress(new KeyPressEventArgs(c)); }
    }

    static readonly string Root = Path.Combine(Path.GetTempPath(), "qtbc");
    /// <summary>
    /// Adds three levels under Root. The 26-letter name is cut when shown and the 25-letter one is
    /// not, as the first test checks.
    /// </summary>
    static readonly string Long = Path.Combine(Root, "alpha", "abcdefghijklmnopqrstuvwxyz", "abcdefghijklmnopqrstuvwxy");
    readonly Form form = new Form();
    readonly TestBox box = new TestBox();
    readonly List<string> events = new List<string>();
    readonly string[] levels;

    public BreadcrumbsTests()
    {
        // The leaf gives the deepest level a child folder, which the arrow-key test relies on.
        Directory.CreateDirectory(Path.Combine(Long, "leaf"));
        // Splits on '/' only, so Unix-style paths are assumed. With /tmp as the temp folder,
        // levels is tmp, qtbc, alpha and the two long names.
        levels = Long.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        // 2000 pixels fits every level, so nothing starts hidden behind the up button.
        box.SetBounds(0, 0, 2000, 24);
        // Away from the pointer, which a repaint after SetAddress looks at.
        form.StartPosition = FormStartPosition.Manual;
        form.Location = new Point(0, 600);
        form.Controls.Add(box);
        form.Show();
        box.SetFont(null, 0f, Color.Black, Color.White, false);
        box.RefreshButtonClicked += delegate { events.Add("Refresh"); };
        box.MouseUpOnSeaparator += delegate { events.Add("MouseUpOnSeparator"); };
        box.IconDragStart += delegate { events.Add("IconDragStart"); };
        box.UpButtonClicked += (s, e) => Record("Up", e);
        box.DropDownButtonClicked += (s, e) => Record("DropDown", e);
        box.SeparatorClicked += (s, e) => Record("Separator", e);
        box.NodeClicked += (s, e) => Record("Node", e);
        box.MouseMoveWithNodePressed += (s, e) => Record("MoveWithNodePressed", e);
        box.NodeRightClicked += (s, e) => Record("RightClicked", e);
        // Sets the starting address and paints once, so the layout arrays hold values before any
        // test reads them.
        SetAddress(Long);
    }

    public void Dispose()
    {
        form.Dispose();
        Directory.Delete(Root, true);
    }

    static string PathOf(IntPtr pIDL)
    {
        StringBuilder sb = new StringBuilder(260);
        return pIDL != IntPtr.Zero && PInvoke.SHGetPathFromIDListW(pIDL, sb) ? sb.ToString() : "-";
    }

    /// <summary>The path of the node at the level, "/" being level 0.</summary>
    string Level(int i)
    {
        // Level(2) with levels starting tmp, qtbc gives "/tmp/qtbc". Level(0) gives "/" because
        // joining zero items yields an empty string.
        return "/" + string.Join("/", levels, 0, i);
    }

    void Record(string name, ButtonNodeEventArgs e)
    {
        // The summary holds the name, type index, node index, then the paths of PIDL and
        // PIDL_Child, with "-" for zero or non-file items.
        string line = name + " " + e.TypeIndex + " " + e.NodeIndex + " " + PathOf(e.PIDL) + " " + PathOf(e.PIDL_Child);
        UpButtonNodeEventArgs up = e as UpButtonNodeEventArgs;
        if (up != null)
        {
            // Hidden-level paths go in square brackets, and the brackets stay empty when the list
            // is empty.
            line += " [" + string.Join(" ", Array.ConvertAll(up.PIDLs, PathOf)) + "]";
        }
        events.Add(line);
    }

    void SetAddress(string path)
    {
        box.SetAddress(ILCreateFromPathW(path));
        // Paints at the current width, so the layout read afterwards belongs to the new address.
        Paint(box.Width);
    }

    Bitmap Paint(int width)
    {
        // The width is set before painting so the layout is computed for that width.
        box.Width = width;
        Bitmap bmp = new Bitmap(width, 24);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            box.Paint(g);
        }
        return bmp;
    }

    T Field<T>(string name)
    {
        // Reads a private instance field of BreadcrumbsBox by name. If the field is renamed,
        // GetField returns null and this line throws.
        return (T)typeof(BreadcrumbsBox).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
    }

    /// <summary>
    /// Centre of node i's text: its left x plus half its width.
    /// </summary>
    int NodeX(int i) { return Field<int[]>("arrXStrings")[i] + Field<int[]>("arrStringWidths")[i] / 2; }
    /// <summary>
    /// A point 8 pixels right of separator i's left edge.
    /// </summary>
    int SeparatorX(int i) { return Field<int[]>("arrXSeparators")[i] + 8; }

    [Fact]
    public void SetAddressMakesOneNodePerLevelAndCutsLongNames()
    {
        // One name for each level plus "/" at index 0, so the length is levels.Length + 1.
        string[] names = Field<string[]>("arrStrAddress");
        Assert.Equal(levels.Length + 1, names.Length);
        Assert.Equal("/", names[0]);
        // The 26-letter name is shown as its first 22 letters plus "...". The 25-letter deepest
        // name is shown whole.
        Assert.Equal("abcdefghijklmnopqrstuv...", names[names.Length - 2]);
        Assert.Equal("abcdefghijklmnopqrstuvwxy", names[names.Length - 1]);
        Assert.Equal(Long, box.Address);
        Assert.Equal(Long, PathOf(box.CurrentPIDL));

        // A zero PIDL, such as for a path that does not exist, keeps the address.
        box.SetAddress(ILCreateFromPathW(Path.Combine(Root, "missing")));
        Assert.Equal(Long, box.Address);
    }

    [Fact]
    public void NarrowWidthHidesTheUpperLevelsBehindTheUpButton()
    {
        int[] widths = Field<int[]>("arrStringWidths");
        int last = widths.Length - 1;
        // Room for the last two nodes and their separators, not for the third.
        Paint(108 + widths[last] + widths[last - 1] + 2 * 17 + 1);
        // With room for only the last two nodes, display starts at level last - 1, and the levels
        // above it are hidden.
        Assert.Equal(last - 1, Field<int>("iDisplayedLevel"));
        // x = 30 hits the up button, whose event lists the hidden levels.
        box.Click(30);
        string[] hidden = new string[last - 1];
        for (int i = 0; i < hidden.Length; i++)
        {
            hidden[i] = Level(i);
        }
        // Up with type 0, node index last - 1 and no PIDLs, followed by the paths of levels 0 to
        // last - 2, which are the hidden ones.
        Assert.Equal("Up 0 " + (last - 1) + " - - [" + string.Join(" ", hidden) + "]", events[0]);

        // Narrower than the last node: only that one is kept. Wide enough: all.
        Paint(108 + widths[last] - 1);
        Assert.Equal(last, Field<int>("iDisplayedLevel"));
        Paint(2000);
        Assert.Equal(0, Field<int>("iDisplayedLevel"));
    }

    [Fact]
    public void ClicksRaiseTheirEventsWithTheNodesPIDLs()
    {
        // last is the deepest node's index, because node 0 is "/".
        int last = levels.Length;
        box.Click(NodeX(2));
        box.NotifyEscPress();
        box.Click(SeparatorX(2));
        // A second release over the same separator is what yields MouseUpOnSeparator in the
        // expected list.
        box.Up(SeparatorX(2), MouseButtons.Left);
        box.NotifyEscPress();
        // 35 pixels from the right edge gives the drop-down event, and 10 pixels gives the refresh
        // event, as the expected list shows.
        box.Click(box.Width - 35);
        box.Click(box.Width - 10);
        // The deepest node reports type 1, while the node clicked earlier reports type 0.
        box.Click(NodeX(last));
        Assert.Equal(new[]
        {
            "Node 0 2 " + Level(2) + " -",
            "Separator 2 2 " + Level(2) + " " + Level(3),
            "MouseUpOnSeparator",
            "DropDown 1 0 - -",
            "Refresh",
            "Node 1 " + last + " " + Long + " -",
        }, events);
    }

    [Fact]
    public void RightClicksDragsAndMovesWhileAMenuIsOpen()
    {
        // Right-clicking node 1 and then x = 5 raises NodeRightClicked twice. At x = 5 the node
        // index is -1 and the PIDL is the current address.
        box.Click(NodeX(1), MouseButtons.Right);
        box.Click(5, MouseButtons.Right);
        // A right press at x = 5 followed by a move raises IconDragStart.
        box.Down(5, MouseButtons.Right);
        box.Move(8);
        // After this separator click, the moves that follow report MoveWithNodePressed for
        // whatever they pass: node 3 with type 3, then separator 3 with type 2.
        box.Click(SeparatorX(0));
        box.Move(NodeX(3));
        box.Move(SeparatorX(3));
        // x = 30 is the up button, but with every level shown its list of hidden PIDLs is empty.
        box.Move(30);
        Assert.Equal(new[]
        {
            "RightClicked 0 1 " + Level(1) + " -",
            "RightClicked 0 -1 " + Long + " -",
            "IconDragStart",
            "Separator 2 0 / " + Level(1),
            "MoveWithNodePressed 3 3 " + Level(3) + " " + Level(4),
            "MoveWithNodePressed 2 3 " + Level(3) + " " + Level(4),
            "MoveWithNodePressed 0 0 - - []",
        }, events);
    }

    [Fact]
    public void ArrowKeysCycleThroughUpButtonSeparatorsAndNodes()
    {
        int last = levels.Length;
        // From nothing, Right takes the first separator and Enter opens its node.
        box.NotifyArrowKey(false);
        box.NotifyEnterDown();
        // Left from nothing takes the deepest separator, as the last folder has children.
        SetAddress(Long);
        box.NotifyArrowKey(true);
        // Down on the deepest separator reports MoveWithNodePressed with type 2 and the last node.
        box.NotifyArrowDown();
        // Left past the first separator goes to the up button, and Left again wraps to the deepest.
        SetAddress(Long);
        box.NotifyArrowKey(false);
        box.NotifyArrowKey(true);
        box.NotifyArrowKey(true);
        box.NotifyEnterDown();
        Assert.Equal(new[]
        {
            "Node 0 0 / -",
            "MoveWithNodePressed 2 " + last + " " + Long + " -",
            "Node 1 " + last + " " + Long + " -",
        }, events);

        // Down opens a menu and Esc, from the host or as a key, closes it.
        box.NotifyArrowKey(false);
        box.NotifyArrowDown();
        // The flag is true while the menu opened by Down is open.
        Assert.True(Field<bool>("fButtonPressing"));
        box.NotifyEscPress();
        Assert.False(Field<bool>("fButtonPressing"));
        box.NotifyArrowDown();
        // Character 27 is Escape, delivered here as a key press rather than through
        // NotifyEscPress.
        box.Press((char)27);
        Assert.False(Field<bool>("fButtonPressing"));
    }

    [Fact]
    public void LookFollowsFontColoursFocusAndIcon()
    {
        // 9.75 is the size left by the constructor's SetFont call, which gave no name and size 0.
        Assert.Equal(9.75f, box.Font.Size);
        box.SetFont("DejaVu Sans", 12f, Color.Black, Color.FromArgb(200, 220, 240), true);
        Assert.Equal(12f, box.Font.Size);
        box.ImageList = new ImageList();
        box.ImageList.Images.Add(Long, PInvoke.GetItemIcon(Long));
        box.IconKey = Long;
        Bitmap bmp = Paint(2000);
        // Pixel (1000, 12) lies past every node, so it shows the background colour.
        Assert.Equal(Color.FromArgb(200, 220, 240).ToArgb(), bmp.GetPixel(1000, 12).ToArgb());
        Color icon = box.ImageList.Images[0] is Bitmap b ? b.GetPixel(8, 8) : Color.Empty;
        // The icon must differ from the background, or the next check would also pass with no icon
        // drawn.
        Assert.NotEqual(bmp.GetPixel(1000, 12).ToArgb(), icon.ToArgb());
        // While focused, the icon's centre pixel is found at (12, 11), that is, the icon is drawn
        // from (4, 3).
        Assert.Equal(icon.ToArgb(), bmp.GetPixel(4 + 8, 3 + 8).ToArgb());
        box.NotifyFocus(false);
        // Without focus, the same icon pixel moves to (19, 12), so the icon is drawn at a
        // different place.
        Assert.Equal(icon.ToArgb(), Paint(2000).GetPixel(5 + 14, 4 + 8).ToArgb());
    }

    [Fact]
    public void ComboBoxDrawsItemIconsAndWrapsSelection()
    {
        BreadcrumbsComboBox combo = new BreadcrumbsComboBox();
        combo.ImageList = new ImageList();
        // The first item only matches Long after blanks and quotes are trimmed. The second item's
        // path does not exist.
        combo.Items.AddRange(new object[] { " \"" + Long + "\" ", Path.Combine(Root, "missing"), Root });
        form.Controls.Add(combo);
        using (Bitmap bmp = new Bitmap(200, 22))
        using (Graphics g = Graphics.FromImage(bmp))
        {
            MethodInfo draw = typeof(BreadcrumbsComboBox).GetMethod("OnDrawItem", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < 3; i++)
            {
                // OnDrawItem is protected, so it is called through reflection, once for each item
                // index.
                draw.Invoke(combo, new object[] { new DrawItemEventArgs(g, combo.Font, new Rectangle(0, 0, 200, 22), i, DrawItemState.None) });
            }
        }
        // The icon is stored under the trimmed path, not under the raw item text.
        Assert.True(combo.ImageList.Images.ContainsKey(Long));
        // One image per item, the missing path included.
        Assert.Equal(3, combo.ImageList.Images.Count);

        // From -1, SelectItem(true) goes 0, 1, 2 and wraps to 0. SelectItem(false) then wraps back
        // to 2 and goes to 1.
        int[] expected = { 0, 1, 2, 0, 2, 1 };
        bool[] down = { true, true, true, true, false, false };
        for (int i = 0; i < expected.Length; i++)
        {
            combo.SelectItem(down[i]);
            Assert.Equal(expected[i], combo.SelectedIndex);
        }
        combo.SelectedIndex = -1;
        // With nothing selected, moving up starts at the last item.
        combo.SelectItem(false);
        Assert.Equal(2, combo.SelectedIndex);
    }
}
