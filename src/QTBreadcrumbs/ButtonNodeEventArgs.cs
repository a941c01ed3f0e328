using System;
using System.Drawing;
using System.Windows.Forms;

namespace QTBreadcrumbs {
	internal delegate void ButtonNodeEventHandler(object sender, ButtonNodeEventArgs e);

	/// <summary>
	/// 按钮节点事件类
	/// </summary>
	internal class ButtonNodeEventArgs : EventArgs {
		private int iType;				//类型索引
		private Rectangle rctNode;		//节点矩形
		private int iNode;				//节点索引
		private IntPtr pIDL;			//项PIDL
		private IntPtr pIDL_Child;		//子PIDL
		private bool fClose;			//关闭下拉框

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="iType">类型</param>
		/// <param name="rctNode">矩形</param>
		/// <param name="pIDL">当前PIDL</param>
		/// <param name="pIDL_Child">展开子项PIDL</param>
		/// <param name="iNode">节点索引</param>
		public ButtonNodeEventArgs(int iType, int iNode, Rectangle rctNode, IntPtr pIDL, IntPtr pIDL_Child) {
			// The close flag is not set by either constructor and starts false until a handler
			// sets CloseRequired.
			this.iType = iType;
			this.iNode = iNode;
			this.rctNode = rctNode;
			this.pIDL = pIDL;
			this.pIDL_Child = pIDL_Child;
		}

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="iType">类型</param>
		/// <param name="iNode">节点索引</param>
		public ButtonNodeEventArgs(int iType, int iNode) {
			this.iType = iType;
			this.iNode = iNode;
			// Short form for events with no geometry: empty rectangle and zero PIDLs, so handlers
			// must check before use.
			this.rctNode = Rectangle.Empty;
			this.pIDL = this.pIDL_Child = IntPtr.Zero;
		}

		//TypeIndex - 类型索引
		public int TypeIndex {
			get { return this.iType; }
		}

		//NodeRectangle - 获取节点矩形
		public Rectangle NodeRectangle {
			get { return this.rctNode; }
		}

		//NodeIndex - 获取节点索引
		public int NodeIndex {
			get { return this.iNode; }
		}

		//PIDL - 获取PIDL
		public IntPtr PIDL {
			get { return this.pIDL; }
		}

		//PIDL_Child - 获取PIDL_Child
		public IntPtr PIDL_Child {
			get { return this.pIDL_Child; }
		}

		//CloseRequired - 获取或设置关闭要求
		public bool CloseRequired {
			get { return this.fClose; }
			set { this.fClose = value; }
		}
	}

	/// <summary>
	/// UP按钮节点事件类
	/// </summary>
	internal class UpButtonNodeEventArgs : ButtonNodeEventArgs {
		private IntPtr[] pIDLs;		//项PIDL链

		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="iType">操作类型</param>
		/// <param name="rctNode">操作矩形</param>
		/// <param name="pIDLs">PIDL链</param>
		public UpButtonNodeEventArgs(int iType, int iNode, Rectangle rctNode, IntPtr[] pIDLs)
			: base(iType, iNode, rctNode, IntPtr.Zero, IntPtr.Zero) {
			// The array is kept as passed, not copied, and the base PIDL and PIDL_Child are always
			// zero for this event.
			this.pIDLs = pIDLs;
		}

		//PIDLs - 获取PIDLs
		public IntPtr[] PIDLs {
			get { return this.pIDLs; }
		}
	}
}
