using System.Runtime.InteropServices;

namespace QTBreadcrumbs {
	/// <summary>
	/// Windows原始API中RECT的定义
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct RECT {
		/// <summary>
		/// 区域左上角x坐标
		/// </summary>
		public int left;

		/// <summary>
		/// 区域左上角y坐标
		/// </summary>
		public int top;

		/// <summary>
		/// 区域右下角x坐标
		/// </summary>
		public int right;

		/// <summary>
		/// 区域右下角y坐标
		/// </summary>
		public int bottom;

		/// <summary>
		/// 区域宽度
		/// </summary>
		public int Width { get { return this.right - this.left; } }

		/// <summary>
		/// 区域高度
		/// </summary>
		public int Height { get { return this.bottom - this.top; } }
	}
}
