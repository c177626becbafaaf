/*
 * Reads big-endian integers, raw bytes and UTF-8 strings prefixed with a length from a stream.
 * Every read goes through ReadBytes, which compares the request against Length minus Position, so
 * the stream must support both.
 */
using System.IO;
using System.Text;

using UnityEngine;

/// <summary>
/// ビッグエンディアンでデータを読み込むストリーム
/// </summary>
public class DataInputStream
{
	//読み込み元
	private Stream stream;

	//読み込んだ位置
	public long Position {
		get {return stream.Position;}
	}

	public DataInputStream(Stream stream)
	{
		this.stream = stream;
	}

	/// <param name="isLog">値をログに出す</param>
	public int ReadInt(bool isLog = false)
	{
		int val = (int)Read(4);
		if (isLog) {
			Debug.Log(val);
		}
		return val;
	}

	public long ReadLong()
	{
		return Read(8);
	}

	/// <exception cref="EndOfStreamException">データが足りない</exception>
	public byte[] ReadBytes(int length)
	{
		if (length > stream.Length - stream.Position) {
			throw new EndOfStreamException();
		}
		byte[] bytes = new byte[length];
		stream.ReadExactly(bytes);
		return bytes;
	}

	/// <summary>
	/// 文字列の読み込み(バイト長ushort + UTF-8)
	/// </summary>
	/// <param name="isLog">値をログに出す</param>
	public string ReadUTF8(bool isLog = false)
	{
		string str = Encoding.UTF8.GetString(ReadBytes((int)Read(2)));
		if (isLog) {
			Debug.Log(str);
		}
		return str;
	}

	public void Close()
	{
		stream.Close();
	}

	//上位バイトから読み込む
	private long Read(int size)
	{
		// Folds bytes most significant first, so 00 00 01 02 becomes 258. ReadInt keeps the low 32
		// bits, so FF FF FF FF yields −1.
		long val = 0;
		foreach (byte b in ReadBytes(size)) {
			val = (val << 8) | b;
		}
		return val;
	}
}
