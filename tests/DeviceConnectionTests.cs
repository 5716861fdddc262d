/*
 * Tests the ping, Send and frame parsing against the device process that GaugeStandIn starts, and
 * against plain byte lists. The ping tests check both the event result and the static state left
 * in GaugerTools and GaugerMessage. The parser tests feed GaugerResponse.BuildResponse a shared
 * list that it consumes, so each step's expected count depends on the step before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValleTor.PCGauger.Source.Communication;
using ValleTor.PCGauger.Source.Enums;
using ValleTor.PCGauger.Source.GaugerEventArgs;
using ValleTor.PCGauger.Source.Tools;
using Xunit;

namespace ValleTor.PCGauger.Tests
{
    public class DeviceConnectionTests
    {
        [Theory]
        [InlineData("", GaugerConnectionState.Connected, "01-02-03")]
        [InlineData("--bootloader", GaugerConnectionState.BootLoader, "BL 01-02-03")]
        // A reply that arrives in two pieces, as a serial line can deliver it.
        [InlineData("--split", GaugerConnectionState.Connected, "01-02-03")]
        public void PingFindsTheGaugeAndReadsItsVersion(string options, GaugerConnectionState state, string version)
        {
            using (new GaugeStandIn(options))
            {
                PingResultEventArgs result = GaugeStandIn.Ping();

                Assert.Equal(state, result.State);
                Assert.Equal(version, result.FWVersion);
                Assert.Equal(state, GaugerTools.GaugerConnectionState);
                // The port search leaves GaugerMessage pointed at the port where the gauge
                // answered.
                Assert.Equal(GaugeStandIn.Link, GaugerMessage.PortName);
            }
        }

        [Fact]
        public void PingWithoutAGaugeReportsDisconnected()
        {
            // With no device process the search fails, and pingTimer_Elapsed has already reset
            // FWVersion to empty.
            PingResultEventArgs result = GaugeStandIn.Ping();

            Assert.Equal(GaugerConnectionState.Disconnected, result.State);
            Assert.Equal(string.Empty, result.FWVersion);
        }

        [Fact]
        public void SendReturnsTheAnswerAndNullForANack()
        {
            using (new GaugeStandIn())
            {
                GaugerMessage.PortName = GaugeStandIn.Link;
                var heard = new List<GaugerResponse>();
                EventHandler<MessageResponseEventArgs> handler = (sender, e) => heard.Add(e.Response);
                GaugerMessage.MessageResponse += handler;
                try
                {
                    // The stand-in answers only the bootloader's and the application's own commands.
                    Assert.Null(GaugerMessage.Send(OpCodes.GET_LEVEL_CMD, null, true));

                    GaugerResponse response = GaugerMessage.Send(OpCodes.BL_GET_SW_VER_CMD, null, true);

                    // The same response object is returned by Send and raised through
                    // MessageResponse.
                    Assert.Equal(OpCodes.BL_GET_SW_VER_RES, response.OpCode);
                    Assert.Equal("01-02-03", response.ToString());
                    Assert.Contains(response, heard);
                }
                finally
                {
                    GaugerMessage.MessageResponse -= handler;
                }
            }
        }

        private static byte[] Frame(OpCodes opCode, string payload)
        {
            // A frame is two 0xa5 sync bytes, a two-byte opcode, a two-byte count of 8 header
            // bytes plus the payload, two zero bytes and the ASCII payload. "x" gives count 9 and
            // 9 bytes.
            var frame = new List<byte> { 0xa5, 0xa5 };
            frame.AddRange(BitConverter.GetBytes((ushort)opCode));
            frame.AddRange(BitConverter.GetBytes((ushort)(8 + payload.Length)));
            frame.AddRange(new byte[2]);
            frame.AddRange(Encoding.ASCII.GetBytes(payload));
            return frame.ToArray();
        }

        [Fact]
        public void BuildResponseSkipsJunkWaitsForWholeFramesAndSplitsThem()
        {
            // 0xff and the lone 0xa5 before 0x01 are not a sync pair and are dropped along with
            // 0x01.
            var data = new List<byte> { 0xff, 0xa5, 0x01 };
            data.AddRange(Frame(OpCodes.BL_GET_SW_VER_RES, "01-02-03"));
            GaugerResponse response = GaugerResponse.BuildResponse(data);
            Assert.Equal("01-02-03", response.ToString());
            Assert.True(response.IsResponse(OpCodes.BL_GET_SW_VER_CMD));
            Assert.Empty(data);

            byte[] second = Frame(OpCodes.BL_ERASE_FLASH_RES, "");
            data.AddRange(Frame(OpCodes.BL_PROGRAM_RES, "x"));
            // Only 5 of the 8 header bytes of the second frame arrive, so the second BuildResponse
            // returns null and keeps those 5 bytes.
            data.AddRange(second.Take(5));
            Assert.Equal(OpCodes.BL_PROGRAM_RES, GaugerResponse.BuildResponse(data).OpCode);
            Assert.Null(GaugerResponse.BuildResponse(data));
            Assert.Equal(5, data.Count);

            data.AddRange(second.Skip(5));
            Assert.Equal(OpCodes.BL_ERASE_FLASH_RES, GaugerResponse.BuildResponse(data).OpCode);
            Assert.Empty(data);
        }

        [Fact]
        public void BuildResponseWaitsOnASyncAtTheEndAndSkipsAFrameWhoseCountIsBelowTheHeader()
        {
            byte[] frame = Frame(OpCodes.BL_PROGRAM_RES, "x");
            // The six zero bytes are dropped, while the sync pair at the end is kept in case the
            // rest of its frame follows.
            var data = new List<byte> { 0, 0, 0, 0, 0, 0, 0xa5, 0xa5 };
            Assert.Null(GaugerResponse.BuildResponse(data));
            Assert.Equal(2, data.Count);
            data.AddRange(frame.Skip(2));
            Assert.Equal(OpCodes.BL_PROGRAM_RES, GaugerResponse.BuildResponse(data).OpCode);

            byte[] corrupt = Frame(OpCodes.BL_ERASE_FLASH_RES, "");
            // Offset 4 is the low count byte on a little-endian machine, so the count drops from 8
            // to 0. That is below the header size, so this frame is skipped.
            corrupt[4] = 0;
            data.AddRange(corrupt);
            data.AddRange(frame);
            Assert.Equal(OpCodes.BL_PROGRAM_RES, GaugerResponse.BuildResponse(data).OpCode);
            Assert.Empty(data);
        }

        [Fact]
        public void ObjectToBytesFlattensMixedArraysAndRefusesOtherTypes()
        {
            byte[] bytes = GaugerMessage.ObjectToBytes(new object[] { 0x01020304u, new byte[] { 5, 6 }, (ushort)0x0708, OpCodes.BL_PROGRAM_CMD });

            // The uint and ushort come out low byte first, the byte array is copied as is, and the
            // enum adds two bytes.
            Assert.Equal(new byte[] { 4, 3, 2, 1, 5, 6, 8, 7, 1, 5 }, bytes);
            // Assert.Throws requires exactly Exception, so a string argument must raise the base
            // type and not a subclass.
            Assert.Throws<Exception>(() => GaugerMessage.ObjectToBytes("01-02-03"));
        }
    }
}
