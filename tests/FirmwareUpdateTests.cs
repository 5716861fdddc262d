/*
 * Runs WriteFirmware directly, without the worker, once against the device process and once with
 * no gauge, and checks its returned text. The first test also compares the written flash image
 * with the source file byte for byte.
 */
using System;
using System.IO;
using ValleTor.PCGauger.Source.Communication;
using ValleTor.PCGauger.Source.Enums;
using ValleTor.PCGauger.Source.GUI;
using Xunit;

namespace ValleTor.PCGauger.Tests
{
    public class FirmwareUpdateTests
    {
        private static string FirmwareFile(int length)
        {
            var firmware = new byte[length];
            // The seed is the length, so each size always yields the same contents. 200 bytes ends
            // in an 8-byte block.
            new Random(length).NextBytes(firmware);
            string fileName = Path.GetTempFileName();
            File.WriteAllBytes(fileName, firmware);
            return fileName;
        }

        [Fact]
        public void UpdateWritesTheFileAndReturnsToTheApplication()
        {
            string fileName = FirmwareFile(200);
            using (var gauge = new GaugeStandIn())
            {
                Assert.Equal(GaugerConnectionState.Connected, GaugeStandIn.Ping().State);

                Assert.Equal("Firmware update completed", new FirmwareUpdate().WriteFirmware(fileName));

                Assert.Equal(File.ReadAllBytes(fileName), File.ReadAllBytes(gauge.FlashImage));
                Assert.Equal("01-02-03", GaugerMessage.Send(OpCodes.BL_GET_SW_VER_CMD).ToString());
            }
            File.Delete(fileName);
        }

        [Fact]
        public void UpdateWithoutAGaugeStopsWithTheFailureText()
        {
            string fileName = FirmwareFile(100);

            string result = new FirmwareUpdate().WriteFirmware(fileName);
            // WriteFirmware's finally resumes the ping, so it is stopped again before the next
            // test.
            GaugeStandIn.StopPing();

            Assert.StartsWith("Firmware update failed: no answer to ", result);
            File.Delete(fileName);
        }
    }
}
