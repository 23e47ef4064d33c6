/*
 * Sends one JSON request at a time over a TCP socket and returns the reply as a string through a
 * callback. Send first refreshes the server address from a host:port text file, then connects
 * asynchronously within TIMEOUT seconds. It writes the message behind a 4-byte length header, and
 * RecieveAsync polls every 0.1 s for a reply framed the same way. Failures reach the callback as
 * the TIMEOUT_RESULT, NO_CONNECTION_RESULT or ANOTHER_REQUEST strings. _requestStarted blocks
 * overlapping requests until FireCallback or an error path clears it.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class SocketConnector : MonoBehaviour {
	/// <summary>
	/// Seconds allowed both for connecting in WaitConnect and for waiting on a reply in
	/// RecieveAsync.
	/// </summary>
	private const float TIMEOUT = 15;
	public const string TIMEOUT_RESULT = "timeout";
	public const string NO_CONNECTION_RESULT = "no connection";
	public const string ANOTHER_REQUEST = "anoter request";
	public const string ADRESS_SERVER = "http://static.example/mobile/server_address.txt";
	
	private Socket _socket;
	
	private string _ipAddress = "";
	
	private int _port = 10000;
	
	private Action<string> _callback;
	
	private float _timer = 0;
	
	private bool _isInitialized; 
	
	/// <summary>
	/// True when the next bytes to read are a length header rather than payload.
	/// </summary>
	private bool _newPacket;
	private uint _packetLength;
	
	/// <summary>
	/// Payload received so far for the current reply; emptied on each successful send.
	/// </summary>
	private byte[] _buffer;
	private bool _requestStarted = false;
	
	private IAsyncResult _connectResult = null;
	
	/// <summary>
	/// Only the first call sets the default address and packet state; later calls change nothing.
	/// </summary>
	public void Init() {
		if (!_isInitialized) {
			_isInitialized = true;
		_newPacket = true;
		_ipAddress = "203.0.113.10";
		}
	}
	
	private void RefreshIPAdress(Action callback) {
		StartCoroutine(LoadIpAdress(callback));
	}
	
	/// <summary>
	/// Calls callback in every case: when offline, after three one-second waits with no response,
	/// or once the download ends. Address and port change only if the text holds a colon, and the
	/// port only if an integer follows it. For example "host:9000" sets both, while text with no
	/// colon keeps the previous values.
	/// </summary>
	private IEnumerator LoadIpAdress(Action callback) {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			callback();
			yield break;
		}
		WWW www = new WWW(ADRESS_SERVER);
		float timer = 0;
		while (true) {
			if (!www.isDone) {
				if (timer < 3) {
					timer++;
					yield return new WaitForSeconds(1);
				} else {
					 callback();
					 break;
				}
			} else {
				if (String.IsNullOrEmpty(www.error)) {
					string[] split = www.text.Split(new char[]{':'});
					if (split.Length > 1) {
						_ipAddress = split[0];
						int port = 0;
						if (int.TryParse(split[1], out port)) {
						_port = port;
						}
					}
					callback();
				} else {
					callback();
				}
				break;
			}
		}
	}
	
	public void Send(string jsonMessage, Action<string> callback) {
		RefreshIPAdress(() => {
			// A request already in flight gets ANOTHER_REQUEST, and the new message is not sent.
			if (_requestStarted) {
				callback(ANOTHER_REQUEST);
			} else {
		_requestStarted = true;
		Connect((bool connected) => {
			if (connected) {
				byte[] messageData = PrepareMessage(jsonMessage);
				try {
					_socket.Send(messageData);
					// Stored so RecieveAsync can deliver the reply; the buffer is emptied so bytes
					// from an earlier reply don't carry over.
					_callback = callback;
					_buffer = new byte[0];
					StopCoroutine(RecieveAsync());
					StartCoroutine(RecieveAsync());
				} catch (Exception ex) {
					CloseConnection();
					Debug.LogException(ex);
					_requestStarted = false;
					callback(NO_CONNECTION_RESULT);
				}
			} else {
				_requestStarted = false;
				callback(NO_CONNECTION_RESULT);
			}
		});
			}
		});
	}
	
	private bool Connect() {
		try {
			if (Application.internetReachability != NetworkReachability.NotReachable) {
				if (_socket == null || !_socket.Connected) {
					_newPacket = true;
					_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					DateTime before = DateTime.Now;
					_socket.Connect(_ipAddress, _port);
					TimeSpan time = DateTime.Now - before;
					Debug.Log(time.TotalSeconds);
				}
			}
			return _socket.Connected;
		} catch (Exception ex) {
			CloseConnection();
			Debug.LogException(ex);
			return false;
		}
	}
	
	/// <summary>
	/// Reuses a connected socket; otherwise it creates a new one and starts a non-blocking connect
	/// that WaitConnect finishes.
	/// </summary>
	private void Connect(Action<bool> callback) {
		if (_socket != null && _socket.Connected) {
			callback(true);
			return;
		}
		try {
			_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			_connectResult = _socket.BeginConnect(_ipAddress, _port, null, null);
			StartCoroutine(WaitConnect(callback));
		} catch {
			CloseConnection();
			callback(false);
		}
	}
	
	/// <summary>
	/// Polls once per frame until the connect attempt completes or TIMEOUT seconds of frame time
	/// pass. EndConnect runs only when the socket reports connected, so a failed attempt just
	/// reports false.
	/// </summary>
	private IEnumerator WaitConnect(Action<bool> callback) {
		float timer = 0;
		while (true) {
			if (_connectResult.IsCompleted) {
				if (_socket.Connected) {
					_socket.EndConnect(_connectResult);
				}
				if (_socket.Connected) {
					callback(true);
				} else {
					callback(false);
				}
				break;
			}
			if (timer < TIMEOUT) {
				timer += Time.deltaTime;
			} else {
				if (_socket.Connected) {
					_socket.EndConnect(_connectResult);
				}
				callback(false);
				break;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Closes the socket but keeps the reference; a closed socket reports not connected, so the
	/// next Connect creates a new one.
	/// </summary>
	public void CloseConnection() {
		Debug.Log("closing socket");
		try {
			if (_socket != null) {
				_socket.Close();
			}
		} catch (Exception ex) {
			Debug.LogException(ex);
		}
	}
	
	/// <summary>
	/// Frames a message as a 4-byte byte count followed by its UTF-8 bytes. For example "{}" is 2
	/// bytes, giving 00 00 00 02 7B 7D on a little-endian device.
	/// </summary>
	private byte[] PrepareMessage(string message) {
		byte[] sendMessage = Encoding.UTF8.GetBytes(message);
		byte[] messageData = new byte[sendMessage.Length + 4];
		
		uint len = (uint) sendMessage.Length;
		byte[] lenBytes = BitConverter.GetBytes(len);
		SwapBytes(lenBytes);
		for (int i = 0; i < lenBytes.Length; i++) {
			messageData[i] = lenBytes[i];
		}
		for (int i = lenBytes.Length; i < messageData.Length; i++) {
			messageData[i] = sendMessage[i - lenBytes.Length];
		}
		return messageData;
	}
	
	/// <summary>
	/// Reverses a 4-byte array in place; both callers pass exactly four bytes.
	/// </summary>
	private void  SwapBytes(byte[] bytes) {
		byte temp = bytes[0];
		bytes[0] = bytes[3];
		bytes[3] = temp;
		
		temp = bytes[1];
		bytes[1] = bytes[2];
		bytes[2] = temp;
	}
	
	/// <summary>
	/// Clears the in-flight flag before invoking, so the callback may start a new request right
	/// away.
	/// </summary>
	private void FireCallback(string result) {
		_requestStarted = false;
		if (_callback != null) {
			_callback(result);
		}
	}

	/// <summary>
	/// Each 0.1 s tick does one step: the first tick with data reads the header, and later ticks
	/// append all available bytes until the buffer reaches the announced length. The timeout counts
	/// ticks, so it ends after 150 waits.
	/// </summary>
	private IEnumerator RecieveAsync() {
		bool packetEnd = false;
		while (true) {
			yield return new WaitForSeconds(.1f);
			try {
				// Errors such as using a closed socket are logged and the socket closed, and the
				// loop keeps waiting until the timeout.
				if (_socket.Connected && _socket.Available > 0) {
					if (_newPacket) {
						_packetLength = ReadPacketLength();
						_newPacket = false;
					} else {
						if (_buffer.Length < _packetLength) {
							ReadSocket();
							if (_buffer.Length >= _packetLength) {
								packetEnd = true;
							}
						}
					}
				}
			} catch (Exception ex) {
				Debug.LogException(ex);
				CloseConnection();
			}
			
			// _timer is reset only on completion or timeout, so the next RecieveAsync starts
			// counting from zero.
			if (packetEnd) {
				_newPacket = true;
				_timer = 0;
				string result = Encoding.UTF8.GetString(_buffer);
				FireCallback(result);
				break;
			}
			_timer += .1f;
			if (_timer > TIMEOUT) {
				_timer = 0;
				// The late reply must not be read as the next one, so the connection is dropped
				// and the next request starts a new packet.
				_newPacket = true;
				CloseConnection();
				FireCallback(TIMEOUT_RESULT);
				break;
			}
		}
	}
	
	
	/// <summary>
	/// Reads all bytes currently available in one Receive call and appends them to _buffer.
	/// </summary>
	private void ReadSocket() {
		if (_socket.Available > 0 && _socket.Connected) {
			try {
				byte[] b = new byte[_socket.Available];
				_socket.Receive(b, SocketFlags.None);
				AppendToBuffer(b);
			} catch (Exception ex) {
				CloseConnection();
				Debug.LogException(ex);
			}
		}
	}
	
	/// <summary>
	/// Returns 0 when nothing is available or the read fails; otherwise the header bytes are
	/// reversed before conversion, matching PrepareMessage.
	/// </summary>
	private uint ReadPacketLength() {
		byte[] b = new byte[4];
		if (_socket.Available > 0 && _socket.Connected) {
			try {
				_socket.Receive(b, b.Length, SocketFlags.None);
				SwapBytes(b);
				return BitConverter.ToUInt32(b, 0);
			} catch (Exception ex) {
				CloseConnection();
				Debug.LogException(ex);
			}
			return 0;
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// Grows _buffer by copying into a new array, keeping chunks in arrival order.
	/// </summary>
	private void AppendToBuffer(byte[] bytes) {
		
		byte[] res = new byte[_buffer.Length + bytes.Length];
		Buffer.BlockCopy(_buffer, 0, res, 0, _buffer.Length);
		Buffer.BlockCopy(bytes, 0, res, _buffer.Length, bytes.Length);
		_buffer = res;
	}
}
