/*
 * Stand-in for the game's HTTP server (main.php for metrics through ServerRequestManager, save.php
 * for SaveGameManager's save upload). It listens on 127.0.0.1:<port>, records every request it
 * receives (method, path, query, body) in memory and, when a log file is given, as one line per
 * request (method, path, query, base64 body, tab separated), and answers each one with the plain
 * JSON reply ServerRequestManager reads as success: {"result":1,"data":{}}. Requests in proxy form
 * (absolute URL in the request line) are accepted too, so the run can reach it as an HTTP proxy.
 * Start in-process with new GameServerStandIn(port, log).Start(), or as a program:
 * mono GameServer.exe [port] [logfile] (port 0 or none = a free port; the address is printed).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
	public class GameServerStandIn
	{
		public class Request
		{
			public string m_Method;
			public string m_Path;
			public string m_Query;
			public byte[] m_Body;
		}

		/// <summary>
		/// SUCCESS (1) in result, and an empty data block for the callback.
		/// </summary>
		public const string REPLY = "{\"result\":1,\"data\":{}}";

		private TcpListener m_Listener;
		private Thread m_AcceptThread;
		private string m_LogPath;
		private readonly object m_Lock = new object();
		private List<Request> m_Requests = new List<Request>();

		public int Port { get; private set; }
		public string Address { get { return "http://127.0.0.1:" + Port + "/"; } }

		public GameServerStandIn(int i_Port = 0, string i_LogPath = null)
		{
			Port = i_Port;
			m_LogPath = i_LogPath;
		}

		public void Start()
		{
			m_Listener = new TcpListener(IPAddress.Loopback, Port);
			m_Listener.Start();
			Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
			m_AcceptThread = new Thread(AcceptLoop);
			m_AcceptThread.IsBackground = true;
			m_AcceptThread.Start();
		}

		public void Stop()
		{
			m_Listener.Stop();
		}

		/// <summary>
		/// A copy of the requests received so far, oldest first.
		/// </summary>
		public List<Request> GetRequests()
		{
			lock (m_Lock)
			{
				return new List<Request>(m_Requests);
			}
		}

		private void AcceptLoop()
		{
			while (true)
			{
				TcpClient lo_Client;
				try
				{
					lo_Client = m_Listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					// the listener was stopped
					return;
				}
				ThreadPool.QueueUserWorkItem(delegate { Serve(lo_Client); });
			}
		}

		/// <summary>
		/// One request per connection: read it, record it, answer and close.
		/// </summary>
		private void Serve(TcpClient i_Client)
		{
			using (i_Client)
			{
				try
				{
					NetworkStream lo_Stream = i_Client.GetStream();
					string[] lo_RequestLine = ReadLine(lo_Stream).Split(' ');
					Dictionary<string, string> lo_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (string ls_Line = ReadLine(lo_Stream); ls_Line.Length > 0; ls_Line = ReadLine(lo_Stream))
					{
						int li_Colon = ls_Line.IndexOf(':');
						lo_Headers[ls_Line.Substring(0, li_Colon).Trim()] = ls_Line.Substring(li_Colon + 1).Trim();
					}

					string ls_Value;
					if (lo_Headers.TryGetValue("Expect", out ls_Value) && ls_Value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
					{
						Write(lo_Stream, "HTTP/1.1 100 Continue\r\n\r\n");
					}

					MemoryStream lo_Body = new MemoryStream();
					if (lo_Headers.TryGetValue("Transfer-Encoding", out ls_Value) && ls_Value.Equals("chunked", StringComparison.OrdinalIgnoreCase))
					{
						for (int li_Size = ReadChunkSize(lo_Stream); li_Size > 0; li_Size = ReadChunkSize(lo_Stream))
						{
							Copy(lo_Stream, lo_Body, li_Size);
							ReadLine(lo_Stream);
						}
						ReadLine(lo_Stream);
					}
					else if (lo_Headers.TryGetValue("Content-Length", out ls_Value))
					{
						Copy(lo_Stream, lo_Body, int.Parse(ls_Value));
					}

					Record(lo_RequestLine[0], lo_RequestLine[1], lo_Body.ToArray());

					byte[] lo_Reply = Encoding.UTF8.GetBytes(REPLY);
					Write(lo_Stream, "HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + lo_Reply.Length + "\r\nConnection: close\r\n\r\n");
					lo_Stream.Write(lo_Reply, 0, lo_Reply.Length);
					lo_Stream.Flush();
				}
				catch (Exception e)
				{
					Console.WriteLine("GameServer: bad request: " + e.Message);
				}
			}
		}

		/// <summary>
		/// The target is a path (/main.php?x=1) or, through a proxy, a whole URL
		/// (http://host/main.php?x=1); both are split into path and query without the '?'.
		/// </summary>
		private void Record(string i_Method, string i_Target, byte[] i_Body)
		{
			if (i_Target.StartsWith("http://") || i_Target.StartsWith("https://"))
			{
				i_Target = new Uri(i_Target).PathAndQuery;
			}
			int li_Question = i_Target.IndexOf('?');
			Request lo_Request = new Request();
			lo_Request.m_Method = i_Method;
			lo_Request.m_Path = li_Question < 0 ? i_Target : i_Target.Substring(0, li_Question);
			lo_Request.m_Query = li_Question < 0 ? string.Empty : i_Target.Substring(li_Question + 1);
			lo_Request.m_Body = i_Body;

			lock (m_Lock)
			{
				m_Requests.Add(lo_Request);
				if (m_LogPath != null)
				{
					File.AppendAllText(m_LogPath, lo_Request.m_Method + "\t" + lo_Request.m_Path + "\t" + lo_Request.m_Query + "\t" + Convert.ToBase64String(i_Body) + "\n");
				}
			}
			Console.WriteLine("GameServer: " + i_Method + " " + lo_Request.m_Path + (lo_Request.m_Query.Length > 0 ? "?" + lo_Request.m_Query : "") + " (" + i_Body.Length + " bytes)");
		}

		/// <summary>
		/// A header line, read byte by byte so the body that follows stays in the stream.
		/// </summary>
		private static string ReadLine(Stream i_Stream)
		{
			StringBuilder lo_Line = new StringBuilder();
			for (int li_Byte = i_Stream.ReadByte(); li_Byte != '\n'; li_Byte = i_Stream.ReadByte())
			{
				if (li_Byte < 0)
				{
					throw new EndOfStreamException();
				}
				if (li_Byte != '\r')
				{
					lo_Line.Append((char)li_Byte);
				}
			}
			return lo_Line.ToString();
		}

		private static int ReadChunkSize(Stream i_Stream)
		{
			return Convert.ToInt32(ReadLine(i_Stream).Split(';')[0].Trim(), 16);
		}

		private static void Copy(Stream i_From, Stream i_To, int i_Count)
		{
			byte[] lo_Buffer = new byte[8192];
			while (i_Count > 0)
			{
				int li_Read = i_From.Read(lo_Buffer, 0, Math.Min(lo_Buffer.Length, i_Count));
				if (li_Read <= 0)
				{
					throw new EndOfStreamException();
				}
				i_To.Write(lo_Buffer, 0, li_Read);
				i_Count -= li_Read;
			}
		}

		private static void Write(Stream i_Stream, string i_Text)
		{
			byte[] lo_Bytes = Encoding.ASCII.GetBytes(i_Text);
			i_Stream.Write(lo_Bytes, 0, lo_Bytes.Length);
		}

		public static void Main(string[] i_Args)
		{
			GameServerStandIn lo_Server = new GameServerStandIn(i_Args.Length > 0 ? int.Parse(i_Args[0]) : 0, i_Args.Length > 1 ? i_Args[1] : null);
			lo_Server.Start();
			Console.WriteLine("GameServer: listening on " + lo_Server.Address);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
