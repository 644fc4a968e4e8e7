/*
 * Opcode and file-format constants for LWF animation data.
 */
namespace LWF
{
	internal enum Animation
	{
		END = 0,
		PLAY,
		STOP,
		NEXTFRAME,
		PREVFRAME,
		GOTOFRAME,
		GOTOLABEL,
		SETTARGET,
		EVENT,
		CALL,

		/// <summary>
		/// The negative targets cannot collide with the opcodes, which run from 0 to 9.
		/// </summary>
		INSTANCE_TARGET_ROOT = -1,
		INSTANCE_TARGET_PARENT = -2
	}
}

namespace LWF.Format
{
	public enum Constant
	{
		HEADER_SIZE = 324,

		FORMAT_VERSION_0 = 0x12,
		FORMAT_VERSION_1 = 0x10,
		FORMAT_VERSION_2 = 0x10,

		FORMAT_TYPE = 0,

		OPTION_USE_SCRIPT = (1 << 0),
		OPTION_USE_TEXTUREATLAS = (1 << 1),

		/// <summary>
		/// int.MinValue sets only the sign bit, so the matrix and colour-transform flags and the
		/// mask all share one value.
		/// </summary>
		MATRIX_FLAG = int.MinValue,
		MATRIX_FLAG_MASK = MATRIX_FLAG,

		COLORTRANSFORM_FLAG = int.MinValue,

		TEXTUREFORMAT_NORMAL = 0,
		TEXTUREFORMAT_PREMULTIPLIEDALPHA = 1
	}
}
