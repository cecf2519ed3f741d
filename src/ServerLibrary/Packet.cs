using System;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace ServerLibrary
{
    /// <summary>
    /// One message: a code, the sender's client id, a second parameter and payload bytes that are
    /// written and read in order. On the wire (little-endian): int32 length of the rest, int16
    /// code, int64 client id, int32 Parameter2, payload.
    /// </summary>
    public class Packet
    {
        private const int HeadLength = 2 + 8 + 4;

        private List<byte> m_data;
        private int m_readPos;

        /// <summary>
        /// An empty packet with the given code.
        /// </summary>
        public Packet(short code)
        {
            Code = code;
            m_data = new List<byte>();
        }

        /// <summary>Packet code.</summary>
        public short Code { get; private set; }

        /// <summary>Client (account) id of the sender.</summary>
        public long ClientID { get; set; }

        /// <summary>Second parameter (the login tick).</summary>
        public int Parameter2 { get; set; }

        /// <summary>
        /// Appends one byte to the payload.
        /// </summary>
        public void WriteByte(byte value)
        {
            m_data.Add(value);
        }

        /// <summary>
        /// Appends bytes to the payload.
        /// </summary>
        public void Write(byte[] bytes)
        {
            m_data.AddRange(bytes);
        }

        /// <summary>
        /// Reads the next payload byte; throws past the end.
        /// </summary>
        public byte ReadByte()
        {
            byte value = m_data[m_readPos];
            m_readPos++;
            return value;
        }

        /// <summary>
        /// Reads the rest of the payload (empty at the end).
        /// </summary>
        public byte[] ReadBytes()
        {
            byte[] bytes = m_data.GetRange(m_readPos, m_data.Count - m_readPos).ToArray();
            m_readPos = m_data.Count;
            return bytes;
        }

        /// <summary>
        /// The whole frame, length prefix included.
        /// </summary>
        internal byte[] ToFrame()
        {
            byte[] frame = new byte[4 + HeadLength + m_data.Count];
            BinaryPrimitives.WriteInt32LittleEndian(frame, HeadLength + m_data.Count);
            BinaryPrimitives.WriteInt16LittleEndian(frame.AsSpan(4), Code);
            BinaryPrimitives.WriteInt64LittleEndian(frame.AsSpan(6), ClientID);
            BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(14), Parameter2);
            m_data.CopyTo(frame, 4 + HeadLength);
            return frame;
        }

        /// <summary>
        /// A packet from a frame body (the bytes after the length prefix), ready to be read.
        /// </summary>
        internal static Packet FromFrame(byte[] body)
        {
            Packet pkg = new Packet(BinaryPrimitives.ReadInt16LittleEndian(body));
            pkg.ClientID = BinaryPrimitives.ReadInt64LittleEndian(body.AsSpan(2));
            pkg.Parameter2 = BinaryPrimitives.ReadInt32LittleEndian(body.AsSpan(10));
            pkg.m_data.AddRange(new ArraySegment<byte>(body, HeadLength, body.Length - HeadLength));
            return pkg;
        }
    }
}
