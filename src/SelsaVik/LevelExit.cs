/*
 * Builds a level exit from split text whose first field is skipped; border exits read only the
 * destination level and DestX, others also source coordinates and DestY.
 */
namespace SelsaVik
{
	public class LevelExit
	{
		public int SrcX;
		public int SrcY;
		public string DestinationLevel;
		public int DestX;
		public int DestY;

		public LevelExit()
		{
		}

		public LevelExit(string[] p, bool border)
		{
			int ptr = 1;

			if ( !border )
			{
				SrcX = int.Parse(p[ptr++]);
			}

			if ( !border )
			{
				SrcY = int.Parse(p[ptr++]);
			}

			DestinationLevel = p[ptr++];

			DestX = int.Parse(p[ptr++]);

			if ( !border )
			{
				DestY = int.Parse(p[ptr++]);
			}
		}
	}
}
