/*
 * Runs a small window that hosts a BreadcrumbsBox above a BreadcrumbsComboBox and feeds the box
 * addresses from command-line paths turned into PIDLs with ILCreateFromPathW. Navigate is the one
 * route by which the address changes: from the first argument at start, from a clicked node's
 * PIDL, or from a combo item after MakeBrowsablePath. The form previews keys and forwards arrows,
 * Enter and Escape to the box. It also tells the box when the combo list opens or closes and when
 * the window gains or loses activation. Every box and combo event is written to the console with
 * the paths behind its PIDLs.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using QTBreadcrumbs;

namespace BreadcrumbsExample
{
    /// <summary>
    /// Does the host control's part for the breadcrumb controls: shows the first path given on the
    /// command line, lists the others in the combo box, forwards keys and prints every event.
    /// </summary>
    class HostForm : Form
    {
        /// <summary>
        /// Parses a file-system path into a new PIDL. A path that cannot be parsed gives
        /// IntPtr.Zero, which SetAddress ignores, as the tests check.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr ILCreateFromPathW(string pszPath);

        BreadcrumbsBox box = new BreadcrumbsBox();
        BreadcrumbsComboBox combo = new BreadcrumbsComboBox();
        /// <summary>
        /// Shared by both controls and keyed by the address string, so each address's icon is
        /// fetched only once.
        /// </summary>
        ImageList imageList = new ImageList();

        public HostForm(string[] paths)
        {
            Text = "BreadcrumbsExample";
            ClientSize = new Size(500, 60);
            // Lets OnKeyDown see arrow, Enter and Escape keys before the focused child control
            // does.
            KeyPreview = true;
            combo.Dock = DockStyle.Top;
            box.Dock = DockStyle.Top;
            box.Height = 24;
            Controls.Add(combo);
            Controls.Add(box);

            box.ImageList = combo.ImageList = imageList;
            box.SetFont(null, 0f, Color.Black, Color.White, false);
            // Index 0 is shown in the box, so only the remaining arguments become combo items.
            // With one argument or none the combo stays empty.
            for (int i = 1; i < paths.Length; i++)
            {
                combo.Items.Add(paths[i]);
            }
            // With no arguments the box starts with no address.
            if (paths.Length > 0)
            {
                Navigate(paths[0]);
            }

            box.RefreshButtonClicked += delegate { Print("RefreshButtonClicked"); };
            box.MouseUpOnSeaparator += delegate { Print("MouseUpOnSeaparator"); };
            box.IconDragStart += delegate { Print("IconDragStart"); };
            box.UpButtonClicked += (s, e) => Print("UpButtonClicked", e);
            box.SeparatorClicked += (s, e) => Print("SeparatorClicked", e);
            box.MouseMoveWithNodePressed += (s, e) => Print("MouseMoveWithNodePressed", e);
            box.NodeRightClicked += (s, e) => Print("NodeRightClicked", e);
            box.NodeClicked += (s, e) =>
            {
                Print("NodeClicked", e);
                // A node event can carry a zero PIDL, for which PathOf would give "-", so only a
                // real item is navigated to.
                if (e.PIDL != IntPtr.Zero)
                {
                    Navigate(PathOf(e.PIDL));
                }
            };
            box.DropDownButtonClicked += (s, e) =>
            {
                Print("DropDownButtonClicked", e);
                // The box only reports the drop-down button, and opening the list is left to the
                // host.
                combo.DroppedDown = true;
            };
            // The box is told both when the list opens and when it closes, so its idea of the
            // list's state stays in step.
            combo.DropDown += delegate { box.NotifyComboBoxDropDown(true); };
            combo.DropDownClosed += delegate { box.NotifyComboBoxDropDown(false); };
            combo.SelectedIndexChanged += delegate
            {
                Print("combo item " + combo.SelectedIndex + " " + combo.SelectedItem);
                // Items may hold blanks, quotes or environment variables. For example, "
                // \"%TEMP%\" " becomes the expanded temp folder path before it is parsed.
                Navigate(Breadcrumbs.MakeBrowsablePath((string)combo.SelectedItem));
            };
            Activated += delegate { box.NotifyFocus(true); };
            Deactivate += delegate { box.NotifyFocus(false); };
        }

        /// <summary>Shows the path in the breadcrumbs; one that does not exist is ignored.</summary>
        void Navigate(string path)
        {
            // A zero PIDL leaves Address unchanged, so the icon and the printed line below then
            // still refer to the previous address.
            box.SetAddress(ILCreateFromPathW(path));
            // Address is null until a first valid path is set. The ContainsKey check keeps the
            // same key from being added twice.
            if (box.Address != null && !imageList.Images.ContainsKey(box.Address))
            {
                imageList.Images.Add(box.Address, PInvoke.GetItemIcon(box.Address));
            }
            box.IconKey = box.Address;
            Print("address " + box.Address + " " + PathOf(box.CurrentPIDL));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left: box.NotifyArrowKey(true); break;
                case Keys.Right: box.NotifyArrowKey(false); break;
                case Keys.Down: box.NotifyArrowDown(); break;
                case Keys.Enter: box.NotifyEnterDown(); break;
                case Keys.Escape: box.NotifyEscPress(); break;
                // Other keys go to the base handler unchanged and are neither printed nor marked
                // handled.
                default: base.OnKeyDown(e); return;
            }
            Print("key " + e.KeyCode);
            // Marking the key handled stops it from also reaching the focused control.
            e.Handled = true;
        }

        static string PathOf(IntPtr pIDL)
        {
            // 260 characters is the MAX_PATH buffer size that SHGetPathFromIDListW writes into.
            StringBuilder sb = new StringBuilder(260);
            // Zero PIDLs and items with no file-system path both come out as "-".
            return pIDL != IntPtr.Zero && PInvoke.SHGetPathFromIDListW(pIDL, sb) ? sb.ToString() : "-";
        }

        static void Print(string line)
        {
            Console.WriteLine(line);
        }

        static void Print(string name, ButtonNodeEventArgs e)
        {
            string line = name + " type " + e.TypeIndex + " node " + e.NodeIndex + " pidl " + PathOf(e.PIDL) + " child " + PathOf(e.PIDL_Child);
            // Only up-button events carry the PIDLs of the hidden levels.
            UpButtonNodeEventArgs up = e as UpButtonNodeEventArgs;
            if (up != null)
            {
                line += " pidls " + string.Join(" ", Array.ConvertAll(up.PIDLs, PathOf));
            }
            Print(line);
        }

        /// <summary>
        /// Windows Forms and the shell's COM calls need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new HostForm(args));
        }
    }
}
