/*
 * A bag of controller settings that getConfiguration fills and startController takes; every member
 * is a read-write property.
 */
namespace CmnDSValueAccessCore
{
	public interface IFlxControllerConfig
	{
		/// <summary>
		/// Each name carries a type prefix (by for byte, s for short, i for int, f for float, b for
		/// bool); keep the prefix in step if a type changes.
		/// </summary>
		byte byGColdStartAttempts { get; set; }

		byte byGdActionPointOffset { get; set; }

		byte byGdCASRxLowMax { get; set; }

		byte byGdDynamicSlotIdlePhase { get; set; }

		byte byGdMinislot { get; set; }

		byte byGdMiniSlotActionPointOffset { get; set; }

		short sGdNIT { get; set; }

		/// <summary>
		/// Float members such as this one can hold fractional values; all the others are integral,
		/// boolean or enum.
		/// </summary>
		float fGdSampleClockPeriod { get; set; }

		short sGdStaticSlot { get; set; }

		byte byGdSymbolWindow { get; set; }

		byte byGdTSSTransmitter { get; set; }

		short sGdWakeupSymbolRxIdle { get; set; }

		short sGdWakeupSymbolRxLow { get; set; }

		short sGdWakeupSymbolRxWindow { get; set; }

		short sGdWakeupSymbolTxIdle { get; set; }

		short sGdWakeupSymbolTxLow { get; set; }

		byte byGListenNoise { get; set; }

		short sGMacroPerCycle { get; set; }

		byte byGMaxWithoutClockCorrectionFatal { get; set; }

		byte byGMaxWithoutClockCorrectionPassive { get; set; }

		byte byGNetworkManagementVectorLength { get; set; }

		short sGNumberOfMinislots { get; set; }

		short sGNumberOfStaticSlots { get; set; }

		short sGOffsetCorrectionStart { get; set; }

		byte byGPayloadLengthStatic { get; set; }

		byte byGSyncNodeMax { get; set; }

		bool bPAllowHaltDueToClock { get; set; }

		/// <summary>
		/// This is a byte, not a bool, even though it shares the Allow naming with
		/// bPAllowHaltDueToClock above.
		/// </summary>
		byte byPAllowPassiveToActive { get; set; }

		byte byPClusterDriftDamping { get; set; }

		short sPdAcceptedStartupRange { get; set; }

		byte byPDecodingCorrection { get; set; }

		byte byPDelayCompensationA { get; set; }

		byte byPDelayCompensationB { get; set; }

		/// <summary>
		/// iPdListenTimeout and iPMicroPerCycle are the only int members, so only they can go
		/// beyond short's limit of 32767.
		/// </summary>
		int iPdListenTimeout { get; set; }

		short sPdMaxDrift { get; set; }

		byte byPExternOffsetCorrection { get; set; }

		byte byPExternRateCorrection { get; set; }

		bool bPKeySlotUsedForStartup { get; set; }

		bool bPKeySlotUsedForSync { get; set; }

		short sPLatestTx { get; set; }

		byte byPMacroInitialOffsetA { get; set; }

		byte byPMacroInitialOffsetB { get; set; }

		byte byPMaxPayloadLengthDynamic { get; set; }

		byte byPMicroInitialOffsetA { get; set; }

		byte byPMicroInitialOffsetB { get; set; }

		int iPMicroPerCycle { get; set; }

		short sPMicroPerMacroNom { get; set; }

		short sPOffsetCorrectionOut { get; set; }

		short sPRateCorrectionOut { get; set; }

		byte byPSamplesPerMicrotick { get; set; }

		bool bPSingleSlotEnabled { get; set; }

		byte byPWakeupPattern { get; set; }

		short sPKeySlotID { get; set; }

		float fGdMacrotick { get; set; }

		float fGdMicrotick { get; set; }

		float fGdMaxInitializationError { get; set; }

		short sGdCycle { get; set; }

		float fGdBit { get; set; }

		/// <summary>
		/// The two channel members use FlxChannelType (NONE, A, B or BOTH) and carry no type
		/// prefix.
		/// </summary>
		FlxChannelType pWakeupChannel { get; set; }

		FlxChannelType pChannel { get; set; }
	}
}
