/*
 * Runs NetworkManager against a small loopback HTTP server that gives every request the same
 * prepared body, and checks which final state each body leads to. Frame wraps tags in the response
 * layout; Connect starts the server, points Proxy.port at it, starts the game on an idle scene
 * with a test client and waits for the state to leave CONNECTING.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class NetworkTests
{
	/// <summary>
	/// A scene that keeps InitScene from running.
	/// </summary>
	private class IdleScene : AbstractScene
	{
		protected override void Init() {}
		protected override void Dispose() {}
		protected override void Proc(Enum state) {}
	}

	/// <summary>
	/// A client that knows tag 202010 only.
	/// </summary>
	private class Client : INetworkClient
	{
		public void Write(int requestCommand, DataOutputStream dout) {}
		public bool Read(int responseTag, DataInputStream din)
		{
			// The length prefix is read first and then that many bytes, so a 202010 tag is
			// consumed whole; any other tag gives false.
			return responseTag == 202010 && din.ReadBytes(din.ReadInt()) != null;
		}
	}

	/// <summary>
	/// Answers every request on this machine with the same bytes.
	/// </summary>
	private static TcpListener Answer(byte[] response)
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Proxy.port = ((IPEndPoint)listener.LocalEndpoint).Port;
		new Thread(() => {
			try {
				while (true) {
					using TcpClient client = listener.AcceptTcpClient();
					Stream stream = client.GetStream();
					string head = "";
					// Reads byte by byte up to the blank line that ends the headers, then skips
					// the Content-Length body so the answer follows the whole request.
					while (!head.EndsWith("\r\n\r\n")) {
						head += (char)stream.ReadByte();
					}
					int length = int.Parse(head.Split("Content-Length: ")[1].Split("\r\n")[0]);
					stream.ReadExactly(new byte[length]);
					stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + response.Length + "\r\nConnection: close\r\n\r\n"));
					stream.Write(response);
				}
			} catch (Exception) {
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	/// <summary>
	/// A response frame around tags written by write; crcDelta spoils the CRC, end the end code.
	/// </summary>
	private static byte[] Frame(Action<DataOutputStream> write, long crcDelta = 0, int end = 200010)
	{
		MemoryStream data = new MemoryStream();
		write(new DataOutputStream(data));
		byte[] bytes = data.ToArray();
		MemoryStream frame = new MemoryStream();
		DataOutputStream dout = new DataOutputStream(frame);
		// Start code 200000, the CRC of the body as a long, the body length, the body, then the
		// end code, 200010 unless a test changes it.
		dout.WriteInt(200000);
		dout.WriteLong(CRC32.GetValue(bytes, bytes.Length) + crcDelta);
		dout.WriteInt(bytes.Length);
		dout.WriteBytes(bytes);
		dout.WriteInt(end);
		return frame.ToArray();
	}

	private static NetworkManager.State Connect(byte[] response)
	{
		using TcpListener listener = Answer(response);
		Game.Start(null, new IdleScene());
		NetworkManager networkManager = Game.Find<NetworkManager>();
		networkManager.SetClient(new Client());
		networkManager.ConnectStart(102010);
		Assert.True(Game.Until(() => networkManager.state != NetworkManager.State.CONNECTING));
		return networkManager.state;
	}

	[Fact]
	public void ResponseFrameRules()
	{
		// The body counts two tags: 201010 with "t" and 202010 with a 3-byte block that Client
		// reads. Each later case spoils one thing (the CRC, the end code, a trailing int, the
		// unknown tag 205010, or tag 299000) and must end in RETRY.
		Action<DataOutputStream> file = d => { d.WriteInt(2); d.WriteInt(201010); d.WriteUTF8("t"); d.WriteInt(202010); d.WriteInt(3); d.WriteBytes(new byte[3]); };
		Assert.Equal(NetworkManager.State.END, Connect(Frame(file)));
		Assert.Equal(NetworkManager.State.RETRY, Connect(Frame(file, 1)));
		Assert.Equal(NetworkManager.State.RETRY, Connect(Frame(file, 0, 200011)));
		Assert.Equal(NetworkManager.State.RETRY, Connect(Frame(d => { file(d); d.WriteInt(0); })));
		Assert.Equal(NetworkManager.State.RETRY, Connect(Frame(d => { d.WriteInt(1); d.WriteInt(205010); d.WriteUTF8("u"); })));
		Assert.Equal(NetworkManager.State.RETRY, Connect(Frame(d => { d.WriteInt(1); d.WriteInt(299000); d.WriteInt(601); })));
	}

	[Fact]
	public void MaintenanceKeepsItsMessages()
	{
		Assert.Equal(NetworkManager.State.MAINTENANCE, Connect(Frame(d => { d.WriteInt(1); d.WriteInt(299010); d.WriteInt(2); d.WriteUTF8("メンテナンス中"); d.WriteUTF8("また後で"); })));
		Assert.Equal(new[] { "メンテナンス中", "また後で" }, Game.Find<NetworkManager>().GetMessages());
	}
}
