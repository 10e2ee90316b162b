/*
 * Checks the shared infrastructure types on their own: the type rules, comparison and copying of
 * DSCVariableAddrInfo, the strings ApplicationId exposes through raw pointers after each Init
 * call, the routing of DiagnosticOutput to an error logger, and the conversions of
 * CPrecisionTimer. ListLogger serves as the error logger and keeps what DiagnosticOutput forwards,
 * so a test can assert on the exact text.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CmnDSValueAccessCore;
using torneTec.Common.DataTypes;
using Xunit;

namespace CmnDSValueAccessCore.Tests
{
    internal class ListLogger : IErrorLogger
    {
        public List<string> Lines = new List<string>();

        public void Startup() { }

        public void Shutdown() { }

        public void LogError(string component, string errorText, long componentInternalErrorCode)
        {
            // Each entry has the form component:code:text, so a call with component Test, code 3
            // and text an error is stored as Test:3:an error.
            Lines.Add(component + ":" + componentInternalErrorCode + ":" + errorText);
        }
    }

    public class InfrastructureTests
    {
        [Fact]
        public void VariableAddrInfoTypeRules()
        {
            // A new variable starts as bsDouble; setType refuses a value outside the enumeration
            // and keeps the old type. For bsPtrUInt16 the Type check accepts it as unsigned while
            // the BaseType check does not, so only the former counts a pointer type by its
            // pointed-to kind.
            DSCVariableAddrInfo v = new DSCVariableAddrInfo("PHS1");
            Assert.Equal(BaseType.bsDouble, v.getType());
            Assert.False(v.setType((BaseType)99));
            Assert.Equal(BaseType.bsDouble, v.getType());
            Assert.True(v.setType(BaseType.bsPtrUInt16));
            Assert.True(v.isSupportedUnsignedIntType(v.getType()));
            Assert.False(v.isSupportedUnsignedIntBaseType(v.getType()));
            Assert.True(v.isSupportedSignedIntBaseType(BaseType.bsInt64));
            Assert.False(v.isSupportedFloatType(BaseType.bsInt64));

            // setPtrTypeFromBaseType turns a base type into its pointer form (bsSingle to
            // bsPtrSingle) and returns false for an argument that is already a pointer type,
            // leaving the current type unchanged.
            Assert.True(v.setPtrTypeFromBaseType(BaseType.bsSingle));
            Assert.Equal(BaseType.bsPtrSingle, v.getType());
            Assert.True(v.setPtrTypeFromBaseType(BaseType.bsInt8));
            Assert.Equal(BaseType.bsPtrInt8, v.getType());
            Assert.False(v.setPtrTypeFromBaseType(BaseType.bsPtrInt8));
            Assert.Equal(BaseType.bsPtrInt8, v.getType());
        }

        [Fact]
        public void VariableAddrInfoComparesByKindAndCopies()
        {
            DSCVariableAddrInfo a = new DSCVariableAddrInfo("PHS1");
            DSCVariableAddrInfo b = new DSCVariableAddrInfo("PHS2");
            a.ValueDbl = 1.0;
            b.ValueDbl = 1.05;
            // With values 1.0 and 1.05 the difference 0.05 lies within a tolerance of 0.1, and a
            // tolerance of -0.1 passes too, so only its magnitude counts; 0.01 is too tight.
            Assert.True(a.equalTypeAndValue(b, 0.1));
            Assert.True(a.equalTypeAndValue(b, -0.1));
            Assert.False(a.equalTypeAndValue(b, 0.01));
            b.ValueDbl = 1.0;
            Assert.True(a.equalTypeAndValue(b, 0));

            // An unsigned base type and an unsigned pointer type compare equal when ValueU64
            // matches, so the comparison goes by kind of value rather than by exact BaseType.
            a.setType(BaseType.bsUInt32);
            b.setType(BaseType.bsPtrUInt8);
            a.ValueU64 = 7;
            b.ValueU64 = 7;
            Assert.True(a.equalTypeAndValue(b, 0));
            b.ValueU64 = 8;
            Assert.False(a.equalTypeAndValue(b, 0));

            b.setType(BaseType.bsInt32);
            b.ValueS64 = 0;
            Assert.False(a.equalTypeAndValue(b, 0));
            a.setType(BaseType.bsInt8);
            a.ValueS64 = -3;
            b.ValueS64 = -3;
            Assert.True(a.equalTypeAndValue(b, 0));

            b.AddressU32 = 0x1000;
            b.DereferenceDepthU16 = 2;
            b.Offset0U32 = 4;
            b.Offset1U32 = 8;
            b.Offset2U32 = 12;
            b.Valid = true;
            // copyFrom takes over the board name, address, dereference depth, offsets, type and
            // validity of the source.
            a.copyFrom(b);
            Assert.Equal("PHS2", a.BoardName);
            Assert.Equal(0x1000u, a.AddressU32);
            Assert.Equal(2, a.DereferenceDepthU16);
            Assert.Equal(12u, a.Offset2U32);
            Assert.Equal(BaseType.bsInt32, a.getType());
            Assert.True(a.Valid);
        }

        /// <summary>
        /// Reads a zero-terminated UTF-16 string from a pointer returned by the ApplicationId
        /// getters.
        /// </summary>
        private static unsafe string Str(char* p)
        {
            return new string(p);
        }

        [Fact]
        public unsafe void ApplicationIdKeepsTheStringsOfEachInit()
        {
            // Each Init variant sets the strings it takes and leaves the others reading as ---, so
            // the checks after each call show which fields that variant fills; after
            // Init_ScalexioSC the processor index reads -1.
            ApplicationId id = new ApplicationId();
            id.Init_ScalexioSC("SCALEXIO", "scalexio-1", "uuid-1");
            Assert.Equal("scalexio-1", Str(id.GetBoardOrIP_LPWSTR()));
            Assert.Equal("uuid-1", Str(id.GetApplicationUUID_LPWSTR()));
            Assert.Equal("---", Str(id.GetSDFFilePath_LPWSTR()));
            Assert.Equal(-1, id.ProcessorIDX);

            id.Init_ScalexioMC("SCALEXIO", "scalexio-2");
            Assert.Equal("---", Str(id.GetApplicationUUID_LPWSTR()));
            id.Init_ScalexioMC_Child("SCALEXIO", "uuid-2");
            Assert.Equal("---", Str(id.GetBoardOrIP_LPWSTR()));
            Assert.Equal("uuid-2", id.ApplicationUUID);
            id.Init_DS2510("DS2510", "ds2510-1", "/apps/a.sdf");
            Assert.Equal("/apps/a.sdf", Str(id.GetSDFFilePath_LPWSTR()));
            id.Init_PHS("PHS", "ds1006", "/apps/b.sdf", false);
            Assert.False(id.NetConnection);
            Assert.Equal("ds1006", Str(id.GetBoardOrIP_LPWSTR()));

            id.Init_PHS_Child("PHS", "ds1006", "member", true);
            Assert.Equal("member", Str(id.GetMemberApplicationName_LPWSTR()));
            id.MemberApplicationName = "other";
            Assert.Equal("other", Str(id.GetMemberApplicationName_LPWSTR()));
            // Assigning a 1024-character name does not change the text behind the pointer, which
            // still reads the earlier other.
            id.MemberApplicationName = new string('x', 1024);
            Assert.Equal("other", Str(id.GetMemberApplicationName_LPWSTR()));
        }

        [Fact]
        public void DiagnosticsReachTheLoggerForErrorCodesOnly()
        {
            ListLogger logger = new ListLogger();
            // The logger is set through a static method, so the finally block removes it again;
            // without that, later tests would keep writing into this list.
            DiagnosticOutput.SetErrorLogger(logger);
            try
            {
                DiagnosticOutput.DiagnosticMessage("Test", "an error", 3);
                DiagnosticOutput.DiagnosticMessage("Test", "a trace", -1);
                DiagnosticOutput.DiagnosticMessage("Test", "code zero", 0);
            }
            finally
            {
                DiagnosticOutput.SetErrorLogger(null);
            }
            // Code -1 is not forwarded while codes 3 and 0 are, in call order, so a negative code
            // counts as a trace and zero still counts as an error.
            Assert.Equal(new[] { "Test:3:an error", "Test:0:code zero" }, logger.Lines);
        }

        [Fact]
        public void PrecisionTimerFollowsTheClock()
        {
            CPrecisionTimer timer = new CPrecisionTimer();
            // High-resolution ticks are on the DateTime scale and within a tenth of a second of
            // DateTime.Now.
            long t0 = timer.NowHighResTicks();
            Assert.InRange(t0 - DateTime.Now.Ticks, -TimeSpan.TicksPerSecond / 10, TimeSpan.TicksPerSecond / 10);
            Thread.Sleep(50);
            long elapsed = timer.NowHighResTicks() - t0;
            // After a 50 ms sleep the elapsed count must be at least 45 ms, leaving room for timer
            // granularity, and below a wide 5 s bound for a slow machine.
            Assert.InRange(elapsed, 45 * TimeSpan.TicksPerMillisecond, 5 * TimeSpan.TicksPerSecond);
            Assert.InRange(timer.NowHighResSeconds() - timer.NowLowResSeconds(), -0.1, 0.1);

            // Ticks are 100 ns units, 10,000,000 per second, so 15,000,000 ticks convert to 1.5 s
            // and back; TicksToDateTime returns the date whose Ticks were passed in.
            Assert.Equal(1.5, timer.TicksToSeconds(15000000));
            Assert.Equal(15000000, timer.SecondsToTicks(1.5));
            Assert.Equal(new DateTime(2026, 12, 10), timer.TicksToDateTime(new DateTime(2026, 12, 10).Ticks));
            Assert.Contains("OffsetStart", timer.toString());
        }
    }
}
