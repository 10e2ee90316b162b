/*
 * A bus frame with a CAN bus status and a typed deep copy.
 */
namespace CmnDSValueAccessCore
{
	public interface ICanFrame : IBusFrame
	{
		void DeepCopyFrom(ICanFrame aBusFrame);

		eCanBusStatus CANBusStatus { get; set; }
	}
}
