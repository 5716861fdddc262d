/*
 * Parses gauge reply frames out of a shared receive buffer. BuildResponse skips to the first 0xA5
 * 0xA5 sync pair and reads the 16-bit byte count at offset 4, which covers header and payload.
 * Once that many bytes are present, it cuts the frame out of the list and returns it; until then
 * it returns null and leaves the partial frame at the front. One buffer can hold several frames,
 * so callers call BuildResponse repeatedly until it returns null. IsResponse then matches a reply
 * to the command that was sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using ValleTor.PCGauger.Source.Enums;
using ValleTor.PCGauger.Source.Tools;

namespace ValleTor.PCGauger.Source.Communication
{
    public class GaugerResponse
    {
        /// <summary>
        /// Header layout in bytes: sync at 0, opcode at 2, byte count at 4, CRC at 6.
        /// </summary>
        private const int headerSize = 8;
        /// <summary>
        /// The low 12 bits give the command type. The high 4 bits must be nonzero for IsResponse to
        /// accept a reply.
        /// </summary>
        private const UInt16 CmdTypeMask = 0x0FFF;
        private const UInt16 CmdDirectionMask = 0xF000;

        private byte[] fullData;
        private UInt16 byteCount;
        private UInt16 crc;
        private byte[] data;
        private OpCodes opCode;
        private OpCodes secondaryOpCode;
        private UInt16 sync;

        /// <summary>
        /// Builds a response out of the given data. The data gets sorted and cleared until only intereeting informations are left.
        /// </summary>
        /// <param name="data">Input data which can contain multiple responses and additional informations.</param>
        /// <returns>A response containing all informations about the message or null if we don't have enough informations.</returns>
        public static GaugerResponse BuildResponse(List<byte> data)
        {
            if (data == null || data.Count == 0)
                return null;

            // The list is left unchanged, so bytes that arrive later are appended and the header
            // can be read on the next call.
            if (data.Count < headerSize)
            {
                Trace.WriteLine("BuildResponse Error: HeaderSize");
                return null;
            }

            int firstIndex = -1;
            // The loop stops one short of the end so that index + 1 stays in range.
            for (int index = 0; index < data.Count - 1; index ++)
            {
                if (data[index] == 0xa5 && data[index + 1] == 0xa5)
                {
                    firstIndex = index;
                    break;
                }
            }

            if (firstIndex == -1)
            {
                // With no sync pair anywhere, the whole buffer is dropped, including a single
                // trailing 0xA5.
                data.Clear();
                Trace.WriteLine("BuildResponse Error: No MessageSync");
                return null;
            }

            // Bytes before the sync pair are discarded, so the frame now starts at index 0.
            data.RemoveRange(0, firstIndex);
            if (data.Count < headerSize)
            {
                Trace.WriteLine("BuildResponse Error: HeaderSize");
                return null;
            }
            
            // Example: a count of 12 means the 8-byte header plus a 4-byte payload.
            var responseByteCount = BitConverter.ToUInt16(data.ToArray(), 4);
            if (responseByteCount < headerSize)
            {
                // No frame is shorter than its header: the sync was noise, so the search goes on
                // after its first byte.
                Trace.WriteLine("BuildResponse Error: byte count " + responseByteCount);
                data.RemoveAt(0);
                return BuildResponse(data);
            }
            // The incomplete frame stays at the front of the list, and a later call retries once
            // more bytes are appended.
            if (responseByteCount > data.Count)
            {
                Trace.WriteLine("BuildResponse Error: not enough bytes yet expecting " + responseByteCount);
                return null;
            }

            byte[] fullResponsedata = new byte[responseByteCount];
            data.CopyTo(0, fullResponsedata, 0, responseByteCount);

            // Removing the frame lets the next call start at the frame that follows it.
            data.RemoveRange(0, responseByteCount);

            GaugerResponse response = new GaugerResponse();
            response.sync = BitConverter.ToUInt16(fullResponsedata, 0);
            response.opCode = (OpCodes)BitConverter.ToUInt16(fullResponsedata, 2);
            response.byteCount = BitConverter.ToUInt16(fullResponsedata, 4);
            response.crc = BitConverter.ToUInt16(fullResponsedata, 6);
            response.fullData = fullResponsedata;

            var responseData = new List<byte>(fullResponsedata);
            responseData.RemoveRange(0, headerSize);
            response.data = responseData.ToArray();

            // An acknowledgement carries the acknowledged opcode in its first two payload bytes.
            // An acknowledgement shorter than that gets NO_CMD.
            if (response.opCode == OpCodes.BL_ACK_MSG && response.data.Length >= 2)
                response.secondaryOpCode = (OpCodes)BitConverter.ToUInt16(response.data, 0);
            else
                response.secondaryOpCode = OpCodes.NO_CMD;

            Trace.WriteLine("---------------------- RESPONSE ---------------------");
            Trace.WriteLine("data length: " + response.data.Length);
            Trace.WriteLine("data content: " + BitConverter.ToString(response.data));
            Trace.WriteLine("data ByteCount: " + response.ByteCount);
            Trace.WriteLine("data OpCode: " + response.OpCode);
            Trace.WriteLine("---------------------- RESPONSE ---------------------");

            return response;
        }

        /// <summary>
        /// Instances come only from BuildResponse.
        /// </summary>
        private GaugerResponse() { }

        public byte[] FullData { get { return fullData; } }
        public UInt16 Sync { get { return sync; } }
        public OpCodes OpCode { get { return opCode; } }
        public OpCodes SecondaryOpCode { get { return secondaryOpCode; } }
        public UInt16 ByteCount { get { return byteCount; } }
        public UInt16 Crc { get { return crc; } }
        public byte[] Data { get { return data; } }

        public override string ToString()
        {
            // The payload is read as ASCII. For BL_GET_SW_VER_CMD this is the firmware version text.
            return new string(Encoding.ASCII.GetChars(data));
        }

        public bool IsResponse(OpCodes code)
        {
            // An acknowledgement is matched by the opcode it acknowledges, not by BL_ACK_MSG
            // itself.
            OpCodes usingOpCode = (opCode == OpCodes.BL_ACK_MSG) ? secondaryOpCode : opCode;

            // Example: a reply opcode of 0x8012 masks to 0x012, which matches command 0x0012, and
            // its high bits 0x8000 are nonzero, so the result is true.
            if (((UInt16)usingOpCode & CmdTypeMask) == ((UInt16)code & CmdTypeMask) &&
                (((UInt16)usingOpCode & CmdDirectionMask) != 0))
            {
                return true;
            }

            return false;
        }
    }
}
