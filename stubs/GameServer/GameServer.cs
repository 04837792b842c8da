// Stand-in of the game's server (a Java servlet), on http://127.0.0.1:PORT/.
// POST /servlet reads one framed request written like java.io.DataOutputStream (big-endian ints,
// UTF8 = 16-bit byte length + UTF-8 bytes) and answers one framed response: resource files from the
// Resources folder beside the program, a new user id, the KPI reply, the shop item list and product
// codes from the small tables below. The exit-ad API's two GETs are answered by ExitAdApi.
// Requests are handled one at a time on a background thread; each is logged as one "[server] " line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class GameServer {

	/**
	 * The servlet's numbers (the same as the game's ServletConst)
	 */
	public const int PROTOCOL_VERSION = 6;

	public const int REQUEST_START = 100000;
	public const int REQUEST_END = 100010;
	public const int RESPONSE_START = 200000;
	public const int RESPONSE_END = 200010;

	public const int REQCMD_RESOURCE = 102010;
	public const int REQCMD_ERROR_RESOURCE = 102011;
	public const int REQCMD_PRODUCT_CODE = 103010;
	public const int REQCMD_SHOP_ITEM_LIST = 104010;
	public const int REQCMD_CREATE_USER_ID = 105010;
	public const int REQCMD_SEND_KPI = 106010;

	public const int RESTAG_TRANSACTION_ID = 201010;
	public const int RESTAG_RESOURCE = 202010;
	public const int RESTAG_ERROR_RESOURCE = 202011;
	public const int RESTAG_PRODUCT_CODE = 203010;
	public const int RESTAG_SHOP_ITEM_LIST = 204010;
	public const int RESTAG_CREATE_USER_ID = 205010;
	public const int RESTAG_SERVER_ERROR = 299000;
	public const int RESTAG_SERVER_MAINTENANCE = 299010;

	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_CAGE = 0;
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_FLOOR = 1;
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_WOOD = 2;
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_ITEM = 3;
	public const int PRODUCT_CODE_BONUS_TYPE_UNLOCK_STONE = 4;
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_POINT = 6;
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_ITEM = 7;
	public const int PRODUCT_CODE_BONUS_TYPE_GIVE_STONE = 8;

	public const int ERROR_REQ_START_CODE = 101;
	public const int ERROR_REQ_END_CODE = 102;
	public const int ERROR_BAD_REQUEST = 201;
	public const int ERROR_UNDEFINED_REQUEST_COMMAND = 301;
	public const int ERROR_RESOURCE_NOT_EXISTS = 601;

	public const int ITEM_TYPE_POINT = 0;

	public const string SERVLET_PATH = "/servlet";

	/**
	 * Shop item list (104010): product id, product type, points
	 */
	private static readonly object[][] SHOP_ITEMS = {
		new object[] { "jp.co.lanvivia.oyaji.point100", ITEM_TYPE_POINT, 100 },
		new object[] { "jp.co.lanvivia.oyaji.point500", ITEM_TYPE_POINT, 500 },
		new object[] { "jp.co.lanvivia.oyaji.point1200", ITEM_TYPE_POINT, 1200 },
	};

	/**
	 * Product codes (103010) that are accepted, each with its bonuses:
	 * { type, id } or, for types 7, 8 and 9, { type, id, num }. Every other code is refused.
	 */
	private static readonly Dictionary<string, int[][]> PRODUCT_CODES = new Dictionary<string, int[][]> {
		{ "1001", new int[][] { new int[] { PRODUCT_CODE_BONUS_TYPE_GIVE_POINT, 1000 } } },
		{ "1002", new int[][] { new int[] { PRODUCT_CODE_BONUS_TYPE_GIVE_ITEM, 0, 3 } } },
		{ "1003", new int[][] { new int[] { PRODUCT_CODE_BONUS_TYPE_GIVE_STONE, 1, 2 } } },
		{ "1004", new int[][] { new int[] { PRODUCT_CODE_BONUS_TYPE_UNLOCK_FLOOR, 1 } } },
		{ "1005", new int[][] { new int[] { PRODUCT_CODE_BONUS_TYPE_UNLOCK_CAGE, 1 } } },
		{ "1006", new int[][] { new int[] { PRODUCT_CODE_BONUS_TYPE_UNLOCK_WOOD, 1 } } },
		{ "1007", new int[][] { new int[] { PRODUCT_CODE_BONUS_TYPE_UNLOCK_ITEM, 2 } } },
		{ "1008", new int[][] { new int[] { PRODUCT_CODE_BONUS_TYPE_UNLOCK_STONE, 2 } } },
		{ "0000192667140713", new int[][] {
			new int[] { PRODUCT_CODE_BONUS_TYPE_GIVE_POINT, 500 },
			new int[] { PRODUCT_CODE_BONUS_TYPE_GIVE_STONE, 0, 1 } } },
	};

	private static readonly string[] PRODUCT_CODE_REFUSED_MESSAGES = {
		"このコードは",
		"つかえないのじゃ"
	};

	public int port;

	/** Lines of the maintenance message; null = not in maintenance. When set, every servlet request gets only them. */
	public string[] maintenanceMessages = null;

	/** Where the log lines go (standard output unless a caller in the same process takes them). */
	public Action<string> writeLog = Console.WriteLine;

	/** Folder the resource files are read from. */
	public string resourcesPath = Path.Combine(AppContext.BaseDirectory, "ServerResources");

	private HttpListener listener;
	private Thread thread;
	private int transactionCount = 0;

	/**
	 * port 0 picks a free port; the chosen one is in port after the constructor.
	 */
	public GameServer (int port) {
		if (port == 0) {
			TcpListener tcpListener = new TcpListener(IPAddress.Loopback, 0);
			tcpListener.Start();
			port = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
			tcpListener.Stop();
		}
		this.port = port;
	}

	public string url {
		get { return "http://127.0.0.1:" + port + "/"; }
	}

	public void Start () {
		listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		thread = new Thread(Run);
		thread.IsBackground = true;
		thread.Name = "GameServer";
		thread.Start();
	}

	public void Stop () {
		if (listener == null) {
			return;
		}
		listener.Close();
		thread.Join();
		listener = null;
		thread = null;
	}

	private void Run () {
		while (true) {
			HttpListenerContext context;
			try {
				context = listener.GetContext();
			} catch (HttpListenerException) {
				return;
			} catch (ObjectDisposedException) {
				return;
			} catch (InvalidOperationException) {
				return;
			}
			try {
				HandleRequest(context);
			} catch (Exception e) {
				Log(context.Request.HttpMethod + " " + context.Request.RawUrl + " -> failed: " + e.Message);
				try {
					context.Response.Abort();
				} catch (Exception) {
				}
			}
		}
	}

	private void HandleRequest (HttpListenerContext context) {
		HttpListenerRequest request = context.Request;
		string path = request.Url.AbsolutePath;
		if (path == SERVLET_PATH && request.HttpMethod == "POST") {
			MemoryStream body = new MemoryStream();
			request.InputStream.CopyTo(body);
			Answer(context, 200, "application/octet-stream", Servlet(body.ToArray()));
		} else if (path == ExitAdApi.ADS_INFO_PATH && request.HttpMethod == "GET") {
			Log("GET " + request.RawUrl + " -> adsinfo");
			Answer(context, 200, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(ExitAdApi.GetAdsInfoXml()));
		} else if (path == ExitAdApi.IMAGE_PATH && request.HttpMethod == "GET") {
			Log("GET " + request.RawUrl + " -> image (" + ExitAdApi.IMAGE.Length + " bytes)");
			Answer(context, 200, "image/png", ExitAdApi.IMAGE);
		} else {
			Log(request.HttpMethod + " " + request.RawUrl + " -> 404");
			Answer(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
		}
	}

	private static void Answer (HttpListenerContext context, int statusCode, string contentType, byte[] data) {
		HttpListenerResponse response = context.Response;
		response.StatusCode = statusCode;
		response.ContentType = contentType;
		response.ContentLength64 = data.Length;
		response.OutputStream.Write(data, 0, data.Length);
		response.Close();
	}

	/**
	 * One servlet request: reads the frame, answers the command (or the maintenance message, or an error).
	 */
	private byte[] Servlet (byte[] body) {
		MemoryStream input = new MemoryStream(body);
		string command = "?";
		string argument = "-";
		int requestCommand = 0;
		int error = 0;

		if (body.Length < 4 || ReadInt(input) != REQUEST_START) {
			error = ERROR_REQ_START_CODE;
		} else {
			try {
				ReadInt(input); // protocol version
				requestCommand = ReadInt(input);
				command = requestCommand.ToString();
				switch (requestCommand) {
				case REQCMD_RESOURCE:
				case REQCMD_ERROR_RESOURCE:
				case REQCMD_PRODUCT_CODE:
				case REQCMD_SEND_KPI:
					argument = ReadUTF8(input);
					break;
				case REQCMD_SHOP_ITEM_LIST:
				case REQCMD_CREATE_USER_ID:
					break;
				default:
					error = ERROR_UNDEFINED_REQUEST_COMMAND;
					break;
				}
			} catch (EndOfStreamException) {
				error = ERROR_BAD_REQUEST;
			}
			if (error == 0 && (input.Length - input.Position < 4 || ReadInt(input) != REQUEST_END)) {
				error = ERROR_REQ_END_CODE;
			}
		}

		string[] messages = maintenanceMessages;
		MemoryStream output = new MemoryStream();
		string outcome;
		WriteInt(output, RESPONSE_START);
		if (messages != null) {
			WriteInt(output, RESTAG_SERVER_MAINTENANCE);
			WriteInt(output, messages.Length);
			foreach (string message in messages) {
				WriteUTF8(output, message);
			}
			outcome = "maintenance";
		} else if (error != 0) {
			outcome = WriteError(output, error);
		} else {
			outcome = AnswerCommand(requestCommand, argument, output);
		}
		WriteInt(output, RESPONSE_END);

		Log(command + " " + argument + " -> " + outcome);
		return output.ToArray();
	}

	/**
	 * Writes the answer of a well-formed request and returns what to log.
	 */
	private string AnswerCommand (int requestCommand, string argument, MemoryStream output) {
		switch (requestCommand) {
		case REQCMD_RESOURCE:
		case REQCMD_ERROR_RESOURCE:
			{
				string file = ResourceFile(argument);
				if (file == null) {
					return WriteError(output, ERROR_RESOURCE_NOT_EXISTS);
				}
				byte[] data = File.ReadAllBytes(file);
				int tag = requestCommand == REQCMD_RESOURCE ? RESTAG_RESOURCE : RESTAG_ERROR_RESOURCE;
				WriteTransactionId(output);
				WriteInt(output, tag);
				WriteInt(output, data.Length);
				output.Write(data, 0, data.Length);
				return tag + " (" + data.Length + " bytes)";
			}
		case REQCMD_CREATE_USER_ID:
			{
				string userId = "U" + Guid.NewGuid().ToString("N");
				WriteTransactionId(output);
				WriteInt(output, RESTAG_CREATE_USER_ID);
				WriteUTF8(output, userId);
				return RESTAG_CREATE_USER_ID + " " + userId;
			}
		case REQCMD_SEND_KPI:
			WriteTransactionId(output);
			return "KPI received";
		case REQCMD_SHOP_ITEM_LIST:
			WriteTransactionId(output);
			WriteInt(output, RESTAG_SHOP_ITEM_LIST);
			WriteInt(output, SHOP_ITEMS.Length);
			foreach (object[] item in SHOP_ITEMS) {
				WriteUTF8(output, (string)item[0]);
				WriteInt(output, (int)item[1]);
				WriteInt(output, (int)item[2]);
			}
			return RESTAG_SHOP_ITEM_LIST + " (" + SHOP_ITEMS.Length + " items)";
		case REQCMD_PRODUCT_CODE:
			{
				int[][] bonuses;
				WriteTransactionId(output);
				WriteInt(output, RESTAG_PRODUCT_CODE);
				if (!PRODUCT_CODES.TryGetValue(argument, out bonuses)) {
					WriteBoolean(output, false);
					WriteInt(output, PRODUCT_CODE_REFUSED_MESSAGES.Length);
					foreach (string message in PRODUCT_CODE_REFUSED_MESSAGES) {
						WriteUTF8(output, message);
					}
					return RESTAG_PRODUCT_CODE + " refused";
				}
				WriteBoolean(output, true);
				WriteInt(output, bonuses.Length);
				List<string> texts = new List<string>();
				foreach (int[] bonus in bonuses) {
					foreach (int val in bonus) {
						WriteInt(output, val);
					}
					texts.Add(string.Join("/", bonus));
				}
				return RESTAG_PRODUCT_CODE + " ok " + string.Join(" ", texts);
			}
		}
		return WriteError(output, ERROR_UNDEFINED_REQUEST_COMMAND);
	}

	/**
	 * The path of a resource file, or null when the name is not a plain name of a file in the folder.
	 */
	private string ResourceFile (string name) {
		if (name.Length == 0 || name == "." || name == ".." || name.IndexOf('/') >= 0 || name.IndexOf('\\') >= 0) {
			return null;
		}
		string file = Path.Combine(resourcesPath, name);
		return File.Exists(file) ? file : null;
	}

	private void WriteTransactionId (MemoryStream output) {
		WriteInt(output, RESTAG_TRANSACTION_ID);
		WriteUTF8(output, "T" + Interlocked.Increment(ref transactionCount));
	}

	private static string WriteError (MemoryStream output, int error) {
		WriteInt(output, RESTAG_SERVER_ERROR);
		WriteInt(output, error);
		return "error " + error;
	}

	private void Log (string text) {
		writeLog("[server] " + text);
	}

	//
	// Big-endian reading and writing, as java.io.DataInputStream / DataOutputStream
	//
	private static int ReadInt (Stream input) {
		byte[] data = ReadBytes(input, 4);
		return (data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
	}

	private static string ReadUTF8 (Stream input) {
		byte[] length = ReadBytes(input, 2);
		return Encoding.UTF8.GetString(ReadBytes(input, (length[0] << 8) | length[1]));
	}

	private static byte[] ReadBytes (Stream input, int size) {
		byte[] data = new byte[size];
		input.ReadExactly(data, 0, size);
		return data;
	}

	private static void WriteInt (Stream output, int data) {
		output.WriteByte((byte)(data >> 24));
		output.WriteByte((byte)(data >> 16));
		output.WriteByte((byte)(data >> 8));
		output.WriteByte((byte)data);
	}

	private static void WriteBoolean (Stream output, bool data) {
		output.WriteByte(data ? (byte)1 : (byte)0);
	}

	private static void WriteUTF8 (Stream output, string data) {
		byte[] bytes = Encoding.UTF8.GetBytes(data);
		output.WriteByte((byte)(bytes.Length >> 8));
		output.WriteByte((byte)bytes.Length);
		output.Write(bytes, 0, bytes.Length);
	}
}
