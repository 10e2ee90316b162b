/*
 * Provides a plain settable implementation of IFlxControllerConfig for the tests, with one
 * auto-property per interface member and a factory that fills them all by reflection. Distinct
 * walks the interface's properties and derives a value for each from its position, so a
 * configuration handed to a FlexRay controller and read back can be compared member by member
 * through the same PropertyInfo objects.
 */
using System;
using System.Reflection;
using CmnDSValueAccessCore;

namespace CmnDSValueAccessCore.Tests
{
    /// <summary>
    /// A FlexRay controller configuration as the measurement program hands it in.
    /// </summary>
    internal class FlxConfig : IFlxControllerConfig
    {
        /// <summary>
        /// Each auto-property starts at its type's default (zero, false or the enum's zero value),
        /// so a freshly constructed FlxConfig is an all-default configuration, as used for the
        /// calls that are expected to fail on an offline nav.
        /// </summary>
        public byte byGColdStartAttempts { get; set; }
        public byte byGdActionPointOffset { get; set; }
        public byte byGdCASRxLowMax { get; set; }
        public byte byGdDynamicSlotIdlePhase { get; set; }
        public byte byGdMinislot { get; set; }
        public byte byGdMiniSlotActionPointOffset { get; set; }
        public short sGdNIT { get; set; }
        public float fGdSampleClockPeriod { get; set; }
        public short sGdStaticSlot { get; set; }
        public byte byGdSymbolWindow { get; set; }
        public byte byGdTSSTransmitter { get; set; }
        public short sGdWakeupSymbolRxIdle { get; set; }
        public short sGdWakeupSymbolRxLow { get; set; }
        public short sGdWakeupSymbolRxWindow { get; set; }
        public short sGdWakeupSymbolTxIdle { get; set; }
        public short sGdWakeupSymbolTxLow { get; set; }
        public byte byGListenNoise { get; set; }
        public short sGMacroPerCycle { get; set; }
        public byte byGMaxWithoutClockCorrectionFatal { get; set; }
        public byte byGMaxWithoutClockCorrectionPassive { get; set; }
        public byte byGNetworkManagementVectorLength { get; set; }
        public short sGNumberOfMinislots { get; set; }
        public short sGNumberOfStaticSlots { get; set; }
        public short sGOffsetCorrectionStart { get; set; }
        public byte byGPayloadLengthStatic { get; set; }
        public byte byGSyncNodeMax { get; set; }
        public bool bPAllowHaltDueToClock { get; set; }
        public byte byPAllowPassiveToActive { get; set; }
        public byte byPClusterDriftDamping { get; set; }
        public short sPdAcceptedStartupRange { get; set; }
        public byte byPDecodingCorrection { get; set; }
        public byte byPDelayCompensationA { get; set; }
        public byte byPDelayCompensationB { get; set; }
        public int iPdListenTimeout { get; set; }
        public short sPdMaxDrift { get; set; }
        public byte byPExternOffsetCorrection { get; set; }
        public byte byPExternRateCorrection { get; set; }
        public bool bPKeySlotUsedForStartup { get; set; }
        public bool bPKeySlotUsedForSync { get; set; }
        public short sPLatestTx { get; set; }
        public byte byPMacroInitialOffsetA { get; set; }
        public byte byPMacroInitialOffsetB { get; set; }
        public byte byPMaxPayloadLengthDynamic { get; set; }
        public byte byPMicroInitialOffsetA { get; set; }
        public byte byPMicroInitialOffsetB { get; set; }
        public int iPMicroPerCycle { get; set; }
        public short sPMicroPerMacroNom { get; set; }
        public short sPOffsetCorrectionOut { get; set; }
        public short sPRateCorrectionOut { get; set; }
        public byte byPSamplesPerMicrotick { get; set; }
        public bool bPSingleSlotEnabled { get; set; }
        public byte byPWakeupPattern { get; set; }
        public short sPKeySlotID { get; set; }
        public float fGdMacrotick { get; set; }
        public float fGdMicrotick { get; set; }
        public float fGdMaxInitializationError { get; set; }
        public short sGdCycle { get; set; }
        public float fGdBit { get; set; }
        public FlxChannelType pWakeupChannel { get; set; }
        public FlxChannelType pChannel { get; set; }

        /// <summary>A configuration with a different value in every member; the two channels differ.</summary>
        public static FlxConfig Distinct(FlxChannelType channel)
        {
            FlxConfig config = new FlxConfig();
            // The properties come from the interface rather than the class, and SetValue on them
            // works on config because the class implements each one implicitly. The index i, and
            // so every derived value, follows the order reflection returns them in; callers that
            // compare two configurations use the same PropertyInfo for both sides, so that order
            // does not matter to them.
            PropertyInfo[] properties = typeof(IFlxControllerConfig).GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                Type t = properties[i].PropertyType;
                // Bools alternate with the index (even is true), channel members get ((int)channel
                // + i) % 3 + 1 so they stay within 1..3 and shift with the requested channel, and
                // all other members get i + 1 converted to their type. For example at i = 4 a byte
                // member becomes 5 and a float 5.0f; Convert.ChangeType throws OverflowException
                // once i + 1 exceeds a member's range, such as 256 for a byte.
                object value = (typeof(bool) == t) ? (object)(0 == i % 2) : (typeof(FlxChannelType) == t) ? (object)(FlxChannelType)(((int)channel + i) % 3 + 1) : Convert.ChangeType(i + 1, t);
                properties[i].SetValue(config, value);
            }
            return config;
        }
    }
}
