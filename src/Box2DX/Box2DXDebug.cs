/*
 * Declares debug assertion hooks, whose calls the compiler removes unless DEBUG is defined, and a
 * helper that throws a general exception with the message prefixed by "Error: ".
 */
using System.Diagnostics;

namespace Box2DX
{
	public static class Box2DXDebug
	{
	
		[Conditional("DEBUG")]
		public static void Assert(bool condition)
		{
		}

		[Conditional("DEBUG")]
		public static void Assert(bool condition, string message) 
		{
		}

		public static void ThrowBox2DXException(string message)
		{
			string text = string.Format("Error: {0}", message);

			throw new System.Exception(text);
		}
	}
}
