/*
 * Writes a fixed sequence with DataOutputStream (an int, a long, a boolean, a UTF-8 string and raw
 * bytes) and reads it back with DataInputStream in both byte orders. It then checks the big-endian
 * bytes and the failure when a read runs past a short stream.
 */
using System;
using System.IO;
using Xunit;

/** The wire format of the protocol to the game's server (src/Scripts/DataStram.cs). */
public class DataStreamTests
{
	private static byte[] Write(bool bigEndian)
	{
		MemoryStream stream = new MemoryStream();
		DataOutputStream dout = new DataOutputStream(stream);
		dout.WriteInt(ServletConst.REQUEST_START, bigEndian);
		dout.WriteLong(1234567890123L, bigEndian);
		dout.WriteBoolean(true);
		dout.WriteUTF8("cage_00.img おやじ", bigEndian);
		dout.WriteBytes(new byte[] { 1, 2, 3 }, false);
		return stream.ToArray();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void WhatIsWrittenReadsBackInTheSameByteOrder(bool bigEndian)
	{
		DataInputStream din = new DataInputStream(new MemoryStream(Write(bigEndian)));

		Assert.Equal(ServletConst.REQUEST_START, din.ReadInt(bigEndian));
		Assert.Equal(1234567890123L, din.ReadLong(bigEndian));
		Assert.True(din.ReadBoolean());
		Assert.Equal("cage_00.img おやじ", din.ReadUTF8(bigEndian));
		Assert.Equal(new byte[] { 1, 2, 3 }, din.ReadBytes(3, false));
	}

	[Fact]
	public void TheEndianFlagWritesJavasBigEndianLayout()
	{
		byte[] data = Write(true);

		// The first four bytes hold REQUEST_START big-endian (0x000186A0 = 100000). The string
		// starts at offset 13 = 4 + 8 + 1. Its length is 21 = 12 ASCII bytes plus 3 kana of 3
		// bytes each.
		Assert.Equal(new byte[] { 0x00, 0x01, 0x86, 0xA0 }, data[0..4]);
		// WriteUTF8: a big-endian short of the UTF-8 byte length, then the bytes
		Assert.Equal(new byte[] { 0x00, 21, (byte)'c' }, data[13..16]);
	}

	[Fact]
	public void AShortStreamFailsInsteadOfReadingAValue()
	{
		DataInputStream din = new DataInputStream(new MemoryStream(new byte[] { 0, 1 }));

		// Two bytes cannot fill an int, so the read throws an ArgumentException subtype. The
		// boolean read that follows finds the stream already at its end.
		Assert.ThrowsAny<ArgumentException>(() => din.ReadInt(true));
		Assert.Throws<EndOfStreamException>(() => din.ReadBoolean());
	}
}
