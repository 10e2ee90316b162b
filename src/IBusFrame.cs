/*
 * A captured bus frame: identifiers, length, direction, timing and payload, plus deep copy and
 * checks against pass and block filter lists.
 */
using System.Collections.Generic;
namespace CmnDSValueAccessCore
{
	public interface IBusFrame
	{
		void DeepCopyFrom(IBusFrame aBusFrame, eBusType busType);

		bool PassesFilters(List<IBusFrameFilter> passFilters, List<IBusFrameFilter> blockFilters);

		bool MatchesFilter(IBusFrameFilter p0);

		byte[] Payload { get; }

		uint BusID { get; set; }

		double DeltaTime { get; set; }

		eDirection Direction { get; set; }

		ushort DLC { get; set; }

		int FrameID { get; set; }

		eBusFrameType FrameType { get; set; }

		double ApplicationTimestamp { get; set; }

		ulong ApplicationTimeticks { get; set; }

		string UniqueID { get; }
	}
}
