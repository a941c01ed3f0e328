/*
 * An owner-drawn, list-only drop-down for the breadcrumb control that paints each item as a shell
 * icon plus single-line trimmed text. Icons go into an externally assigned ImageList, keyed by the
 * browsable path, so each path's icon is fetched once and reused. SelectItem moves the selection
 * cyclically.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QTBreadcrumbs {
	/// <summary>
	/// 路径面包屑控件专用的下拉框
	/// </summary>
	internal class BreadcrumbsComboBox : ComboBox {
		ImageList imageList;
		StringFormat sf;			//字符串格式

		/// <summary>
		/// 初始化
		/// </summary>
		public BreadcrumbsComboBox()
			: base () {
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			// OwnerDrawFixed routes every item through OnDrawItem at the fixed 22-pixel
			// ItemHeight.
			this.DrawMode = DrawMode.OwnerDrawFixed;
			this.ItemHeight = 22;
			this.TabStop = false;									//取消Tab停靠特性
			this.DropDownStyle = ComboBoxStyle.DropDownList;		//设置下拉列表框风格为列表型
			this.sf = new StringFormat(StringFormatFlags.NoWrap);	//单行
			this.sf.Trimming = StringTrimming.EllipsisCharacter;	//设置内容溢出时的参数
		}

		/// <summary>
		/// 销毁
		/// </summary>
		/// <param name="disposing">覆盖调用</param>
		protected override void Dispose(bool disposing) {
			// The ImageList belongs to the caller, so only the reference is dropped here.
			this.imageList = null;		//清除引用<未销毁>
			this.sf.Dispose();			//释放资源<sf>
			base.Dispose(disposing);	//释放资源<base>
		}

		/// <summary>
		/// 重写绘制
		/// </summary>
		/// <param name="e">绘制事件</param>
		protected override void OnDrawItem(DrawItemEventArgs e) {
			// Index is -1 when there is no item to paint, for example an empty selection.
			if (e.Index == -1) {
				return;
			}
			//绘制背景
			e.DrawBackground();
			//初始化
			Graphics g = e.Graphics;
			string s = this.Items[e.Index].ToString();
			//绘制下拉图标
			if (this.imageList != null) {
				string path = Breadcrumbs.MakeBrowsablePath(s);
				//创建缓存小图标
				if (!this.imageList.Images.ContainsKey(path)) {
					// The icon is created only on a cache miss, so later draws of the same path
					// reuse it.
					this.imageList.Images.Add(path, PInvoke.GetItemIcon(path));
				}
				//绘制小图标
				g.DrawImage(this.imageList.Images[path], new Rectangle(3, e.Bounds.Y + 3, 16, 16));
			}
			//绘制项文本
			SolidBrush sb = new SolidBrush(this.ForeColor);
			try {
				// The text starts at x=21, after the 16-pixel icon drawn at x=3, and sf adds an
				// ellipsis when it overflows.
				g.DrawString(s, this.Font, ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? SystemBrushes.HighlightText : sb, new Rectangle(21, e.Bounds.Y + 5, e.Bounds.Width - 21, e.Bounds.Height), this.sf);
			}
			finally {
				sb.Dispose();
			}
		}

		//方向控制时的选定
		//fDown - 向下移动:FALSE-方向向上
		public void SelectItem(bool fDown) {
			if (this.Items.Count > 0) {
				int index = this.SelectedIndex;
				// Selection wraps around: with 3 items, moving down from index 2 gives 0, and
				// moving up from 0 gives 2.
				if (index == -1) { this.SelectedIndex = fDown ? 0 : this.Items.Count - 1; }
				else if (fDown) { if (index < (this.Items.Count - 1)) { this.SelectedIndex = index + 1; } else { this.SelectedIndex = 0; } }
				else { if (index == 0) { this.SelectedIndex = this.Items.Count - 1; } else { this.SelectedIndex = index - 1; } }
			}
		}

		//ImageList-指定控件的ImageList
		public ImageList ImageList {
			get { return this.imageList; }
			set { this.imageList = value; }
		}
	}
}
