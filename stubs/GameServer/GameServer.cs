// Stands in for the game's server: the servlet that answers the game's framed requests (resource files, a new
// user id, KPI) and the web server that the game fetches plain files from.
//   GameServer PORT [--maintenance MESSAGE]
// It listens on 127.0.0.1. The game's server address stays as written: its requests arrive through http_proxy in
// absolute form (any host, any path). Files come from "files" beside the executable. --maintenance answers every request
// as under maintenance with MESSAGE (lines split at a newline or a literal \n). One line is printed per request.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;

public static class GameServer
{
	//配信するファイルのフォルダ
	private static string filesDir = Path.Combine(AppContext.BaseDirectory, "files");

	//メンテナンスメッセージ(メンテナンス中でなければnull)
	private static string maintenance;

	//トランザクションIDの後に続く応答のタグとその数
	private static MemoryStream tags;
	private static int tagCount;

	//リクエストごとに出力する行
	private static string log;

	public static void Main(string[] args)
	{
		for (int i = 1; i + 1 < args.Length; i += 2) {
			if (args[i] == "--maintenance") {
				maintenance = args[i + 1];
			}
		}
		//この端末からだけ受け付ける
		TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
		listener.Start();
		Console.WriteLine("GameServer: port " + args[0] + ", files " + filesDir + (maintenance == null ? "" : ", maintenance"));
		while (true) {
			//リクエストの無い接続(待ち受けの確認)は出力しない
			log = null;
			using (TcpClient client = listener.AcceptTcpClient()) {
				try {
					Serve(client.GetStream());
				} catch (Exception e) {
					log = log == null ? null : log + " failed: " + e.Message;
				}
			}
			if (log != null) {
				Console.WriteLine(log);
			}
		}
	}

