/// <summary>
/// NetworkManagerを通して通信するクラスのインターフェース
/// </summary>
public interface INetworkClient
{
	/// <summary>
	/// 送信するコマンドのデータを書き込む
	/// </summary>
	void Write(int requestCommand, DataOutputStream dout);

	/// <summary>
	/// 受信したタグのデータを読み込む
	/// </summary>
	/// <returns>true: 読み込んだ false: 知らないタグ</returns>
	bool Read(int responseTag, DataInputStream din);
}
