/*
 * Contract for a movable block: up and down ranges, a per-coordinate move check, and move and
 * pause speeds.
 */
namespace Isometric.Blocks
{
	public interface Movable
	{
		int RangeUp { get; }
		int RangeDown { get; }
		bool CanMove(BlockWorld.WorldCoordinate coordinate);
		float MoveSpeed { get; } 
		float PauseSpeed { get; } 
	}
}
