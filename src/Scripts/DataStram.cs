/*
 * Reads and writes primitive values over a MemoryStream through BinaryReader and BinaryWriter. A
 * flag on the multi-byte calls reverses the bytes. The reader and writer use matching layouts, so
 * data written with a given flag reads back with the same flag.
 */
using System.IO;
using System.Text;
using System;

public abstract class DataStream {
	protected DataStream() {
	}

	/// <summary>
	/// Returns a reversed copy and leaves the input untouched. BitConverter uses the machine's byte
	/// order, so on a little-endian machine passing true reads and writes big-endian values.
	/// </summary>
	protected byte[] ConvertBytesEndian(byte[] bytes) {
		var data = new byte[bytes.Length];

		bytes.CopyTo(data, 0);
		Array.Reverse(data);

		return data;
	}
}

public class DataInputStream : DataStream {
	private BinaryReader binaryReader;

	public DataInputStream(MemoryStream ms) {
		binaryReader = new BinaryReader(ms, Encoding.UTF8);
	}

	public long Position {
		get {
			return binaryReader.BaseStream.Position;
		}
	}
	
	public bool ReadBoolean() {
		return binaryReader.ReadBoolean();
	}
	
	public byte ReadByte() {
		return binaryReader.ReadByte();
	}

	public byte[] ReadBytes(int size, bool convertBytesEndianFlg) {
		var datas = binaryReader.ReadBytes(size);

		return convertBytesEndianFlg ? ConvertBytesEndian(datas) : datas;
	}

	public short ReadShort(bool convertBytesEndianFlg) {
		var datas = binaryReader.ReadBytes(2);

		// If the stream ends early, ReadBytes returns fewer bytes and BitConverter then throws.
		return BitConverter.ToInt16(convertBytesEndianFlg ? ConvertBytesEndian(datas) : datas, 0);
	}

	public int ReadInt(bool convertBytesEndianFlg) {
		var datas = binaryReader.ReadBytes(4);

		return BitConverter.ToInt32(convertBytesEndianFlg ? ConvertBytesEndian(datas) : datas, 0);
	}

	public long ReadLong(bool convertBytesEndianFlg) {
		var datas = binaryReader.ReadBytes(8);

		return BitConverter.ToInt64(convertBytesEndianFlg ? ConvertBytesEndian(datas) : datas, 0);
	}
	
	/// <summary>
	/// A string is a two-byte signed length, which follows the flag, then that many UTF-8 bytes;
	/// the flag never touches the string bytes.
	/// </summary>
	public string ReadUTF8(bool convertBytesEndianFlg) {
        	var length = this.ReadShort(convertBytesEndianFlg);

		return Encoding.UTF8.GetString(binaryReader.ReadBytes(length));
	}
	
	/// <summary>
	/// Closing the reader also closes the MemoryStream it wraps.
	/// </summary>
	public void Close() {
		binaryReader.Close();
	}
}

public class DataOutputStream : DataStream {
	private BinaryWriter binaryWriter;
	
	public DataOutputStream(MemoryStream ms) {
		binaryWriter = new BinaryWriter(ms, Encoding.UTF8);
	}
	
	public void WriteBoolean(bool data) {
		binaryWriter.Write(data);
	}
	
	public void WriteByte(byte data) {
		binaryWriter.Write(data);
	}
	
	public void WriteBytes(byte[] data, bool convertBytesEndianFlg) {
		binaryWriter.Write(convertBytesEndianFlg ? ConvertBytesEndian(data) : data);
	}	

	public void WriteShort(short data, bool convertBytesEndianFlg) {
		var datas = BitConverter.GetBytes(data);

		binaryWriter.Write(convertBytesEndianFlg ? ConvertBytesEndian(datas) : datas);
	}
	
	public void WriteInt(int data, bool convertBytesEndianFlg) {
		var datas = BitConverter.GetBytes(data);

		binaryWriter.Write(convertBytesEndianFlg ? ConvertBytesEndian(datas) : datas);
	}
	
	public void WriteLong(long data, bool convertBytesEndianFlg) {
		var datas = BitConverter.GetBytes(data);

		binaryWriter.Write(convertBytesEndianFlg ? ConvertBytesEndian(datas) : datas);
	}
	
	public void WriteUTF8(string data, bool convertBytesEndianFlg) {
		var datas = Encoding.UTF8.GetBytes(data);

		// The byte count is written, not the character count, and the signed prefix holds at most
		// 32767.
		WriteShort((short)datas.Length, convertBytesEndianFlg);
		binaryWriter.Write(datas);
	}
	
	public void Close() {
		binaryWriter.Close();
	}
}
