/*
 * Channel selection values; BOTH (3) is the bitwise OR of A (1) and B (2).
 */
namespace CmnDSValueAccessCore
{
	public enum FlxChannelType
	{
		DS_FLX_CHANNEL_BOTH = 3,
		DS_FLX_CHANNEL_B = 2,
		DS_FLX_CHANNEL_A = 1,
		DS_FLX_CHANNEL_NONE = 0
	}
}
