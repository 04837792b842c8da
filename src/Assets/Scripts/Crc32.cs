/*
 * Computes the standard reflected CRC-32 in two ways: an instance works incrementally (Reset, then
 * any mix of Update calls, then GetValue), and the static GetValue does it in one call. Both use
 * the 256-entry table that the static constructor builds once.
 */
using System;

/** 
 * CRC32チェックサムクラス
 */
public class CRC32 {
	private const int UCHAR_MAX = 255 ;
	private const int CHAR_BIT = 8 ;

	// CRC32テーブル
	private static long[] CRC_CRC32_TABLE;
	
	// チェックサム値
	private long crc32Value;

	/** Constructor */
	public CRC32() {
		Reset();
	}
	
	/// <summary>
	/// Entry n is byte n pushed through eight shift steps, XORing in the reflected polynomial
	/// 0xedb88320 whenever the low bit is set.
	/// </summary>
	static CRC32(){
		CRC_CRC32_TABLE = new long[256];
		for(int n = 0; n <= UCHAR_MAX; n++){

			int k;
			long c = n;

			for (k = 0; k < CHAR_BIT; k++) {
				if ((c & 1) != 0){
					c = (c >> 1) ^ (long)0xedb88320L;
				}else{
					c >>= 1;
				}
			}
			CRC_CRC32_TABLE[n] = c & (long)0xffffffffL;
		}
	}
	
	/** チェックサム値をリセットする */
	public void Reset() {
		// The register starts as all ones, and GetValue XORs it with all ones again, as the
		// standard requires.
		crc32Value = (long)0xffffffffL;
	}

	/** 値を更新する */
	public void Update(byte[] data, int length) {
		Update(data, 0, length);
	}
	
	 /** 値を更新する */
	public void Update(byte[] data, int offset, int length) {
		int n, m;
		long c = crc32Value;
		m = offset;
	
		for(n = 0; n < length; n++){
	
			// The low 8 bits of the register XOR the next byte pick the table entry.
			int k = (((int)c&255) ^ data[m]) & 255;

			c = (c>>8) ^ CRC_CRC32_TABLE[k];
			
			m++;
		}

		crc32Value = c & (long)0xffffffffL;
	}

	/** 値を更新する */
	public void Update(int data) {
		long c = crc32Value;
		
		data &= 255;
		c = (c >> 8) ^ CRC_CRC32_TABLE[ (((int)c) & 255) ^ data];
				
		crc32Value = ( c & 0xffffffff);
	}

	/** 値を取り出す */
	public long GetValue() {
		return crc32Value ^ (long)0xffffffffL;
	}

	/** CRC32計算をする */
	public static long GetValue(byte[] data, int length) {
		return GetValue (data, 0, length);
	}

	/** CRC32計算をする */
	public static long GetValue(byte[] data, int offset, int length) {
		// A zero length also throws, so the static form never returns a value for empty input.
		if (data == null || length == 0 || offset + length > data.Length) {
			throw new System.ArgumentException ("Illigal argment");
		}

		int n, m;
		m = offset;
		int k;
		long c = (long)0xffffffffL;

		for(n = 0; n < length; n++){
			k = (((int)c&255) ^ data[m]) & 255;
			c = (c>>8) ^ CRC_CRC32_TABLE[k];

			m++;
		}
	
		c &= (long)0xffffffffL;

		return c ^ (long)0xffffffffL;
	}

}
