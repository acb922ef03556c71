// Stand-in for UNET's NetworkWriter and NetworkReader: a little-endian binary message that the local host hands
// straight from the sender to the receiver; written for this project's headless build.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class NetworkWriter
	{
		readonly List<byte> bytes = new List<byte>();

		public byte[] ToArray() { return bytes.ToArray(); }

		public void Write(short value)
		{
			Span<byte> b = stackalloc byte[2];
			BinaryPrimitives.WriteInt16LittleEndian(b, value);
			bytes.AddRange(b.ToArray());
		}

		void WriteFloat(float value)
		{
			Span<byte> b = stackalloc byte[4];
			BinaryPrimitives.WriteSingleLittleEndian(b, value);
			bytes.AddRange(b.ToArray());
		}

		/// <summary>Seven bits a byte, low bits first; the high bit says that more follow.</summary>
		public void WritePackedUInt32(uint value)
		{
			while (value >= 0x80)
			{
				bytes.Add((byte)(value | 0x80));
				value >>= 7;
			}
			bytes.Add((byte)value);
		}

		public void Write(Vector3 value) { WriteFloat(value.x); WriteFloat(value.y); WriteFloat(value.z); }

		public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }

		/// <summary>Fills in the message's leading size (the bytes after the four of size and type).</summary>
		internal void FinishMessage()
		{
			if (bytes.Count < 4) return;
			ushort size = (ushort)(bytes.Count - 4);
			bytes[0] = (byte)size;
			bytes[1] = (byte)(size >> 8);
		}
	}

	public class NetworkReader
	{
		readonly byte[] buffer;
		int position;

		public NetworkReader(byte[] buffer) { this.buffer = buffer; }

		ReadOnlySpan<byte> Take(int count)
		{
			if (position + count > buffer.Length) throw new IndexOutOfRangeException("NetworkReader: read past the end of the message (" + buffer.Length + " bytes).");
			var span = new ReadOnlySpan<byte>(buffer, position, count);
			position += count;
			return span;
		}

		internal short ReadInt16() { return BinaryPrimitives.ReadInt16LittleEndian(Take(2)); }
		internal ushort ReadUInt16() { return BinaryPrimitives.ReadUInt16LittleEndian(Take(2)); }
		float ReadFloat() { return BinaryPrimitives.ReadSingleLittleEndian(Take(4)); }

		public uint ReadPackedUInt32()
		{
			uint value = 0;
			for (int shift = 0; ; shift += 7)
			{
				byte b = Take(1)[0];
				value |= (uint)(b & 0x7f) << shift;
				if ((b & 0x80) == 0 || shift >= 28) return value;
			}
		}

		public Vector3 ReadVector3()
		{
			float x = ReadFloat(), y = ReadFloat(), z = ReadFloat();
			return new Vector3(x, y, z);
		}

		internal NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
	}
}
