/*
 * Shows a version 9.0 rectangle through the common LFRectangle. Every property reads or writes the
 * backing library object directly and nothing is cached, so an edge that is set can be read back
 * at once.
 */
namespace Obnevio.Connection.Lfso.LFSO90
{
	/// <summary>
	/// Rectangle adapter; Width and Height are read-only and come from the server, so only the
	/// edges can be set.
	/// </summary>
	internal sealed class LFRectangle90 : Obnevio.Connection.Lfso.LFRectangle
	{
		public LFRectangle90( global::LFSO90Lib.ILFRectangle rect, Obnevio.Connection.Lfso.LFConnection conn )
			: base( rect, conn )
		{
		}

		/// <summary>
		/// The cast runs on every access, so a backing object of any other type throws
		/// InvalidCastException on the first property use.
		/// </summary>
		private global::LFSO90Lib.ILFRectangle LFSO
		{
			get
			{
				return (global::LFSO90Lib.ILFRectangle) this.BackingObject;
			}
		}

		public override int Bottom
		{
			get
			{
				return this.LFSO.Bottom;
			}
			set
			{
				this.LFSO.Bottom = value;
			}
		}

		/// <summary>
		/// Height has no setter here. Only Top, Bottom, Left and Right can be changed through this
		/// wrapper.
		/// </summary>
		public override int Height
		{
			get
			{
				return this.LFSO.Height;
			}
		}

		public override int Left
		{
			get
			{
				return this.LFSO.Left;
			}
			set
			{
				this.LFSO.Left = value;
			}
		}

		public override int Right
		{
			get
			{
				return this.LFSO.Right;
			}
			set
			{
				this.LFSO.Right = value;
			}
		}

		public override int Top
		{
			get
			{
				return this.LFSO.Top;
			}
			set
			{
				this.LFSO.Top = value;
			}
		}

		public override int Width
		{
			get
			{
				return this.LFSO.Width;
			}
		}
	}
}
