/*
 * Mirrors DataInputStream. It writes big-endian integers, raw bytes, and strings as a 2-byte byte
 * count followed by their UTF-8 bytes.
 */
using System.IO;
using System.Text;

using UnityEngine;

/// <summary>
/// ビッグエンディアンでデータを書き込むストリーム
/// </summary>
public class DataOutputStream
{
	//書き込み先
	private Stream stream;

	public DataOutputStream(Stream stream)
	{
		this.stream = stream;
	}

	public void WriteInt(int val)
	{
		Write(val, 4);
	}

	public void WriteLong(long val)
	{
		Write(val, 8);
	}

	public void WriteBytes(byte[] bytes)
	{
		stream.Write(bytes, 0, bytes.Length);
	}

	/// <summary>
	/// 文字列の書き込み(バイト長ushort + UTF-8)
	/// </summary>
	/// <param name="isLog">値をログに出す</param>
	public void WriteUTF8(string str, bool isLog = false)
	{
		if (isLog) {
			Debug.Log(str);
		}
		byte[] bytes = Encoding.UTF8.GetBytes(str);
		Write(bytes.Length, 2);
		WriteBytes(bytes);
	}

	public void Close()
	{
		stream.Close();
	}

	//上位バイトから書き込む
	private void Write(long val, int size)
	{
		// Emits the low size bytes, highest first: 258 with size 4 gives 00 00 01 02, and with
		// size 2 gives 01 02.
		for (int i = size - 1; i >= 0; i--) {
			stream.WriteByte((byte)(val >> (i * 8)));
		}
	}
}
