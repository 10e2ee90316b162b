/*
 * Filter criteria: a direction plus lower and upper frame and bus ID bounds.
 */
namespace CmnDSValueAccessCore
{
	public interface IBusFrameFilter
	{
		eDirection Direction { get; set; }

		int FrameIDLower { get; set; }

		int FrameIDUpper { get; set; }

		uint BusIDLower { get; set; }

		uint BusIDUpper { get; set; }
	}
}