	/// <summary>
	/// HTTPのリクエストを1つ読んで答える(リクエスト行のURLはプロキシ向けの絶対形式)
	/// </summary>
	private static void Serve(Stream stream)
	{
		string head = "";
		while (!head.EndsWith("\r\n\r\n")) {
			int b = stream.ReadByte();
			if (b < 0) {
				throw new EndOfStreamException();
			}
			head += (char)b;
		}
		string[] lines = head.Split("\r\n");
		string[] request = lines[0].Split(' ');
		int length = 0;
		foreach (string line in lines) {
			if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) {
				length = int.Parse(line.Substring(15).Trim());
			}
		}
		byte[] body = new byte[length];
		stream.ReadExactly(body);
		log = request[0] + " " + request[1];
		string status = "200 OK";
		if (request[0] == "POST") {
			body = Servlet(body);
		} else {
			body = LoadFile(request[1]);
			if (body == null) {
				status = "404 Not Found";
				body = new byte[0];
			}
			log += " -> " + status;
		}
		stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
		stream.Write(body);
	}

	/// <summary>
	/// 送信データを読んで応答データを返す
	/// </summary>
	private static byte[] Servlet(byte[] request)
	{
		MemoryStream data = new MemoryStream();
		DataOutputStream dout = new DataOutputStream(data);
		if (maintenance != null) {
			string[] lines = maintenance.Split(new string[] {"\n", "\\n"}, StringSplitOptions.None);
			dout.WriteInt(1);
			dout.WriteInt(ServletConst.RESTAG_SERVER_MAINTENANCE);
			dout.WriteInt(lines.Length);
			foreach (string line in lines) {
				dout.WriteUTF8(line);
			}
			log += " -> maintenance";
		} else {
			tags = new MemoryStream();
			tagCount = 0;
			try {
				Answer(request);
			} catch (Exception) {
				Error(ServletConst.ERROR_BAD_REQUEST);
			}
			dout.WriteInt(tagCount + 1);
			dout.WriteInt(ServletConst.RESTAG_TRANSACTION_ID);
			dout.WriteUTF8(Guid.NewGuid().ToString("N"));
			dout.WriteBytes(tags.ToArray());
		}
		byte[] bytes = data.ToArray();
		MemoryStream frame = new MemoryStream();
		dout = new DataOutputStream(frame);
		dout.WriteInt(ServletConst.RESPONSE_START);
		dout.WriteLong(CRC32.GetValue(bytes, bytes.Length));
		dout.WriteInt(bytes.Length);
		dout.WriteBytes(bytes);
		dout.WriteInt(ServletConst.RESPONSE_END);
		return frame.ToArray();
	}

	/// <summary>
	/// フレームを確かめ、コマンドを読んで応答のタグを書く
	/// </summary>
	private static void Answer(byte[] request)
	{
		DataInputStream din = new DataInputStream(new MemoryStream(request));
		if (din.ReadInt() != ServletConst.REQUEST_START) {
			Error(ServletConst.ERROR_REQ_START_CODE);
			return;
		}
		long crc = din.ReadLong();
		byte[] data = din.ReadBytes(din.ReadInt());
		if (CRC32.GetValue(data, data.Length) != crc) {
			Error(ServletConst.ERROR_CRC);
			return;
		}
		if (din.ReadInt() != ServletConst.REQUEST_END) {
			Error(ServletConst.ERROR_REQ_END_CODE);
			return;
		}
		din = new DataInputStream(new MemoryStream(data));
		log += " v" + din.ReadInt() + " " + din.ReadUTF8() + " " + din.ReadInt() + "," + din.ReadInt() + " " + din.ReadUTF8() + " " + din.ReadUTF8();
		int command = din.ReadInt();
		log += " cmd " + command + " tid '" + din.ReadUTF8() + "'";
		string fileName = null;
		switch (command) {
		case ServletConst.REQCMD_RESOURCE:
		case ServletConst.REQCMD_ERROR_RESOURCE:
			fileName = din.ReadUTF8();
			log += " " + fileName;
			break;
		case ServletConst.REQCMD_CREATE_USER_ID:
			break;
		case ServletConst.REQCMD_SEND_KPI:
			log += " KPI user '" + din.ReadUTF8() + "' point " + din.ReadInt() + " cage " + din.ReadInt() + " floor " + din.ReadInt() + " tree " + din.ReadInt() + " quests:";
			for (int n = din.ReadInt(); n > 0; n--) {
				log += " " + din.ReadInt() + "=" + din.ReadInt();
			}
			break;
		default:
			Error(ServletConst.ERROR_UNDEFINED_REQUEST_COMMAND);
			return;
		}
		if (din.Position != data.Length) {
			Error(ServletConst.ERROR_BAD_REQUEST);
		} else if (command == ServletConst.REQCMD_CREATE_USER_ID) {
			string userId = Guid.NewGuid().ToString("N");
			WriteTag(ServletConst.RESTAG_CREATE_USER_ID).WriteUTF8(userId);
			log += " -> user " + userId;
		} else if (fileName != null) {
			byte[] bytes = LoadFile(fileName);
			if (bytes == null) {
				Error(ServletConst.ERROR_RESOURCE_NOT_EXISTS);
				return;
			}
			DataOutputStream tout = WriteTag(command == ServletConst.REQCMD_RESOURCE ? ServletConst.RESTAG_RESOURCE : ServletConst.RESTAG_ERROR_RESOURCE);
			tout.WriteInt(bytes.Length);
			tout.WriteBytes(bytes);
			log += " -> " + bytes.Length + " bytes";
		}
	}

	//タグを書き始める
	private static DataOutputStream WriteTag(int tag)
	{
		tagCount++;
		DataOutputStream tout = new DataOutputStream(tags);
		tout.WriteInt(tag);
		return tout;
	}

	//エラーのタグを書く
	private static void Error(int errorCode)
	{
		WriteTag(ServletConst.RESTAG_SERVER_ERROR).WriteInt(errorCode);
		log += " -> error " + errorCode;
	}

	/// <summary>
	/// フォルダのファイル(なければnull)。名前が".bin"で終わればそれを除いたファイルをgzip圧縮して返す
	/// </summary>
	private static byte[] LoadFile(string name)
	{
		name = Path.GetFileName(name);
		bool bin = name.EndsWith(".bin");
		string path = Path.Combine(filesDir, bin ? name.Substring(0, name.Length - 4) : name);
		if (!File.Exists(path)) {
			return null;
		}
		byte[] bytes = File.ReadAllBytes(path);
		if (!bin) {
			return bytes;
		}
		MemoryStream ms = new MemoryStream();
		using (GZipStream gz = new GZipStream(ms, CompressionLevel.Optimal, true)) {
			gz.Write(bytes);
		}
		return ms.ToArray();
	}
}
