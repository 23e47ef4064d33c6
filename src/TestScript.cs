/*
 * Gathers separate routines on one MonoBehaviour: reading a host:port address over HTTP, building
 * an MD5-signed share URL, exchanging JSON with a server through a connector or a raw TCP socket,
 * masking a rescaled texture, and rotating a row of UI elements. Raw socket messages are framed as
 * a 4-byte big-endian length followed by UTF-8 text. PrepareMessage builds that frame, and
 * RecieveLengthComplete and ReadSocket parse it with SwapBytes. The asynchronous receive chain
 * fills _buffer through repeated RecieveMessage calls and passes the finished text to Update
 * through callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System;
using System.Text;
using System.IO;
using JsonObject;
using System.Security.Cryptography;


public class TestScript : MonoBehaviour {

	private bool _isDrag;
	private Vector3 _startScrollPos;
	private Vector3 _currentScrollPos;
	private Vector3 _delta;
	private float _scrollFactor;
	public Transform BackgroundTransform;
	public tk2dCamera tk2dMainCamera;
	public string TestString;
	private System.DateTime visitTime;
	private System.DateTime nowTime;
	public MeshRenderer Renderer;
	public MeshRenderer Result;
	public Texture2D Mask;
	private Socket _socket;
	public tk2dUIItem LeftButton;
	public tk2dUIItem RightButton;
	public Transform _groupTransform;
	private Vector3 _targetPosition;
	private bool _isNeedMove;
	/// <summary>
	/// ClearElementBack and ClearElementForward index 0 and 5 directly, so the array needs at least
	/// six entries.
	/// </summary>
	public GameObject[] Elements;

	public string sData;

	public SocketConnector connector;
	/// <summary>
	/// Accumulates the bytes of the packet being received; AppendToBuffer replaces it with a longer
	/// copy on each chunk.
	/// </summary>
	private byte[] _buffer = new byte[0];
	/// <summary>
	/// Payload length taken from the 4-byte header; RecieveMessage keeps reading until _buffer
	/// reaches it.
	/// </summary>
	private int _packetLength;
	/// <summary>
	/// Work passed from a socket completion handler to Update, which runs it once and clears it.
	/// </summary>
	private Action callback;
	/// <summary>
	/// Pending connect started by SetupServer and polled each frame by Wait.
	/// </summary>
	private IAsyncResult _result;

	void Start () {
		
	}

	void RefreshAdress(Action<string, int> callback)
	{
		
	}
	private IEnumerator LoadIpAdress()
	{
		WWW www = new WWW("http://game-cdn.example/mobile/server_address.txt");

		float timer = 0;
		// The timer counts polls, not elapsed time: each poll waits one second, so after about 15
		// seconds the coroutine ends silently.
		while(!www.isDone)
		{
			if(timer < 15)
			{
				timer++;
				yield return new WaitForSeconds(1);
			}else 
			{yield break;}
		}
		
		if(string.IsNullOrEmpty(www.error))
		{
			UnityEngine.Debug.Log(www.text);
			// Expects "host:port" text, so "host:9000" logs port 9000; extra colon-separated parts
			// are ignored, and the values are only logged.
			string[] split = www.text.Split(':');
			if(split.Length > 1) 
			{
				UnityEngine.Debug.Log("ip:" + split[0]);

				int port = 0; 

				if(Int32.TryParse(split[1], out port))
				{
					UnityEngine.Debug.Log("port: " + port);
				}
			}
		}
	}

	private void OKv()
	{
		string key = "YOUR_OK_SECRET_KEY";

		OKMobileAdapter.MediaPostAttachment att = new OKMobileAdapter.MediaPostAttachment();
		att.app.images[0].url = "http://static1.example/storage/social/en/chest.jpg";
		att.app.images[0].title = "title";
		att.app.images[0].mark = "mark";
		att.app.text = "app_text";
		att.app.actions[0].mark = "action_mark";
		att.app.actions[0].text = "action_text";
		att.text.text = "text_text";

		string attachment = att.ToJsonString();

		string staticUrl = "http://testdev.static.example/OK/index.html";
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		sb.Append("http://connect.ok.ru/dk?st.cmd=WidgetMediatopicPost");
		sb.AppendFormat("&st.app={0}", "YOUR_OK_APP_ID");
		sb.AppendFormat("&st.attachment={0}", attachment);
		// The signature is the MD5 hex of the attachment and return parameters joined without
		// separators, followed by the key, so changing either value in the URL also requires
		// changing it in this string.
		string sign = CalcMD5("st.attachment=" + attachment + "st.return=" + staticUrl + key);
		sb.AppendFormat("&st.signature={0}", sign);
		sb.AppendFormat("&st.return={0}", staticUrl);
		sb.AppendFormat("&st.popup={0}", "on");
		sb.AppendFormat("&st.silent={0}", "on");

		Debug.Log(sb.ToString());
	}

	/// <summary>
	/// Returns the digest as 32 lowercase hex characters, two per byte through "x2", so byte 10
	/// becomes "0a".
	/// </summary>
	private string CalcMD5(string input)
	{
		MD5 md5 = MD5.Create();
		byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
		byte[] hash = md5.ComputeHash(inputBytes);

		StringBuilder sb = new StringBuilder();

		for(int i=0; i< hash.Length; i++)
		{
			sb.Append(hash[i].ToString("x2"));
		}

		return sb.ToString();
	}

	/// <summary>
	/// Starts a chain on the connector: this sends authentication, OnAuthMessageSended then
	/// requests resources, and OnMessageSended saves the reply.
	/// </summary>
	private void LoadRes()
	{
		AuthenticationMessage auth = new AuthenticationMessage();
		auth.@params.ppid = "100000000000001";
		auth.@params.type = "fb_mobile";

		connector.Init();
		Debug.Log("start load res: send auth message");
		connector.Send(auth.ToJsonString(), (s) => { OnAuthMessageSended(s);});
	}

	private IEnumerator OnMessageSended(string result)
	{
		Debug.Log("load res message recieved");
		yield return null;
		string path = Application.persistentDataPath + "/res.json";
		// FileMode.Create truncates any existing res.json, so each reply replaces the previous
		// one.
		using(FileStream file = new FileStream(path, FileMode.Create))
		{
			byte[] data = Encoding.UTF8.GetBytes(result);
			file.Write(data, 0, data.Length);
		}
		Debug.Log(result);
	}

	private void OnAuthMessageSended(string result)
	{
		Debug.Log("auth message recieved: " + result);

		string message = string.Empty;
		JSON json = new JSON();
		// The request is fixed: method, requestId 0 and an empty params object; the auth reply is
		// only logged.
		json.fields.Add("method", "resources/get_resources");
		json.fields.Add("requestId", 0);
		json.fields.Add("params", new JSON());
		message = json.serialized;
		Debug.Log("send get res message");
		connector.Send(message, (r) => { StartCoroutine(OnMessageSended(r));});
	}

	private IEnumerator WaitAndLoadRes()
	{
		yield return new WaitForSeconds(1);
		LoadRes();
	}
	private IEnumerator Post()
	{
		WWWForm form = new WWWForm();
		form.AddField("message", "123fff");
		WWW www = new WWW("https://graph.facebook.com/v2.2/me/feed?access_token=YOUR_ACCESS_TOKEN", form);
		yield return www;
		Debug.Log(www.text);
	}

	/// <summary>
	/// Starts a non-blocking TCP connect; completion is polled by the Wait coroutine instead of a
	/// callback.
	/// </summary>
	private void SetupServer()
	{
		IPAddress ipAddress = new IPAddress(new byte[]{203,0,113,10});
		_socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
		IPEndPoint endpoint = new IPEndPoint(ipAddress, 10001);
		_result = _socket.BeginConnect(endpoint, null, null);
		StartCoroutine(Wait());
	}
	private IEnumerator Wait()
	{
		while(true)
		{
			// IsCompleted becomes true on failure as well as on success, so "connect complete"
			// does not mean connected.
			if(_result.IsCompleted)
			{
				Debug.Log("connect complete");
				break;
			}
			yield return null;
		}

	}
	private void connectCompleted_Completed(object sender, SocketAsyncEventArgs e)
	{
		// On success it sends the authentication message; on failure it only logs.
		if(e.SocketError == SocketError.Success)
		{
			Debug.Log("connect completed");
			SendMessage();
		}else
		{
			Debug.Log("connect failed");
		}
	}

	private void SendMessage()
	{
		AuthenticationMessage auth = new AuthenticationMessage();
		auth.@params.first_name = string.Empty;
		auth.@params.last_name = string.Empty;
		auth.@params.type = "fb_mobile";
		auth.@params.ppid = "test_mobile";
		auth.@params.friends = new string[0];
		
		UserData data = new UserData();
		// Indexing [0] requires Seasons, Levels and BonusLevels to already hold at least one
		// element.
		data.Seasons[0].Levels[0].Score = 8888;
		data.Seasons[0].Levels[0].Stars = 4;
		data.Seasons[0].Levels[0].Moves = 12;
		data.Seasons[0].BonusLevels[0].Moves = 3;
		data.Seasons[0].IsOpened = true;

		SyncHelper helper = new SyncHelper();
		// The sample progress is passed to SyncHelper together with the auth params, whose
		// unlocked_levels length is logged next.
		helper.PrepareMessage(data, auth.@params);

		Debug.Log(auth.@params.unlocked_levels.Length);
		
		string message = auth.ToJsonString();
	
		Debug.Log(message);

		byte[] final = PrepareMessage(message);

		connector.Init();
		connector.Send(message, (s) => {
			Debug.Log(s);
			WriteToFile(s);
		});
	}

	private void WriteToFile(string data)
	{
		string path = Application.persistentDataPath + "/log.txt";
		// Append creates log.txt if it is missing; replies are written with no separator, so they
		// run together.
		FileMode fileMode = FileMode.Append;
		using(FileStream file = new FileStream(path, fileMode))
		{
			byte[] bytes = Encoding.UTF8.GetBytes(data);
			file.Write(bytes, 0, bytes.Length);
		}
	}

	private void RecieveMessageLength()
	{
		SocketAsyncEventArgs args = new SocketAsyncEventArgs();
		args.Completed += RecieveLengthComplete;
		byte[] buffer = new byte[4];
		args.SetBuffer(buffer, 0, buffer.Length);
		// A receive that completes at once raises no Completed event, so its handler runs here.
		if (!_socket.ReceiveAsync(args))
			RecieveLengthComplete(_socket, args);
	}

	private void RecieveMessage()
	{
		int bufferLength = 1024 * 8;
		// Reads in chunks of at most 8 KB until the remaining packet length is covered; _buffer
		// starts empty.
		int remainLength = _packetLength - _buffer.Length;
		// With _packetLength 20000 and full receives, the reads request 8192, 8192, then 3616
		// bytes.
		if(remainLength > (1024 *8)){
			bufferLength = 1024 * 8;
		}else if (remainLength > 0){
			bufferLength = remainLength;
		}else 
		{
			bufferLength = _packetLength;
		}

		byte[] buffer = new byte[bufferLength];
		SocketAsyncEventArgs args = new SocketAsyncEventArgs();
		args.Completed += RecievePackageComplete;
		args.SetBuffer(buffer, 0, buffer.Length);
		if (!_socket.ReceiveAsync(args))
			RecievePackageComplete(_socket, args);
	}

	private void RecieveLengthComplete(object sender, SocketAsyncEventArgs e)
	{
		// The header is reversed from big-endian order before BitConverter reads it on a
		// little-endian host, so bytes 00 00 01 00 give 256. This handler does not start the
		// payload read; Update starts it when Space is released.
		byte[] copy = new byte[e.Buffer.Length];
		e.Buffer.CopyTo(copy, 0);
		SwapBytes(copy);
		uint packetLength = System.BitConverter.ToUInt32(copy, 0);
		Debug.Log("packet length: " + packetLength);
		_packetLength = (int)packetLength;
	}

	private void RecievePackageComplete(object sender, SocketAsyncEventArgs e)
	{
		// Only the bytes this receive filled are appended.
		byte[] copy = new byte[e.BytesTransferred];
		Debug.Log(e.BytesTransferred);
		System.Buffer.BlockCopy(e.Buffer, 0, copy, 0, e.BytesTransferred);

		AppendToBuffer(copy);

		// A zero-byte receive means the peer closed; as in ReadSocket, what arrived is handed on.
		if(_buffer.Length < _packetLength && e.BytesTransferred > 0)
		{
			RecieveMessage();
		}else 
		{
			string data = UTF8Encoding.UTF8.GetString(_buffer);
			Debug.Log(data);
			// StartCoroutine is deferred to Update through callback because this handler can run
			// on a socket thread; the closure captures the decoded text.
			callback = () => {StartCoroutine(OnMessageSended(data));};
		}
	}

	private void args_Completed(object sender, SocketAsyncEventArgs e)
	{
		Debug.Log("sendCompleted!");
		// Called when a send finishes; it starts reading the reply's length header.
		RecieveMessageLength();
	}

	private void WriteSocket(string message)
	{
		// Blocking send of one framed message.
		byte[] final = PrepareMessage(message);
		_socket.Send(final);

	}

	private string ReadSocket()
	{
		byte[] buffer = new byte[4];
		// Returns an empty string when no bytes are waiting, so callers cannot tell an empty
		// message from no message.
		if(_socket.Available > 0)
		{
			_socket.Receive(buffer, buffer.Length, SocketFlags.None);
			SwapBytes(buffer);
			uint messageLength = BitConverter.ToUInt32(buffer, 0);
			using(MemoryStream stream = new MemoryStream())
			{
				byte[] chunk = new byte[1024 * 8];
				long remaining = messageLength;
				// With messageLength 10000 and full reads, this reads 8192 then 1808 bytes. A read
				// of zero stops early, and the partial text is returned.
				while(remaining > 0)
				{
					int read = _socket.Receive(chunk, (int)Math.Min(remaining, chunk.Length), SocketFlags.None);
					if(read <= 0)
					{
						break;
					}
					stream.Write(chunk, 0, read);
					remaining -= read;
				}
				string message = UTF8Encoding.UTF8.GetString(stream.ToArray());
				return message;
			}
		}

		return string.Empty;
	}
	private IEnumerator ReadSocketAsync()
	{
		while(true)
		{
			// Runs on the main thread, and the Receive calls in ReadSocket block the frame until
			// the payload or a close arrives.
			yield return new WaitForSeconds(0.1f);
			string result = ReadSocket();
			if(!string.IsNullOrEmpty(result))
			{
				Debug.Log(result);
			}
		}
	}

	private void CloseSocket()
	{
	}

	private byte[] PrepareMessage(string message)
	{
		// The length counts UTF-8 bytes, not characters, so "hi" becomes 00 00 00 02 68 69.
		byte[] data = UTF8Encoding.UTF8.GetBytes(message);
		byte[] packetData = new byte[data.Length + 4];

		uint length = (uint)data.Length;
		byte[] lengthBytes = BitConverter.GetBytes(length);

		// BitConverter follows host order, and the unconditional swap turns it into big-endian on
		// a little-endian host.
		SwapBytes(lengthBytes);
		
		for(int i=0; i< lengthBytes.Length;i++)
		{
			packetData[i] = lengthBytes[i];
		}

		for(int i=lengthBytes.Length; i< packetData.Length;i++)
		{
			packetData[i] = data[i - lengthBytes.Length];
		}

		return packetData;
	}

	private void SwapBytes(byte[] bytes)
	{
		// Reverses the first four bytes in place; an array shorter than four throws.
		byte temp = bytes[0];
		bytes[0] = bytes[3];
		bytes[3] = temp;

		temp = bytes[1];
		bytes[1] = bytes[2];
		bytes[2] = temp;
	}

	private void RescaleTextureTest()
	{
		// Rescales the renderer's first texture to 64×64 and then blends Mask over it at the same
		// coordinates.
		Texture2D texB = (Texture2D) Renderer.material.GetTexture(0);
		
		Texture2D newTex = ScaleTexture(texB, 64, 64);
		
		for(int i=0; i< newTex.width; i++)
		{
			for(int j=0; j< newTex.height; j++)
			{
				Color mask = Mask.GetPixel(i, j);
				Color pixel = newTex.GetPixel(i, j);
				Color newPixel = pixel;
				// A mask pixel with full red and blue clears the pixel to transparent. Mask alpha
				// above 0.1 adds the mask colour, weighted by alpha, with opaque alpha. Any other
				// pixel is left unchanged.
				if(mask.r == 1 && mask.b == 1)
				{
					newPixel = new Color(0, 0, 0, 0);
				}else if(mask.a > 0.1f){
					// A mask of (0.5, 0, 0, 0.5) over red 0.2 gives 0.45; sums above 1 saturate
					// when stored in the ARGB32 texture.
					float r = (mask.r * mask.a) + pixel.r;
					float g = (mask.g * mask.a) + pixel.g;
					float b = (mask.b * mask.a) + pixel.b;
					newPixel = new Color(r, g, b, 1);
				}
				newTex.SetPixel(i, j, newPixel);
			}
		}
		newTex.Apply();
		Result.material.mainTexture = newTex;
		Debug.Log(newTex.width);
		
	}

	private void Calculate()
	{
		// Negative when nowTime is earlier than visitTime.
		Debug.Log((nowTime - visitTime).TotalHours );
	}

	private Texture2D ScaleTexture(Texture2D source,int targetWidth,int targetHeight)  
	{  
		Texture2D result = new Texture2D(targetWidth,targetHeight ,TextureFormat.ARGB32 ,true); 
		Color[] rpixels = result.GetPixels(0);  
		float incX = (1.0f / targetWidth);  
		float incY = (1.0f / targetHeight);  
		for(int px = 0; px < rpixels.Length; px++)  
		{  
			// Pixel px maps to column px % width and row px / width, sampled at normalized
			// coordinates. In a 64-wide target, px 130 is (2, 2) and is sampled at (0.03125,
			// 0.03125).
			rpixels[px] = source.GetPixelBilinear(incX * ((float)px%targetWidth), incY*((float)Mathf.Floor(px/targetWidth)));  
		}  
		result.SetPixels(rpixels,0);  
		// Apply also rebuilds the mip chain requested by the constructor's true argument.
		result.Apply();  
		return result;  
	} 

	private static string EncryptOrDecrypt(string text, int key)
	{
		StringBuilder result = new StringBuilder();
		for (int c = 0; c < text.Length; c++)
		{
			// XOR with the same key twice restores the input, and 'A' (65) with key 1 gives '@'
			// (64). A result in the surrogate range makes ConvertFromUtf32 throw.
			int cVal     = System.Convert.ToInt32(text[c]); cVal = cVal ^ key; result.Append(char.ConvertFromUtf32(cVal));
		}
		return result.ToString();
	}

	void Update () {

		if(Input.GetKeyUp(KeyCode.Space))
		{
			// Releasing Space starts a payload receive sized from _packetLength.
			RecieveMessage();
		}

		if(callback != null)
		{
			// The field is cleared after the call so the work runs only once.
			callback();
			callback = null;
		}
	}

	void OnEnable()
	{
	}
	
	private void RightButton_OnClickUIItem(tk2dUIItem obj)
	{
		// Shifts the target 70 units right, rotates Elements and shows only the inner entries.
		_targetPosition = _targetPosition + new Vector3(70, 0, 0);
		_isNeedMove = true;
		ClearElementForward();
		HideElements();
	}

	private void LeftButton_OnClickUIItem(tk2dUIItem obj)
	{
		// Mirror of the right button: shifts the target 70 units left and rotates the other way.
		_targetPosition = _targetPosition - new Vector3(70, 0, 0);
		_isNeedMove = true;
		ClearElementBack();
		HideElements();
		
	}

	private void ClearElementBack()
	{
		// Moves entry 0 to 70 units right of entry 5, then bubbles it to the end, so [a,b,c,d,e,f]
		// becomes [b,c,d,e,f,a].
		Elements[0].transform.position = Elements[5].transform.position + new Vector3(70, 0, 0);
		for(int i=1;i<Elements.Length; i++)
		{
			SwapElements(i, i-1);
		}
	}

	private void ClearElementForward()
	{
		// Moves entry 5 to 70 units left of entry 0, then bubbles it to the front, so
		// [a,b,c,d,e,f] becomes [f,a,b,c,d,e].
		Elements[5].transform.position = Elements[0].transform.position -  new Vector3(70, 0, 0);
		for(int i=Elements.Length-1; i > 0; i--)
		{
			SwapElements(i, i-1);
		}
	}

	private void HideElements()
	{
		for(int i=0; i< Elements.Length;i++)
		{
			// The two end entries are hidden, including the one that was just wrapped around by a
			// rotation.
			if(i == 0 || i == Elements.Length - 1)
			{
				Elements[i].SetActive(false);
			}else 
			{
				Elements[i].SetActive(true);
			}
		}
	}

	private void SwapElements(int from, int to)
	{
		GameObject temp = Elements[from];
		Elements[from] = Elements[to];
		Elements[to] = temp;
	}
	void OnDisable()
	{
		
	}
	private void AppendToBuffer(byte[] bytes)
	{
		// Each append copies the whole buffer, so 8192 held bytes plus 3616 new bytes allocate an
		// array of 11808.
		byte[] temp = new byte[_buffer.Length + bytes.Length];
		System.Buffer.BlockCopy(_buffer, 0, temp, 0, _buffer.Length);
		System.Buffer.BlockCopy(bytes, 0, temp, _buffer.Length, bytes.Length);
		_buffer = temp;
	}
}
